/*
 * Configures an IPC client over a named pipe with JSON serialization, resolves an IDriver proxy,
 * and checks that AddFloat(40, 2) returns 42.
 */
using System.Diagnostics;

using HandyIpc;
using HandyIpc.NamedPipe;
using HandyIpc.Serializer.Json;
using TestHandyIpc.Contracts;

namespace TestHandyIpc.Client
{
    class Program
    {
        static void Main(string[] args)
        {
            var builder = new ContainerClientBuilder();
            builder
                .UseNamedPipe("123")
                .UseJsonSerializer();

            var containerClient = builder.Build();

            var driver = containerClient.Resolve<IDriver>();

            var result = driver.AddFloat(40, 2);

            // Debug.Assert is only compiled into Debug builds, so Release runs never perform this
            // check.
            Debug.Assert(result == 42);
        }
    }
}

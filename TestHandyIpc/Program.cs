/*
 * Hosts Driver as the IDriver service over the named pipe "123" with JSON serialization.
 */
using HandyIpc;
using HandyIpc.NamedPipe;
using HandyIpc.Serializer.Json;
using System;
using TestHandyIpc.Contracts;

namespace TestHandyIpc
{
    class Program
    {
        static void Main(string[] args)
        {
            var builder = new ContainerServerBuilder();
            builder.UseNamedPipe("123").UseJsonSerializer();
            builder.Register<IDriver, Driver>();
            var server = builder.Build();
            server.Start();
            // Blocks until a key is pressed, keeping the started server running meanwhile.
            Console.ReadKey();
        }

    }
}

/*
 * Starts a named-pipe server that hosts Driver behind IDriver, then calls it through a client
 * proxy resolved from a client container on the same pipe name and serializer. The first two tests
 * go through that whole round trip, while the third calls the dispatcher directly with hand-built
 * contexts to check which exceptions it raises.
 */
using HandyIpc;
using HandyIpc.Core;
using HandyIpc.NamedPipe;
using HandyIpc.Serializer.Json;
using System;
using System.Threading.Tasks;
using TestHandyIpc.Contracts;
using Xunit;

namespace TestHandyIpc.Tests
{
    public class DriverTests
    {
        // A server and a client joined as the two Programs join them, on a pipe of the test's own.
        private static IDriver ResolveServedDriver()
        {
            // A GUID in "N" format, 32 hex digits with no hyphens, gives each call its own pipe,
            // so servers started by different tests never answer each other's clients.
            var pipeName = "TestHandyIpc.Tests." + Guid.NewGuid().ToString("N");
            var builder = new ContainerServerBuilder();
            builder.UseNamedPipe(pipeName).UseJsonSerializer();
            builder.Register<IDriver, Driver>();
            builder.Build().Start();
            return new ContainerClientBuilder().UseNamedPipe(pipeName).UseJsonSerializer().Build().Resolve<IDriver>();
        }

        [Fact]
        public void AddFloatAnswersTheSum()
        {
            Assert.Equal(42f, ResolveServedDriver().AddFloat(40, 2));
        }

        [Fact]
        public void ReadMemeryAnswersWhatWriteMemeryStored()
        {
            var driver = ResolveServedDriver();
            driver.WriteMemery(0x1000, new byte[] { 7, 8, 9 });
            // The test expects the fourth byte, which was never written, to read back as 0.
            Assert.Equal(new byte[] { 7, 8, 9, 0 }, driver.ReadMemery(0x1000, 4));
        }

        [Fact]
        public async Task DispatcherRejectsAnUnknownMethodAndAMissingRequest()
        {
            var serializer = new JsonSerializer();
            var dispatcher = new DispatcherIDriver(new Driver());
            var unknown = new Context { Request = new Request(serializer, "EraseMemery(uint)"), Serializer = serializer };
            // The test expects a method name the contract does not define to throw
            // ArgumentOutOfRangeException, and a context with no Request to throw
            // InvalidOperationException.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => dispatcher.Dispatch(unknown, () => Task.CompletedTask));
            await Assert.ThrowsAsync<InvalidOperationException>(() => dispatcher.Dispatch(new Context { Serializer = serializer }, () => Task.CompletedTask));
        }
    }
}

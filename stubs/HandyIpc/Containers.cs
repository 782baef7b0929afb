// Stands in for the HandyIpc package, which can't be had here: the server and client containers,
// their named-pipe transport and their JSON serializer, with only the members that this project calls.
using HandyIpc.Core;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace HandyIpc
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class IpcContractAttribute : Attribute
    {
    }

    public abstract class ContainerBuilder
    {
        internal string PipeName;

        internal ISerializer Serializer;

        // The contract classes are found by name beside the interface, as ServerProxyIDriver is beside IDriver.
        internal static object Create(Type contract, string prefix, params object[] arguments)
        {
            var type = contract.Assembly.GetType($"{contract.Namespace}.{prefix}{contract.Name}", true);
            return Activator.CreateInstance(type, arguments);
        }
    }

    public class ContainerServerBuilder : ContainerBuilder
    {
        private readonly Dictionary<string, IMethodDispatcher> _dispatchers = new();

        public void Register<TInterface, TImpl>() where TImpl : TInterface, new()
        {
            var proxy = Create(typeof(TInterface), "ServerProxy", new TImpl());
            _dispatchers[typeof(TInterface).FullName] = (IMethodDispatcher)Create(typeof(TInterface), "Dispatcher", proxy);
        }

        public ContainerServer Build() => new(PipeName, Serializer, _dispatchers);
    }

    public class ContainerServer(string pipeName, ISerializer serializer, Dictionary<string, IMethodDispatcher> dispatchers)
    {
        public void Start() => Task.Run(Listen);

        private async Task Listen()
        {
            while (true)
            {
                var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await pipe.WaitForConnectionAsync();
                _ = Task.Run(() => Serve(pipe));
            }
        }

        private async Task Serve(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                var ctx = new Context { Serializer = serializer };
                try
                {
                    ctx.Request = Request.Parse(Frames.Read(pipe), serializer);
                    await dispatchers[ctx.Request.Name].Dispatch(ctx, () => Task.CompletedTask);
                }
                catch (Exception e)
                {
                    ctx.Output = Response.Error(e.Message);
                }
                Frames.Write(pipe, ctx.Output);
            }
        }
    }

    public class ContainerClientBuilder : ContainerBuilder
    {
        public ContainerClient Build() => new(PipeName, Serializer);
    }

    public class ContainerClient(string pipeName, ISerializer serializer)
    {
        public T Resolve<T>() => (T)ContainerBuilder.Create(typeof(T), "ClientProxy", new Sender(pipeName), serializer, typeof(T).FullName);
    }
}

namespace HandyIpc.NamedPipe
{
    public static class NamedPipeExtensions
    {
        public static T UseNamedPipe<T>(this T builder, string pipeName) where T : ContainerBuilder
        {
            builder.PipeName = pipeName;
            return builder;
        }
    }
}

namespace HandyIpc.Serializer.Json
{
    public static class JsonExtensions
    {
        public static T UseJsonSerializer<T>(this T builder) where T : ContainerBuilder
        {
            builder.Serializer = new JsonSerializer();
            return builder;
        }
    }

    public class JsonSerializer : ISerializer
    {
        public byte[] Serialize(object value, Type type) => System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(value, type);

        public object Deserialize(byte[] bytes, Type type) => System.Text.Json.JsonSerializer.Deserialize(bytes, type);
    }
}

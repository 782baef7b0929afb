// Stands in for the HandyIpc package, which can't be had here: the messages that the contract
// classes send, answer and dispatch, with only the members that this project calls.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace HandyIpc.Core
{
    public interface ISerializer
    {
        byte[] Serialize(object value, Type type);

        object Deserialize(byte[] bytes, Type type);
    }

    public interface IMethodDispatcher
    {
        Task Dispatch(Context ctx, Func<Task> next);
    }

    public class Context
    {
        public Request Request { get; set; }

        public byte[] Output { get; set; }

        public ISerializer Serializer { get; set; }
    }

    public class Request
    {
        private readonly ISerializer _serializer;

        private byte[][] _received = Array.Empty<byte[]>();

        private object[] _arguments;

        public Request(ISerializer serializer, string methodName)
        {
            _serializer = serializer;
            MethodName = methodName;
        }

        public string Name { get; set; }

        public string MethodName { get; }

        public Type[] ArgumentTypes { get; set; }

        // On the serving side the arguments are deserialized into ArgumentTypes when first read.
        public object[] Arguments
        {
            get => _arguments ??= _received.Select((bytes, i) => _serializer.Deserialize(bytes, ArgumentTypes[i])).ToArray();
            set => _arguments = value;
        }

        public byte[] ToBytes()
        {
            var arguments = Arguments.Select((argument, i) => _serializer.Serialize(argument, ArgumentTypes[i]));
            byte[][] parts = [Encoding.UTF8.GetBytes(Name), Encoding.UTF8.GetBytes(MethodName), .. arguments];
            return _serializer.Serialize(parts, typeof(byte[][]));
        }

        internal static Request Parse(byte[] bytes, ISerializer serializer)
        {
            var parts = (byte[][])serializer.Deserialize(bytes, typeof(byte[][]));
            return new Request(serializer, Encoding.UTF8.GetString(parts[1])) { Name = Encoding.UTF8.GetString(parts[0]), _received = parts[2..] };
        }
    }

    // An answer is one tag byte, then the value, or the message of the exception that the call threw.
    public static class Response
    {
        public static byte[] Unit => [0];

        public static byte[] Value(object value, Type type, ISerializer serializer) => [1, .. serializer.Serialize(value, type)];

        internal static byte[] Error(string message) => [2, .. Encoding.UTF8.GetBytes(message)];
    }

    public static class Signals
    {
        public static bool IsUnit(byte[] bytes) => bytes.SequenceEqual(Response.Unit);
    }

    public static class GeneratorHelper
    {
        public static T UnpackResponse<T>(byte[] bytes, ISerializer serializer)
        {
            if (typeof(T) == typeof(byte[]) && Signals.IsUnit(bytes))
            {
                return (T)(object)bytes;
            }
            if (bytes[0] == 2)
            {
                throw new InvalidOperationException(Encoding.UTF8.GetString(bytes, 1, bytes.Length - 1));
            }
            return (T)serializer.Deserialize(bytes[1..], typeof(T));
        }
    }

    public class Sender
    {
        private readonly string _pipeName;

        internal Sender(string pipeName)
        {
            _pipeName = pipeName;
        }

        public byte[] Invoke(byte[] bytes)
        {
            using var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut);
            pipe.Connect(5000);
            Frames.Write(pipe, bytes);
            return Frames.Read(pipe);
        }
    }

    // Each message on a pipe is its length, four bytes, then its bytes.
    internal static class Frames
    {
        public static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(BitConverter.GetBytes(bytes.Length));
            stream.Write(bytes);
            stream.Flush();
        }

        public static byte[] Read(Stream stream)
        {
            var length = new byte[4];
            stream.ReadExactly(length);
            var bytes = new byte[BitConverter.ToInt32(length)];
            stream.ReadExactly(bytes);
            return bytes;
        }
    }
}

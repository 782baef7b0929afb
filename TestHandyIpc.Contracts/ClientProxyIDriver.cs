/*
 * Implements IDriver on the client side by turning each call into a Request with the proxy's key,
 * a method signature string, the argument types and the boxed arguments. The request is
 * serialized, sent as bytes through the Sender, and the reply is unpacked with the same
 * serializer. The three fields are set once in the constructor and shared by every call. The
 * signature strings must match the case labels in DispatcherIDriver exactly, because the
 * dispatcher throws for any name it does not list.
 */
using HandyIpc.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace TestHandyIpc.Contracts
{
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Obfuscation(Exclude = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ClientProxyIDriver : IDriver
    {
        private readonly Sender _sender;

        private readonly ISerializer _serializer;

        /// <summary>
        /// Copied into the Name of every request this proxy builds.
        /// </summary>
        private readonly string _key;

        public ClientProxyIDriver(Sender sender, ISerializer serializer, string key)
        {
            _sender = sender;
            _serializer = serializer;
            _key = key;
        }
        float IDriver.AddFloat(float x_, float y_)
        {
            // The signature string is the method identifier that DispatcherIDriver matches on, so
            // it must keep exactly this spelling and spacing, e.g. "AddFloat(float, float)".
            var request = new Request(_serializer, "AddFloat(float, float)")
            {
                Name = _key,
                ArgumentTypes = new Type[]
                {
                    typeof(float), typeof(float)
                },
                Arguments = new object[]
                {
                    x_, y_
                }
            };
            // The whole request travels as one byte array, and the reply bytes are decoded with
            // the serializer that encoded the request.
            var response = _sender.Invoke(request.ToBytes());
            return GeneratorHelper.UnpackResponse<float>(response, _serializer);
        }

        void IDriver.WriteMemery(uint addr_, byte[] data_)
        {
            var request = new Request(_serializer, "WriteMemery(uint, byte[])")
            {
                Name = _key,
                ArgumentTypes = new Type[]
                {
                    typeof(uint), typeof(byte[])
                },
                Arguments = new object[]
                {
                    addr_, data_
                }
            };
            var response = _sender.Invoke(request.ToBytes());
            // A void method still gets a reply: the dispatcher answers WriteMemery with
            // Response.Unit, and this proxy treats any other reply as an error.
            var res = GeneratorHelper.UnpackResponse<byte[]>(response, _serializer);
            if (!Signals.IsUnit(res))
            {
                throw new InvalidOperationException("A method that returns void type must responses the Unit object.");
            }
        }

        byte[] IDriver.ReadMemery(uint addr_, uint lens_)
        {
            // lens_ is passed through unchanged, and the length of the returned array is whatever
            // the server's implementation produces.
            var request = new Request(_serializer, "ReadMemery(uint, uint)")
            {
                Name = _key,
                ArgumentTypes = new Type[]
                {
                    typeof(uint), typeof(uint)
                },
                Arguments = new object[]
                {
                    addr_, lens_
                }
            };
            var response = _sender.Invoke(request.ToBytes());
            return GeneratorHelper.UnpackResponse<byte[]>(response, _serializer);
        }

    }
}

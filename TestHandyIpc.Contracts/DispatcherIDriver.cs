/*
 * Works as a server-side pipeline step that routes a parsed request to the wrapped IDriver by its
 * method signature string. It stores the result in ctx.Output and then awaits the next step. It
 * needs ctx.Request to have been parsed by an earlier step. Each case assigns ArgumentTypes before
 * reading Arguments, using the same types the client proxy declares.
 */
using HandyIpc.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading.Tasks;

namespace TestHandyIpc.Contracts
{
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Obfuscation(Exclude = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DispatcherIDriver : IMethodDispatcher
    {
        private readonly IDriver _instance;

        public DispatcherIDriver(IDriver instance)
        {
            _instance = instance;
        }

        public async Task Dispatch(Context ctx, Func<Task> next)
        {
            var request = ctx.Request;
            if (request is null)
            {
                throw new InvalidOperationException("The Request must be parsed from Input before it can be used.");
            }
            switch (request.MethodName)
            {
                case "AddFloat(float, float)":
                    {
                        request.ArgumentTypes = new[] { typeof(float), typeof(float) };
                        var arguments = request.Arguments;
                        // These casts unbox the decoded arguments, so they throw
                        // InvalidCastException unless each value is exactly a float.
                        var res = _instance.AddFloat((float)arguments[0], (float)arguments[1]);
                        ctx.Output = Response.Value(res, typeof(float), ctx.Serializer);
                        break;
                    }
                case "WriteMemery(uint, byte[])":
                    {
                        request.ArgumentTypes = new[] { typeof(uint), typeof(byte[]) };
                        var arguments = request.Arguments;
                        _instance.WriteMemery((uint)arguments[0], (byte[])arguments[1]);
                        // A void call answers with Response.Unit, which the client proxy checks
                        // for.
                        ctx.Output = Response.Unit;
                        break;
                    }
                case "ReadMemery(uint, uint)":
                    {
                        request.ArgumentTypes = new[] { typeof(uint), typeof(uint) };
                        var arguments = request.Arguments;
                        var res = _instance.ReadMemery((uint)arguments[0], (uint)arguments[1]);
                        ctx.Output = Response.Value(res, typeof(byte[]), ctx.Serializer);
                        break;
                    }

                default:
                    {
                        // A method name that differs even in spacing from the listed signatures
                        // ends up here.
                        throw new ArgumentOutOfRangeException("No matching remote method was found.");
                    }
            }
            // next runs only after a case has set Output, because an unknown name throws before
            // reaching it.
            await next();
        }

    }
}

/*
 * Implements IDriver by forwarding each call unchanged to a wrapped instance and returning its
 * result. It adds no serialization, checks or conversion of its own.
 */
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
    public class ServerProxyIDriver : IDriver
    {
        /// <summary>
        /// Every call is delegated to this wrapped instance, so any exceptions and return values
        /// come straight from it.
        /// </summary>
        private readonly IDriver _instance;

        public ServerProxyIDriver(IDriver instance)
        {
            _instance = instance;
        }

        float IDriver.AddFloat(float x_, float y_)
        {
            return _instance.AddFloat(x_, y_);
        }

        void IDriver.WriteMemery(uint addr_, byte[] data_)
        {
            _instance.WriteMemery(addr_, data_);
        }

        byte[] IDriver.ReadMemery(uint addr_, uint lens_)
        {
            return _instance.ReadMemery(addr_, lens_);
        }

    }
}

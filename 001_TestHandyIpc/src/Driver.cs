using System;
using System.Collections.Concurrent;
using TestHandyIpc.Contracts;

namespace TestHandyIpc
{
    /// <summary>
    /// Served to other processes through IDriver; each call arrives over the named pipe and its
    /// result returns JSON-encoded.
    /// </summary>
    public class Driver : IDriver
    {
        public float AddFloat(float x, float y)
        {
            return x + y;
        }
        public byte[] ReadMemery(uint addr, uint lens)
        {
            throw new NotSupportedException();
        }

        public void WriteMemery(uint addr, byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}

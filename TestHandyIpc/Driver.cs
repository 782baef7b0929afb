/*
 * Serves IDriver requests with float addition and a sparse byte memory, where a concurrent
 * dictionary maps each address to one stored byte.
 */
using System;
using System.Collections.Concurrent;
using TestHandyIpc.Contracts;

namespace TestHandyIpc
{
    public class Driver : IDriver
    {
        private readonly ConcurrentDictionary<uint, byte> _memery = new ConcurrentDictionary<uint, byte>();

        public float AddFloat(float x, float y)
        {
            return x + y;
        }
        public byte[] ReadMemery(uint addr, uint lens)
        {
            var data = new byte[lens];
            for (uint i = 0; i < lens; i++)
            {
                // TryGetValue leaves data[i] at 0 for addresses never written, so unwritten ranges
                // read back as zeros.
                _memery.TryGetValue(addr + i, out data[i]);
            }
            return data;
        }

        public void WriteMemery(uint addr, byte[] data)
        {
            for (uint i = 0; i < data.Length; i++)
            {
                _memery[addr + i] = data[i];
            }
        }
    }
}

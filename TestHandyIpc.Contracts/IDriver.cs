/*
 * Declares the three operations that the client proxy and dispatcher carry between processes.
 */
using HandyIpc;

namespace TestHandyIpc.Contracts
{
    [IpcContract]
    public interface IDriver
    {
        float AddFloat(float x, float y);

        void WriteMemery(uint addr, byte[] data);

        byte[] ReadMemery(uint addr, uint lens);

    }
}

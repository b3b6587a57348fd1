using System.Runtime.InteropServices;
using Fenvivia;


namespace SorApi
{
    /// <summary>
    /// One query agent sends the inventory query and another step parses the task result into the
    /// connection.
    /// </summary>
    public abstract class SorApiQryAgent
    {
        public abstract int QueryInventory(AccRec accRec, SorClient sorcli);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool ParseQueryResult(BrokerConnection conn, SorTaskResult taskResult);
    }
}

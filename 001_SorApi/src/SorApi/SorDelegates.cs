using System;

namespace SorApi
{
    /// <summary>
    /// Raised for a message code the client does not handle; pkptr points at that packet and pksz
    /// gives its size.
    /// </summary>
    public delegate void OnSorUnknownMsgCodeEvent(SorClient sender, uint msgCode, IntPtr pkptr, uint pksz);
    public delegate void OnSorConnectEvent(SorClient sender, string errmsg);
    public delegate void OnSorApReadyEvent(SorClient sender);
    public delegate void OnSorTaskResultEvent(SorClient sender, SorTaskResult taskResult);
    public delegate void OnSorChgPassResultEvent(SorClient sender, string user, string result);
    public delegate void OnSorRequestAckEvent(SorClient sender, uint msgCode, string result);
    public delegate void OnSorReportEvent(SorClient sender, string result);
    public delegate void OnSorClientDeleteEvent(SorClient sender);

    /// <summary>
    /// State of the native client's connection, as CSorClient_State gives it.
    /// </summary>
    public enum SorClientState
    {
        /// <summary>
        /// The values mirror the native state numbers, so members must not be renumbered or
        /// reordered.
        /// </summary>
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        ApReady = 3,
        LinkBroken = 4,
    }
}

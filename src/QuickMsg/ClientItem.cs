/*
 * Holds a client's Handle, ClientId, ConnectTime and HeartTime, each given a default on
 * construction.
 */
using System;

namespace QuickMsg
{
    public class ClientItem
    {
        public IntPtr Handle { get; set; } = IntPtr.Zero;

        public string ClientId { get; set; } = "";

        public DateTime ConnectTime { get; set; } = DateTime.Now;

        public DateTime HeartTime { get; set; } = DateTime.Now;
    }
}

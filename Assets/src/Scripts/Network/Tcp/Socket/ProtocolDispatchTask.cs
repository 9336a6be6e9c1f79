/*
 * Holds one received command number with its payload bytes as a unit of dispatch work; Dispose
 * resets the command to 0 and drops the buffer.
 */
using System;
using Assets.Scripts.Network.Tcp.Serialize;
using UnityEngine;

namespace Assets.Scripts.Network.Tcp.Socket
{
    public class ProtocolDispatchTask
    {
        internal ProtocolDispatchTask(int command, byte[] buf)
        {
            Command = command;
            Buffer = buf;
        }

        internal void Dispose()
        {
            Command = 0;
            Buffer = null;
        }

        internal int Command { get; private set; }

        internal byte[] Buffer { get; private set; }
    }
}

/*
 * Holds the state of one socket exchange: the socket, a byte buffer sized once in the constructor,
 * a StringBuilder, and two settable counters, ReceivedTotalSize and IncomingPackageSize.
 */
using System;
using System.Text;
using System.Net.Sockets;

namespace NewControl.Utils
{
    public class CommunicationState
    {
        public Socket WorkSocket { get; set; }
        public int TemporaryBufferSize { get; private set; }
        public Byte[] TemporaryBuffer { get; private set; }
        public StringBuilder Buffer { get; private set; }
        public int ReceivedTotalSize { get; set; }
        public int IncomingPackageSize { get; set; }

        public CommunicationState(int temporaryBufferSize)
        {
            this.TemporaryBufferSize = temporaryBufferSize;
            this.TemporaryBuffer = new Byte[this.TemporaryBufferSize];
            this.Buffer = new StringBuilder();
        }
    }
}

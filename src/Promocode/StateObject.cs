/*
 * Pairs a socket with a fixed 256-byte receive buffer and a StringBuilder for accumulating decoded
 * text.
 */
using System.Net.Sockets;
using System.Text;

namespace DRARITEC.Promocode
{
    public class StateObject
    {
        public Socket workSocket;
        public const int BufferSize = 256;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
    }
}

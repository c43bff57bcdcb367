/*
 * Keeps one TCP connection to the promo server for the life of its GameObject and exchanges JSON
 * over it. Awake connects synchronously. SendCode fills in the code on the stored ClientInfo and
 * writes it as JSON followed by an <EOF> marker. Update polls the stream each frame; once bytes
 * are available, ReadSocket collects them, strips the marker, parses a ServerAnswer and raises
 * OnAnswerReceived. If connecting fails, _socketReady stays false and sends are silently dropped,
 * so callers must rely on their own timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.Promocode
{
    public class PromocodeSender : MonoBehaviour
    {
        private ServerAnswer _lastServerAnswer;
        public event Action<ServerAnswer> OnAnswerReceived;
        private event Action OnConnectionSuccess;
        private bool answerReceived;
        
        public class StateObject
        {
            public Socket workSocket;
            public const int BufferSize = 256;
            public byte[] buffer = new byte[BufferSize];
            public StringBuilder sb = new StringBuilder();
        }
        
        private TcpClient _tcpSocket;
        private NetworkStream _netStream;
        private StreamWriter _socketWriter;
        private StreamReader _socketReader;
        private bool _socketReady;
        /// <summary>
        /// Reused for every request: the device id is set once in Awake, and each SendCode
        /// overwrites the code.
        /// </summary>
        private ClientInfo _deviveInfo = new ClientInfo();

        private string NewPromocodeMessage
        {
            get
            {
                // The <EOF> suffix marks the end of the message; ReadSocket strips the same marker
                // from replies.
                var userDataString = JsonConvert.SerializeObject(_deviveInfo) + "<EOF>";
                Debug.Log("userDataString length=" + userDataString.Length);
                return userDataString;
            }
        }

        string response = string.Empty;
        
        public void ReadSocket()
        {
            if (_netStream.CanRead)
            {
                byte[] buffer = new byte[1024];
                StringBuilder sb = new StringBuilder();
                int numberOfBytesRead = 0;

                // Incoming message may be larger than the buffer size. 
                do
                {
                    numberOfBytesRead = _netStream.Read(buffer, 0, buffer.Length);
                    // Bytes are decoded as ASCII, so a reply is read as plain ASCII JSON.
                    sb.AppendFormat("{0}", Encoding.ASCII.GetString(buffer, 0, numberOfBytesRead));

                }
                while (_netStream.DataAvailable);

                Debug.Log("You received the following message : " + sb);

                // The answer is parsed only after the read loop ends, that is, once no more bytes
                // are immediately available.
                _lastServerAnswer = JsonConvert.DeserializeObject<ServerAnswer>(sb.ToString().Replace("<EOF>",string.Empty));
                if(OnAnswerReceived != null)
                {
                    OnAnswerReceived(_lastServerAnswer);
                }
            }
            else
            {
                Debug.Log("Sorry.  You cannot read from this NetworkStream.");
            }
        }

        void Update()
        {
            // Reading is driven from Update, so OnAnswerReceived runs on the main thread during a
            // frame.
            if (_socketReady && _netStream.DataAvailable)
            {
                Debug.Log("Start read socket");
                ReadSocket();
            }
        }
        
        public void SendCode(string code)
        {
            _deviveInfo.Code = code;
            WriteSocket(NewPromocodeMessage);
        }

        public void WriteSocket(string line)
        {
            try
            {
                // Without a connection from Awake, the message is dropped with no error.
                if(!_socketReady)
                    return;
                    
                _socketWriter.Write(line);
                _socketWriter.Flush();
            }
            catch (Exception e)
            {
                Debug.Log("Socket error: " + e);
            }
        }

        void Awake()
        {
            _deviveInfo.DeviceId = SystemInfo.deviceUniqueIdentifier;
            try
            {
                // IPAddress.Any with port 0 lets the operating system choose the local address and
                // port.
                var clientIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                _tcpSocket = new TcpClient(clientIpEndPoint);
                Debug.Log("Client adress=" + clientIpEndPoint.ToString());
                // Blocks Awake until the connection succeeds or throws; any exception leaves
                // _socketReady false.
                _tcpSocket.Connect(ConnectionConfig.GetEndPoint);
                _netStream = _tcpSocket.GetStream();
                _socketWriter = new StreamWriter(_netStream);
                _socketReader = new StreamReader(_netStream);
                _socketReady = true;
            }
            catch (Exception e)
            {
                Debug.Log("Socket error: " + e);
            }
        }

        void OnDestroy()
        {
            // There is nothing to close when Awake never finished connecting.
            if (!_socketReady) return;
            _socketWriter.Close();
            _socketReader.Close();
            _tcpSocket.Close();
            _socketReady = false;
        }

    }
}

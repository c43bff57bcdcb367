/*
 * Supplies the promo server endpoint by resolving a fixed host name through DNS on each access and
 * pairing its first address with a fixed port.
 */
using System.Net;
using UnityEngine;

namespace DRARITEC.Promocode
{
    public static class ConnectionConfig
    {
        private const string hostName = "promo.game.example";
        private const string Ip = "192.168.255.1";
        private const int Port = 11000;

        public static IPEndPoint GetEndPoint
        {
            get
            {
                // The lookup is synchronous and runs on whichever thread reads the property; an
                // empty address list makes the next line throw.
                var ipEntry = Dns.Resolve(hostName);
                var ipAddress = ipEntry.AddressList[0];
                Debug.Log("Server Ip=" + ipAddress);
                var endPoint = new IPEndPoint(ipAddress, Port);
                return endPoint;
            }
        }
    }
}

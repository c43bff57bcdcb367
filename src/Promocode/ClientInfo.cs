/*
 * Request body that PromocodeSender serializes to JSON: the device identifier and the entered
 * code.
 */
using System;

namespace DRARITEC.Promocode
{
    [Serializable]
    public class ClientInfo
    {
        public string DeviceId;
        public string Code;
    }
}

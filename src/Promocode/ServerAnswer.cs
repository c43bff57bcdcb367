/*
 * Reply parsed from the server: Success selects the window's branch, and Message picks the error
 * text.
 */
using System;

namespace DRARITEC.Promocode
{
    [Serializable]
    public class ServerAnswer
    {
        public bool Success;
        public string Message;
        
    }
}

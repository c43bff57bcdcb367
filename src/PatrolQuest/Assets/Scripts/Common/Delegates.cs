/*
 * Declares a delegate type for handlers that receive one bool.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public class Delegates
    {
        public delegate void BoolEventHandler(bool b);
    }
}

/*
 * Controls an effect: play it, stop it with optional clearing, and query whether it is playing.
 */
namespace DRARITEC.Unity
{
	public interface IControlableFX
	{
		bool IsPlaying { get; }
		void Play();
		void Stop( bool clear = false );
	}
}

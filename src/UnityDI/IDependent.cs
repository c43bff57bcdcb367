/*
 * Declares the single OnDispose method that dependent objects implement.
 */
namespace UnityDI
{
	public interface IDependent
	{
		void OnDispose();
	}
}

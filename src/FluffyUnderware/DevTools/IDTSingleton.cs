/*
 * Declares one hook through which an instance is handed another instance of the same interface.
 */
namespace FluffyUnderware.DevTools
{
	public interface IDTSingleton
	{
		void MergeDoubleLoaded(IDTSingleton newInstance);
	}
}

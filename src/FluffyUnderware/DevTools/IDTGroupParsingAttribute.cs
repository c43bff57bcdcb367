/*
 * Declares a single read-only string Path for group parsing attributes to expose.
 */
namespace FluffyUnderware.DevTools
{
	public interface IDTGroupParsingAttribute
    {
        string Path { get; }
    }
}

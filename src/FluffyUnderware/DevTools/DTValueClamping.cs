/*
 * Names four clamping options: None, Min, Max and Range.
 */
namespace FluffyUnderware.DevTools
{
    public enum DTValueClamping
    {
        None,
        Min,
        Max,
        Range
    }
}

/*
 * Declares the three named spaces a Curvy serialization setting can select: World, Self and
 * WorldSpline.
 */
namespace FluffyUnderware.Curvy.Utils
{
    public enum CurvySerializationSpace
    {
        World,
        Self,
        WorldSpline
    }
}

// Stand-in for Curvy (FluffyUnderware.Curvy.Generator): the generator types that the src/FluffyUnderware interfaces name.
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public class CGData
    {
    }

    public class CGDataRequestParameter
    {
    }

    public class CGModuleInputSlot
    {
    }

    public class CGModuleOutputSlot
    {
    }

    public class CGModule : MonoBehaviour
    {
    }
}

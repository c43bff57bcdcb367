using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public interface IExternalInput
    {
        bool SupportsIPE { get; }
    }

    public interface IOnRequestProcessing
    {
        /// <summary>
        /// Because of params, callers can pass any number of request parameters, including none.
        /// </summary>
        CGData[] OnSlotDataRequest(CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests);
    }

    /// <summary>
    /// A path provider must also answer slot data requests through OnSlotDataRequest.
    /// </summary>
    public interface IOnRequestPath : IOnRequestProcessing
    {
        float PathLength { get; }
        bool PathIsClosed { get; }
    }


    public enum CGColliderEnum
    {
        None,
        Mesh,
        Box,
        Sphere
    }

    public enum CGKeepAspectMode
    {
        Off,
        ScaleU,
        ScaleV,
    }

    /// <summary>
    /// Defines the reference type
    /// </summary>
    public enum CGReferenceMode
    {
       Source,
       Self
    }

    /// <summary>
    /// U/V selection
    /// </summary>
    public enum CGUVEnum
    {
        /// <summary>
        /// Explicit values 0 and 1, so the value can index a two-element U/V pair.
        /// </summary>
        U=0,
        V=1
    }
    /// <summary>
    /// Yes/No/Auto selection
    /// </summary>
    public enum CGYesNoAuto
    {
        /// <summary>
        /// Yes, do it
        /// </summary>
        Yes,
        /// <summary>
        /// No, don't do it
        /// </summary>
        No,
        /// <summary>
        /// Let the source decide
        /// </summary>
        Auto
    }

    public interface ICGResourceCollection
    {
        int Count { get; }
        Component[] ItemsArray { get; }
    }

    public interface ICGResourceLoader
    {
        Component Create(CGModule module, string context);
        void Destroy(CGModule module, UnityEngine.Component obj, string context, bool kill);
    }
}

/*
 * Keeps a mesh collider's enabled flag in step with another collider. Start resolves both
 * colliders once, if they were not assigned in the inspector, and Update then copies the reference
 * collider's enabled state onto the mesh collider every frame.
 */
using UnityEngine;

public class AlphaMeshColliderCopyColliderEnabled : MonoBehaviour
{
    // The associated alpha mesh's collider
    public Collider mReferenceCollider;

    // The alpha mesh's mesh collider
    public MeshCollider mMeshCollider;

    void Start()
    {
        // Find dependency colliders
        if (mReferenceCollider == null) mReferenceCollider = GetComponent<BoxCollider>();
        if (mReferenceCollider == null) mReferenceCollider = GetComponent<SphereCollider>();
        if (mReferenceCollider == null) mReferenceCollider = GetComponent<CapsuleCollider>();
        // Reaching this line requires a parent transform, because transform.parent is dereferenced
        // directly.
        if (mReferenceCollider == null) mReferenceCollider = transform.parent.GetComponent<BoxCollider>();
        if (mReferenceCollider == null) mReferenceCollider = transform.parent.GetComponent<SphereCollider>();
        if (mReferenceCollider == null) mReferenceCollider = transform.parent.GetComponent<CapsuleCollider>();
        if (mMeshCollider == null) mMeshCollider = GetComponent<MeshCollider>();
    }

    // Apply reference collider's enabled state
    void Update()
    {
        // Unity's overloaded bool check also treats destroyed colliders as missing, so nothing is
        // copied until both colliders exist.
        if (mReferenceCollider && mMeshCollider) mMeshCollider.enabled = mReferenceCollider.enabled;
    }
}

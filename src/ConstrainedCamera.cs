/*
 * Each LateUpdate eases this object toward the target's position plus offset, clamped per axis
 * between min and max; smoothing times frame time sets the blend fraction.
 */
using UnityEngine;

public class ConstrainedCamera : MonoBehaviour {
    public Transform target;
    public Vector3 offset;
    public Vector3 min;
    public Vector3 max;
    public float smoothing = 5.0f;

    private void LateUpdate()
    {
        Vector3 end = target.position + offset;
        end.x = Mathf.Clamp(end.x, min.x, max.x);
        end.y = Mathf.Clamp(end.y, min.y, max.y);
        end.z = Mathf.Clamp(end.z, min.z, max.z);
        transform.position = Vector3.Lerp(transform.position, end, smoothing * Time.deltaTime);
    }
}

/*
 * Keeps the camera at its starting offset from the target, eased toward that offset, while facing
 * the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject target;
    private Vector3 offset;
    private Vector3 newPos;
    [Range(0f, 1f)]
    public float smoothFollow = 0.5f;
    public float cameraDistance = 11;

    private void Start()
    {
        offset = transform.position - target.transform.position;
    }

    private void LateUpdate()
    {
        newPos = target.transform.position + offset;
        // A factor of 0.5 closes half the remaining gap each frame.
        transform.position = Vector3.Lerp(transform.position, newPos, smoothFollow);
        transform.LookAt(target.transform);
    }

    private void FixedUpdate()
    {

    }
}

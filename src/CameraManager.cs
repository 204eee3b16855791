/*
 * Keeps a camera framing every transform in Targets by easing it toward the centre of their
 * bounding box each LateUpdate. Null or destroyed entries are dropped first. Then the min and max
 * x and y give a centre plus offset, and optionally an orthographic size that fits the box plus
 * padding. The add, remove, clear and set methods edit the shared Targets list, which the next
 * LateUpdate reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraManager : MonoBehaviour
{
    [Header("Dynamic targets")]
    public List<Transform> Targets = new List<Transform>();

    [Header("Positioning")]
    public Vector3 offset = new Vector3(0f, 0f, -10f);
    [Tooltip("How long it takes the camera to catch up to the target position")]
    public float smoothTime = 0.25f;
    public float padding = 1f;

    [Header("Auto-zoom (orthographic)")]
    public bool enableAutoZoom = false;
    public float zoomSmoothTime = 0.25f;
    public float minOrthoSize = 3f;
    public float maxOrthoSize = 50f;

    private Camera _cam;
    private Vector3 _velocity;
    private float _zoomVelocity;

    private void Awake()
    {
        _cam = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        // Remove any null entries first
        Targets = Targets.Where(t => t != null).ToList();

        // With no targets, both position and zoom stay where they were.
        if (Targets.Count == 0) return;

        // Calculate bounds
        float minX = Targets[0].position.x, maxX = Targets[0].position.x;
        float minY = Targets[0].position.y, maxY = Targets[0].position.y;

        for (int i = 1; i < Targets.Count; i++)
        {
            var pos = Targets[i].position;
            if (pos.x < minX) minX = pos.x;
            if (pos.x > maxX) maxX = pos.x;
            if (pos.y < minY) minY = pos.y;
            if (pos.y > maxY) maxY = pos.y;
        }

        // midpoint + offset
        Vector3 midPoint = new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, 0f) + new Vector3(offset.x, offset.y, 0f);
        // Depth comes only from offset.z, so the targets' z values never move the camera.
        midPoint.z = offset.z; // keep camera's z-distance under our control

        // Smooth move
        transform.position = Vector3.SmoothDamp(transform.position, midPoint, ref _velocity, smoothTime);

        // Optional auto-zoom (only meaningful for orthographic cameras)
        if (enableAutoZoom && _cam.orthographic)
        {
            float width = maxX - minX;
            float height = maxY - minY;
            // Takes the larger of half-height and half-width divided by aspect. For example, width
            // 16, height 4 and aspect 2 give max(2, 4) + 1 = 5.
            float targetOrthoSize = Mathf.Max(height * 0.5f, (width * 0.5f) / _cam.aspect) + padding;
            targetOrthoSize = Mathf.Clamp(targetOrthoSize, minOrthoSize, maxOrthoSize);

            _cam.orthographicSize = Mathf.SmoothDamp(_cam.orthographicSize, targetOrthoSize, ref _zoomVelocity, zoomSmoothTime);
        }
    }

    // ---- Convenience API ---------------------------------------------------

    public void AddTarget(Transform t)
    {
        if (t == null) return;
        
        // The Contains check keeps each transform in the list at most once.
        if (!Targets.Contains(t))
            Targets.Add(t);
    }

    public void RemoveTarget(Transform t)
    {
        if (t == null) return;
        
        Targets.Remove(t);
    }

    public void ClearTargets()
    {
        Targets.Clear();
    }

    public void SetTargets(IEnumerable<Transform> targets)
    {
        // Replace the whole list; null-filtered in LateUpdate anyway
        Targets = targets?.Where(t => t != null).ToList() ?? new List<Transform>();
    }
}

using UnityEngine;

/// <summary>
/// The scene's game camera. Zoom changes its orthographic (isometric) size within limits.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UniqueCamera : SingletonComponent<UniqueCamera>
{
    [SerializeField]
    private float zoomSpeed = 5f;

    [SerializeField]
    private float minZoom = 3f;

    [SerializeField]
    private float maxZoom = 12f;

    private Camera unityCamera;

    protected override void AwakeSingleton()
    {
        this.unityCamera = GetComponent<Camera>();
    }

    /// <summary>
    /// A positive axis (scroll wheel forward) zooms in.
    /// </summary>
    public void Zoom(float axis)
    {
        this.unityCamera.orthographicSize = Mathf.Clamp(this.unityCamera.orthographicSize - axis * this.zoomSpeed, this.minZoom, this.maxZoom);
    }
}

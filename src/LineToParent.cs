/*
 * Keeps a two-point UI line drawn from this object toward a target, the parent by default, in edit
 * mode as well as play. Start ensures the renderer has exactly two points; Update recomputes them
 * in local space each frame.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[ExecuteInEditMode]
public class LineToParent : MonoBehaviour {

    public UILineRenderer lineRenderer;
    public float          selfRadius;
    public float          radius;
    public RectTransform  target;

    void Start() {
        if (target == null) target = (RectTransform)transform.parent;
        if (lineRenderer == null) lineRenderer = GetComponent<UILineRenderer>();
        if (lineRenderer.Points == null || lineRenderer.Points.Length != 2) {
            lineRenderer.Points = new Vector2[2];
        }
    }

    void Update() {
        // A target at local (10,0) with selfRadius 2 and radius 3 gives the points (2,0) and
        // (7,0).
        Vector2 p = transform.InverseTransformPoint(target.position);
        var dir = p.normalized;
        lineRenderer.Points[0] = new Vector2(0, 0) + dir * selfRadius;
        lineRenderer.Points[1] = p - dir * radius;
        
        lineRenderer.SetAllDirty();
    }
}

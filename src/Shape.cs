/*
 * Six isometric directions, and a shape container that gives rectangles, points with an optional
 * offset, face normals and gizmo drawing.
 */
using System.Collections.Generic;
using UnityEngine;

public enum IsoDirection
{
    North,
    East,
    South,
    West,
    Up,
    Down
}

public interface IShapeContainer
{
    List<Rect> rectangles { get; }
    List<Vector2> GetPoints(float offset = 0f);
    List<IsoDirection> normals { get; }
    void OnDrawGizmos(Vector2 offset, Color c);
}

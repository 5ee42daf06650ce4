using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the invisible walls of the base.
/// </summary>
public static class InterriorGenerator
{
    /// <summary>
    /// One box collider per grid line, a cell high and thickness world units thick, under parent.
    /// The colliders are added to colliders, which is created when null.
    /// </summary>
    public static void CreateLineColliders(IEnumerable<KeyValuePair<Vector2, Vector2>> lines, float thickness, GameObject parent, ref List<BoxCollider> colliders)
    {
        colliders = colliders ?? new List<BoxCollider>();
        float height = B.ABC.GridCellSize;
        foreach (var line in lines)
        {
            var from = B.ABC.ToWorld(line.Key);
            var to = B.ABC.ToWorld(line.Value);
            var go = new GameObject("LineCollider");
            go.transform.SetParent(parent.transform, false);
            go.transform.position = (from + to) / 2f + Vector3.up * (height / 2f);
            go.transform.rotation = Quaternion.LookRotation(to - from);
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(thickness, height, (to - from).magnitude + thickness);
            colliders.Add(box);
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// A window on the outside wall segment that starts at position, on the building's anchor side.
/// </summary>
[Serializable]
public struct WindowShape
{
    public Vector2Int position;
    public GridAnchor anchor;

    public WindowShape(Vector2Int position, GridAnchor anchor)
    {
        this.position = position;
        this.anchor = anchor;
    }
}

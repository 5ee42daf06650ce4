using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base on the grid: its zones in play order, and shape, whose doors join neighbouring zones.
/// </summary>
[Serializable]
public class ArcticBaseShape
{
    public List<ZoneShape> zones = new List<ZoneShape>();
    public BuildingShape shape = new BuildingShape();

    /// <summary>
    /// The bounds of all zones together.
    /// </summary>
    public Rect BaseRect
    {
        get
        {
            if (this.zones.Count == 0)
            {
                return new Rect();
            }

            var bounds = this.zones[0].shape.border.GetBounds();
            float xMin = bounds.xMin, yMin = bounds.yMin, xMax = bounds.xMax, yMax = bounds.yMax;
            foreach (var zone in this.zones)
            {
                bounds = zone.shape.border.GetBounds();
                xMin = Mathf.Min(xMin, bounds.xMin);
                yMin = Mathf.Min(yMin, bounds.yMin);
                xMax = Mathf.Max(xMax, bounds.xMax);
                yMax = Mathf.Max(yMax, bounds.yMax);
            }
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
    }
}

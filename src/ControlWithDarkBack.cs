using UnityEngine;

/// <summary>
/// Modal window with a dark background of its own behind its content.
/// </summary>
public class ControlWithDarkBack : ControlModal
{
    protected override Transform BackgroundDarkParent
    {
        get { return transform; }
    }
}

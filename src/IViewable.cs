/*
 * Display data for an object: a caption, a short and a full description, and an icon sprite.
 */
using UnityEngine;

public interface IViewable
{
    string Caption { get; }
    string Description { get; }
    string FullDescription { get; }
    Sprite Icon { get; }
}

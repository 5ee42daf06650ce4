using UnityEngine;

/// <summary>
/// Marks a wall piece of a building, so raycasts and triggers can tell walls from other objects.
/// </summary>
public class WallTile : MonoBehaviour
{
}

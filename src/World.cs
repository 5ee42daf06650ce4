using UnityEngine;

/// <summary>
/// The scene object of a generated base.
/// </summary>
public class World : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Marker a hero shows at the point it is walking to; the hero moves and shows or hides it.
/// </summary>
public class HeroDestinationMarker : MonoBehaviour
{
}

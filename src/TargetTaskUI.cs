using UnityEngine;

/// <summary>
/// Panel of the game screen that the log toggle moves together with the log.
/// </summary>
public class TargetTaskUI : MonoBehaviour
{
}

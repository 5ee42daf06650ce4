using Balance;
using UnityEngine;

/// <summary>
/// Put in a scene, replaces the game settings' world generation settings with its own (see
/// GameSettings.WorldGenerationSettings).
/// </summary>
public class WorldGenerationProxy : MonoBehaviour
{
    [SerializeField]
    private WorldGenerationSettings worldGenerationSettings;

    public WorldGenerationSettings WorldGenerationSettings
    {
        get { return this.worldGenerationSettings; }
    }
}

/*
 * Static shortcuts into the balance data. Each property walks from the singleton's GameSettings
 * down to a nested settings object on every read, so nothing is cached here.
 */
using UnityEngine;
using Balance;


public static class B
{
    public static GameSettings gameSettings { get { return SingletonComponent<GameBalanceSingletones>.Instance.GameSettings; } }
    public static WorldGenerationSettings worldGeneration { get { return gameSettings.WorldGenerationSettings; } }
    public static WorldGenerationSettings WG{ get { return worldGeneration; } }
    public static ArcticBaseConfig ABC { get { return gameSettings.WorldGenerationSettings.ArcticBaseConfig; } }
    public static ResourceSettings res { get { return gameSettings.resourcesSettings; } }

}

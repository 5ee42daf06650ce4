/*
 * Lists build platforms with explicit numbers from 0 to 17, with Unknown set apart at 1000. It
 * also exposes runtime facts: platform, store, version, build type, master-client role, battle
 * validation, device id, product name and server URLs.
 */
using UnityEngine;

public enum Platform
{
    Windows = 0,
    OSX = 1,
    iOS = 2,
    Android = 3,
    Linux = 4,
    WebGL = 5,
    WebPlayer = 6,
    WinStore = 7,
    WinPhone = 8,
    BlackBerry = 9,
    Tizen = 10,
    PSP2 = 11,
    PS3 = 12,
    PS4 = 13,
    PSM = 14,
    Xbox360 = 15,
    XboxOne = 16,
    SamsungTV = 17,
    Unknown = 1000
}

public interface IRuntimeSettings
{
    Platform Platform { get; }
    AppStore AppStore { get; }
    System.Version AppVersion { get; }
    bool IsDevelopmentBuild { get; }
    bool IsMasterClient { get; }
    bool BattleValidationEnadbled { get; }
    string DeviceId { get; }
    string ProductName { get; }
    string UpdateServerUrl { get; }
    string GameServerUrl { get; }
}

/*
 * Contracts for running a game session. IGameRegime drives play: it creates, instantiates and
 * selects characters, turns player input such as moves, tasks, repairs, outerwear and pouch
 * changes into actions, picks or removes madness, logs over the network, and controls pause and
 * time scale. IGameSessionEnvironment exposes the shared state, which is game time, progress
 * actions, squad, story, world and whether the game is multiplayer, and a holder hands that
 * environment out. ItemData and MoveData carry input arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;

public struct ItemData
{
    public string itemName;
    public bool needPutInInventory;
}

public struct MoveData
{
    public Vector3 sourcePos;
    public Vector3 mousePos;
    /// <summary>
    /// Keeps the pointer ray next to the two positions, so a receiver need not rebuild the ray
    /// itself.
    /// </summary>
    public Ray ray;
}

public interface IGameRegime
{
    RegimeConfig Config { get; }
    IEnumerable<CharacterDescription> Characters { get; }
    bool WindowPause { get; }
    bool ShowMadnessAppearance(CharacterEntity hero);
    bool IsWatingOtherPlayersForStartGame { get; }
    /// <summary>
    /// Returns an IEnumerator, so it can run as a Unity coroutine spread across several frames.
    /// </summary>
    IEnumerator CreateCharacters(IEnumerable<CharacterEntity> entities);
    Character CharacterInstantiate(CharacterDescription description, Vector3 position);
    /// <summary>
    /// withSound defaults to true, so callers that leave it out get the selection sound.
    /// </summary>
    Hero SelectCharacter(Hero selection, bool withSound = true);
    Hero GetFirstHero();
    Madness ChooseRandomMandess(CharacterEntity entity);
    EffectInstance RemoveRandomMadness(CharacterEntity context);
    void SetTargetPoint(Character character, MoveData netData);
    void StartTask(Character character, TaskData taskData);
    void RepairItem(Character character, ItemData taskData);
    void AttachOuterwear(Character character, TaskData taskData);
    void DetachOuterwear(Character character);
    void PutInPouch(Character character, ItemData itemData);
    void StopTask(Character character);
    void SetAnabiosisState(Character character);
    void ButtonPressed(Character character, bool yesButton);
    /// <summary>
    /// Takes a format string and params arguments, in the style of string.Format.
    /// </summary>
    void NetLog(string format, params object[] args);
    float AngleToHorizontal(Character character);
    void SwitchActivePause();
    void SendSaveFile();
    System.Random GetLogicRandom();
    void FinishGameLoading();
    void StopTime();
    void ContinueTime();
    void ScaleTime(float scale);
    void UpdatePauseTime(double timeInPause);
}

public interface IGameSessionEnvironment : IGameTime
{
    ProgressActions ProgressActions { get; }
    Squad squad { get; }
    IStory story { get; }
    ArcticBaseEntity world { get; }
    bool IsMultiplayer { get; }
}

public interface IGameSessionEnvironmentHolder
{
    IGameSessionEnvironment env { get; }
}

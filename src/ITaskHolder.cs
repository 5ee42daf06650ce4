/*
 * Describes an object that holds tasks: its tasks and tags, its names, room, interaction points,
 * positions, grid cell, locator and blocked flag, plus a callback for when a task completes. A
 * separate selector narrows a set of holders.
 */
using System.Collections.Generic;
using UnityEngine;
using Balance;

public interface ITaskHolder
{
    List<TaskInstance> Tasks { get; }
    IEnumerable<TaskTag> taskTags { get; }
    string name { get; }
    string labelName { get; }
    string caption { get; }
    /// <summary>
    /// IsBlocked is the only settable member here, so outside code can block or unblock a holder.
    /// </summary>
    bool IsBlocked { get; set; }
    RoomEntity room { get; }
    InteractionPoint[] points { get; }
    Vector3 InstancePos { get; }
    Vector3 ColliderPos { get; }
    bool IsTarget { get; }
    GameObject InstanceGameObject { get; }
    TaskLocator Locator { get; }
    bool IsInSameRoom(RoomEntity room);
    void OnTaskCompleted(TaskInstance instance);
    Vector2Int GridPosition { get; }
}

public interface ITaskHolderSelector
{
    IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders);
}

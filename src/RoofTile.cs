/*
 * Registers a roof tile with its room, taken from the dungeon scene data, and shows it only while
 * that room is unavailable.
 */
using UnityEngine;
using DungeonArchitect;

public class RoofTile : MonoBehaviour
{
    public RoomEntity Room { get; private set; }

	void Start()
	{
        var providertData = GetComponent<DungeonSceneProviderData>();
        Room = providertData.model as RoomEntity;
        Room.roofTiles.Add(this);
        gameObject.SetActive(!Room.IsAvailable);
    }
}

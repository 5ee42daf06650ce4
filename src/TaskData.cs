/*
 * Holds one task request with its props name, target grid cell, inventory-use flag and a start
 * time.
 */
using UnityEngine;

public struct TaskData
{
	public string taskName;

	public string propsName;

	public Vector2Int gridPosition;

	public bool useItem;

	public double invokeTime;

	public TaskData(string taskName, string propsName, Vector2Int gridPosition, bool useItemFromInventory = false)
	{
		this.taskName = taskName;
		this.propsName = propsName;
		this.gridPosition = gridPosition;
		useItem = useItemFromInventory;
		// In multiplayer with taksStartDelay above 0.02, the time is now plus the delay (10.0 +
		// 0.1 gives 10.1); otherwise it is -1.0.
		invokeTime = ((R.game.IsMultiPlayer && B.gameSettings.networkSettings.taksStartDelay > 0.02) ? (R.game.env.TimeSinceStartInSec + B.gameSettings.networkSettings.taksStartDelay) : (-1.0));
	}
}

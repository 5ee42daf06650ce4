/*
 * Keeps this player's list of multiplayer sessions, one record per room, stored as JSON in a file
 * named after the player's nickname. Init builds that path, loads the file and drops master-client
 * sessions whose save file is gone. Every later change (new session, removal, failed reconnection,
 * zone change) rewrites the whole file at once. Save and Load briefly change FullSerializer's
 * global settings and restore them afterwards.
 */
using FullInspector;
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkSessions : SingletonComponent<NetworkSessions>
{

	#region Internal class

	public class Session
	{
		public int failedReconnections;
		public string room;
		public string myCharacter;
		public int currentZone;
		public bool isMasterClient;
		public string gameSave;
		public DateTime timeCreated;
		public string[] slotOwner;
		public string[] slotOwnerNick;
		public Dictionary<string, int> characterOwner = new Dictionary<string, int> ();

		/// <summary>
		/// FirstOrDefault yields the default pair (null key, value 0) when no entry has this slot,
		/// so a miss becomes null; e.g. with {"A": 1}, slot 1 gives "A" and slot 2 gives null.
		/// </summary>
		public string GetOwningCharacter(int slot)
		{
			var character = characterOwner.FirstOrDefault (x => x.Value == slot);

			return character.Equals(default(KeyValuePair<string, int>)) ? null : character.Key;
		}

		public void AddFailedReconnection()
		{
			failedReconnections++;
		}
	}

	#endregion

	#region Private fields

	/// <summary>
	/// Live list behind Sessions; Load may replace it with a new instance, and nothing prevents two
	/// sessions for the same room.
	/// </summary>
	[FullInspector.InspectorDisabled]
	private List<Session> sessions = new List<Session> ();
	/// <summary>
	/// Set only by Init, and every mutating method saves to it, so Init must run before any of
	/// them.
	/// </summary>
	private  string fileName;

	#endregion

	public ReadOnlyCollection<Session> Sessions
	{
		get
		{
			// Wraps the list without copying it, so callers see later changes but cannot modify
			// it.
			return sessions.AsReadOnly ();
		}
	}

	#region Implementation of abstract methods

	protected override void AwakeSingleton()
	{
	}

	#endregion

	#region Public methods

	public static string GetSaveForRoom(string room)
	{
		// e.g. room "abc" gives "abc_" followed by saveFileName.
		return room + "_" + GameSessionControllersAggregator.saveFileName;
	}

	public Session FindSession(string room)
	{
		return sessions.Find (s => s.room == room);
	}

	public Session NewSession(string room, string myCharacter, int currentZone, bool isMasterClinet, DateTime timeCreated, ExitGames.Client.Photon.Hashtable roomProperties)
	{
		var session = new Session ();
		session.room = room;
		session.myCharacter = myCharacter;
		session.isMasterClient = isMasterClinet;
		session.currentZone = currentZone;
        session.timeCreated = timeCreated;
		session.gameSave = GetSaveForRoom (room);

		session.slotOwner = PhotonConnection.instance.GetSlowOwners (roomProperties);
		session.slotOwnerNick = PhotonConnection.instance.GetSlotOnwerNicks ();
        session.characterOwner = PhotonConnection.instance.GetCharacterOwner (roomProperties);
		// Appended without checking for an existing session of this room, then the whole list is
		// saved at once.
		sessions.Add (session);

		Save (fileName);

		return session;
	}

	public int GetSessionsCount()
	{
		return sessions.Count;
	}

	public Session GetSession(int i)
	{
		return sessions [i];
	}

	public void RemoveSession(string room)
	{
		// Removes every session with that room name and saves even when nothing matched.
		sessions.RemoveAll (s => s.room == room);
		Save (fileName);
	}

	public void AddFailedConnection(Session session)
	{
		if (session == null) 
		{
			LogModule<LogModuleConfigs.Global>.e ("AddFailedConnection to sesion failed. Session == NULL");
			return;
		}

		session.AddFailedReconnection();
		Save (fileName);
	}

	public void ChangeCurrentZoneIndex(Session session, int newIndex)
	{
		if (session == null) 
		{
			LogModule<LogModuleConfigs.Global>.e ("AddFailedConnection to sesion failed. Session == NULL");
			return;
		}

		session.currentZone = newIndex;
		Save (fileName);
	}

	public void RemoveNotExisted()
	{
		// Only master-client sessions are checked; one is dropped when it has no save name or no
		// file exists at its full save path.
		var removedCount = sessions.RemoveAll (s => s.isMasterClient && 
			(string.IsNullOrEmpty(s.gameSave) || 
				!new FileInfo(GameSessionControllersAggregator.GetFullSavePath(s.gameSave)).Exists));
		if (removedCount > 0)
			Save (fileName);
	}

	public void RemoveSession(Session session)
	{
		// A null session is ignored without saving.
		if (session == null)
			return;

		sessions.RemoveAll (s => s.room == session.room);
		// Only the master client's save file is deleted, and only if it exists on disk.
		if (session.isMasterClient)
		{
			var savePath = Path.Combine (Paths.privateDataPath, session.room+"_"+GameSessionControllersAggregator.saveFileName);
			if(File.Exists(savePath))
				File.Delete(savePath);
		}
		Save (fileName);
	}

	#endregion

	#region Save & Load

	/// <summary>
	/// Save specified fileName.
	/// </summary>
	public void Save(string fileName)
	{
		// The global settings captured here are restored in finally, so other FullSerializer users
		// keep their configuration even when serialization throws.
		var oldMemberSerialization = FullSerializer.fsConfig.DefaultMemberSerialization;
		var oldIgnoredTypes = FullSerializer.fsConfig.IgnoreSerializeAttributes;
		var oldSerializeEnumsAsInteger = FullSerializer.fsConfig.SerializeEnumsAsInteger;
		try
		{
			fsSerializer serializer = new fsSerializer();
			FullSerializer.fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
			FullSerializer.fsConfig.IgnoreSerializeAttributes = FullSerializer.fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof (NotSerializedAttribute));
			FullSerializer.fsConfig.SerializeEnumsAsInteger = true;
			fsData serializedData;
			// AssertSuccess turns a failed serialization into an exception, so the file is not
			// touched in that case.
			serializer.TrySerialize (sessions, out serializedData).AssertSuccess ();
			using (StreamWriter writer = File.CreateText (fileName))
			{
				FullSerializer.fsJsonPrinter.CompressedJson (serializedData, writer);
			}

		}
		finally
		{
			FullSerializer.fsConfig.DefaultMemberSerialization = oldMemberSerialization;
			FullSerializer.fsConfig.IgnoreSerializeAttributes = oldIgnoredTypes;
			FullSerializer.fsConfig.SerializeEnumsAsInteger = oldSerializeEnumsAsInteger;
		}
		LogModule<LogModuleConfigs.Global>.i ("NETWORK_SESSIONS SAVED TO " + fileName);
	}

	/// <summary>
	/// Load specified fileName.
	/// </summary>
	private void Load(string fileName)
	{
		// Clearing first means a missing file leaves an empty list.
		sessions.Clear ();
		if (!File.Exists (fileName))
		{
			return;
		}

		var oldMemberSerialization = FullSerializer.fsConfig.DefaultMemberSerialization;
		var oldIgnoredTypes = FullSerializer.fsConfig.IgnoreSerializeAttributes;
		var oldSerializeEnumsAsInteger = FullSerializer.fsConfig.SerializeEnumsAsInteger;
		fsResult result = fsResult.Fail ("Exception");
		try
		{
			FullSerializer.fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
			FullSerializer.fsConfig.IgnoreSerializeAttributes = FullSerializer.fsConfig.IgnoreSerializeAttributes.AddElementToTail (typeof (NotSerializedAttribute));
			FullSerializer.fsConfig.SerializeEnumsAsInteger = true;
			fsData serializedData;
			using (StreamReader reader = File.OpenText (fileName))
			{
				result = fsJsonParser.Parse (reader.ReadToEnd(), out serializedData);
			}
			if (result.Succeeded)
			{
				var serializer = new fsSerializer();
				result = serializer.TryDeserialize (serializedData, ref sessions);
			}
		}
		finally
		{
			FullSerializer.fsConfig.DefaultMemberSerialization = oldMemberSerialization;
			FullSerializer.fsConfig.IgnoreSerializeAttributes = oldIgnoredTypes;
			FullSerializer.fsConfig.SerializeEnumsAsInteger = oldSerializeEnumsAsInteger;
		}
		// A failed parse or deserialization, or a null result, falls back to a fresh empty list.
		if (!result.Succeeded || sessions == null)
		{
			sessions = new List<Session> ();
		}
		LogModule<LogModuleConfigs.Global>.i ("NETWORK_SESSIONS LOADED FROM " + fileName);
	}

	#endregion

	public void Init(string nickName)
	{
		// e.g. nickname "Bob" gives privateDataPath/Bob.json.
		fileName = Path.Combine (Paths.privateDataPath, nickName+".json");
		Load (fileName);
		// Pruning right after loading removes stale master-client entries and saves the result.
		RemoveNotExisted ();
	}

}

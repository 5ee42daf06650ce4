// Stand-in for PUN classic's PhotonNetwork: the "server" is this process; rooms, players, RPCs and events stay on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    enum State
    {
        Disconnected,
        Connecting,
        OnMaster,
        Joining,
        Joined,
        Disconnecting
    }

    internal static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    static readonly List<Room> rooms = new List<Room>();
    static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
    static readonly List<PhotonView> instantiated = new List<PhotonView>();
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    static readonly Dictionary<int, int> lastViewNumbers = new Dictionary<int, int>();
    static readonly List<KeyValuePair<Hashtable, Hashtable>> checkedChanges = new List<KeyValuePair<Hashtable, Hashtable>>();
    static State state;
    static bool insideLobby;
    static double nextSerialize;
    static PhotonHandler handler;
    static ServerSettings settings;

    public static event EventCallback OnEventCall;

    static PhotonNetwork()
    {
        // PUN registers the game's custom types when it starts.
        CustomTypes.Register();
        Reset();
    }

    public static bool autoJoinLobby { get; set; } = true;

    /// <summary>
    /// This is only stored here and nothing reads it, while in PUN, when it is set, the master
    /// client's scene loads are passed on to the other players.
    /// </summary>
    public static bool automaticallySyncScene { get; set; }

    /// <summary>
    /// This is only stored here and nothing reads it, while PUN keeps the connection this many
    /// seconds after the app is paused and then disconnects.
    /// </summary>
    public static float BackgroundTimeout { get; set; } = 60f;

    public static PhotonPlayer player { get; private set; }

    public static Room room { get; private set; }

    /// <summary>
    /// PUN's time is the server's clock in seconds, which the clients of a room share; this stub
    /// returns Unity's local realtimeSinceStartup instead.
    /// </summary>
    public static double time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static bool connected
    {
        get { return state != State.Disconnected && state != State.Connecting && state != State.Disconnecting; }
    }

    public static bool isMasterClient
    {
        get { return player.IsMasterClient; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.players.OrderBy(p => p.ID).ToArray(); }
    }

    public static ServerSettings PhotonServerSettings
    {
        get
        {
            if (settings == null)
                settings = Resources.Load<ServerSettings>("PhotonServerSettings") ?? ScriptableObject.CreateInstance<ServerSettings>();
            return settings;
        }
    }

    /// <summary>
    /// gameVersion is ignored here and no server is contacted, so the connect step always succeeds
    /// on the next frame and OnFailedToConnectToPhoton never comes. PUN uses the version to keep
    /// clients of different versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != State.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        state = State.Connecting;
        Defer(() =>
        {
            if (state != State.Connecting)
                return;
            state = State.OnMaster;
            insideLobby = autoJoinLobby;
            Send("OnConnectedToPhoton");
            Send(insideLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (state == State.Disconnected || state == State.Disconnecting)
            return;
        state = State.Disconnecting;
        Defer(() =>
        {
            if (room != null)
            {
                LeaveRoom();
                Send("OnLeftRoom");
            }
            state = State.Disconnected;
            insideLobby = false;
            Send("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// typedLobby is ignored here and every room goes into one shared list, while PUN puts the room
    /// into the given lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Ready("CreateRoom"))
            return false;
        var name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        var options = roomOptions ?? new RoomOptions();
        Defer(() =>
        {
            if (state != State.Joining)
                return;
            if (FindRoom(name) != null)
            {
                Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
                return;
            }
            var created = new Room(name, options);
            rooms.Add(created);
            Join(created, "OnCreatedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        if (!Ready("JoinRoom"))
            return false;
        Defer(() =>
        {
            if (state != State.Joining)
                return;
            var found = FindRoom(roomName);
            if (found == null)
                Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
            else if (!found.IsOpen)
                Fail("OnPhotonJoinRoomFailed", 32764, "Game closed");
            else if (found.Full)
                Fail("OnPhotonJoinRoomFailed", 32765, "Game full");
            else
                Join(found, null);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    // The server matches the expected properties against those a room lists in the lobby, and the room's size when given.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Ready("JoinRandomRoom"))
            return false;
        var expected = StringKeys(expectedCustomRoomProperties ?? new Hashtable());
        Defer(() =>
        {
            if (state != State.Joining)
                return;
            var found = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.Full && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && expected.All(e => Equals(r.Listed().CustomProperties[e.Key], e.Value)));
            if (found == null)
                Fail("OnPhotonRandomJoinFailed", 32760, "No match found");
            else
                Join(found, null);
        });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? rooms.Where(r => r.IsVisible).Select(r => r.Listed()).ToArray() : new RoomInfo[0];
    }

    /// <summary>
    /// Here the kicked player is simply removed on the next frame, as if it had left, while PUN
    /// sends the kick to that player's client, which then disconnects.
    /// </summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient)
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
        else if (kickPlayer == null || kickPlayer.IsLocal || kickPlayer.room != room)
            Debug.LogError("CloseConnection: No such remote player in this room: " + kickPlayer);
        else
        {
            Defer(() => RemoveRemotePlayer(kickPlayer));
            return true;
        }
        return false;
    }

    /// <summary>
    /// group is ignored here, while PUN gives it to the new views as their interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + state);
            return null;
        }
        return Instantiate(player, prefabName, position, rotation, data);
    }

    static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        GameObject prefab;
        if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
            prefabs[prefabName] = prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It must be in a Resources folder and have a PhotonView component.");
            return null;
        }
        bool active = prefab.activeSelf;
        prefab.SetActive(false);
        var go = Object.Instantiate(prefab, position, rotation);
        prefab.SetActive(active);
        foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
        {
            int number;
            lastViewNumbers.TryGetValue(owner.ID, out number);
            lastViewNumbers[owner.ID] = ++number;
            view.viewID = owner.ID * 1000 + number;
            view.ownerId = owner.ID;
            view.instantiationData = data;
            instantiated.Add(view);
        }
        go.SetActive(active);
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, time, go.GetComponent<PhotonView>()), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    // Stand-in addition, not in PUN: a remote player of the local player's room instantiates a networked object on its
    // client; it arrives here on the next frame as the network delivers it, owned by that player, with its data.
    public static void InstantiateAsRemote(PhotonPlayer remote, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        if (remote == null || remote.IsLocal || remote.room != room)
            throw new InvalidOperationException("InstantiateAsRemote needs a remote player of the local player's room.");
        var sent = (object[])PhotonPeer.Transfer(data);
        Defer(() =>
        {
            if (remote.room == room)
                Instantiate(remote, prefabName, position, rotation, sent);
        });
    }

    // Stand-in addition, not in PUN: a remote player's client sends an RPC on a view; it runs here on the next frame when
    // the target takes in the local player.
    public static void RpcAsRemote(PhotonPlayer remote, PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
    {
        if (remote == null || remote.IsLocal || remote.room != room)
            throw new InvalidOperationException("RpcAsRemote needs a remote player of the local player's room.");
        if (target == PhotonTargets.MasterClient && !isMasterClient)
            return;
        var args = (object[])PhotonPeer.Transfer(parameters ?? new object[0]);
        var info = new PhotonMessageInfo(remote, time, view);
        Defer(() =>
        {
            if (view != null && remote.room == room)
                view.ExecuteRpc(methodName, args, info);
        });
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null)
            Debug.LogError("DestroyPlayerObjects() failed, cause parameter 'targetPlayer' was null.");
        else if (!targetPlayer.IsLocal && !isMasterClient)
            Debug.LogError("DestroyPlayerObjects() failed, cause players can only destroy their own GameObjects. A Master Client can destroy anyone's.");
        else
            DestroyObjectsOf(targetPlayer.ID);
    }

    /// <summary>
    /// This only loads the scene on this machine, while PUN's version, called by the master client
    /// with automaticallySyncScene set, also makes the other players load it.
    /// </summary>
    public static AsyncOperation LoadLevelAsync(string levelName)
    {
        return SceneManager.LoadSceneAsync(levelName);
    }

    /// <summary>
    /// sendReliable is ignored here. Events for Others, or for a master client that is not the
    /// local player, reach no one, since there are no other clients. Anything the local player
    /// receives arrives on the next frame.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        var receivers = options == null ? ReceiverGroup.Others : options.Receivers;
        int sender = player.ID;
        if (receivers == ReceiverGroup.All || (receivers == ReceiverGroup.MasterClient && isMasterClient))
            Defer(() =>
            {
                if (OnEventCall != null)
                    OnEventCall(eventCode, PhotonPeer.Transfer(eventContent), sender);
            });
        return true;
    }

    // Stand-in addition, not in PUN: a test adds a remote player, with the properties it joins with, to the current room,
    // or to the named room (created when missing, with the given options, the player its master client). Players of the local player's room get
    // OnPhotonPlayerConnected.
    public static PhotonPlayer AddRemotePlayer(string nickName, string roomName = null, Hashtable properties = null, RoomOptions options = null)
    {
        var target = roomName == null ? room : FindRoom(roomName);
        if (target == null && roomName == null)
            throw new InvalidOperationException("AddRemotePlayer needs the local player in a room, or a room name.");
        if (target == null)
            rooms.Add(target = new Room(roomName, options ?? new RoomOptions()));
        var remote = new PhotonPlayer(false, target.nextActor++, nickName) { room = target };
        Merge(remote.CustomProperties, StringKeys(properties ?? new Hashtable()));
        target.players.Add(remote);
        if (target.master == null)
            target.master = remote;
        if (target == room)
            Send("OnPhotonPlayerConnected", remote);
        return remote;
    }

    // Stand-in addition, not in PUN: a test drops a remote player; its room's players get OnPhotonPlayerDisconnected,
    // then OnMasterClientSwitched when it was the master client.
    public static void RemoveRemotePlayer(PhotonPlayer remote)
    {
        if (remote == null || remote.IsLocal || remote.room == null)
            return;
        bool here = remote.room == room;
        var newMaster = Remove(remote);
        if (!here)
            return;
        DestroyObjectsOf(remote.ID);
        Send("OnPhotonPlayerDisconnected", remote);
        if (newMaster != null)
            Send("OnMasterClientSwitched", newMaster);
    }

    /// <summary>
    /// Here a targetPlayer other than the local player, and the Others target, reach no client at
    /// all, while PUN passes them through the server to those players' clients.
    /// </summary>
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed.");
            return;
        }
        var args = parameters ?? new object[0];
        var info = new PhotonMessageInfo(player, time, view);
        if (targetPlayer != null)
        {
            if (targetPlayer == player)
                view.ExecuteRpc(methodName, args, info);
        }
        else if (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient))
            view.ExecuteRpc(methodName, args, info);
        else if (target == PhotonTargets.AllViaServer)
            Defer(() =>
            {
                if (view != null)
                    view.ExecuteRpc(methodName, (object[])PhotonPeer.Transfer(args), info);
            });
    }

    internal static void SetProperties(Hashtable target, Hashtable propertiesToSet, Hashtable expectedValues, Action<Hashtable> changed)
    {
        if (propertiesToSet == null)
            return;
        var set = StringKeys(propertiesToSet);
        var expected = expectedValues == null ? null : StringKeys(expectedValues);
        if (expected == null || expected.Count == 0)
        {
            Merge(target, set);
            changed(set);
            return;
        }
        // The server takes operations in the order they were sent: the check sees the changes sent before this one
        // (applied here at once, or still on their way when checked too), not those sent after it.
        var server = new Hashtable();
        Merge(server, target);
        foreach (var earlier in checkedChanges.Where(c => c.Key == target))
            Merge(server, earlier.Value);
        bool applies = expected.All(e => Equals(server[e.Key], e.Value));
        var change = new KeyValuePair<Hashtable, Hashtable>(target, set);
        if (applies)
            checkedChanges.Add(change);
        Defer(() =>
        {
            if (!applies)
            {
                Debug.LogWarning("SetCustomProperties not applied: a property no longer has its expected value.");
                return;
            }
            checkedChanges.Remove(change);
            Merge(target, set);
            changed(set);
        });
    }

    internal static Hashtable StringKeys(Hashtable properties)
    {
        var copy = new Hashtable();
        foreach (var pair in properties.Where(p => p.Key is string))
            copy[pair.Key] = pair.Value;
        return copy;
    }

    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (var pair in changes)
        {
            if (pair.Value == null)
                target.Remove(pair.Key);
            else
                target[pair.Key] = pair.Value;
        }
    }

    // PUN's callbacks are methods by name on every MonoBehaviour of the active GameObjects.
    internal static void Send(string method, object argument = null)
    {
        foreach (var go in Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray())
            if (go != null)
                go.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
    }

    internal static void Service()
    {
        foreach (var item in pending.Where(p => p.Key < Time.frameCount).ToArray())
        {
            pending.Remove(item);
            item.Value();
        }
        if (room != null && room.players.Count > 1 && time >= nextSerialize)
        {
            nextSerialize = time + 0.1;
            Serialize();
        }
    }

    internal static void Reset()
    {
        rooms.Clear();
        pending.Clear();
        instantiated.Clear();
        prefabs.Clear();
        lastViewNumbers.Clear();
        checkedChanges.Clear();
        state = State.Disconnected;
        insideLobby = false;
        room = null;
        handler = null;
        player = new PhotonPlayer(true, -1, "");
    }

    static void Defer(Action action)
    {
        pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        if (handler != null)
            return;
        var go = new GameObject("PhotonMono");
        go.hideFlags = HideFlags.HideInHierarchy;
        Object.DontDestroyOnLoad(go);
        handler = go.AddComponent<PhotonHandler>();
    }

    static bool Ready(string operation)
    {
        if (state != State.OnMaster)
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = State.Joining;
        return true;
    }

    static void Fail(string callback, short code, string message)
    {
        state = State.OnMaster;
        Send(callback, new object[] { code, message });
    }

    static Room FindRoom(string name)
    {
        return rooms.FirstOrDefault(r => r.Name == name);
    }

    static void Join(Room target, string firstCallback)
    {
        player.ID = target.nextActor++;
        player.room = target;
        target.players.Add(player);
        if (target.master == null)
            target.master = player;
        room = target;
        state = State.Joined;
        insideLobby = false;
        if (firstCallback != null)
            Send(firstCallback);
        Send("OnJoinedRoom");
    }

    static void LeaveRoom()
    {
        foreach (var view in instantiated.Where(v => v != null))
            Object.Destroy(view.gameObject);
        instantiated.Clear();
        Remove(player);
        room = null;
        player.ID = -1;
    }

    static PhotonPlayer Remove(PhotonPlayer leaving)
    {
        var from = leaving.room;
        from.players.Remove(leaving);
        leaving.room = null;
        if (from.players.Count == 0)
        {
            rooms.Remove(from);
            return null;
        }
        if (from.master != leaving)
            return null;
        return from.master = from.players.OrderBy(p => p.ID).First();
    }

    static void DestroyObjectsOf(int actor)
    {
        foreach (var view in instantiated.Where(v => v != null && v.ownerId == actor).ToArray())
        {
            instantiated.Remove(view);
            Object.Destroy(view.gameObject);
        }
    }

    /// <summary>
    /// The written streams are dropped here because no other client reads them, while PUN sends
    /// them to the other players. This stub also calls every enabled component that has
    /// OnPhotonSerializeView, while PUN calls only the view's observed components.
    /// </summary>
    static void Serialize()
    {
        foreach (var view in Object.FindObjectsOfType<PhotonView>().Where(v => v.isMine))
        {
            var stream = new PhotonStream(true);
            var arguments = new object[] { stream, new PhotonMessageInfo(player, time, view) };
            foreach (var behaviour in view.GetComponents<MonoBehaviour>().Where(b => b.enabled))
            {
                var method = behaviour.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
                try
                {
                    method?.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }
}

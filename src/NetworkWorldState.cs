/*
 * Builds a text snapshot of the local game world and checks it against the snapshots of the other
 * players in the room. GetWorldState turns each prop, character and inventory into one descriptive
 * string, keeps the result and returns it as compressed JSON. AddPlayerWorldState turns such JSON
 * back into a WorldState and collects it. CompareWorldStates runs the exchange as a coroutine, and
 * once enough snapshots have arrived, CompareStates logs a warning for each entry whose text
 * differs between players.
 */
using System.Text;

using FullSerializer;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class NetworkWorldState : Singleton<NetworkWorldState> 
{
    /// <summary>
    /// Snapshot from the last GetWorldState call; CompareStates takes its list lengths as the
    /// number of entries to check.
    /// </summary>
    private WorldState myWorldState;
    private StringBuilder sbStateProps;
    private StringBuilder sbStateCharacters;
    private StringBuilder sbStateInventory;
    /// <summary>
    /// Each list holds one string per prop or character in world enumeration order, so entries are
    /// compared by position across players.
    /// </summary>
    public struct WorldState 
    {
        public string nickName;
        public List<string> stateProps;
        public List<string> stateCharacters;
        public List<string> stateInventory;
    }

    /// <summary>
    /// Collected snapshots, this player's own included; CompareWorldStates resets it before each
    /// exchange.
    /// </summary>
    public List<WorldState> playersWorlds = new List<WorldState> ();

    #region Public methods

    public string GetWorldState()
    {
        var state = new WorldState ();
        state.nickName = PhotonNetwork.player.NickName;
        state.stateProps = new List<string> ();
        state.stateCharacters = new List<string> ();
        state.stateInventory = new List<string> ();
        
        sbStateProps = new StringBuilder();
        foreach (var prop in R.game.world.AllPropsAsHolders)
        {
            // A fresh builder per prop, so each string holds only that prop's name, position and
            // task names, which are appended with no separator.
            sbStateProps = new StringBuilder ("Props name ");

            sbStateProps.AppendFormat ("{0}, grid position {1}, state \n available tasks ",                                      
                prop.name,
                prop.GridPosition.ToString());
            prop.Tasks.ForEach(t => sbStateProps.Append(t.task.name));

            state.stateProps.Add (sbStateProps.ToString ());
        }

        // Each character adds one entry to stateCharacters and one to stateInventory, so both
        // lists share the same index for a character.
        foreach (var ch in R.game.world.squad.Characters)
        {
            sbStateCharacters = new StringBuilder ("\n Character name ");

            sbStateCharacters.AppendFormat ("{0}, owner {1}, grid position {2}, state {3}, \n ",
                                        ch.name,
                                        ch.Instance.NetCtrl.NickName,
                                        ch.GridPosition,
                                        ch.Instance.CurrentState);
            sbStateCharacters.Append (ch.stats.ToString ());

            sbStateCharacters.Append (" \n effects:\n");
            ch.Effects.ForEach(e=> sbStateCharacters.Append(e.effect.name));
            
            state.stateCharacters.Add (sbStateCharacters.ToString ());

            sbStateInventory = new StringBuilder ("Inventory ");
            sbStateInventory.AppendFormat ("{0}",
                                           ch.name);
            // Each readable item adds a new line of its name, a colon and its amount, such as an
            // item held 3 times ending in ":3".
            ch.Items.ReadableItems.ForEach (i => sbStateInventory.AppendFormat ("\n{0}:{1}", 
                                                                  i.item.name, 
                                                                  i.Amount));

            state.stateInventory.Add (sbStateInventory.ToString ());
        }

        // Kept so CompareStates has a reference to compare the other players against.
        myWorldState = state;

        return SerializeWorldState (state); 
    }

    public void AddPlayerWorldState(string str)
    {
        var state = DeSerializeWorldState (str);
        // Appended without checking the nickname, so each received reply adds one entry.
        playersWorlds.Add (state);
    }

    public IEnumerator CompareWorldStates()
    {
        // The wait below counts entries, so the list starts empty and this player's own snapshot
        // is added first as one of the players.
        playersWorlds = new List<WorldState> ();

        string myWorldState = GetWorldState ();
        AddPlayerWorldState (myWorldState);

        HeroNetworkController.MyCharacter.NetCtrl.RequestWorldState ();
        // Yields one frame at a time, with no time limit, until the count equals the number of
        // players in the room list.
        while (playersWorlds.Count != PhotonNetwork.playerList.Count())
        {
            yield return null;
        }

        CompareStates ();
    }

    public void CompareStates()
    {
        // i picks the same prop in every player's list; the own snapshot is in playersWorlds too
        // and always matches itself.
        for(var i=0; i< myWorldState.stateProps.Count; i++)
        {
            if (!playersWorlds.All (pw => pw.stateProps[i] == myWorldState.stateProps[i]))
            {
                sbStateProps = new StringBuilder ();
                sbStateProps.Append ("\ndiscrepancy props state\n");
                // On a mismatch every player's version is logged, nickname first, so the differing
                // ones can be spotted side by side.
                foreach (var pw in playersWorlds) {
                    sbStateProps.Append ("\n" + pw.nickName + " ");
                    sbStateProps.Append (pw.stateProps [i]);
                }
                sbStateProps.Append("\n");
                LogModule<LogModuleConfigs.Global>.w (sbStateProps.ToString ());
            }
        }

        for(var i=0; i< myWorldState.stateCharacters.Count; i++)
        {
            if (!playersWorlds.All (pw => pw.stateCharacters[i] == myWorldState.stateCharacters[i])) {
                sbStateProps = new StringBuilder ();
                sbStateProps.Append ("\ndiscrepancy character state\n");
                foreach (var pw in playersWorlds) {
                    sbStateProps.Append ("\n" + pw.nickName + " ");
                    sbStateProps.Append (pw.stateCharacters [i]);
                }
                sbStateProps.Append("\n");
                LogModule<LogModuleConfigs.Global>.w (sbStateProps.ToString ());
            }

            // Inventory is checked inside the character loop because its entries use the same
            // character index.
            if (!playersWorlds.All (pw => pw.stateInventory[i] == myWorldState.stateInventory[i])) 
            {
                sbStateInventory = new StringBuilder ();
                sbStateInventory.Append ("\ndiscrepancy inventory\n");
                foreach (var pw in playersWorlds) {
                    sbStateInventory.Append ("\n" + pw.nickName + " ");
                    sbStateInventory.Append (pw.stateInventory [i]);
                }
                sbStateInventory.Append("\n");
                LogModule<LogModuleConfigs.Global>.w (sbStateInventory.ToString ());
            }
        }
    }


    #endregion
    #region Private methods

    private string SerializeWorldState(WorldState worldState)
    {
        // The global settings are saved here and restored in finally, as in the session save code,
        // so other serializer users are unaffected.
        var oldMemberSerialization = FullSerializer.fsConfig.DefaultMemberSerialization;
        var oldIgnoredTypes = FullSerializer.fsConfig.IgnoreSerializeAttributes;
        var oldSerializeEnumsAsInteger = FullSerializer.fsConfig.SerializeEnumsAsInteger;

        string serializedSession;
        try
        {
            fsSerializer serializer = new fsSerializer();
            FullSerializer.fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            FullSerializer.fsConfig.IgnoreSerializeAttributes = FullSerializer.fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof (NotSerializedAttribute));
            FullSerializer.fsConfig.SerializeEnumsAsInteger = true;
            fsData serializedData;
            // AssertSuccess throws on failure; the finally block still restores the settings.
            serializer.TrySerialize (worldState, out serializedData).AssertSuccess ();
            serializedSession = FullSerializer.fsJsonPrinter.CompressedJson (serializedData);
        }
        finally
        {
            FullSerializer.fsConfig.DefaultMemberSerialization = oldMemberSerialization;
            FullSerializer.fsConfig.IgnoreSerializeAttributes = oldIgnoredTypes;
            FullSerializer.fsConfig.SerializeEnumsAsInteger = oldSerializeEnumsAsInteger;
        }
        return serializedSession;
    }


    private WorldState DeSerializeWorldState(string worldState)
    {
        var oldMemberSerialization = FullSerializer.fsConfig.DefaultMemberSerialization;
        var oldIgnoredTypes = FullSerializer.fsConfig.IgnoreSerializeAttributes;
        var oldSerializeEnumsAsInteger = FullSerializer.fsConfig.SerializeEnumsAsInteger;

        // Starts as a default struct whose lists are null, and is returned as TryDeserialize
        // leaves it.
        WorldState ws = new WorldState ();
        fsResult result = fsResult.Fail ("Exception");

        try
        {
            FullSerializer.fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            FullSerializer.fsConfig.IgnoreSerializeAttributes = FullSerializer.fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof (NotSerializedAttribute));
            FullSerializer.fsConfig.SerializeEnumsAsInteger = true;

            fsData serializedData = fsJsonParser.Parse (worldState);

            {
                var serializer = new fsSerializer();
                result = serializer.TryDeserialize (serializedData, ref ws);
            }
        }
        finally
        {
            FullSerializer.fsConfig.DefaultMemberSerialization = oldMemberSerialization;
            FullSerializer.fsConfig.IgnoreSerializeAttributes = oldIgnoredTypes;
            FullSerializer.fsConfig.SerializeEnumsAsInteger = oldSerializeEnumsAsInteger;
        }

        return ws;
    }
    #endregion
}

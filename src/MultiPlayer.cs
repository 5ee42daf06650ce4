/*
 * Runs the networked game regime over Photon, using player and room custom properties to
 * coordinate setup. Characters reads each character's slot from room properties. CreateCharacters
 * moves every client through flag barriers, spawns heroes in slot order, and then has the master
 * client spawn the NPCs. Per-character commands are passed to the character's NetCtrl instead of
 * being applied locally. Time calls go to the TimeController given at construction, except
 * ScaleTime, which does nothing. GetLogicRandom hands out a generator seeded from R.Seed and
 * rebuilt on a fixed period.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using UniLinq;
using UnityEngine;

public class MultiPlayer : IGameRegime
{
    private TimeController timeController;

    public MultiPlayer(TimeController timeController)
    {
        this.timeController = timeController;
    }

    public RegimeConfig Config { get { return B.worldGeneration.MultiPlayer; } }

    public bool isServer { get { return PhotonNetwork.isMasterClient; } }

    public IEnumerable<CharacterDescription> Characters {
        get
        {
            // Yields nothing when no characters were elected, whatever the room properties hold.
            if (SceneCharactersSelection.electedCharacters.Count <= 0) yield break;

			ArcticBaseConfig config = B.ABC;
			ArcticBaseEntity entity = R.game.world;

			// For each slot index from 0 to unlockedCharactersCount-1, this yields the first
			// character whose room property, keyed by its name, equals that index, so the output
			// is in slot order. A slot with no match yields nothing. For example, with 3 unlocked
			// slots and properties A=1 and B=0, the result is B, then A.
			for (int i = 0; i < B.gameSettings.unlockedCharactersCount; i++)
            {
                foreach (var character in B.ABC.characters.AllCharacters)
                {
                    if (PhotonNetwork.room.GetProperty<int>(character.name) == i)
                    {
                        yield return character;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reading this has a side effect: the first read marks the local player ready by setting RTSG.
    /// It then stays true while any player in the list has RTSG false, so polling it both signals
    /// readiness and waits for the rest.
    /// </summary>
    public bool IsWatingOtherPlayersForStartGame {
        get
        {
            if (!PhotonNetwork.player.GetProperty<bool>("RTSG"))
            {
                PhotonNetwork.player.SetProperty("RTSG", true);
            }
            return PhotonNetwork.playerList.Any(p => p.GetProperty<bool>("RTSG") == false);
        }
    }

    public bool PauseAvailable { get { return false; } }
    public bool WindowPause { get { return false; } }

    public bool ShowMadnessAppearance(CharacterEntity hero)
    {
        // False when no character is currently controlled, so only this client's own hero shows
        // the appearance.
        return InputController.CurrentCharacter && hero == InputController.CurrentCharacter.Entity;
    }

    /// <summary>
    /// Runs in phases gated by player properties. First, all players must set CSYNC. Then each
    /// client waits for the previous slot's player to set CSCRD before creating its hero. Then all
    /// players must set CRFG. After that the master spawns the NPCs, and finally entities still
    /// lacking an instance get pouches.
    /// </summary>
    public IEnumerator CreateCharacters(IEnumerable<CharacterEntity> entities)
    {
        // The stored list is later compared with the player count to detect players who left.
        PhotonConnection.instance.entities = entities.ToList();
        LogModule<LogModuleConfigs.Global>.i("CreateCharacters count {0}", PhotonConnection.instance.entities.Count);

        // wait starting position synсronisation
        PhotonNetwork.player.SetProperty<bool>("CSYNC", true);

        // Barrier: keeps looping frame by frame until every player in the list reports CSYNC.
        while (PhotonNetwork.playerList.All(p => p.GetProperty<bool>("CSYNC")) == false)
        {
            yield return null;
        }

        // WaitWhile keeps waiting while the lambda returns true. Slot 0 never waits, and neither
        // does a client whose previous-slot player is not found. For example, slot 2 waits until
        // the player whose ID is stored under "RPSPI 1" sets CSCRD.
        yield return new WaitWhile(() =>
        {
            if (mySlotId == 0) return false;
            PhotonPlayer prevPlayer = this.prevPlayer;
            if (prevPlayer != null)
            {
                return !prevPlayer.GetProperty<bool>("CSCRD");
            }
            return false;
        });
        
        GameObject prefab = Resources.Load("Hero") as GameObject;
        // The instantiation data carries the name of this client's character description.
        object[] data = new object[] { NameMyDescription };
        LogModule<LogModuleConfigs.Global>.w("CreateCharacters " + (string)data[0]);
        GameObject characterObj = PhotonNetwork.Instantiate(prefab.name, Vector3.zero, Quaternion.identity, 0, data);
        // CSCRD releases the client in the next slot, and CRFG counts toward the barrier below.
        PhotonNetwork.player.SetProperty<bool>("CSCRD", true);
        PhotonNetwork.player.SetProperty<bool>("CRFG", true);

        while (PhotonNetwork.playerList.All(p => p.GetProperty<bool>("CRFG")) == false)
        {
            yield return null;
        }

        // Only the master creates NPC network objects. It creates one per frame, for every squad
        // character with a non-empty NpcID.
        if (PhotonNetwork.isMasterClient)
        {
            var npcs = R.game.world.squad.AllCharacters.FindAll(e => e.NpcID != null && e.NpcID != string.Empty);

            foreach (var e in npcs)
            {
                yield return null;
                prefab = Resources.Load("NPC") as GameObject;
                object[] npcData = new object[] { e.NpcID };
                characterObj = PhotonNetwork.Instantiate(prefab.name, Vector3.zero, Quaternion.identity, 0, npcData);
                characterObj.GetComponent<HeroNetworkController>().CreateNPC(e.name, e.StartPos, e.NpcID);
            }
        }
        // create pouches for player lefted from room
        if (PhotonNetwork.playerList.Length < PhotonConnection.instance.entities.Count)
        {
            // Entities still without an Instance after the barrier are disconnected silently.
            // Their items go into a pouch on the first entity that has an instance, and an error
            // is logged if there is none.
            var listEntitys = entities.FindAll(e => e.Instance == null);
            foreach (var e in listEntitys)
            {
                LogModule<LogModuleConfigs.Global>.i("Create pouch for disconected character");
                e.SilentDisconect();
                CharacterEntity firstCharacter = entities.FirstOrDefault(c => c.Instance != null);
                if (firstCharacter != null)
                {
                    ItemsPoolComponent.PutInPouchAllItems(e, firstCharacter.Instance);
                }
                else 
                {
                    LogModule<LogModuleConfigs.Global>.e("Can't find any active character");
                }
            }
        }
    }

    /// <summary>
    /// Scans slots each time it is read and returns the index i whose room property "RPSPI i" holds
    /// the local player's ID. Returns -1 when no slot matches.
    /// </summary>
    int mySlotId
    {
        get
        {
            int pos = -1;
            for (int i = 0; i < B.gameSettings.unlockedCharactersCount; i++)
            {
                if (PhotonNetwork.player.ID == PhotonNetwork.room.GetProperty<int>(string.Format("{0} {1}", "RPSPI", i)))
                {
                    pos = i;
                    break;
                }
            }
            return pos;
        }
    }

    /// <summary>
    /// Name of the first character whose room property equals this client's slot, or null if none
    /// matches.
    /// </summary>
    string NameMyDescription
    {
        get {
            foreach (var character in B.ABC.characters.AllCharacters)
            {
                if (mySlotId == PhotonNetwork.room.GetProperty<int>(character.name))
                {
                    return character.name;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Player whose ID is stored under slot mySlotId-1. Null if no player in the list has that ID.
    /// </summary>
    PhotonPlayer prevPlayer
    {
        get
        {
            foreach (var player in PhotonNetwork.playerList)
            {
                if (player.ID == PhotonNetwork.room.GetProperty<int>(string.Format("{0} {1}", "RPSPI", mySlotId - 1)))
                {
                    return player;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Only the host spawns; other clients get null. The NPC prefab is network-instantiated with a
    /// new NPC id from the squad. In multiplayer, anomaly descriptions are set up through CreateNPC
    /// with an empty id. Other descriptions get a fresh entity and a local Init, with the
    /// NavMeshAgent disabled first.
    /// </summary>
    public Character CharacterInstantiate(CharacterDescription description, Vector3 position)
    {
        if (!R.game.IsHost) return null;
        GameObject prefab = Resources.Load("NPC") as GameObject;
        object[] data = new object[] { R.game.world.squad.SetIdNpc() };
        GameObject newHero = PhotonNetwork.Instantiate(prefab.name, position, Quaternion.identity, 0, data);
        Character slaveInstance = newHero.GetComponent<Character>();

        if (MainMenuScene.MultiplayerSelected && B.ABC.characters.AllAnomalies.Any(a => a == description))
        {
            slaveInstance.GetComponent<HeroNetworkController>().CreateNPC(description.name, position, string.Empty);
        }
        else
        {
            CharacterEntity entity = new CharacterEntity(description, position, Vector3.zero, R.game.world);
            slaveInstance.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
            slaveInstance.Init(entity, true);
        }

        return slaveInstance;
    }

    /// <summary>
    /// Returns the squad character whose photon view belongs to this client. When the squad has no
    /// characters, it logs each entity's instance and appearing state and returns null.
    /// </summary>
    public Hero GetFirstHero()
    {
        var heroes = R.game.world.squad.Characters;
        if (heroes.Count == 0)
        {
            UnityEngine.Debug.LogError("Can't find active characters");
            var allHeroes = new List<CharacterEntity>();
            R.game.world.squad.CopyAllCharactersEntities(allHeroes);
            foreach (var hero in allHeroes)
            {
                UnityEngine.Debug.LogError(string.Concat(hero.name, " ", hero.Instance == null ? "no instance" : "has instance", " appering ", hero.Appearing));
            }
            return null;
        }
		Hero _active = (Hero)(heroes.FirstOrDefault(hero => hero.Instance.NetCtrl.photonView.isMine).Instance);

		return _active;
    }

	/// <summary>
	/// The selection argument is ignored; this client's own hero is always selected, without sound.
	/// </summary>
	public Hero SelectCharacter(Hero selection, bool withSound = true)
	{
		Hero active = HeroNetworkController.MyCharacter;
        CharacterMoveController.SceneInstance.SelectCharacter(active, false);
        return active;
	}

    /// <summary>
    /// From here through ButtonPressed, each command is handed to the character's NetCtrl instead
    /// of changing the character directly.
    /// </summary>
    public void SetTargetPoint(Character character, MoveData netData)
    {
        character.NetCtrl.SetTargetPoint(netData);
    }

    public void StartTask(Character character, TaskData taskData)
    {
        character.NetCtrl.StartTask(taskData);
    }

    public void RepairItem(Character character, ItemData netData)
    {
        character.NetCtrl.RepairItem(netData);
    }

    public void AttachOuterwear(Character character, TaskData taskData)
    {
        character.NetCtrl.AttachOuterwear(taskData);
    }

    public void DetachOuterwear(Character character)
    {
        character.NetCtrl.DetachOuterwear();
    }

    public void PutInPouch(Character character, ItemData itemData)
    {
        character.NetCtrl.PutInPouch(itemData);
    }

    public void StopTask(Character character)
    {
        character.NetCtrl.StopTask();
    }

    public void SetAnabiosisState(Character character)
    {
        character.NetCtrl.SetAnabiosisState();
    }

    public void ButtonPressed(Character character, bool yesButton)
    {
        character.NetCtrl.ButtonPressed(yesButton);
    }

	public void NetLog(string format, params object[] args)
	{
		NetworkLog.NetLog(format, args);
	}

	/// <summary>
	/// For the local player, the angle comes from the character and mouse positions projected onto
	/// the XZ plane. It is published to NetCtrl only when the game is running, the inventory is
	/// closed, and the hero follows the mouse and is not busy. Remote characters return the last
	/// published value.
	/// </summary>
	public float AngleToHorizontal(Character character)
    {
		if (character.IsLocalPlayer)
		{
			Vector3 mouse3 = InputController.MouseWorldPosByObjects;
			Vector2 character2, mouse2;
			float result;
			character2 = new Vector2(character.transform.position.x, character.transform.position.z);
			mouse2 = new Vector2(mouse3.x, mouse3.z);

            result = -MathfExt.AngleLineToHorizontal(character2, mouse2);

            Hero _hero = (Hero)character;
            bool characterRotates = !_hero.ShouldFollowMouse || _hero.IsBusy;
            if (!(InputController.IsGameStopped || InputController.IsInventoryOpen || characterRotates))
			{
				character.NetCtrl.publicAngleToHorizontal = result;
			}
			return result;
		}
		else return character.NetCtrl.publicAngleToHorizontal;
	}

	public void SwitchActivePause()
	{
        InputController.CurrentCharacter.NetCtrl.SwitchActivePause();
	}

    public Madness ChooseRandomMandess(CharacterEntity context)
    {
        // Only sends a request through the network controller and returns null, so the caller gets
        // no madness here. RemoveRandomMadness below works the same way.
        context.Instance.GetComponent<HeroNetworkController>().RequestMadness();
        return null;
    }

    public EffectInstance RemoveRandomMadness(CharacterEntity context)
    {
        context.Instance.GetComponent<HeroNetworkController>().RequestRemoveMadness();
        return null;
    }

    /// <summary>
    /// Cached generator and the session time at which it is next rebuilt.
    /// </summary>
    System.Random multiplayerRandom;
    double multiplayerRandomSyncTime;

    public System.Random GetLogicRandom()
    {
        if (B.gameSettings.networkSettings.enabledMultiplayerRegimeRandom == true)
        {
            // Rebuilt on first use, or once session time passes the stored sync time.
            if (multiplayerRandom == null || R.game.env.TimeSinceStartInSec > multiplayerRandomSyncTime)
            {
                multiplayerRandom = new StateRandom((int)R.Seed, "Multiplayer Logic Periodic random R.Seed");
                var period = B.gameSettings.networkSettings.multiplayerRegimeRandomSyncInterval;
                // The next sync time is aligned to the period grid. For example, with period 10,
                // old time 20 and now 34: 34 + 10 - (14 % 10) = 40. On the first build the old
                // time is 0, which gives the next multiple of the period.
                multiplayerRandomSyncTime = R.game.env.TimeSinceStartInSec + period - (R.game.env.TimeSinceStartInSec - multiplayerRandomSyncTime) % period;
            }
            return multiplayerRandom;
        }
        else
        {
            // When the periodic mode is off, every call returns a new generator seeded from
            // R.Seed, so each caller starts at the same sequence.
            return new StateRandom((int)R.Seed, "Multiplayer Logic random R.Seed");
        }
    }

    public void SendSaveFile()
    {
        PhotonConnection.instance.SendRoomSave();
    }

    public void FinishGameLoading()
    {
        // Network logging is turned on before the connection is told loading finished, and only
        // then does state sync start on this client's hero.
        NetworkLog.Enabled = true;
        PhotonConnection.instance.FinishGameLoading();
        HeroNetworkController.MyCharacter.GetComponent<HeroNetworkController>().StartStateSyncronization();
    }

    public void StopTime()
    {
        timeController.Stop();
    }

    public void ContinueTime()
    {
        timeController.Continue();
    }

    /// <summary>
    /// Time scaling is not applied in this regime.
    /// </summary>
    public void ScaleTime(float scale)
    {
    }

    public void UpdatePauseTime(double timeInPause)
    {
        timeController.UpdatePauseTime(timeInPause);
    }

}

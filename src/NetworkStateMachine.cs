/*
 * A per-slot network view for character selection. NetworkCharacterSelector holds the slot's
 * Photon player, invited player ID and character, and shows the network labels and buttons. It
 * drives a NetworkSelectPlayerController: UpdateSlotState switches state by key, and
 * UpdateSlotCharacter stores the character and re-runs the current state's Update. Init must run
 * before either, since it creates the controller.
 */
using Balance;
using Photon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain holder for a slot's player, player ID and state key.
/// </summary>
public class SlotInfo {
    public PhotonPlayer player;
    public string playerID;
    public string state;
}

public class NetworkCharacterSelector : PunBehaviour {
    public PhotonPlayer player;

    public TranslateText networkStatus;

    public TranslateText networkName;
    public Text playerID;
    public Text host;

    public Button readyButton;
    public Button removeButton;
    public Button kickButton;
    public Button inviteButton;

    public GameObject statusPanel;
    public Color readyColor;
    public Color selectColor;
    public Color emptyColor;

    [HideInInspector]
    public string playerInfoID;
    [HideInInspector]
    public string currentCharacter;

    private Network.Statemachine.NetworkSelectPlayerController stateContr;
    public Network.Statemachine.NetworkSelectPlayerController StateController {
        get { return stateContr; }
    }

    private CharacterSelectionSlot slot;
    public CharacterSelectionSlot Slot {
        get { return slot; }
    }

    private Network.Statemachine.MenuSelectionState initState;
    public bool IsHost {
        get {
            if (player == null) {
                return false;
            }
            return player.IsMasterClient;
        }
    }
    /// <summary>
    /// An ID that is null, empty or "0" counts as free; the empty states write "0".
    /// </summary>
    public bool Occupied {
        get { return !string.IsNullOrEmpty(playerInfoID) && playerInfoID != "0"; }
    }

    public void Init(CharacterSelectionSlot slot, bool privateGame) {
        this.slot = slot;
        // initState picks the empty state for public games and the invitable state for private
        // ones, and the controller below starts from it.
        initState = !privateGame ? SceneCharactersSelection.mapSelectionState["EMT"] : SceneCharactersSelection.mapSelectionState["CBI"];
        gameObject.SetActive(true);
        statusPanel.SetActive(true);
        slot.selectButton.gameObject.SetActive(false);
        slot.characterName.gameObject.SetActive(false);
        playerID.gameObject.SetActive(true);
        networkStatus.gameObject.SetActive(true);
        networkName.gameObject.SetActive(true);
        // The controller's constructor already enters initState, so the widgets above are shown
        // before the first state sets them.
        stateContr = new Network.Statemachine.NetworkSelectPlayerController(this, initState);
        kickButton.onClick.AddListener(Kick);
        inviteButton.onClick.AddListener(OpenInviteList);
    }
    public void OpenInviteList() {
        slot.sceneSelection.OpenInviteList(slot.index);
    }
    public void Disable() {
        Reset();
        gameObject.SetActive(false);
        host.gameObject.SetActive(false);
        playerID.gameObject.SetActive(false);
        networkStatus.gameObject.SetActive(false);
        networkName.gameObject.SetActive(false);
        statusPanel.SetActive(false);
    }

    /// <summary>
    /// Without a Photon player the slot holds only an invited ID, so kicking resets it through room
    /// properties. The ID key gets "0", and the state key gets the initial key Init would choose
    /// for a public or private game. Keys are the prefix, a space and the slot index, so slot 2
    /// gives "RPSI 2". With a player, its connection is closed instead.
    /// </summary>
    private void Kick() {
        if (player == null) {
            if (playerInfoID != null) {
                ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
                hash.Add(string.Format("{0} {1}", "RPSI", slot.index.ToString()), "0");
                hash.Add(string.Format("{0} {1}", "RPSS", slot.index.ToString()), !PhotonConnection.instance.isPrivateGame ? "EMT" : "CBI");
                PhotonNetwork.room.SetCustomProperties(hash);
                LogModule<LogModuleConfigs.Global>.i("Player {0} was not in slot, but was kicked", playerInfoID);
            }
            return;
        }
        PhotonNetwork.CloseConnection(player);
        LogModule<LogModuleConfigs.Global>.i("Player was kicked. SDK ID: {0}, Photon ID : {1}", PhotonUtils.GetProperty<string>(player, "SMID"), player.ID);
    }

    /// <summary>
    /// Clears the player and hides the three slot buttons, leaving the state and playerInfoID
    /// unchanged.
    /// </summary>
    public void Reset() {
        player = null;
        readyButton.gameObject.SetActive(false);
        removeButton.gameObject.SetActive(false);
        kickButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// state must be a key present in SceneCharactersSelection.mapSelectionState.
    /// </summary>
    public void UpdateSlotState(string state) {
        stateContr.SetState(SceneCharactersSelection.mapSelectionState[state]);
    }

    public void UpdateSlotCharacter(string character) {
        currentCharacter = character;
        stateContr.UpdateState();
    }

    /// <summary>
    /// Neither overload triggers a state change or a refresh; each only stores the value that later
    /// states read.
    /// </summary>
    public void UpdateSlotOwner(PhotonPlayer player) {
        this.player = player;
    }

    public void UpdateSlotOwner(string player) {
        playerInfoID = player;
    }
}

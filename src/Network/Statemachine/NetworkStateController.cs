/*
 * A per-slot state machine for the network character selection screen.
 * NetworkSelectPlayerController holds the current MenuSelectionState. On each transition it calls
 * the old state's ExitAction and then the new state's EnterAction, both on the shared
 * NetworkCharacterSelector context, and UpdateState forwards to the current state's Update. Each
 * concrete state sets up the same context widgets (top label, ready/remove/kick buttons, name
 * caption) through the base-class helpers. States that know a character load its description from
 * the room properties.
 */
using Balance;
using Photon;
using UnityEngine;
using UnityEngine.UI;

namespace Network.Statemachine {
    public class StatusLabel {
        public const string CHOOSE_CHARACTER	= "Coop_PlayerState_ChooseCharacter";
        public const string READY 				= "Coop_PlayerState_ReadyToPlay";
        public const string INVITED 			= "Coop_PlayerState_Invited";
        public const string EMPTY 				= "Coop_PlayerState_Empty";
    }
    public abstract class MenuSelectionState {
        /// <summary>
        /// The number of player ID characters OpenTopLabel shows before it truncates the ID and
        /// appends an ellipsis.
        /// </summary>
        public const int playerIDLength = 20;
        public abstract void EnterAction(NetworkCharacterSelector context);
        public abstract void Update(NetworkCharacterSelector context);
        public abstract void ExitAction(NetworkCharacterSelector context);

        /// <summary>
        /// The host marker appears only when enablehost is set and the slot's player is the master
        /// client. A null ID or status leaves the previous text, key and colour in place. Example:
        /// a 25-character ID shows as its first 20 characters plus "..."; a 20-character ID shows
        /// unchanged.
        /// </summary>
        protected virtual void OpenTopLabel(NetworkCharacterSelector context, bool enablehost, bool enableID, bool enableStatus, Color statusColor, string ID = null, string status = null) {
            context.host.gameObject.SetActive(enablehost && context.IsHost);
            context.playerID.gameObject.SetActive(enableID);
            if (ID != null) {
                context.playerID.text = ID.Length <= playerIDLength ? ID : string.Format("{0}...", ID.Substring(0, playerIDLength));
            }
            context.networkStatus.gameObject.SetActive(enableStatus);
            if (status != null) {
                context.networkStatus.LocalizationKey = status;
                context.networkStatus.GetComponent<Text>().color = statusColor;
            }
        }

        protected virtual void OpenButtons(NetworkCharacterSelector context, bool ready, bool remove, bool kick) {
            context.readyButton.gameObject.SetActive(ready);
            context.removeButton.gameObject.SetActive(remove);
            context.kickButton.gameObject.SetActive(kick);
        }

        protected void FillDescriptions(NetworkCharacterSelector context) {
            // Takes the first character whose room property, keyed by the character's name, equals
            // this slot's index. If no character matches, description stays null and is still
            // passed on.
            CharacterDescription description = null;
            foreach (CharacterDescription d in B.ABC.characters.AllCharacters) {
                if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, d.name) == context.Slot.index) {
                    description = d;
                    break;
                }
            }
            // The description, possibly null, goes to the scene's icon lookup and the slot's elect
            // callback. In continue mode the character button's click is also fired, and only the
            // local player's slot elects its icon.
            var personageIcon = GameObject.FindObjectOfType<SceneCharactersSelection>().PersonageIcon(description);
            context.Slot.electAction(description, context.Slot);
            if (PhotonConnection.instance.IsContinueRegimeSelected) {
                context.Slot.characterButton.onClick.Invoke();
            }
            if (context.player != null && context.player.IsLocal && personageIcon != null) {
                personageIcon.Elect();
            }
        }
    }

    public class NetworkSelectPlayerController {
        public MenuSelectionState currentState;

        private NetworkCharacterSelector context;

        /// <summary>
        /// currentState is set before SetState because SetState first calls ExitAction on the
        /// current state. The initial state therefore gets one ExitAction immediately followed by
        /// its EnterAction.
        /// </summary>
        public NetworkSelectPlayerController(NetworkCharacterSelector context, MenuSelectionState initState) {
            this.context = context;
            context.networkStatus.gameObject.SetActive(true);
            context.playerID.gameObject.SetActive(true);
            context.host.gameObject.SetActive(context.IsHost);
            currentState = initState;
            SetState(currentState);
        }
        /// <summary>
        /// The old state cleans up first (for example, CanBeInvitedState hides the invite button),
        /// then the new state sets the widgets. The second log line reports the context as the new
        /// state left it.
        /// </summary>
        public void SetState(MenuSelectionState state) {
            currentState.ExitAction(context);
            currentState = state;
            LogModule<LogModuleConfigs.Global>.i("Slot {0} enter state: {1}", context.Slot.index.ToString(), state.GetType().ToString());
            currentState.EnterAction(context);
            LogModule<LogModuleConfigs.Global>.i("Slot {0} Info: Photon Player: {1}, Character: {2}, SDK ID: {3}", context.Slot.index.ToString(), context.player, context.currentCharacter, context.playerInfoID);
        }

        public void UpdateState() {
            currentState.Update(context);
        }
    }
    /// <summary>
    /// An empty slot with no invite option. It shows the empty status, hides all buttons and runs
    /// the slot's icon callback if a character was set. It clears the player and sets the ID to
    /// "0", which Occupied treats as free.
    /// </summary>
    public class NonePlayerState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            OpenTopLabel(context, false, false, true, context.emptyColor, null, "Coop_PlayerState_Empty");
            OpenButtons(context, false, false, false);
            if (context.Slot.currentCharacter != null) {
                context.Slot.iconAction();
            }
            context.networkName.LocalizationKey = "Coop_Free_Slot_caption";
            context.player = null;
            context.playerInfoID = "0";
        }

        public override void ExitAction(NetworkCharacterSelector context) { }

        public override void Update(NetworkCharacterSelector context) { }
    }

    /// <summary>
    /// Same as NonePlayerState, except the master client also sees the invite button, which
    /// ExitAction hides again.
    /// </summary>
    public class CanBeInvitedState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            context.inviteButton.SetActive(PhotonNetwork.player.IsMasterClient);
            OpenTopLabel(context, false, false, true, context.emptyColor, null, "Coop_PlayerState_Empty");
            OpenButtons(context, false, false, false);
            if (context.Slot.currentCharacter != null) {
                context.Slot.iconAction();
            }
            context.networkName.LocalizationKey = "Coop_Free_Slot_caption";
            context.player = null;
            context.playerInfoID = "0";
        }
        public override void Update(NetworkCharacterSelector context) { }
        public override void ExitAction(NetworkCharacterSelector context) {
            context.inviteButton.SetActive(false);
        }
    }

    /// <summary>
    /// A slot reserved for an invited friend who has no Photon player yet. The label shows the
    /// friend name looked up from playerInfoID.
    /// </summary>
    public class WasInvitedState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            OpenTopLabel(context, true, true, true, context.selectColor, SDK.Instance.FriendName(context.playerInfoID), "Coop_PlayerState_Invited");
            // Only the master client can kick, and only when the slot is not its own and the game
            // is not in continue mode. Every other case gets no buttons.
            if (PhotonNetwork.player.IsMasterClient) {
                if (context.player == null || context.player != PhotonNetwork.player) {
                    OpenButtons(context, false, false, !PhotonConnection.instance.IsContinueRegimeSelected);
                }
                else {
                    OpenButtons(context, false, false, false);
                }
            }
            else {
                OpenButtons(context, false, false, false);
            }

        }
        /// <summary>
        /// Runs on each character update. Nothing changes until a character name arrives; after
        /// that the description and the caption key (the slot character's name plus "_caption") are
        /// refreshed.
        /// </summary>
        public override void Update(NetworkCharacterSelector context) {
            if (!string.IsNullOrEmpty(context.currentCharacter)) {   
                FillDescriptions(context);
                context.networkName.LocalizationKey = context.Slot.currentCharacter.name + "_caption";
            }
        }
        public override void ExitAction(NetworkCharacterSelector context) { }
    }

    /// <summary>
    /// The player has joined but not chosen a character. context.player must be non-null because
    /// its NickName fills the label. Kick rules match WasInvitedState.
    /// </summary>
    public class ConnectedPlayerState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            OpenTopLabel(context, true, true, true, context.selectColor, context.player.NickName, "Coop_PlayerState_ChooseCharacter");
            if (PhotonNetwork.player.IsMasterClient && context.player != PhotonNetwork.player) {
                OpenButtons(context, false, false, !PhotonConnection.instance.IsContinueRegimeSelected);
            }
            else {
                OpenButtons(context, false, false, false);
            }
            if (context.Slot.currentCharacter != null) {
                context.Slot.iconAction();
            }
            context.networkName.LocalizationKey = "Coop_Free_Slot_caption";
        }
        public override void Update(NetworkCharacterSelector context) { }
        public override void ExitAction(NetworkCharacterSelector context) { }
    }

    /// <summary>
    /// The character is chosen but the player is not ready. Only the local player's slot opens the
    /// ready and remove buttons; on other slots the buttons are left untouched. The state needs a
    /// player and a slot character.
    /// </summary>
    public class SelectingPlayerState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            OpenTopLabel(context, true, true, true, context.selectColor, context.player.NickName, "Coop_PlayerState_ChooseCharacter");
            FillDescriptions(context);
            if (context.player.IsLocal) {
                OpenButtons(context, true, true, false);
            }
            context.networkName.LocalizationKey = context.Slot.currentCharacter.name + "_caption";
        }

        public override void Update(NetworkCharacterSelector context) { }

        public override void ExitAction(NetworkCharacterSelector context) { }
    }

    /// <summary>
    /// The player is ready. The label uses readyColor, with the same kick rules as
    /// ConnectedPlayerState.
    /// </summary>
    public class ReadyToPlayState : MenuSelectionState {
        public override void EnterAction(NetworkCharacterSelector context) {
            OpenTopLabel(context, true, true, true, context.readyColor, context.player.NickName, "Coop_PlayerState_ReadyToPlay");
            if (PhotonNetwork.player.IsMasterClient && context.player != PhotonNetwork.player) {
                OpenButtons(context, false, false, !PhotonConnection.instance.IsContinueRegimeSelected);
            } else {
                OpenButtons(context, false, false, false);
            }
            FillDescriptions(context);
            context.networkName.LocalizationKey = context.Slot.currentCharacter.name + "_caption";
        }

        /// <summary>
        /// Re-runs EnterAction so that a character change made while ready refreshes the label,
        /// buttons, description and caption.
        /// </summary>
        public override void Update(NetworkCharacterSelector context) {
            EnterAction(context);
        }

        public override void ExitAction(NetworkCharacterSelector context) { }
    }
}

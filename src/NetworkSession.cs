/*
 * One row of the continue-session list. Init binds a saved session to the row: it fills the player
 * rows from the session's slot owners and wires the start button. For a non-master client it
 * disables the button and starts a coroutine that polls the Photon room list every
 * updateRepeatTime seconds. StartSession creates the room for the master and joins it otherwise.
 * The coroutine stops on disable or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NetworkSession : MonoBehaviour {

    [HideInInspector]
    public NetworkSessions.Session session;

    [SerializeField]
    private float updateRepeatTime = 1f;

    [SerializeField]
    private Image backGroundImage;

    [SerializeField]
    private Sprite activePlay;
    [SerializeField]
    private Sprite nonActivePlay;

    [SerializeField]
    private Color startGameBtnDisabledColor = Color.gray;

    [SerializeField]
    private Text EmptySlotText;

    [SerializeField]
    private GameObject[] playersUI;

    [SerializeField]
    private Text zoneText;

    [SerializeField]
    private Button startGameBtn;

    [SerializeField]
    private Image startGameImage;

    [SerializeField]
    private Button deleteGameBtn;

    /// <summary>
    /// Filled by GetPlayersUI in playersUI order, so entry i shows session slot i.
    /// </summary>
    private List<NetworkPlayerInformation> playersInformation = new List<NetworkPlayerInformation>();

    private Text startGameBtnText;
    private Color enabledButtonTextColor;
    private UniversalTooltip startGameBtnToolTip;
    private string initTooltipKey;
    private Coroutine checkRoomsRoutine;
    public void EmptySlot() {
        EmptySlotText.SetActive(true);
        foreach (NetworkPlayerInformation info in playersInformation) {
            info.characterImage.SetActive(false);
            info.nickName.SetActive(false);
        }

        startGameBtn.SetActive(false);
        deleteGameBtn.SetActive(false);
        zoneText.SetActive(false);
    }
    /// <summary>
    /// Takes the first Image and Text under each player UI object and hides them. Init reveals them
    /// only for occupied slots.
    /// </summary>
    void GetPlayersUI() {
        foreach(GameObject obj in playersUI) {
            Image charImg = obj.GetComponentInChildren<Image>();
            Text nick = obj.GetComponentInChildren<Text>();

            charImg.SetActive(false);
            nick.SetActive(false);

            playersInformation.Add(new NetworkPlayerInformation()
            {
                characterImage = charImg,
                nickName = nick
            });
        }
    }
    public void Init(NetworkSessions.Session session = null, int index = 0, UnityAction additionalStartAction = null) {
        GetPlayersUI();
        // The background shows on even indexes only: index 0 or 4 shows it, index 3 hides it.
        backGroundImage.SetActive(index == 0 || index % 2 == 0);

        if (session == null) {
            EmptySlot();
            index = gameObject.transform.GetSiblingIndex();
            return;
        }

        this.session = session;

        for (int i = 0 ; i < session.slotOwner.Length; i++) {
            // "0" marks a free slot. The nickname comes from slotOwnerNick when present, otherwise
            // from the SDK friend lookup by owner ID.
            if (session.slotOwner[i] == "0") continue;

            playersInformation[i].nickName.text = session.slotOwnerNick != null ? session.slotOwnerNick[i] : SDK.Instance.FriendName(session.slotOwner[i]);

            string charName = session.GetOwningCharacter(i);

            if (charName != null) {
                // Single throws if no character, or more than one character, has that name.
                playersInformation[i].characterImage.sprite = B.ABC.characters.AllCharacters.Single(c => c.name == charName).miniMapIcon;
            }
            playersInformation[i].nickName.SetActive(true);
            playersInformation[i].characterImage.SetActive(true);
        }
        // The polling coroutine restores this tooltip key whenever the reconnect limit is not why
        // the button is disabled.
        startGameBtnToolTip = startGameBtn.GetComponent<UniversalTooltip>();
        initTooltipKey = startGameBtnToolTip.localizationKey;
        startGameBtnToolTip.enabled = !session.isMasterClient;
        // Only non-master clients wait for the room to exist, because the master creates it in
        // StartSession. startGameBtnText, which the coroutine needs, is fetched only here.
        if (!session.isMasterClient) {
            startGameBtnText = startGameBtn.GetComponentInChildren<Text>();
            enabledButtonTextColor = startGameBtnText.color;
            startGameBtnText.color = startGameBtnDisabledColor;
            startGameBtn.interactable = false;
            checkRoomsRoutine = StartCoroutine(CheckAvailableRooms());
        } 
        // additionalStartAction is added after StartSession, so it runs after the room create or
        // join request.
        startGameBtn.onClick.AddListener(StartSession);

        if (additionalStartAction != null) startGameBtn.onClick.AddListener(additionalStartAction);

        zoneText.text = string.Format(LC.T("Coop_Window_ContinueGame_Zone"), session.currentZone);
    }

    public void StartSession() {
        if (session == null) return;
        if(session.isMasterClient) {
            PhotonConnection.instance.CreateRoom(session);
        }
        else {
            PhotonConnection.instance.JoinRoom(session);
        }
    }

    /// <summary>
    /// Removes the session from the stored sessions, then rebuilds the visible list.
    /// </summary>
    public void RemoveSession() {
        SingletonComponent<NetworkSessions>.Instance.RemoveSession(session);
        ContinueNetworkSessions.instance.UpdateSessionsList();
    }

    private void OnDisable() {
        StopCheckRooms();
    }
    private void OnDestroy() {
        StopCheckRooms();
    }

    private void StopCheckRooms() {
        if (checkRoomsRoutine != null) {
            StopCoroutine(checkRoomsRoutine);
            checkRoomsRoutine = null;
        }
    }

    /// <summary>
    /// Runs until stopped. Example: with checkFailedConnections on, maxFailedConnections 3 and 3
    /// failed reconnections, the button stays disabled and the tooltip shows the limit message.
    /// Otherwise the button is enabled exactly when a room named session.room is listed, and the
    /// tooltip shows only while the button is disabled.
    /// </summary>
    IEnumerator CheckAvailableRooms() {
        while(true) {
            RoomInfo[] roomList = PhotonNetwork.GetRoomList();
            var recoonectLimitreached = B.gameSettings.networkSettings.checkFailedConnections &&  session.failedReconnections >= B.gameSettings.networkSettings.maxFailedConnections;
            var enabledButton = roomList.Any(r => r.Name == session.room) && !recoonectLimitreached;
            startGameBtn.interactable = enabledButton;
            startGameImage.sprite = !enabledButton ? nonActivePlay : activePlay;
            startGameBtnText.color = !enabledButton ? startGameBtnDisabledColor : enabledButtonTextColor;
            startGameBtnToolTip.localizationKey = !enabledButton ? (recoonectLimitreached) ? "Coop_ConnectionError_Limit" : initTooltipKey : initTooltipKey;
            startGameBtnToolTip.enabled = !enabledButton;
            startGameBtnText.color = !enabledButton ? startGameBtnDisabledColor : enabledButtonTextColor;
            yield return new WaitForSeconds(updateRepeatTime);
        }
    }
}

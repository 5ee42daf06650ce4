/*
 * In-game chat that opens for typing through ShowAndType and sends on Return or through the send
 * button. Otherwise it pops up when messages arrive, and GamePanel closes it after a delay. The
 * static typing flag is shared by every WorldChat and marks the input as open. Incoming messages
 * are appended as colored rich text and also printed to GamePanelLog. Pointer enter and exit tell
 * InputController whether the cursor is over the chat.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WorldChat : SceneChatListener, IPointerEnterHandler, IPointerExitHandler {
	public InputField inputline;
	public GameObject inputPanel;
	[HideInInspector]
	public static bool typing = false;

	/// <summary>
	/// Set when typing opens and cleared at the end of LateUpdate, so the Return that opened the
	/// chat in this frame does not also send.
	/// </summary>
	private bool ignoreInput = false;

	public Color sendersColor = Color.black;
	public Color hostColor = Color.black;
	public Color regularTextColor = Color.black;

	private string stringEdit = string.Empty;

	/// <summary>
	/// Records the text on every edit except in an Escape frame, so OnEndEdit can put it back when
	/// Escape ends editing while typing.
	/// </summary>
	public void OnEditting() {
		if (!Input.GetKeyDown(KeyCode.Escape)) {
			stringEdit = inputline.text;
		}
	}

	public void OnEndEdit() {
		if (Input.GetKeyDown(KeyCode.Escape) && typing) {
			inputline.text = stringEdit;
		}
	}

	public override bool IsTyping {
		get { return typing; }
	}

	private void Start() {
		// Starts hidden with typing off.
		Close();
	}

	private void LateUpdate() {
		PublishChatMessage();
		ignoreInput = false;
	}

	protected override void HandleUpdateSendersMessages(string[] senders, object[] messages) {
		var hostLabel = LC.T("Coop_HostLabel");
		var strBuilder = new StringBuilder();
		strBuilder.Append(messageBox.text);
		for (int i = 0; i < senders.Length; i++) {
			var isHost = senders[i].IndexOf(hostLabel) >= 0;
			var nickname = isHost ? senders[i].Substring(hostLabel.Length) : senders[i];
			int slot = PhotonConnection.instance.GetSlot(nickname);
			var playerNickName = PhotonConnection.instance.GetNickName(nickname);
			if (isHost) {
				strBuilder.AppendFormat("<color={0}>{1}</color> <color={2}>{3}:</color>", hostColor.ToRGBHex(), hostLabel, nicknameColors[slot].ToRGBHex(), playerNickName);
			} else {
				strBuilder.AppendFormat("<color={0}>{1}:</color>", nicknameColors[slot].ToRGBHex(), playerNickName);
			}
			strBuilder.AppendFormat(" <color={0}>{1}</color>\n", regularTextColor.ToRGBHex(), messages[i].ToString());
            GamePanelLog.Print(string.Format("{0}: {1}", playerNickName, messages[i].ToString()));
        }
		messageBox.text = strBuilder.ToString();
		// The pop-up is skipped while typing so that an open input panel is not hidden.
		if (!typing) {
			ShowAndCloseChat();
		}
	}

	public void SendLocalMessage(string nickName, string message, Color colorText) {
		var strBuilder = new StringBuilder();
		strBuilder.Append(messageBox.text);
		if (colorText == Color.black) {
			colorText = sendersColor;
		}
		strBuilder.AppendFormat("<color={0}>{1}:</color> <color={2}>{3}</color>\n", sendersColor.ToRGBHex(), nickName, colorText.ToRGBHex(), message);
		messageBox.text = strBuilder.ToString();
		ShowAndCloseChat();
	}

	protected override void PublishMessage() {
		typing = false;
		inputline.ActivateInputField();

		// Empty text is not sent; it only pops the chat up for its delayed close.
		if (!PublishMessage(inputline.text)) {
			ShowAndCloseChat();
		}

		inputline.text = string.Empty;
		inputPanel.SetActive(false);
		// Unlocks GamePanel keys after a send, as Close also does.
		SceneObj<GamePanel>.SceneInstance.LockedKeys = false;
	}

	public void PublishChatMessage() {
		if (Input.GetKeyDown(KeyCode.Return) && typing && !ignoreInput) {
			PublishMessage();
		}
	}

	public void ShowAndType() {
		// A second call while already typing does nothing.
		if (typing) {
			return;
		}
		typing = true;
		ignoreInput = true;
		chatPanel.SetActive(true);
		inputPanel.SetActive(true);
		inputline.Select();
		inputline.ActivateInputField();
	}

	private void ShowAndCloseChat() {
		chatPanel.SetActive(true);
		inputPanel.SetActive(false);
		SceneObj<GamePanel>.SceneInstance.CloseChatDelay();
	}

	public override void Close(bool deleteHistory = false) {
		SceneObj<GamePanel>.SceneInstance.LockedKeys = false;
		typing = false;
		base.Close(deleteHistory);

		inputline.text = string.Empty;
		inputline.DeactivateInputField();
	}

	#region Implementation IPointerEnterHandler, IPointerExitHandler

	public void OnPointerEnter(PointerEventData eventData) {
		InputController.cursorOnGameChat = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		InputController.cursorOnGameChat = false;
	}

	#endregion
}

/*
 * Character-scene chat that appends incoming room messages as rich text, coloring each sender by
 * slot and prefixing hosts with a host label. It sends the input line on Return or through the
 * send button. Focus tracking keeps the field focused after a send so the player can keep typing,
 * and reports IsTyping while the field is in use.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SceneCharacterChat : SceneChatListener {
	public InputField inputline;
	public GameObject inputPanel;
	public Button charCounterButton;

	private bool wasPublished = false; //indicates whether the player has just sent a message
	private bool isTyping = false; //indicates whether the player writes a message (need to stop mischief thinking)
	/// <summary>
	/// Set by onEndEdit and cleared at the end of each Update, so it stays true only until the next
	/// Update finishes.
	/// </summary>
	private bool endEdit; //indicates whether the edit was ended

	public Color sendersColor = Color.black;
	public Color hostColor = Color.black;
	public Color regularTextColor = Color.black;

	public override bool IsTyping {
		get { return isTyping; }
	}

	private void Start() {
		inputline.onEndEdit.AddListener(OnEndEdit);
		charCounterButton.onClick.AddListener(() => { inputline.ActivateInputField(); });
		endEdit = true;
	}

	private void Update() {
		InputFieldFocusHandling();
		HandleInput();
		endEdit = false;
	}

	public void OnEndEdit(string message) {
		endEdit = true;
		if (inputline.text == string.Empty) {
			inputline.DeactivateInputField();
		}
	}

	protected override void HandleUpdateSendersMessages(string[] senders, object[] messages) {
		var hostLabel = LC.T("Coop_HostLabel");
		var strBuilder = new StringBuilder();
		strBuilder.Append(messageBox.text);
		for (int i = 0; i < senders.Length; i++) {
			var isHost = senders[i].IndexOf(hostLabel) >= 0;
			// A sender containing the host label has that many leading characters cut; if the
			// label were HL, sender HLbob gives nickname bob.
			var nickname = isHost ? senders[i].Substring(hostLabel.Length) : senders[i];
			// The slot indexes nicknameColors, so it must lie within that array.
			int slot = PhotonConnection.instance.GetSlot(nickname);
			var playerNickName = PhotonConnection.instance.GetNickName(nickname);
			if (isHost) {
				strBuilder.AppendFormat("<color={0}>{1}</color> <color={2}>{3}:</color>", hostColor.ToRGBHex(), hostLabel, nicknameColors[slot].ToRGBHex(), playerNickName);
			} else {
				strBuilder.AppendFormat("<color={0}>{1}:</color>", nicknameColors[slot].ToRGBHex(), playerNickName);
			}
			strBuilder.AppendFormat(" <color={0}>{1}</color>\n", regularTextColor.ToRGBHex(), messages[i].ToString());
		}
		messageBox.text = strBuilder.ToString();
	}

	public void SendLocalMessage(string nickName, string message, Color colorText) {
		var strBuilder = new StringBuilder();
		strBuilder.Append(messageBox.text);
		// Black means no color was chosen: passing Color.black prints the text in sendersColor.
		if (colorText == Color.black) {
			colorText = sendersColor;
		}
		strBuilder.AppendFormat("<color={0}>{1}:</color> <color={2}>{3}</color>\n", sendersColor.ToRGBHex(), nickName, colorText.ToRGBHex(), message);
		messageBox.text = strBuilder.ToString();
	}

	private void HandleInput() {
		if (Input.GetKeyDown(KeyCode.Return)) {
			if (inputline.text != string.Empty) {
				PublishMessage();
			} else if (!endEdit) {
				inputline.ActivateInputField();
				inputline.Select();
			}
		}
	}

	protected override void PublishMessage() {
		wasPublished = true;
		PublishMessage(inputline.text);
		inputline.text = string.Empty;
	}

	private void InputFieldFocusHandling() {
		if (inputline.isFocused) {
			isTyping = true;
		} else if (isTyping) {
			// Loss of focus is checked a frame later: right after a send the field is refocused,
			// otherwise typing ends.
			StartCoroutine(InputFieldFocus());
		}
	}

	private IEnumerator InputFieldFocus() {
		yield return new WaitForEndOfFrame();
		if (wasPublished) {
			inputline.ActivateInputField();
			inputline.Select();
			wasPublished = false;
		} else {
			isTyping = false;
		}
	}
}

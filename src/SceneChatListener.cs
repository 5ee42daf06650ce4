/*
 * Base for scene chat panels. Awake subscribes HandleUpdateSendersMessages to PhotonChat's message
 * event, clears the message box and points the send button at PublishMessage; OnDestroy
 * unsubscribes. Subclasses supply rendering and sending, while Show and Close toggle the panel and
 * can wipe history.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SceneChatListener : MonoBehaviour {
	public Text messageBox;
	public Button sendMessageButton;
	public GameObject chatPanel;
	public Color[] nicknameColors;

	public abstract bool IsTyping { get; }

	/// <summary>
	/// PhotonChat.instance must already be assigned, since the subscription dereferences it here.
	/// </summary>
	protected virtual void Awake() {
		OnStartListeningChat();
		messageBox.text = string.Empty;
		// Clearing first keeps a single PublishMessage listener on the button.
		sendMessageButton.onClick.RemoveAllListeners();
		sendMessageButton.onClick.AddListener(PublishMessage);
	}

	protected virtual void OnDestroy() {
		OnStopListeningChat();
	}

	private void OnStartListeningChat() {
		PhotonChat.instance.OnUpdateSendersMessages += HandleUpdateSendersMessages;
	}

	private void OnStopListeningChat() {
		PhotonChat.instance.OnUpdateSendersMessages -= HandleUpdateSendersMessages;
	}

	protected virtual void HandleUpdateMessages(string allMessages) {

	}

	protected virtual void HandleUpdateSendersMessages(string[] senders, object[] messages) {
	}

	protected virtual void PublishMessage() {

	}

	protected bool PublishMessage(string msg) {
		return PhotonChat.instance.PublishMessage(msg);
	}

	public virtual void Show(bool deleteHistory = false) {
		chatPanel.SetActive(true);
		if (deleteHistory) {
			messageBox.text = string.Empty;
		}
	}

	public virtual void Close(bool deleteHistory = false) {
		chatPanel.SetActive(false);
		if (deleteHistory) {
			messageBox.text = string.Empty;
		}
	}
}

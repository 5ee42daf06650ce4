/*
 * Links Photon Chat to the current Photon room. Connect creates a UDP chat client; once it reports
 * connected, the client subscribes to a channel named after the room and requests
 * messagesFromHistory past messages. Update services the client each frame, which is how callbacks
 * arrive. Received messages reach OnUpdateSendersMessages subscribers only when they belong to the
 * subscribed channel. Leaving the room unsubscribes, and a Photon disconnect also disconnects
 * chat, after which OnDisconnected clears the client.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using System;
using UnityEngine;

public class PhotonChat : Photon.PunBehaviour, IChatClientListener {
	public static PhotonChat instance;
	private ChatClient chatClient;
	/// <summary>
	/// Set from the first channel in OnSubscribed and cleared in OnUnsubscribed; it filters
	/// incoming messages and is the target of PublishMessage.
	/// </summary>
	private string selectedChanelName;
	private string messagesInChannel;
	[SerializeField]
	private int messagesFromHistory = 10;

	public event Action<string[], object[]> OnUpdateSendersMessages;

	private void Awake() {
		instance = this;
	}

	private void Update() {
		if (chatClient != null) {
			chatClient.Service();
		}
	}

	public override void OnLeftRoom() {
		Unsubscribe();
	}

	public override void OnDisconnectedFromPhoton() {
		Disconnect();
	}

	#region IChatClientListener interface implementation
	public void DebugReturn(DebugLevel level, string message) {
		LogModule<LogModuleConfigs.Global>.w("Chat debug level: {0} message: {1}", level.ToString(), message);
	}

	public void OnChatStateChange(ChatState state) {
		LogModule<LogModuleConfigs.Global>.i("Chat change state: {0}", state.ToString());
	}

	public void OnConnected() {
		LogModule<LogModuleConfigs.Global>.i("Player ID = {0} connected to Chat version {1}", chatClient.UserId, B.WG.Editor.versionCoopChat);
		// PhotonNetwork.room must be set by the time chat connects, since the channel name comes
		// from it.
		ConnectToRoomChat();
	}

	public void OnDisconnected() {
		LogModule<LogModuleConfigs.Global>.i("Chat client ID: {0} disconnected from chat", chatClient.UserId);
		// With the client null, Update stops servicing it, and Disconnect and PublishMessage take
		// their null branches.
		chatClient = null;
	}

	public void OnGetMessages(string channelName, string[] senders, object[] messages) {
		UpdateMessages(channelName, senders, messages);
	}

	public void OnPrivateMessage(string sender, object message, string channelName) {
	}

	public void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
	}

	public void OnSubscribed(string[] channels, bool[] results) {
		// ConnectToRoomChat requests only one channel, so the first name is the room channel.
		selectedChanelName = channels[0];

		LogModule<LogModuleConfigs.Global>.i("Chat client ID = {0} subscribe on channels = {1}", chatClient.UserId, string.Join(", ", channels));
	}

	public void OnUnsubscribed(string[] channels) {
		LogModule<LogModuleConfigs.Global>.i("Chat client ID = {0} unsubscribe from channels = {1}", chatClient.UserId, string.Join(", ", channels));
		selectedChanelName = null;
	}
	#endregion

	private void ConnectToRoomChat() {
		var chanelName = PhotonNetwork.room.Name;
		chatClient.Subscribe(new[] { chanelName }, messagesFromHistory);
		LogModule<LogModuleConfigs.Global>.i("Chat client ID = {0} request to subscribe to channel: {1}", chatClient.UserId, chanelName);
	}

	private void UpdateMessages(string channelName, string[] senders, object[] messages) {
		if (channelName != selectedChanelName) {
			return;
		}
		if (OnUpdateSendersMessages != null) {
			OnUpdateSendersMessages(senders, messages);
		}
	}

	public void Connect(string chatID) {
		chatClient = new ChatClient(this, ExitGames.Client.Photon.ConnectionProtocol.Udp);
		chatClient.UseBackgroundWorkerForSending = true;
		chatClient.Connect(PhotonNetwork.PhotonServerSettings.ChatAppID, B.WG.Editor.versionCoopChat, new AuthenticationValues(chatID));
		LogModule<LogModuleConfigs.Global>.i("Request to connect to chat with id: {0}", chatID);
	}

	public void Disconnect() {
		if (chatClient != null) {
			chatClient.Disconnect();
			LogModule<LogModuleConfigs.Global>.i("Request to disconnect from chat. ChatClient ID: {0}", chatClient.UserId);
		} else {
			LogModule<LogModuleConfigs.Global>.w("Request to disconnect from chat, but chat client NULL");
		}
	}

	/// <summary>
	/// Returns false only for null or empty text. With no client it logs an error and still returns
	/// true, so WorldChat does not show its pop-up.
	/// </summary>
	public bool PublishMessage(string msg) {
		if (string.IsNullOrEmpty(msg)) {
			return false;
		}
		if (chatClient == null) {
			LogModule<LogModuleConfigs.Global>.e("Try to publish message: {0}, but chatClient = NULL", msg);
		} else {
			chatClient.PublishMessage(selectedChanelName, msg);
		}
		return true;
	}

	private void Unsubscribe() {
		// There is nothing to leave until OnSubscribed has recorded a channel.
		if (selectedChanelName == null) {
			LogModule<LogModuleConfigs.Global>.i("Chat could not unsubcribe from NULL chanel");
			return;
		}
		LogModule<LogModuleConfigs.Global>.i("Request to unsubscribe from chat channel: {0}", selectedChanelName);
		if (chatClient != null) {
			chatClient.Unsubscribe(new[] { selectedChanelName });
		}
	}
}

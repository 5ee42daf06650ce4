/*
 * Holds friend data and draws one friend row with name, translated status, status color and
 * avatar. The comparers order details by their status strings, forward or reversed. The invite
 * button first runs the caller's action. It then sends an SDK invite to the current Photon room
 * and records the friend ID and an invite state in room custom properties keyed by the row's slot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendStatus {
	public const string ONLINE = "Coop_PlayerStatus_Online";
	public const string OFFLINE = "Coop_PlayerStatus_Offline";
}

public class FriendGUIDetails {
	public string friendID;
	public string name;
	public string status;
	public Texture2D avatar;

	/// <summary>
	/// Forward order puts the offline key before the online key, since the strings first differ at
	/// f versus n; the reverse comparer puts online first.
	/// </summary>
	public static IComparer SortStatusAlphabet() {
		return new SortStatusComparer();
	}

	public static IComparer SortStatusReverseAlphabet() {
		return new SortStatusReverseComparer();
	}

	public class SortStatusComparer : IComparer {
		int IComparer.Compare(object x, object y) {
			var friend1 = (FriendGUIDetails)x;
			var friend2 = (FriendGUIDetails)y;
			return string.Compare(friend1.status, friend2.status);
		}
	}

	public class SortStatusReverseComparer : IComparer {
		int IComparer.Compare(object x, object y) {
			var friend1 = (FriendGUIDetails)x;
			var friend2 = (FriendGUIDetails)y;
			return string.Compare(friend2.status, friend1.status);
		}
	}
}

public class FriendGUI : MonoBehaviour {
	[SerializeField]
	private Text friendName;
	[SerializeField]
	private TranslateText status;
	[SerializeField]
	private Button inviteButton;
	[SerializeField]
	private RawImage avatar;
	[SerializeField]
	private Color onlineColor;
	[SerializeField]
	private Color offlineColor;

	private string friendID;
	private int fromSlot;

	public void Init(FriendGUIDetails details, int fromSlot, UnityAction inviteAction) {
		this.fromSlot = fromSlot;
		friendName.text = details.name;
		status.LocalizationKey = details.status;
		// Only the exact online key gets the online color; any other status gets the offline
		// color.
		status.TargetText.color = (details.status == FriendStatus.ONLINE) ? onlineColor : offlineColor;
		friendID = details.friendID;
		avatar.texture = details.avatar;
		inviteButton.onClick.RemoveAllListeners();
		inviteButton.onClick.AddListener(inviteAction);
		inviteButton.onClick.AddListener(InviteFriend);
	}

	private void InviteFriend() {
		SDK.Instance.InviteFriend(friendID, PhotonNetwork.room.Name);
		var properties = new ExitGames.Client.Photon.Hashtable();
		properties.Add(string.Format("{0} {1}", "RPSI", fromSlot), friendID);
		properties.Add(string.Format("{0} {1}", "RPSS", fromSlot), "WI");
		PhotonNetwork.room.SetCustomProperties(properties);
		LogModule<LogModuleConfigs.Global>.i("Friend was invited. To Room: {0}, Slot: {1}, Friend ID: {2}", PhotonNetwork.room.Name, fromSlot, friendID);
	}
}

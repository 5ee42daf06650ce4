/*
 * Lists saved network sessions in a host column and a client column, each padded with empty
 * entries to at least four. When Activate shows the panel, it rebuilds both columns from the
 * NetworkSessions singleton after calling RemoveNotExisted on it. The start action handed to
 * Activate is passed to every entry's Init. ClosePanel hides the panel and leaves the Photon
 * server.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ContinueNetworkSessions : MonoBehaviour {
	[SerializeField]
	private GameObject sessionPrefab;
	[SerializeField]
	private GameObject isHostSessions;
	[SerializeField]
	private GameObject isClientSessions;
	[SerializeField]
	private GameObject continueSessionsPanel;
	[SerializeField]
	private Scrollbar hostScrollbar;
	[SerializeField]
	private Scrollbar clientScrollbar;
	public static ContinueNetworkSessions instance;
	private UnityEngine.Events.UnityAction additionalStartAction;

	private List<NetworkSession> sessionsHostUi = new List<NetworkSession>();
	private List<NetworkSession> sessionsClientUi = new List<NetworkSession>();

	private void Awake() {
		instance = this;
	}

	public void Activate(bool enable, UnityEngine.Events.UnityAction additionalStartAction) {
		continueSessionsPanel.SetActive(enable);
		if (enable) {
			// The action is stored only while the field is still null, so the first non-null
			// action passed sticks for the life of this component.
			if (this.additionalStartAction == null) {
				this.additionalStartAction = additionalStartAction;
			}
			UpdateSessionsList();
		}
	}

	public void UpdateSessionsList() {
		// Rebuilt from scratch on every call. Destroy takes effect at end of frame, so slots
		// below are counted from the lists rather than childCount.
		sessionsHostUi.ForEach(s => Destroy(s.gameObject));
		sessionsHostUi.Clear();
		sessionsClientUi.ForEach(s => Destroy(s.gameObject));
		sessionsClientUi.Clear();
		List<NetworkSessions.Session> sessions = new List<NetworkSessions.Session>();
		SingletonComponent<NetworkSessions>.Instance.RemoveNotExisted();
		SingletonComponent<NetworkSessions>.Instance.Sessions.ForEach(s => sessions.Add(s));
		// Reversed so that the last session in the singleton's list gets slot 1 of its column.
		sessions.Reverse();
		int slot;
		foreach (var session in sessions) {
			var sessionObj = Instantiate(sessionPrefab);
			if (session.isMasterClient) {
				sessionObj.SetParent(isHostSessions);
				// Slots are 1-based and counted per column, so two host sessions and one client
				// session get host slots 1 and 2 and client slot 1.
				slot = sessionsHostUi.Count + 1;
				sessionsHostUi.Add(sessionObj.GetComponent<NetworkSession>());
			} else {
				sessionObj.SetParent(isClientSessions);
				slot = sessionsClientUi.Count + 1;
				sessionsClientUi.Add(sessionObj.GetComponent<NetworkSession>());
			}
			sessionObj.GetComponent<NetworkSession>().Init(session, slot, additionalStartAction);
		}
		// добить до 4 hostSession
		var hSessions = sessionsHostUi.FindAll(s => s.session.isMasterClient);
		// With one host session, i runs from 1 to 3 and adds empty entries in slots 2, 3 and 4;
		// five host sessions add none.
		for (int i = hSessions?.Count ?? 0; i < 4; i++) {
			var sessionObj = Instantiate(sessionPrefab);
			sessionObj.SetParent(isHostSessions);
			slot = sessionsHostUi.Count + 1;
			sessionObj.GetComponent<NetworkSession>().Init(null, slot, additionalStartAction);
			sessionsHostUi.Add(sessionObj.GetComponent<NetworkSession>());
		}
		// добить до 4 clientSession
		var cSessions = sessionsClientUi.FindAll(s => !s.session.isMasterClient);
		for (int i = cSessions?.Count ?? 0; i < 4; i++) {
			var sessionObj = Instantiate(sessionPrefab);
			sessionObj.SetParent(isClientSessions);
			slot = sessionsClientUi.Count + 1;
			sessionObj.GetComponent<NetworkSession>().Init(null, slot, additionalStartAction);
			sessionsClientUi.Add(sessionObj.GetComponent<NetworkSession>());
		}
		// двигает scrollRect до начала
		hostScrollbar.value = 1f;
		clientScrollbar.value = 1f;
	}

	public void ClosePanel() {
		continueSessionsPanel.SetActive(false);
		PhotonConnection.instance.LeavePhotonServer();
	}
}

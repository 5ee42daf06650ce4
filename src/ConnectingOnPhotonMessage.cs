/*
 * Sets up a connection overlay for the given mode. Private-room and session-list modes show only a
 * translated message. Random-room mode also shows a cancel button and starts a timer that counts
 * up once per second while the component is active and enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConnectingOnPhotonMessage : MonoBehaviour {
	[SerializeField]
	Text timerText;
	[SerializeField]
	Text connectingText;
	[SerializeField]
	Image loadingAnimation;
	[SerializeField]
	Button connectionBtn;
	[SerializeField]
	Text btnText;

	private int timer;

	public void Init(ConnectingOnPhotonStatus status = ConnectingOnPhotonStatus.connectingPrivateRoom) {
		switch (status) {
		case ConnectingOnPhotonStatus.connectingPrivateRoom:
			connectingText.text = LC.T("Coop_ConnectionScreen");
			timerText.SetActive(false);
			connectionBtn.SetActive(false);
			break;
		case ConnectingOnPhotonStatus.connectingRandomRoom:
			connectingText.text = LC.T("Coop_Button_RandomGame_ConnectionWindow");
			btnText.text = LC.T("Coop_Button_RandomGame_CancelButton");
			timerText.SetActive(true);
			connectionBtn.SetActive(true);
			StartCoroutine(TimerFindRandomGame());
			break;
		case ConnectingOnPhotonStatus.openingSessinList:
			connectingText.text = LC.T("Coop_ConnectionScreen");
			timerText.SetActive(false);
			connectionBtn.SetActive(false);
			break;
		default:
			break;
		}

	}

	private IEnumerator TimerFindRandomGame() {
		// Each random-room Init restarts the count from zero.
		timer = 0;
		while (isActiveAndEnabled) {
			TimeSpan ts = TimeSpan.FromSeconds(timer);
			// Hours are dropped: 75 seconds shows 01:15, and 3675 seconds also shows 01:15.
			timerText.text = string.Format("{0}:{1}", ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
			timer++;
			yield return new WaitForSeconds(1f);
		}
	}
}

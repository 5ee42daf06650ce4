/*
 * Opens the feedback URL from the game settings, run through LC.T first.
 */
using UnityEngine;

public class LinkURL : MonoBehaviour {

    public void OpenLink() {
        Application.OpenURL(LC.T(B.gameSettings.feedbackURL));
    }

}

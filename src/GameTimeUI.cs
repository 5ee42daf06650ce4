/*
 * Shows the in-game time from the TimeController found at Start, refreshed every frame, either as
 * days with hours and minutes or as day and hour words.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTimeUI : MonoBehaviour {

    [SerializeField]
    Text time;

    TimeController timeController;

    [SerializeField]
    bool withMinutes;

    void Start() {
        timeController = FindObjectOfType<TimeController>();
    }

    void Update() {
        if (timeController != null) {
            // Days are shown one-based, so 0 days 7 hours 5 minutes reads "1d 07:05" or "1 DAY 7
            // HOUR"; nothing is drawn when no controller was found.
            var timeSpan = timeController.InGameTime;
            if (withMinutes) {
                time.text = string.Format("{0}d {1:00}:{2:00}", timeSpan.Days + 1, timeSpan.Hours, timeSpan.Minutes);
            } else {
                time.text = string.Format("{0} DAY {1} HOUR", timeSpan.Days + 1, timeSpan.Hours);
            }
        }
    }
}

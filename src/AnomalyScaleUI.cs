using UnityEngine;
using UnityEngine.UI;

public class AnomalyScaleUI : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Nothing is written while no zone is current, so the last text stays.
		if (R.game.world.CurrentZone == null)
		{
			return;
		}
		var textDamage = gameObject.GetComponent<Text>();
		textDamage.text = "Zone Anomality: " + R.game.world.CurrentZone.Anomaly.Value + "%";
	}
}

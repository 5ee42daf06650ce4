/*
 * Scrolls localized credits upward at speed units per second and destroys itself once the text has
 * passed the scroll area's height plus its own, or on any mouse release or Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsUI : MonoBehaviour
{
	[SerializeField] private Text text;
	[SerializeField] private ScrollRect scroll;

	[SerializeField] float speed;
	
	Vector3 position;

	private void Start()
	{
		text.text = LC.T("CREDITS_NAMES");
		text.transform.localPosition = Vector3.zero;
		position = Vector3.zero;
	}

	private void Update()
	{
		position = text.transform.localPosition;
		// Uses scaled deltaTime, so the scroll stops while timeScale is zero.
		text.transform.localPosition = new Vector3(0, position.y + Time.deltaTime*speed);
		
		var isSkip = Input.GetMouseButtonUp(0) || 
		     Input.GetMouseButtonUp(1) || 
		     Input.GetKeyUp(KeyCode.Escape);
		
		if (text.transform.localPosition.y > ((RectTransform)scroll.transform).rect.height + ((RectTransform)text.transform).rect.height
		                                   || isSkip)
		{
			Destroy(gameObject);
		}
	}
}

/*
 * Displays the input field's length against its character limit with a translated label, updated
 * on every value change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharCounter : MonoBehaviour {
	[SerializeField]
	private InputField inputField;
	[SerializeField]
	private Text outputText;
	private string outputFormat = "{0}/{1} {2}";
	[SerializeField]
	private string keyChar = "символов";

	private void Start() {
		inputField.onValueChanged.AddListener((x) => ValueChanged(x));
	}

	private void OnDestroy() {
		inputField.onValueChanged.RemoveAllListeners();
	}

	private void ValueChanged(string msg) {
		// A 5-character entry with a limit of 100 shows 5/100 followed by the translated label.
		outputText.text = string.Format(outputFormat, msg.Length, inputField.characterLimit, LC.T(keyChar));
	}
}

/*
 * Modal yes/no dialog loaded from Resources and wired to localization keys. Show instantiates the
 * prefab (with or without its own canvas) and hides any button whose key is empty. It then stores
 * a callback that YesClick or NoClick invokes before destroying the dialog. The second Show
 * overload adapts separate yes and no actions into that single callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class YesNoMessageBox : MonoBehaviour
{
	[SerializeField]
	private TranslateText yesText;
	[SerializeField]
	private TranslateText noText;
	[SerializeField]
	private TranslateText messageText;
	[SerializeField]
	private Image background;

	private Action<bool> callback;

	public static YesNoMessageBox Show(string messageId, string yesId, string noId
		, GameObject parent, Action<bool> callback, bool withBackground = false, bool withCanvas = false)
	{
		// The prefab is loaded from a Resources folder by name, chosen by withCanvas.
		var wndName = withCanvas ? "YesNoMessageBoxWithCanvas" : "YesNoMessageBox";
		var obj = (Instantiate(Resources.Load(wndName)) as GameObject).GetComponent<YesNoMessageBox>();

		obj.messageText.LocalizationKey = messageId;
		// An empty key hides the whole button, the text's parent object, not just its label.
		if (yesId.IsEmpty())
		{
			obj.yesText.gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			obj.yesText.LocalizationKey = yesId;
		}

		if (noId.IsEmpty())
		{
			obj.noText.gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			obj.noText.LocalizationKey = noId;
		}
		
		obj.callback = callback;
		obj.SetParent(parent);
		obj.transform.localPosition = Vector3.zero;
		obj.background.gameObject.SetActive(withBackground);
		
		return obj;
	}

	public static YesNoMessageBox Show(string messageId, string yesId, string noId, GameObject parent
		, Action yesAction, Action noAction, bool withBackground = false, bool withCanvas = false)
	{
		// Either action may be null; the matching answer then does nothing besides closing the
		// dialog.
		Action<bool> act = r =>
		{
			if (r)
			{
				if (yesAction != null)
				{
					yesAction();
				}
			}
			else if (noAction != null)
			{
				noAction();
			}
		};
		return Show(messageId, yesId, noId, parent, act, withBackground, withCanvas);
	}
	
	public void YesClick()
	{
		SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
		// The callback runs before the dialog is destroyed, with true for yes.
		callback(true);
		Destroy(gameObject);
	}

	public void NoClick()
	{
		SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
		callback(false);
		Destroy(gameObject);
	}

	private void Update()
	{
		// Pressing Escape answers no, even when the no button is hidden.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			NoClick();
		}
	}
}

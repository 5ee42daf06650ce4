/*
 * Exposes the main icon sprite, hero icon sprite and caption text as properties that read and
 * write the serialized UI components directly, so the three fields must be assigned before use.
 */
using UnityEngine;
using UnityEngine.UI;

public class MadnessIconBigUI : MonoBehaviour {

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image heroIcon;
    [SerializeField]
    private Text text;

    public Sprite Icon
    {
        get
        {
            return icon.sprite;
        }
        set
        {
            icon.sprite = value;
        }
    }

    public Sprite HeroIcon
    {
        get
        {
            return heroIcon.sprite;
        }
        set
        {
            heroIcon.sprite = value;
        }
    }

    public string Text
    {
        get
        {
            return text.text;
        }
        set
        {
            text.text = value;
        }
    }
}

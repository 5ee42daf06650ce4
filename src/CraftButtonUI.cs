/*
 * Drives a craft button's look. Show and Enable reset the animator's isClicked flag and reload the
 * localized label. Enable also switches between grey and colour sprites and text colours to match
 * interactability, and Play starts the click animation while clearing the label and locking the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftButtonUI : MonoBehaviour
{
    [SerializeField]
    Image backgroundImage;

    [SerializeField]
    Image playCircleImage;

    [SerializeField]
    Sprite greyBackground;

    [SerializeField]
    Sprite colorBackground;

    [SerializeField]
    Sprite greyPlayCircle;

    [SerializeField]
    Sprite colorPlayCircle;

    [SerializeField]
    Button button;

    [SerializeField]
    Animator animator;

    [SerializeField]
    Text textObj;

    /// <summary>
    /// This is a localization key passed to LC.T, not the text that is shown.
    /// </summary>
    [SerializeField]
    string text;

    [SerializeField]
    Color activeColor;

    [SerializeField]
    Color inactiveColor;

    public Animator Animator
    {
        get
        {
            return animator;
        }
    }


    public void Show(bool show)
    {
        textObj.text = LC.T(text);
        animator.SetBool("isClicked", false);
        gameObject.SetActive(show);
    }

    public void Enable(bool enable)
    {
        animator.SetBool("isClicked", false);
        button.interactable = enable;

        textObj.text = LC.T(text);
        if (!enable)
        {
            backgroundImage.sprite = greyBackground;
            playCircleImage.sprite = greyPlayCircle;
            textObj.color = inactiveColor;
        }
        else
        {
            backgroundImage.sprite = colorBackground;
            playCircleImage.sprite = colorPlayCircle;
            textObj.color = activeColor;
        }
    }

    /// <summary>
    /// After Play the button stays non-interactable until Enable(true) is called. Show does not
    /// restore interactability.
    /// </summary>
    public void Play()
    {
        animator.SetBool("isClicked", true);
        textObj.text = string.Empty;
        button.interactable = false;
    }
}

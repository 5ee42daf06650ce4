/*
 * Speech bubble with a character portrait, drawn just above the current UI sorting order. Init
 * creates the hero view, mirrors the layout for right-side speakers and places it at the speech
 * position; Start fades it in and Hide fades it out before destroying it, both on unscaled time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PersonageSayControl : MonoBehaviour
{
    [SerializeField] protected Transform root;
    [SerializeField] protected Transform personage;
    [SerializeField] protected Text text;
    [SerializeField] protected float appearTime = 0.1f;
    [SerializeField] protected float disappearTime = 0.1f;

    private void Awake()
    {
        var canvas = GetComponent<Canvas>();
        ControlModal.SetCurrentUISortingLayer(canvas, null);

        canvas.sortingOrder += 1;
    }

    public void Init(Balance.Speech speech)
    {
        var hero = Scene.Instantiate(speech.hero.hero.asset);
        hero.Activate(personage);

        if (!speech.leftSide)
        {
            root.InvertScaleX();
            // The text is inverted a second time so it stays readable inside the mirrored root.
            text.transform.InvertScaleX();
        }

        text.text = speech.message;
        root.localPosition = new Vector3(speech.position.x, speech.position.y, root.localPosition.z);
    }

    private void Start()
    {
        if (appearTime != 0)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, appearTime).SetUpdate(true);
        }
    }

    public void Hide()
    {
        if (disappearTime != 0)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.DOFade(0, disappearTime).SetUpdate(true);
            // Destroy is delayed by the fade length so the fade can finish first.
            Destroy(gameObject, disappearTime);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}

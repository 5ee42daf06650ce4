/*
 * A speech bubble for a character that fades in after a delay, stays for a lifetime counted only
 * while visible, then fades out and destroys itself. Ctor must be called to start it: it stores
 * the timing and starts FadeCoroutine, which waits and then calls Show. Update advances
 * elapsedTime and calls DestroySelf when the lifetime runs out. While Speaker is set, the bubble
 * follows the speaker's projected screen position every frame.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Balance;

public class DialogTooltip : MonoBehaviour
{
    [SerializeField, HideInInspector] float lifeTime;
    [SerializeField, HideInInspector] float fadeTime;
    [SerializeField, HideInInspector] float elapsedTime;
    [SerializeField, HideInInspector] bool ignoreFade;
    [SerializeField] protected Text message;
    protected virtual int MaxTextLength { get { return B.gameSettings.visual.tooltip.MaxCharsInDialogString; } }

    public Character Speaker { get; set; }
    public CharacterEntity Entity { get; set; }

    public string Message
    {
        get { return message.text;}
        set {message.text = value.WrapStringByLength(MaxTextLength);}
    }

    public float RemainTime { get { return lifeTime - elapsedTime; } }

    public bool IsVisible { get; private set; }

    public virtual void Ctor(float lifeTime, float fadeTime, float deferedTime, DialogStatus status = DialogStatus.None,
                             bool ignoreFade = false)
    {
        this.ignoreFade = ignoreFade;
        if (!ignoreFade)
            gameObject.DOFade(0, 0);
        // The fade-in time is added so it does not eat into reading time: lifeTime 3 and fadeTime
        // 0.5 give 3.5.
        this.lifeTime = lifeTime + fadeTime;
        this.fadeTime = fadeTime;
        StartCoroutine(FadeCoroutine(deferedTime));
    }

    /// <summary>
    /// Before MinDialogTime has passed it raises lifeTime to that minimum and returns false, so
    /// Update calls again later; otherwise it starts one fade-out and delayed Hide, guarded by
    /// IsInvoking so repeat calls do not stack.
    /// </summary>
    public bool DestroySelf()
    {
        float minDialogTime = B.gameSettings.visual.tooltip.MinDialogTime;
        if (elapsedTime < minDialogTime)
        {
            lifeTime = minDialogTime;
            return false;
        }
        else
        {
            if (!IsInvoking("Hide"))
            {
                gameObject.DOFade(0, fadeTime);
                Invoke("Hide", fadeTime);
            }
            return true;
        }
    }

    IEnumerator FadeCoroutine(float deferedTime)
    {
        // Turned 90 degrees about Y, the bubble is edge-on and unseen until Show resets the
        // rotation.
        transform.localEulerAngles = Vector3.up * 90;
        if (!ignoreFade)
            yield return deferedTime <= 0 ? null : new WaitForSeconds(deferedTime);

        Show();
    }

    void Show()
    {
        transform.localEulerAngles = Vector3.zero;
        IsVisible = true;
        if (!ignoreFade)
            gameObject.DOFade(1, fadeTime);

        var dialogAppearSound = B.gameSettings.soundSettings.dialogAppearSound;
        if (dialogAppearSound != null && dialogAppearSound.clips.Count > 0)
            SingletonComponent<SoundManager>.Instance.PlaySound(dialogAppearSound);
    }

    void Hide()
    {
        IsVisible = false;
        Destroy(gameObject);
    }

    void Start()
    {
        if (Speaker != null) SetPosition();
    }

    void Update()
    {
        // Time before Show does not count, and counting stops once elapsedTime reaches lifeTime.
        if (IsVisible && elapsedTime < lifeTime)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= lifeTime)
            {
                DestroySelf();
            }
        }
        if (Speaker != null) SetPosition();
    }

    protected virtual void SetPosition()
    {
        transform.position = Camera.main.WorldToScreenPoint(Speaker.transform.position +
                                                            B.gameSettings.visual.tooltip.DialogOffset);
    }
}

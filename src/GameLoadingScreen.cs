/*
 * A loading screen with a slider, percentage text and an animator driven by progress. DoShow
 * resets progress and chooses a background. SetProgress updates the text, slider and animation
 * pose, and ClickAction fires on a pointer press or on any key. Hide resumes the game scheduler
 * and disables the component; the resulting OnDisable waits a configured number of frames before
 * deactivating the object. Progress can also be filled over a fixed time with a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameLoadingScreen : LoadingScreen, UnityEngine.EventSystems.IPointerDownHandler
{
    /// <summary>
    /// Shown in place of the real percentage once progress reaches 1; ProgressComplete writes
    /// "100%" separately.
    /// </summary>
    [SerializeField]
    private int percentThreshold = 99;

    public Slider loadingSlider;

    public Text loadingText;

    public Text percentText;

    public Image background;

    private Animator animator;

    public string onLoadText = "Click_to_start";

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (this.ClickAction != null)
        {
            this.ClickAction();
        }
        return;
    }

    private void Update()
    {
        // In multiplayer, ClickAction fires on the first frame after it is set, with no input
        // needed.
        if (this.ClickAction != null && (Input.anyKey || (R.game != null && R.game.IsMultiPlayer)))
        {
            this.ClickAction();
        }
    }

    protected override void AwakeUniqueObj()
    {
        // Setting speed to 0 freezes normal playback, so the animation pose comes only from the
        // explicit CrossFade in SetProgress and Play in Hide.
        this.animator = base.GetComponent<Animator>();
        if (this.animator == null)
        {
            return;
        }
        this.animator.speed = 0f;
    }

    protected override void DoShow(Sprite backgroundImage = null)
    {
        this.currentProgress = 0f;
        this.SetProgress(0f);
        Sprite[] images = this.imageList.images;
        // A supplied background wins; otherwise a random entry from imageList is used.
        this.background.sprite = (backgroundImage ?? images[UnityRandom.Range(0, images.Length)]);
        this.loadingSlider.value = 0f;
        base.gameObject.SetActive(true);
        // Clears any handler left from a previous showing, so input cannot fire it before a new
        // one is assigned.
        this.ClickAction = null;
        // Moves the screen to the last sibling, which draws it over the other children of its
        // parent.
        base.transform.SetAsLastSibling();
    }

    private void OnDisable()
    {
        // Hide sets enabled to false, which triggers this. The object is deactivated only after
        // delayFramesAfterClickOnLoadingScreen frames.
        base.StartCoroutine(this.HideGameObject(base.gameObject, Balance.SingletonBalanceObject<Balance.GameSettings>.Instance.delayFramesAfterClickOnLoadingScreen));
    }

    private IEnumerator HideGameObject(GameObject go, int frameCount)
    {
        // Each loop yields one frame, so with frameCount 2 the object is deactivated on the third
        // frame; with 0 it happens in the first step.
        while (frameCount != 0)
        {
            frameCount--;
            yield return null;
        }
        this.loadingText.text = string.Empty;
        go.SetActive(false);
        // Re-enables the component after the object is deactivated, so Update runs again when the
        // screen is next shown.
        base.enabled = true;
        this.loadingSlider.value = 0f;
        yield break;
    }

    protected override void Hide()
    {
        if (R.game != null)
        {
            // Calls ContinueTime as many times as needed until the scheduler no longer reports
            // stopped.
            while (R.game.scheduler.IsStopped())
            {
                R.game.regime.ContinueTime();
            }
            if (LogSettings.Instance != null)
            {
                UnityRandom.Reset(LogSettings.Instance.EnableUnityRandomLog);
            }
        }
        // Triggers OnDisable and the delayed deactivation.
        base.enabled = false;
        if (R.game != null && R.game.Dungeon.justStarted)
        {
            LogModule<LogModuleConfigs.Global>.i("GAME STARTED");
            R.game.Dungeon.justStarted = false;
        }
        SingletonComponent<MusicManager>.Instance.PlayIdleMusic(false);
        if (this.animator == null)
        {
            return;
        }
        // With animator speed 0, the explicit Update applies the rewind to the first frame
        // immediately.
        this.animator.Play("loading_progress", 0, 0f);
        this.animator.Update(Time.deltaTime);
        this.ClickAction = null;
    }

    protected override void SetLoadingText(string text)
    {
        this.loadingText.text = LC.T(text);
    }

    protected override void SetOnLoadText()
    {
        this.loadingText.text = LC.T((!R.game.IsMultiPlayer) ? this.onLoadText : this.waitForOthersKey);
    }

    /// <summary>
    /// The cast truncates, so 0.456 shows "45%". Progress of 1 or more shows percentThreshold, for
    /// example "99%".
    /// </summary>
    public override void SetProgress(float progress)
    {
        this.currentProgress = progress;
        if (progress * 100f < 100f)
        {
            this.percentText.text = string.Empty + (int)(progress * 100f) + "%";
        }
        else
        {
            this.percentText.text = this.percentThreshold + "%";
        }
        this.loadingSlider.value = progress;
        if (this.animator == null)
        {
            return;
        }
        // Uses the progress as the normalized time of the state, so the animation pose tracks
        // loading progress.
        this.animator.CrossFade("loading_progress", 0f, 0, progress);
    }

    protected override void ProgressComplete()
    {
        this.percentText.text = "100%";
        this.loadingSlider.value = 1f;
    }

    protected override Coroutine FillSliderInTime(float time)
    {
        return base.StartCoroutine(this.FillSliderInTimeRoutine(time));
    }

    /// <summary>
    /// Waits up to one unscaled second for the background to become active, warning and continuing
    /// on timeout. It then fills the slider linearly: with loadingZoneTime 1.5, 0.75 seconds in
    /// gives 0.5. Unscaled time keeps the fill moving when the game time scale is 0.
    /// </summary>
    private IEnumerator FillSliderInTimeRoutine(float loadingZoneTime)
    {
        float waitTime = 1f;
        while (!this.background.gameObject.activeInHierarchy && this.isActiveAndEnabled)
        {
            waitTime -= Time.unscaledDeltaTime;
            if (waitTime <= 0f)
            {
                GameErrors.WARN_LOADINGSCREEN_BACKGROUND_IS_NOT_WARNED();
                break;
            }
            yield return null;
        }
        float startTime = Time.unscaledTime;
        float endTime = startTime + loadingZoneTime;
        // The loop stops once time passes endTime, so the last value written can be slightly below
        // 1.
        while (Time.unscaledTime <= endTime)
        {
            float currentTime = Time.unscaledTime;
            float value = (currentTime - startTime) / loadingZoneTime;
            this.loadingSlider.value = value;
            yield return null;
        }
        yield break;
    }
}

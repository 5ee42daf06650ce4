using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the loading screen, one object kept across scenes and made from the Resources prefab
/// "LoadingScreen" when first shown. IsLoading holds from Show until the screen is dismissed after
/// LoadComplete: at once, or on the click (ClickAction) the subclass passes on.
/// </summary>
public abstract class LoadingScreen : MonoBehaviour
{
    private const string PrefabName = "LoadingScreen";

    [SerializeField]
    protected Balance.LoadingImagesList imageList;

    [SerializeField]
    protected string waitForOthersKey = "Waiting_for_other_players";

    protected float currentProgress;

    protected Action ClickAction;

    public static LoadingScreen Instance { get; private set; }

    public static bool IsLoading { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        AwakeUniqueObj();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            IsLoading = false;
        }
    }

    public static void Show(Sprite backgroundImage = null)
    {
        if (Instance == null)
        {
            Instantiate(Resources.Load<GameObject>(PrefabName));
        }
        IsLoading = true;
        Instance.DoShow(backgroundImage);
    }

    /// <summary>
    /// Shows the screen fading in over fadeTime seconds, so the game fades out behind it.
    /// </summary>
    public static IEnumerator ShowWithFadeOut(float fadeTime)
    {
        Show();
        CanvasGroup group = Instance.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = Instance.gameObject.AddComponent<CanvasGroup>();
        }
        for (float time = 0f; time < fadeTime; time += Time.unscaledDeltaTime)
        {
            group.alpha = time / fadeTime;
            yield return null;
        }
        group.alpha = 1f;
    }

    public static void UpdateProgress(float progress)
    {
        if (Instance != null)
        {
            Instance.SetProgress(progress);
        }
    }

    /// <summary>
    /// Fills the progress bar over time seconds; the returned coroutine ends when it is full.
    /// </summary>
    public static Coroutine CompleteInTime(float time)
    {
        return Instance.FillSliderInTime(time);
    }

    public static void WaitingOtherPlayers()
    {
        Instance.SetLoadingText(Instance.waitForOthersKey);
    }

    /// <summary>
    /// Shows the load as done. With waitForClick the screen stays until the player clicks,
    /// otherwise it is dismissed at once.
    /// </summary>
    public static void LoadComplete(bool waitForClick = true)
    {
        Instance.ProgressComplete();
        if (waitForClick)
        {
            Instance.SetOnLoadText();
            Instance.ClickAction = Dismiss;
        }
        else
        {
            Dismiss();
        }
    }

    private static void Dismiss()
    {
        IsLoading = false;
        Instance.ClickAction = null;
        Instance.Hide();
    }

    protected virtual void AwakeUniqueObj()
    {
    }

    protected abstract void DoShow(Sprite backgroundImage = null);

    protected abstract void Hide();

    protected abstract void SetLoadingText(string text);

    protected abstract void SetOnLoadText();

    public abstract void SetProgress(float progress);

    protected abstract void ProgressComplete();

    protected abstract Coroutine FillSliderInTime(float time);
}

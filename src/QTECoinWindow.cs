/*
 * Runs a coin-flip QTE on top of the base dialog. When the pressed button's action is a
 * QTECoinAction, NetButtonPressed starts CoinAnimation instead of applying the action.
 * CoinAnimation draws the outcome, plays the begin, middle and alternating result textures,
 * applies the outcome's action and types its description. It then stores the outcome's
 * continuation in QTEcontinueAction and turns the yes button into a continue button. While that
 * field is set, the next NetButtonPressed call completes the decision with the continuation and
 * clears it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Balance;
using DG.Tweening;
using System;
public class QTECoinWindow : QTEDialogWindow
{
    [SerializeField]
    Texture2D begin;
    [SerializeField]
    Texture2D middle;
    [SerializeField]
    Texture2D success;
    [SerializeField]
    Texture2D failure;
    [SerializeField]
    float startDelayTime = 1;
    [SerializeField]
    int beginCycles = 3;
    [SerializeField]
    int middleCycles = 6;
    [SerializeField]
    int endCycles = 3;
    [SerializeField]
    float endDelayTime = 2;
    [SerializeField]
    float frameSpeed = 16;
    [SerializeField]
    float textAppearanceTime = 1;
    [SerializeField]
    float coinSizeOnCompletion = 1.2f;
    [SerializeField]
    Vector2 coinOffsetOnCompletion = new Vector2(-50, 0);
    RawImageAnimator animator;
    /// <summary>
    /// Captured in Awake, before CoinAnimation changes the pressed button's colors, so that
    /// ShowContinueButton can restore them.
    /// </summary>
    ColorBlock defaultColors;
    protected override int MaxTextLength
    {
        get { return B.gameSettings.visual.tooltip.MaxCharsInCoinQTEString; }
    }
    /// <summary>
    /// Non-null only between the end of the coin animation and the next press. While set, it sends
    /// NetButtonPressed to the completing branch.
    /// </summary>
    ICharacterModifyAction QTEcontinueAction;

    void Awake()
    {
        animator = GetComponentInChildren<RawImageAnimator>();
        defaultColors = yesButton.colors;
    }
    public override void NetButtonPressed(bool yesButton)
    {
        var action = yesButton ? CurrentQTE.YesButton.Action : CurrentQTE.NoButton.Action;
        var questAction = action as Balance.QTE.QTEButton.QTECoinAction;
        // A coin action starts the animation only once; after it, the same press path finishes the
        // decision.
        if (questAction != null && QTEcontinueAction == null)
        {
            StartCoroutine(CoinAnimation(questAction));
        }
        else
        {
            character.DecisionCompleted();
            character.Entity.HandleAction(QTEcontinueAction ?? action);
            // Cleared so the next QTE handled by this window starts the coin animation again.
            QTEcontinueAction = null;
        }
    }
    protected override void OnInitialize()
    {
        character.Entity.HandleAction(CurrentQTE.OnAppearAction);
        if (SceneObj<GamePanel>.SceneInstance.activePauseLabel != null)
        {
            transform.SetSiblingIndex(SceneObj<GamePanel>.SceneInstance.activePauseLabel.transform.GetSiblingIndex());
        }
    }
    IEnumerator CoinAnimation(Balance.QTE.QTEButton.QTECoinAction coinAction)
    {
        // ColorBlock is a struct, so this copy leaves defaultColors untouched. Only the pressed
        // button gets disabledColor equal to highlightedColor, so it stays highlighted after both
        // buttons are disabled.
        var block = defaultColors;
        block.disabledColor = block.highlightedColor;
        if (coinAction == CurrentQTE.YesButton.Action)
        {
            yesButton.colors = block;
        }
        else
        {
            noButton.colors = block;
        }
        yesButton.interactable = false;
        noButton.interactable = false;
        // The outcome is fixed here, before any animation; the textures that follow only reveal
        // it.
        var action = R.game.world.randomController.GetRandomCoin(coinAction.randomTag, coinAction.Actions);
        yield return new WaitForSeconds(startDelayTime);
        animator.Play = true;
        yield return new WaitUntil(() => animator.Cycles >= beginCycles);
        animator.SetTexture(middle, frameSpeed, true);
        yield return new WaitUntil(() => animator.Cycles >= middleCycles);
        // startTex shows the outcome itself and endTex the opposite; textures alternate each
        // cycle, and the last cycle, endCycles - 1, always shows startTex.
        var startTex = !action.Success ? failure : success;
        var endTex = action.Success ? failure : success;
        // Adds 0 or 1 from the logic random source, so the length and parity vary: a field value
        // of 3 gives 3 or 4 cycles.
        var endCycles = this.endCycles + R.game.regime.GetLogicRandom().Next() % 2;
        // Odd counts start on startTex and even ones on endTex, so that after alternating the
        // final cycle lands on startTex.
        var odd = endCycles % 2 == 1;
        animator.SetTexture(odd ? startTex : endTex, 16, true);
        var cycle = animator.Cycles;
        do
        {
            if (cycle != animator.Cycles)
            {
                cycle = animator.Cycles;
                var cycleOdd = cycle % 2 == 1;
                // With endCycles 4, odd is false, so odd cycles get startTex; cycle 3, the last
                // one, is odd and shows the outcome.
                var texture = odd ? cycleOdd ? endTex : startTex : cycleOdd ? startTex : endTex;
                var frame = animator.Frame;
                // The frame is captured and the swap waits for the frame index to change, so the
                // texture changes at a frame boundary.
                yield return new WaitUntil(() => frame != animator.Frame);
                animator.SetTexture(texture, frameSpeed, false);
            }
            // Polls once per Unity frame until the cycle count changes.
            yield return null;
        }
        while (animator.Cycles < endCycles - 1 || animator.NormalizedTime < 0.5f);
        animator.Play = false;
        // Freezes the coin on the middle pose of the outcome texture.
        animator.NormalizedTime = 0.5f;
        yield return new WaitForSeconds(endDelayTime);
        character.Entity.HandleAction(action.Action);
        var description = StringExtensions.WrapStringByLength(action.Description, MaxTextLength);
        // Pins the content's current size as its minimum, so the layout cannot shrink below it
        // while the description is typed in.
        var layoutElement = GetComponentInChildren<ContentSizeFitter>().gameObject.AddComponent<LayoutElement>();
        var rectTransform = (RectTransform)layoutElement.transform;
        layoutElement.minWidth = rectTransform.sizeDelta.x;
        layoutElement.minHeight = rectTransform.sizeDelta.y;
        var coinRect = (RectTransform)animator.transform;
        // Grows and moves the coin over the same time the text takes to appear: a factor of 1.2
        // makes it 20% larger, and the default offset moves it 50 units left.
        coinRect.DOSizeDelta(coinRect.sizeDelta * coinSizeOnCompletion, textAppearanceTime);
        coinRect.DOLocalMove(coinRect.localPosition + (Vector3)coinOffsetOnCompletion, textAppearanceTime);
        yield return message.SmoothText(description, textAppearanceTime);
        // Stored for every client; only the local player gets a button to send the continuation.
        QTEcontinueAction = action.ContinueAction;
        if (character.IsLocalPlayer)
        {
            ShowContinueButton(action.ContinueAction);
        }
    }

    /// <summary>
    /// Reuses the yes button as the continue button. RemoveAllListeners drops the listener from
    /// CtorButton, so each click reports only once, as a yes press.
    /// </summary>
    void ShowContinueButton(ICharacterModifyAction continueAction)
    {
        noButton.SetActive(false);
        yesButton.interactable = true;
        yesButton.colors = defaultColors;
        var translate = yesButton.GetComponentInChildren<TranslateText>();
        translate.wrapStringLength = MaxTextLength;
        translate.LocalizationKey = "QteCoinWindow_Continue";
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() =>
        {
            ReportButtonPressed(true);
        });
    }
}

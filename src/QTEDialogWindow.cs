/*
 * Base QTE dialog. Ctor hides the visuals when this client isn't the recipient and closes other
 * heroes' open decision windows. It then wires both buttons, locks input if the QTE asks for it,
 * and last calls the OnInitialize hook. A click is reported to the regime through
 * ReportButtonPressed, and NetButtonPressed is what completes the decision and applies the chosen
 * action. Dtor and OnDisable share the disabled flag, so input is unlocked at most once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Balance;
public class QTEDialogWindow : DialogTooltip
{
    [SerializeField]
    protected Button yesButton;
    [SerializeField]
    protected Button noButton;

    public Balance.QTE CurrentQTE { get; private set; }
    public ComplexAction DefaultAction { get; private set; }

    protected Character character;
    /// <summary>
    /// An optional companion dialog: it is hidden when this window is disabled and destroyed with
    /// it.
    /// </summary>
    DialogTooltip interfaceDialog;
    /// <summary>
    /// Set by the first Dtor call, whether from OnDisable or a direct call, so a later call doesn't
    /// unlock input again.
    /// </summary>
    bool disabled = false;

    /// <summary>
    /// The base dialog never wraps text; subclasses override this limit.
    /// </summary>
    protected override int MaxTextLength
    {
        get { return int.MaxValue; }
    }
    public void Ctor(Balance.QTE qte, Character character, IEnumerable<ICharacterModifyAction> defaultAction, DialogTooltip interfaceDialog = null)
    {
        Ctor(qte, character, new ComplexAction(defaultAction), interfaceDialog);
    }
    public void Ctor(Balance.QTE qte, Character character, ICharacterModifyAction defaultAction, DialogTooltip interfaceDialog = null)
    {
        Ctor(qte, character, new ComplexAction(defaultAction), interfaceDialog);
    }
    public void Ctor(Balance.QTE qte, Character character, Balance.ComplexAction defaultAction, DialogTooltip interfaceDialog = null)
    {
        this.CurrentQTE = qte;
        // Not the recipient only when the character is remote and the QTE is limited to the local
        // player.
        var playerIsRecepient = character.IsLocalPlayer || !qte.UseQTEOnlyForLocalPlayer;
        if (!playerIsRecepient)
        {
            this.yesButton.SetActive(false);
            this.noButton.SetActive(false);
            this.message.SetActive(false);
            this.GetComponentsInChildren<Image>().ForEach(i => i.enabled = false);
            // RawImages stay enabled but are made invisible through zero alpha.
            this.GetComponentsInChildren<RawImage>().ForEach(a =>
            {
                a.color = new Color(255, 255, 255, 0);
            });
        }
        foreach (var ce in R.game.world.squad.Heroes)
        {
            var qteWindowToClose = ce.Instance == null ? null : ce.Instance.MakingDecision;
            if (qteWindowToClose != null)
            {
                // With hideOtherQTE, every open window closes. Otherwise a window closes only when
                // neither it nor this one is a coin window, so a plain QTE leaves a running coin
                // window open.
                if (CurrentQTE.hideOtherQTE || !(this is QTECoinWindow || qteWindowToClose is QTECoinWindow))
                {
                    ce.Instance.StopMoving();
                    if (qteWindowToClose != null)
                    {
                        qteWindowToClose.Dtor();
                    }
                }
            }
        }
        this.character = character;
        this.DefaultAction = defaultAction;
        this.interfaceDialog = interfaceDialog;
        CtorButton(qte.YesButton, yesButton, true);
        CtorButton(qte.NoButton, noButton, false);
        if (CurrentQTE.LockInput)
        {
            if (playerIsRecepient)
            {
                LockInput();
                InputController.CenterCameraOnCharacter(character);
            }
        }
        // Runs last, so overrides see CurrentQTE, character and the wired buttons.
        OnInitialize();
    }

    protected override void SetPosition()
    {
        if (CurrentQTE.ShowQTEInScreenCenter)
        {
            // Viewport point (0.5, 0.5) is the screen centre.
            transform.position = Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0));
        }
        else
        {
            base.SetPosition();
        }
    }

    protected virtual void OnInitialize()
    {

    }

    private void LockInput()
    {
        SceneObj<GamePanel>.SceneInstance.LockedKeys = true;
        SceneObj<GamePanel>.SceneInstance.LockedClick = true;
        // Moving to the last sibling draws the window above the others in its parent.
        transform.SetAsLastSibling();
        SceneObj<GamePanel>.SceneInstance.CurrentWindow = null;
    }

    private void CtorButton(Balance.QTE.QTEButton qteButton, Button button, bool yesButton)
    {
        // A null condition leaves the button enabled; a condition that isn't met disables it.
        if (qteButton.ButtonEnabled != null && !qteButton.ButtonEnabled.Create(SingletonComponent<GameSessionControllersAggregator>.Instance.env).IsMet)
        {
            button.interactable = false;
        }
        var translate = button.GetComponentInChildren<TranslateText>();
        translate.wrapStringLength = MaxTextLength;
        translate.LocalizationKey = qteButton.TextKey;
        // An empty text key hides the button entirely.
        if (qteButton.TextKey.Length == 0)
        {
            button.SetActive(false);
        }
        // Clearing first keeps a repeated Ctor from stacking click listeners.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            ReportButtonPressed(yesButton);
        });
    }

    /// <summary>
    /// A click doesn't apply the action here; it is handed to the regime, and NetButtonPressed is
    /// what applies a choice.
    /// </summary>
    protected virtual void ReportButtonPressed(bool yesButton)
    {
        R.game.regime.ButtonPressed(character, yesButton);
    }
    public virtual void NetButtonPressed(bool yesButton)
    {
        var action = yesButton ? CurrentQTE.YesButton.Action : CurrentQTE.NoButton.Action;
        character.DecisionCompleted();
        character.Entity.HandleAction(action);
    }

    public void Dtor(bool destroy = true)
    {
        // Unlocks only when this QTE locks input and Dtor hasn't run yet.
        if (CurrentQTE.LockInput && !disabled)
        {
            SceneObj<GamePanel>.SceneInstance.LockedKeys = false;
            SceneObj<GamePanel>.SceneInstance.LockedClick = false;
        }
        disabled = true;
        if (destroy)
        {
            Destroy(gameObject);
        }
    }
    private void OnDisable()
    {
        if (interfaceDialog != null)
        {
            interfaceDialog.SetActive(false);
        }
        // Deactivation does the input cleanup without destroying the object.
        Dtor(false);
    }
    private void OnDestroy()
    {
        // The companion dialog lives on its own object and has to be destroyed explicitly.
        if (interfaceDialog != null)
        {
            Destroy(interfaceDialog.gameObject);
        }
    }
}

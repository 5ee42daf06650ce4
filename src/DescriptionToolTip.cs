/*
 * Shows a text tooltip for a UI element or, when a child ObjectHighlight is found, for a scene
 * prop whose highlighter callbacks stand in for pointer events. Hover, click or FailAction
 * triggers Appear, depending on activationType; hover waits AppearTime first and gives up if the
 * pointer leaves. Appear builds the tooltip instance lazily through Refresh, positions it by
 * anchorType plus Offset, and arms hiding by timer or global mouse click. Disappear hides the
 * instance and any connector line. A static field records the last shown tooltip so each Appear
 * hides the previous one first. CheckProp runs in Start, so the prop path works only after Start.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DescriptionToolTip : BaseBehavior, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    #region statics
    /// <summary>
    /// Shared by every instance; Appear hides whatever is stored here before taking its place, and
    /// Disappear clears it only if it still points at this instance.
    /// </summary>
    static DescriptionToolTip activeTooltip;
    #endregion

    enum ActivationType
    {
        Over,
        Click,
        FailAction,
    }

    enum AnchorType
    {
        Cursor,
        Object,
        Center
    }

    enum HideType
    {
        Exit,
        Time,
        Click
    }

    public enum PivotHorizontalType
    {
        Left,
        Center,
        Right
    }

    public enum PivotVerticalType
    {
        Down,
        Center,
        Up
    }

    #region serialized
    [SerializeField]
    int maxCharsTooltipString;
    [SerializeField] ActivationType activationType;
    [SerializeField] AnchorType anchorType;
    [SerializeField] HideType hideType;
    [SerializeField] PivotHorizontalType HorizontalPivotType;
    [SerializeField] PivotVerticalType VerticalPivotType;

    [SerializeField] string text;
    [SerializeField] bool customScreenCenter;
    /// <summary>
    /// Viewport coordinates used when anchorType is Center; the default (0.5, 0.9) is horizontally
    /// centered near the top of the screen.
    /// </summary>
    [SerializeField, InspectorShowIf("customScreenCenter")] Vector2 screenCenter = new Vector2(0.5f, 0.9f);
    [SerializeField] bool customTooltip;
    [SerializeField, InspectorShowIf("customTooltip")] GameObject tooltipPrefab;
    [SerializeField] bool customOffset;
    /// <summary>
    /// Read as divisors of the screen size, not as pixels; see Offset.
    /// </summary>
    [SerializeField, InspectorShowIf("customOffset")] Vector2 offset;
    [SerializeField, InspectorHideIf("customOffset")] bool big;
    [SerializeField] LineToParent linePrefab;
    [SerializeField] RectTransform lineTarget;
    #endregion

    #region privates
    /// <summary>
    /// Stays null until the first Appear calls Refresh, then is reused for every later showing.
    /// </summary>
    GameObject descrition;
    Text descriptionText;
    ObjectHighlight highlighter;

    /// <summary>
    /// Shown only while the localization key is empty; the Text setter fills it and clears the key.
    /// </summary>
    string localizedText = string.Empty;

    /// <summary>
    /// True when CheckProp found an ObjectHighlight child; pointer enter and exit on this object
    /// are then ignored and the highlighter's callbacks drive hover instead.
    /// </summary>
    bool isProp;
    bool isMouseOver;

    bool IsDescriptionActive { get { return descrition != null && descrition.activeInHierarchy; } }

    LineToParent lineInstance;
    #endregion

    #region API
    public Vector3 Offset
    {
        get
        {
            // Each component divides the screen size, so offset.x = 4 on a 1920-pixel-wide screen
            // gives 480 pixels; a zero component gives no offset on that axis instead of dividing
            // by zero.
            if (customOffset)
                return new Vector3(offset.x != 0 ? Screen.width / offset.x : 0,
                                   offset.y != 0 ? Screen.height / offset.y : 0);
            // Without a custom offset, only cursor anchoring gets the configured cursor offset;
            // object and center anchoring get none.
            return anchorType != AnchorType.Cursor ? Vector2.zero : (Vector2) B.gameSettings.visual.tooltip.CursorOffset;
        }
    }

    public string Text
    {
        get
        {
            // A non-empty key wins over directly assigned text; the result is wrapped at
            // maxCharsTooltipString, or at the global limit when that field is zero or negative.
            return      (string.IsNullOrEmpty(text) ? localizedText : LC.T(text))
                       .WrapStringByLength(
                           maxCharsTooltipString <= 0
                               ? B.gameSettings.visual.tooltip.MaxCharsInTooltipString : maxCharsTooltipString);
        }

        set
        {
            localizedText = value;
            text = null;
        }
    }

    public string TextLocalizationKey
    {
        get { return text; }
        set { text = value; }
    }
    #endregion

    #region create tooltip prefab inctance
    void Refresh()
    {
        if (!descrition)
        {
            // The custom prefab, when enabled, overrides the big or normal choice.
            var prefab = !big ? B.res.prefabs.InFrameText.asset : B.res.prefabs.InFrameTextBig.asset;
            if (customTooltip)
                prefab = tooltipPrefab;
            descrition = Instantiate(prefab);
            descriptionText = descrition.GetComponentInChildren<Text>();
            SceneObj<GamePanel>.SceneInstance.SetTooltipParent(descrition);

            if (linePrefab != null && lineTarget != null)
            {
                lineInstance = Instantiate(linePrefab);
                lineInstance.SetParent(descrition);
                lineInstance.target = lineTarget;
                // Radius is half the target's width multiplied by its lossy z scale.
                lineInstance.radius = lineTarget.rect.width * lineTarget.lossyScale.z / 2f;
                lineInstance.selfRadius = 0;
                StartCoroutine(DrawLine());
            }
        }
    }

    /// <summary>
    /// Waits until the end of the frame so layout has sized the first Image found in the tooltip,
    /// then moves that image down by half its own height.
    /// </summary>
    IEnumerator DrawLine()
    {
        yield return new WaitForEndOfFrame();
        var image = descrition.GetComponentInChildren<Image>();
        var rect_transform = (RectTransform) image.gameObject.transform;
        image.gameObject.transform.localPosition = new Vector3(image.gameObject.transform.localPosition.x,
                                                               image.gameObject.transform.localPosition.y -
                                                               rect_transform.rect.height / 2f,
                                                               image.gameObject.transform.localPosition.z);
    }
    #endregion

    #region mouse actions
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isProp)
            OnPointerEnterCallback();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isProp)
            OnPointerExitCallback();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Not gated by isProp; props also get click activation through the highlighter's click
        // callback subscribed in CheckProp.
        if (activationType == ActivationType.Click)
            Appear();
    }

    void OnPointerEnterCallback()
    {
        isMouseOver = true;
        if (activationType == ActivationType.Over)
        {
            StartCoroutine(DelayedAppear());
        }
    }

    IEnumerator DelayedAppear()
    {
        // Counts unscaled time, so the delay also runs while the game's time scale is zero.
        for (float time = 0f; time < B.gameSettings.visual.tooltip.AppearTime; time += Time.unscaledDeltaTime)
        {
            yield return null;
            if (!isMouseOver)
                yield break;
        }
        Appear();
    }

    void OnPointerExitCallback()
    {
        isMouseOver = false;
        // Exit-hiding tooltips always close here; hover-activated ones also run Disappear when
        // nothing is shown, which still releases the static slot if it points here.
        if (hideType == HideType.Exit || (activationType == ActivationType.Over && !IsDescriptionActive))
            Disappear();
    }
    #endregion

    void Start()
    {
        CheckProp();
    }

    #region positionning
    /// <summary>
    /// Sets each pivot axis on its own, then zeroes localPosition so the panel sits on its parent's
    /// origin: Right and Up give pivot (1, 1), so the panel extends left and down from the anchor
    /// point.
    /// </summary>
    public static void SetPivot(RectTransform rect, PivotHorizontalType h,
                                PivotVerticalType v)
    {
        switch (h)
        {
            case PivotHorizontalType.Left:
                rect.pivot = new Vector2(0, rect.pivot.y);
                break;
            case PivotHorizontalType.Center:
                rect.pivot = new Vector2(0.5f, rect.pivot.y);
                break;
            case PivotHorizontalType.Right:
                rect.pivot = new Vector2(1, rect.pivot.y);
                break;
        }

        switch (v)
        {
            case PivotVerticalType.Down:
                rect.pivot = new Vector2(rect.pivot.x, 0);
                break;
            case PivotVerticalType.Center:
                rect.pivot = new Vector2(rect.pivot.x, 0.5f);
                break;
            case PivotVerticalType.Up:
                rect.pivot = new Vector2(rect.pivot.x, 1);
                break;
        }
        rect.localPosition = Vector3.zero;
    }
    #endregion

    #region activity controlling
    /// <summary>
    /// Order matters: the previous tooltip is hidden before this one claims the static slot, and
    /// the instance must exist before it is shown and positioned.
    /// </summary>
    void Appear()
    {
        if (activeTooltip != null)
            activeTooltip.Disappear();
        activeTooltip = this;

        Refresh();

        // Drops a pending timed hide from an earlier Appear so the timer restarts with this
        // showing.
        CancelInvoke("Disappear");

        // Last sibling draws above the other tooltips sharing the same parent.
        descrition.transform.SetAsLastSibling();
        descrition.SetActive(true);
        descriptionText.text = Text;
        if (lineInstance != null)
            lineInstance.SetActive(true);

        // The pivot is applied to the instance's first child, not to the instance root.
        SetPivot(descrition.transform.GetChild(0) as RectTransform, HorizontalPivotType,
                 VerticalPivotType);
        if (anchorType == AnchorType.Object)
        {
            // A prop's highlighter position is projected from world to screen; otherwise this
            // object's own position is used as a screen position.
            var position = !isProp ? transform.position : Camera.main.WorldToScreenPoint(highlighter.transform.position);
            descrition.transform.position = position + Offset;
        }
        else if (anchorType == AnchorType.Cursor)
            descrition.transform.position = InputController.MouseScreenPos + Offset;
        else if (anchorType == AnchorType.Center)
            descrition.transform.position = Camera.main.ViewportToScreenPoint(screenCenter) + Offset;

        if (hideType == HideType.Time)
            Invoke("Disappear", B.gameSettings.visual.tooltip.HideAfterTime);

        // Removing first keeps a single handler subscribed however often Appear runs.
        if (hideType == HideType.Click)
        {
            InputController.OnMouseClicked -= Disappear;
            InputController.OnMouseClicked += Disappear;
        }
    }

    void FailAction()
    {
        if (activationType == ActivationType.FailAction)
            Appear();
    }
    #endregion

    #region destroy
    /// <summary>
    /// The instance lives under the game panel's tooltip parent, not under this object, so it has
    /// to be hidden explicitly when this component is disabled.
    /// </summary>
    void OnDisable()
    {
        Disappear();
    }

    /// <summary>
    /// The instance and the line are separate objects and are destroyed here; the subscriptions
    /// made in CheckProp and Appear are removed so no callback reaches a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (descrition)
            Destroy(descrition);
        if (lineInstance)
            Destroy(lineInstance);
        if (isProp)
        {
            highlighter.HightLightOnCallback -= OnPointerEnterCallback;
            highlighter.HightLightOffCallback -= OnPointerExitCallback;
            if (activationType == ActivationType.Click)
                highlighter.OnClickCallback -= Appear;
        }

        if (hideType == HideType.Click)
            InputController.OnMouseClicked -= Disappear;
    }

    void Disappear()
    {
        if (activeTooltip == this)
            activeTooltip = null;
        CancelInvoke("Appear");
        if (descrition)
            descrition.SetActive(false);
        if (lineInstance)
            lineInstance.SetActive(false);
    }
    #endregion

    void CheckProp()
    {
        // Searches inactive children too, so a disabled highlighter still turns this into a prop
        // tooltip.
        highlighter = GetComponentInChildren<ObjectHighlight>(true);
        isProp = highlighter != null;

        if (isProp)
        {
            highlighter.HightLightOnCallback += OnPointerEnterCallback;
            highlighter.HightLightOffCallback += OnPointerExitCallback;

            if (activationType == ActivationType.Click)
                highlighter.OnClickCallback += Appear;
        }
    }
}

/*
 * Drives one character portrait on a selection screen: its lock state, hover highlight, selection
 * frame, and whether another participant owns it. Init stores the character's sprites, wires the
 * button to the caller's callback and then to local selection, and builds the unlock tooltip from
 * the first achievement condition. Each frame, Update derives the lock from IsAvailable, or forces
 * the forbidden look while SelectedByOther is set, and toggles the tooltip. Pointer enter and exit
 * reorder siblings so the hovered or dragged icon draws on top, then restore the earlier index.
 */
using Balance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharactersSelectionPersonageIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Init fills both sprites from the character description, and Unlock swaps the icon between
    /// them.
    /// </summary>
    [HideInInspector, SerializeField] private Sprite unlockedIcon;

    [HideInInspector, SerializeField] private Sprite lockedIcon;

#pragma warning disable 0649
    [SerializeField]
    private Image icon;
    [SerializeField]
    private GameObject padlockIcon;
    [SerializeField]
    private GameObject selected;
    [SerializeField]
    private Sprite unelectedBack;
    [SerializeField]
    private Sprite electedBack;
#pragma warning restore 0649
    [SerializeField]
    private Image back;
#pragma warning disable 0649
    [SerializeField]
    private Button button;
#pragma warning restore 0649

    [SerializeField]
    private AudioClip clickSound;

    [HideInInspector]
    public CharacterDescription currentCharacter;

    private Vector3 dragStartPosition;
    private GameObject fakeObj;

    [SerializeField, HideInInspector]
    private DragableObject dragableObject;

    /// <summary>
    /// Finds the DragableObject among children on first use, including inactive ones, and caches it
    /// in the serialized field.
    /// </summary>
    private DragableObject DragableObj
    {
        get
        {
            if (dragableObject == null)
            {
                dragableObject = gameObject.GetComponentInChildren<DragableObject>(true);
            }
            return dragableObject;
        }
    }

    private UniversalTooltip tooltip;
    private UniversalTooltip Tooltip
    {
        get
        {
            if (tooltip == null)
            {
                tooltip = GetComponent<UniversalTooltip>();
            }
            return tooltip;
        }
    }

    private bool dragging = false;
    private bool mouseAbove = false;
    private int siblingIndex;

    /// <summary>
    /// Init sets this array, so SetGray needs Init to have run first, and so do Forbid and Permit,
    /// which call it.
    /// </summary>
    GrayImageUI[] grayImages;

    private bool isSelected;

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }

        // The setter shows or hides the selection frame as well as storing the flag, whereas
        // Select only toggles the frame and leaves isSelected as it was.
        set
        {
            selected.SetActive(value);
            isSelected = value;
        }
    }

    [SerializeField, HideInInspector]
    private bool isAvailable = false;

    /// <summary>
    /// True when forced through the setter. Otherwise it requires that achievement unlocking is
    /// allowed, that a character is assigned, and that the character has either no unlock
    /// achievement or one the SDK reports as earned.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            if (isAvailable)
            {
                return true;
            }
            return !B.gameSettings.DontUnlockByAchievements && currentCharacter != null &&
                (currentCharacter.UnlockAchievement == null || SDK.Instance.GetAchievement(currentCharacter.UnlockAchievement));
        }
        set
        {
            isAvailable = value;
        }
    }

    public bool SelectedByOther { get; private set; }

    /// <summary>
    /// Applies the lock look only when the draggable flag differs, which lets Update assign it
    /// every frame. Example: Unlock = true swaps in the unlocked sprite, hides the padlock and
    /// enables the button.
    /// </summary>
    private bool Unlock
    {
        set
        {
            if (DragableObj.isDraggable == value)
                return;

            DragableObj.isDraggable = value;
            icon.sprite = value ? unlockedIcon : lockedIcon;
            padlockIcon.transform.SetActive(!value);
            button.interactable = value;
        }
    }

    public void Init(CharacterDescription character, System.Action action)
    {
        lockedIcon = character.lockedIcon;
        unlockedIcon = character.icon;
        currentCharacter = character;

        // The caller's callback runs before this icon marks itself selected.
        button.onClick.AddListener(() => { action(); SelectAction(); });
        // Starts locked; Update replaces this with IsAvailable each frame.
        Unlock = false;

        if (B.gameSettings.DontUnlockByAchievements)
        {
            Tooltip.textKey = LC.T("character_locked_in_beta");
        }
        else
        {
            int needValue = 0;
            int currentValue = 0;
            SDK sdk = SDK.Instance;
            // Only the achievement's first condition feeds the progress numbers; without it, both
            // numbers stay 0.
            if (character.UnlockAchievement != null && character.UnlockAchievement.Conditions[0] != null)
            {
                currentValue = sdk.GetStat(character.UnlockAchievement.Conditions[0].GetStat());
                needValue = character.UnlockAchievement.Conditions[0].GetConditionValue();
            }
            // The localized achievement name is used as a format string: current 3 and target 10
            // fill {0} with 3 and {1} with 10.
            Tooltip.textKey = character.UnlockAchievement != null ? string.Format(LC.T(character.UnlockAchievement.name), currentValue, needValue) : string.Empty;
        }

        // Reads the serialized field directly instead of DragableObj, so the drag hook is attached
        // only if the reference was already assigned or cached.
        if (dragableObject != null)
            dragableObject.beginDragAction = SetDrag;

        grayImages = GetComponentsInChildren<GrayImageUI>();
    }

    public void Select(bool isSelect)
    {
        selected.transform.SetActive(isSelect);
    }

    private void SelectAction()
    {
        IsSelected = true;
    }

    public void RemoveSelection()
    {
        IsSelected = false;
    }

    public void Elect()
    {
        back.sprite = electedBack;
    }

    public void Unelect()
    {
        back.sprite = unelectedBack;
    }

    public void SetGray(bool gray)
    {
        foreach (var grayImage in grayImages)
        {
            grayImage.IsGray = gray;
        }
    }

    public void Forbid()
    {
        DragableObj.isDraggable = false;
        SetGray(true);
        selected.SetActive(false);
        button.interactable = true;
        icon.sprite = unlockedIcon;
        padlockIcon.transform.SetActive(false);
    }

    public void Permit()
    {
        DragableObj.isDraggable = true;
        SetGray(false);
    }

    public void NoOwner()
    {
        SelectedByOther = false;
        Permit();

        //Completed precondition means locked only hero in Singleplayer
        if (!isAvailable)
        {
            Unlock = false;
        }
    }

    public void IAmOwner()
    {
        SelectedByOther = false;
    }

    public void OtherOwner()
    {
        SelectedByOther = true;
        Forbid();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseAbove = true;

        // Stored so OnPointerExit can put the icon back in its earlier draw order.
        siblingIndex = gameObject.transform.GetSiblingIndex();
        // When nothing is being dragged, both the parent and the icon are raised, so the hovered
        // icon draws above icons in other groups.
        if (eventData.pointerDrag == null)
        {
            gameObject.transform.parent.SetAsLastSibling();
            gameObject.transform.SetAsLastSibling();
        }
        else
        {
            CharactersSelectionPersonageIcon objectToSetLast = eventData.pointerDrag.gameObject.GetComponentInParent<CharactersSelectionPersonageIcon>();
            if (objectToSetLast != null)
            {
                // An icon in another group showing a different character is raised first, and then
                // the dragged icon is raised above it, so the drag stays on top.
                if (objectToSetLast.transform.parent != gameObject.transform.parent && objectToSetLast.currentCharacter != currentCharacter)
                {
                    gameObject.transform.SetAsLastSibling();
                }
                objectToSetLast.transform.SetAsLastSibling();
            }
            else
            {
                gameObject.transform.SetAsLastSibling();
            }
        }

        // Locked icons still reorder but get no hover highlight.
        if (!IsAvailable)
        {
            return;
        }

        selected.SetActive(true);
    }

    void SetDrag()
    {
        gameObject.transform.parent.SetAsLastSibling();
        gameObject.transform.SetAsLastSibling();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseAbove = false;
        gameObject.transform.SetSiblingIndex(siblingIndex);

        if (!IsAvailable)
        {
            return;
        }

        // A selected icon keeps its frame after the pointer leaves.
        if (!isSelected)
        {
            selected.SetActive(false);
        }

        dragging = false;
    }

    public void OnPointerDown(BaseEventData eventData)
    {
    }

    void Update()
    {
        if (SelectedByOther)
        {
            Forbid();
        }
        else
        {
            // Because the lock is reapplied every frame, an achievement earned while the screen is
            // open unlocks the icon without another Init.
            Unlock = IsAvailable;
        }
        // The tooltip holding the lock text from Init shows only while the character is
        // unavailable.
        Tooltip.enabled = !IsAvailable;

        // Plays the click sound on any left-button press while the pointer is over the icon, apart
        // from the button's own click handling.
        if (Input.GetMouseButtonDown(0))
        {
            if (mouseAbove && clickSound != null)
            {
                SoundManager.StaticPlaySound(clickSound);
            }
        }
    }
}

/*
 * Represents one character slot on a selection screen and forwards its work to a
 * SelectionSlotRegime. The regime is created on first need, as a multiplayer or a single-player
 * variant depending on MainMenuScene.MultiplayerSelected, and is kept afterwards. Init and
 * SetCharacter create it; Lock, RemoveCharacter, OnDrop, the network update methods and Occupied
 * use slotRegime directly, so one of the first two must run before them. The network methods pass
 * slot state, owner and character strings through to the regime.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelectionSlot : MonoBehaviour, IPointerDownHandler, IDropHandler
{
    [SerializeField]
    public TranslateText characterName;
    [SerializeField]
    public Image characterImage;
    [SerializeField]
    public Image characterImageLight;
    [SerializeField]
    public Image characterImageFree;
    [SerializeField]
    public Image characterImageLocked;
    [SerializeField]
    public CustomButton selectButton;
    [SerializeField]
    public Button characterButton;
    [SerializeField]
    public Image padlock;
    [SerializeField]
    public GameObject light;    
    [SerializeField]
    public NetworkCharacterSelector networkSelector;
    [SerializeField]
    public AudioClip clickSound;
    
    [HideInInspector]
    public Balance.CharacterDescription currentCharacter;
    [HideInInspector]
    public SceneCharactersSelection sceneSelection;
    [HideInInspector]
    public int index;
    
    public UnityEngine.Events.UnityAction<Balance.CharacterDescription, CharacterSelectionSlot> electAction;
    public UnityEngine.Events.UnityAction iconAction;
    public bool locked = false;

    public string freeStr;
    public string lockedStr;
    
    private UniversalTooltip tooltip;
    private SelectionSlotRegime slotRegime;
    
    public UniversalTooltip Tooltip
    {
        // Looks up the UniversalTooltip component on first access and caches it; while none is
        // found, each access searches again.
        get
        {
            if (tooltip == null)
            {
                tooltip = GetComponent<UniversalTooltip>();
            }

            return tooltip;
        }
    }
    
    public bool Occupied
    {
        get { return this.slotRegime.Occupied; }
    }

    /// <summary>
    /// Stores the scene, icon action and index, then passes the election and click callbacks to the
    /// regime; the electAction field itself is not set here.
    /// </summary>
    public void Init(bool isFree, SceneCharactersSelection sceneSelection, UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction<Balance.CharacterDescription, CharacterSelectionSlot> electAction,
        UnityEngine.Events.UnityAction<Balance.CharacterDescription> characterClickAction, int index)
    {
        this.sceneSelection = sceneSelection;
        this.iconAction = action;
        this.index = index;
        
        GenerateRegime();
        slotRegime.Init(isFree, action, electAction, characterClickAction);
    }

    public void Lock(bool lockSlot)
    {
        slotRegime.Lock(lockSlot);
    }

    public void SetCharacter(Balance.CharacterDescription character, bool hideSelectButton = false)
    {
        GenerateRegime();
        slotRegime.SetCharacter(character, hideSelectButton);
        
    }

    public void RemoveCharacter()
    {
        slotRegime.RemoveCharacter();
    }
    
    #region IDropHandler implementation

    public void OnDrop(PointerEventData eventData)
    {
        slotRegime.OnDrop(eventData);
    }

    #endregion

    #region Network

    public void UpdateSlotState(string state)
    {
        slotRegime.UpdateSlotState(state);
    }

    public void UpdateSlotOwner(PhotonPlayer owner)
    {
        slotRegime.UpdateSlotOwner(owner);
    }

    public void UpdateSlotOwner(string ownerSDK)
    {
        slotRegime.UpdateSlotOwner(ownerSDK);
    }
    
    public void UpdateSlotCharacter(string character)
    {
        slotRegime.UpdateSlotCharacter(character);
    }

    #endregion

    /// <summary>
    /// The body is empty, so pointer-down events produce no action in this class.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }
    
    private void GenerateRegime()
    {
        // The mode is read once; changing MultiplayerSelected later does not replace an existing
        // regime.
        if (slotRegime == null)
        {
            if (MainMenuScene.MultiplayerSelected)
            {
                slotRegime = new MultiSelectionSlot(this);
            }
            else
            {
                slotRegime = new SingleSelectionSlot(this);
            }
        }
    }
}

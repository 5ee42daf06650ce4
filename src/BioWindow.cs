/*
 * Shows a modal with one character's biography, first perk, and run, walk and cooling stats, each
 * with a tooltip. EnableBioWindow shows or hides the window. It pauses or unpauses the game panel
 * unless the tutorial is selected, fills the window through Ctor and records it as the panel's
 * current window. The close button, DoClose and both back-button paths all go through
 * OnCloseButton, which calls the panel's ShowBioWindow with null. Awake sets the fixed captions
 * once.
 */
using System;
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;

public class BioWindow : ControlModal
{
    [SerializeField]
    private CharacterSelectionSlot characterIcon;

    [SerializeField]
    private UI.Text specialCaption;

    [SerializeField]
    private UI.Text specialCaptionOnIcon;

    [SerializeField]
    private UI.Text specialText;

    [SerializeField]
    private UI.Text bioCaption;

    [SerializeField]
    private UI.Text bioText;

    [SerializeField]
    private UI.Image specialIcon;
    
    [SerializeField]
    private CharacterPerkBioUI runPerk;
    
    [SerializeField]
    private CharacterPerkBioUI walkPerk;
    
    [SerializeField]
    private CharacterPerkBioUI coldPerk;

    [SerializeField] private PerkUI perkUI;

    private CharacterDescription currentCharacter;

    protected override void Awake()
    {
        base.Awake();
        bioCaption.text = LC.T("Bio_caption");
        // The inline caption gets a trailing colon and space so the perk caption in specialText
        // reads after it. The caption on the icon stays bare.
        specialCaption.text = LC.T("Special_caption") + ": ";
        specialCaptionOnIcon.text = LC.T("Special_caption");
    }

    public void Ctor(CharacterDescription character)
    {
        // A null character changes nothing, so the window keeps whatever the previous call wrote.
        // EnableBioWindow passes null when no character is given.
        if (character == null)
        {
            return;
        }
        // The description is wrapped to maxCharsInDescriptionString characters per line, taken
        // from the visual game settings.
        bioText.text = character.Description.WrapStringByLength(B.gameSettings.visual.maxCharsInStringsForHieroglyphs.maxCharsInDescriptionString);
        // Only the first perk is shown. With no perks, the special caption, icon and tooltip keep
        // their earlier values.
        if (character.perks != null && character.perks.Any())
        {
            specialText.text = character.perks[0].Caption;
            specialIcon.sprite = character.perks[0].Icon;
            // The icon's tooltip component is optional. Without one, the perk's full description
            // is simply not attached.
            var descriptionToolTip = specialIcon.GetComponent<DescriptionToolTip>();
            if (descriptionToolTip != null)
            {
                descriptionToolTip.Text = character.perks[0].FullDescription;
            }
        }

        characterIcon.SetCharacter(character);

        runPerk.Ctor(character.RunSpeedValue);
        walkPerk.Ctor(character.WalkSpeedValue);
        coldPerk.Ctor(character.CoolingRateValue);

        currentCharacter = character;
        InitStatsTooltip(currentCharacter);
    }

    private void InitStatsTooltip(CharacterDescription character)
    {
        // Each stat row may carry a DescriptionToolTip. Its text is the localized base-stat
        // description key for that stat.
        var runPerkToolTip = runPerk.gameObject.GetComponent<DescriptionToolTip>();
        if (runPerkToolTip != null)
        {
            runPerkToolTip.Text = LC.T(character.baseStats.RunSpeedDescription);
        }

        var walkPerkToolTip = walkPerk.gameObject.GetComponent<DescriptionToolTip>();
        if (walkPerkToolTip != null)
        {
            walkPerkToolTip.Text = LC.T(character.baseStats.WalkSpeedDescription);
        }

        var coldPerkToolTip = coldPerk.gameObject.GetComponent<DescriptionToolTip>();
        if (coldPerkToolTip != null)
        {
            coldPerkToolTip.Text = LC.T(character.baseStats.CoolingRateDescription);
        }

    }

    public void EnableBioWindow(bool enable, CharacterDescription character = null)
    {
        gameObject.SetActive(enable);
        if (enable)
        {
            // Opening and closing both skip pausing in the tutorial, so the pause state stays
            // symmetric.
            if (!MainMenuScene.TutorialSelected)
            {
                SceneObj<GamePanel>.SceneInstance.Pause(true, false);
            }
            Ctor(character);


            SceneObj<GamePanel>.SceneInstance.CurrentWindow = SceneObj<GamePanel>.SceneInstance.bioWindow;
        }
        else
        {
            if (!MainMenuScene.TutorialSelected)
            {
                SceneObj<GamePanel>.SceneInstance.Pause(false, false);
            }
            SceneObj<GamePanel>.SceneInstance.CurrentWindow = null;
        }
    }

    protected override void DoClose()
    {
        // Only this path plays the click sound. The back-button paths close silently.
        SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        OnCloseButton();
    }

    public void OnCloseButton()
    {
        SceneObj<GamePanel>.SceneInstance.ShowBioWindow(null);
    }

    protected override Action OnBackButton(Transform parent)
    {
        return () => OnCloseButton();
    }

    /// <summary>
    /// Returning true reports the back press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnCloseButton();
        return true;
    }
}

/*
 * Fills a character biography window from a CharacterDescription: localized caption and
 * description keys derived from the character's name, the first perk's icon and tooltip, the run,
 * walk and cooling stat rows with translated tooltips, and a row of starting item slots. Ctor is
 * the single entry point; it stores the character so FillStartInventory can read it, then scrolls
 * the window back to the top.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class BioStartWindowUI : MonoBehaviour
{
    [SerializeField] private Image characterIcon;
    [SerializeField] private Image specialIcon;
    [SerializeField] private TranslateText bioCaption;
    [SerializeField] private TranslateText bioText;

    [SerializeField] private CharacterPerkBioUI runPerk;
    [SerializeField] private CharacterPerkBioUI walkPerk;
    [SerializeField] private CharacterPerkBioUI coldPerk;
    
    [SerializeField]
    private ItemImage ItemImagePrefab;
    [SerializeField]
    private Image[] ItemPlaces;
    [SerializeField]
    private Image[] AmountPlaces;
    
    private Balance.CharacterDescription currentCharacter;

    public void Ctor(Balance.CharacterDescription character)
    {
        // A null character leaves the window as it was.
        if (character == null)
        {
            return;
        }

        // Keys are built by suffix; a character named hero reads hero_caption and
        // hero_description.
        bioCaption.LocalizationKey = character.name + "_caption";
        // The description wraps at the configured character count, and only when the text uses
        // hieroglyphs.
        bioText.wrapStringLength =
            Balance.SingletonBalanceObject<Balance.GameSettings>.Instance.visual.maxCharsInStringsForHieroglyphs
                .maxCharsInDescriptionString;
        bioText.wrapStringOnlyForHieroglyphs = true;
        bioText.LocalizationKey = character.name + "_description";

        // Only the first perk is shown; a character with no perks keeps whatever special icon was
        // set before.
        if (character.perks != null && character.perks.Any())
        {
            specialIcon.sprite = character.perks[0].Icon;
            var tooltip = specialIcon.GetComponent<UniversalTooltip>();

            if (tooltip != null)
            {
                tooltip.textKey = character.perks[0].FullDescription;
            }
        }

        characterIcon.sprite = (Sprite)character.icon;

        runPerk.Ctor(character.RunSpeedValue);
        walkPerk.Ctor(character.WalkSpeedValue);
        coldPerk.Ctor(character.CoolingRateValue);

        // Must be assigned before FillStartInventory, which reads the field rather than a
        // parameter.
        currentCharacter = character;
        InitStatsTooltip(currentCharacter);
        FillStartInventory();
        
        var scroll = gameObject.GetComponentInChildren<ScrollRect>();

        if (scroll != null)
        {
            // A normalized value of 1 is the top of a vertical ScrollRect, so each new character
            // starts scrolled up.
            scroll.verticalNormalizedPosition = 1;
        }
    }

    private void InitStatsTooltip(Balance.CharacterDescription character)
    {
        var tooltip = runPerk.gameObject.GetComponent<UniversalTooltip>();

        if (tooltip != null)
        {
            tooltip.textKey = LC.T(character.baseStats.RunSpeedDescription);
        }

        tooltip = walkPerk.gameObject.GetComponent<UniversalTooltip>();

        if (tooltip != null)
        {
            tooltip.textKey = LC.T(character.baseStats.WalkSpeedDescription);
        }

        tooltip = coldPerk.gameObject.GetComponent<UniversalTooltip>();

        if (tooltip != null)
        {
            tooltip.textKey = LC.T(character.baseStats.CoolingRateDescription);
        }
    }
    
    /// <summary>
    /// Walks slots by index, pairing ItemPlaces[i] with AmountPlaces[i], so AmountPlaces needs at
    /// least as many entries as ItemPlaces. Slots past the character's item count are hidden along
    /// with their amount labels.
    /// </summary>
    void FillStartInventory()
    {
        var currIndex = 0;
        foreach (var varItemPlace in ItemPlaces)
        {
            
            if (currentCharacter.startItems.Count() > currIndex)
            {
                varItemPlace.sprite = currentCharacter.startItems[currIndex].item.Icon;
                // Amount labels appear only above one: an amount of 3 shows x3, an amount of 1
                // shows nothing.
                if (currentCharacter.startItems[currIndex].amount > 1)
                {
                    AmountPlaces[currIndex].SetActive(true);
                    AmountPlaces[currIndex].GetComponentInChildren<Text>().text = 'x'+currentCharacter.startItems[currIndex].amount.ToString();
                }
                else
                {
                    AmountPlaces[currIndex].SetActive(false);
                }

                var tooltip = varItemPlace.gameObject.GetComponent<UniversalTooltip>();

                if (tooltip != null)
                {
                    tooltip.textKey = currentCharacter.startItems[currIndex].item.FullDescription;
                }

                varItemPlace.SetActive(true);
            }
            else
            {
                varItemPlace.SetActive(false);
                AmountPlaces[currIndex].SetActive(false);
            }

            currIndex++;
        }
    }
}

/*
 * Fills a character description panel from a character description and a preset. Init sets name,
 * bio text and icon, stores both inputs, shows starting items, shows the first perk if any and
 * sets localized section labels. FillStartInventory must run after currentCharacter is set, since
 * it reads the stored character.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;

public class CharacterSelectionDescription : MonoBehaviour
{
    [SerializeField] private Text characterName;
    [SerializeField] private Text characterBio;
    [SerializeField] private Image characterIcon;
    [SerializeField] private RectTransform stats;
    [SerializeField] private PerkUI perk;

    [SerializeField] private ItemImage ItemImagePrefab;
    [SerializeField] private Image[] ItemPlaces;

    private Text[] statTexts;

    private string defaultBio = "Ahvro opjregj pogep. Rugeopwrg ifjop dgp ffrg.";

    private Balance.CharacterDescription currentCharacter;
    private Balance.CharactersPreset preset;

    [SerializeField] private Text startInventoryLabel;
    [SerializeField] private Text bioLabel;
    [SerializeField] private Text statsLabel;
    [SerializeField] private Text specialLabel;

    public void Init(Balance.CharacterDescription character, Balance.CharactersPreset charactersPreset)
    {
        characterName.text = character.Caption;
        characterBio.text = character.Description;
        characterIcon.sprite = character.icon;

        currentCharacter = character;
        preset = charactersPreset;

        FillStartInventory();

        // Only the first perk is shown; with no perks, the perk widget is left as it was.
        if (currentCharacter.perks != null && currentCharacter.perks.Length > 0)
        {
            perk.Ctor(currentCharacter.perks[0]);
        }

        startInventoryLabel.text = LC.T("Start_Inventory_caption");
        bioLabel.text = LC.T("Bio_caption");
        statsLabel.text = LC.T("Stats_caption");
        specialLabel.text = LC.T("Special_caption");
    }

    private void FillStartInventory()
    {
        int i = 0;
        // Slot i shows the icon of starting item i, or is hidden: 2 items and 4 slots show slots 0
        // and 1 and hide 2 and 3. Items beyond the slot count are not shown.
        foreach (var slot in ItemPlaces)
        {
            if (currentCharacter.startItems.Count() > i)
            {
                slot.sprite = currentCharacter.startItems[i].item.Icon;
                slot.SetActive(true);
            }
            else
            {
                slot.SetActive(false);
            }

            i++;
        }
    }
}

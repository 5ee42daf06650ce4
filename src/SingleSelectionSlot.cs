/*
 * Runs a character-selection slot locally with no network sync. Init adds a free or locked caption
 * and disables the network selector. A valid drop hands the dragged character to the stored elect
 * callback and then marks its icon. Setting a character shows the select button unless the caller
 * asks to hide it.
 */
using Balance;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SingleSelectionSlot : SelectionSlotRegime 
{
    public SingleSelectionSlot(CharacterSelectionSlot slot)
    {
        this.slot = slot;
    }

    public override void Init(bool isFree, UnityAction action,
        UnityAction<CharacterDescription, CharacterSelectionSlot> electAction,
        UnityAction<CharacterDescription> characterClickAction)
    {
        base.Init(isFree, action, electAction, characterClickAction);
        slot.characterName.LocalizationKey = isFree ? slot.freeStr : slot.lockedStr;
        slot.networkSelector.Disable();
    }

    public override void OnDrop(PointerEventData eventData)
    {
        if (!slot.locked && slot.currentCharacter == null && eventData.button == PointerEventData.InputButton.Left)
        {
            var personalities = eventData.pointerDrag.GetComponentsInParent<CharactersSelectionPersonageIcon>();
            if (personalities.Length == 0 || !personalities[0].IsAvailable)
            {
                return;
            }
            // The slot is handed the character first; the icon's Elect is called after.
            slot.electAction(personalities[0].currentCharacter, slot);
            personalities[0].Elect();
        }
    }

    public override void SetCharacter(CharacterDescription character, bool hideSelectButton)
    {
        base.SetCharacter(character, hideSelectButton);
        slot.selectButton.SetActive(!hideSelectButton);
    }
}

/*
 * Shared base for the ways a character-selection slot can behave; each subclass holds the slot
 * component it controls and changes that slot's widgets. Init sets the free or locked look, hooks
 * up the select and character buttons, and stores the elect callback. SetCharacter, Lock and
 * RemoveCharacter switch which of the character, free and locked images are visible. The update
 * hooks for state, character and owner do nothing here, so a mode with no network sync can ignore
 * them.
 */
using Balance;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public abstract class SelectionSlotRegime
{
    public UnityAction iconAction;
    /// <summary>
    /// Set by each subclass constructor; Init and the other slot methods read it, so it must be
    /// assigned before they are called.
    /// </summary>
    protected CharacterSelectionSlot slot;

    public virtual bool Occupied
    {
        get { return false; }
    }

    public virtual void Init(
        bool isFree,
        UnityAction action,
        UnityAction<CharacterDescription, CharacterSelectionSlot> electAction,
        UnityAction<CharacterDescription> characterClickAction)
    {
        slot.freeStr = "Free_Slot_caption";
        slot.lockedStr = "Locked_Slot_caption";

        // A slot that is not free counts as locked, and the subclasses' OnDrop refuses drops while
        // it is.
        slot.locked = !isFree;

        slot.characterImageFree.transform.SetActive(isFree);
        slot.characterImageLocked.transform.SetActive(!isFree);
        if (!isFree)
        {
            slot.padlock.gameObject.SetActive(true);
            slot.Tooltip.textKey = LC.T("OverloadedReflector");
        }
        else
        {
            slot.padlock.gameObject.SetActive(false);
        }

        // The select button starts hidden; once shown, a click plays the click sound if one is set
        // and then runs the given action.
        slot.selectButton.gameObject.SetActive(false);
        slot.characterImage.transform.SetActive(false);
        slot.characterImageLight.transform.SetActive(false);
        slot.selectButton.onClick.AddListener(delegate
        {
            if (slot.clickSound != null)
                SoundManager.StaticPlaySound(slot.clickSound);
            action();
        });
        // The character button passes whatever character the slot holds at click time, which is
        // null until SetCharacter runs.
        slot.characterButton.onClick.AddListener(delegate { characterClickAction(slot.currentCharacter); });
        slot.light.SetActive(isFree);
        slot.electAction = electAction;
    }
    public virtual void UpdateSlotState(string state)
    {
    }

    public virtual void UpdateSlotCharacter(string state)
    {
    }

    public virtual void UpdateSlotOwner(PhotonPlayer owner)
    {
    }

    public virtual void UpdateSlotOwner(string ownerSDK)
    {
    }

    public abstract void OnDrop(PointerEventData eventData);

    public virtual void SetCharacter(CharacterDescription character, bool hideSelectButton)
    {
        slot.currentCharacter = character;
        slot.characterName.LocalizationKey = character.name + "_caption";
        // With no full-length icon, the images keep their previous sprites but are still made
        // visible.
        if (character.fullLengthIcon != null)
        {
            slot.characterImage.sprite = character.fullLengthIcon;
            slot.characterImageLight.sprite = character.fullLengthIconLight;
        }
		slot.characterImage.transform.SetActive(true);
		slot.characterImageLight.transform.SetActive(true);
        slot.characterImageFree.transform.SetActive(false);
        slot.characterImageLocked.transform.SetActive(false);
    }

    public virtual void Lock(bool lockSlot)
    {
        slot.characterImageFree.transform.SetActive(!lockSlot);
        slot.characterImageLocked.transform.SetActive(lockSlot);
        slot.characterImage.transform.SetActive(false);
        slot.characterImageLight.transform.SetActive(false);
    }

    public virtual void RemoveCharacter()
    {
        slot.currentCharacter = null;
        slot.characterImage.transform.SetActive(false);
        slot.characterImageLight.transform.SetActive(false);
        slot.characterImageFree.transform.SetActive(true);
        slot.characterName.LocalizationKey = slot.freeStr;
        // Clearing the character also resets the caption to the free text and hides the select
        // button.
        slot.selectButton.SetActive(false);
    }
}

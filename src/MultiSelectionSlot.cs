/*
 * Runs a character-selection slot in a networked room, where each slot's state is kept in Photon
 * room properties and a network selector widget shows its owner, character and readiness. Init
 * does the shared setup, then adds remove and ready buttons that write the slot's state property
 * keyed by its index. A drop is accepted only from the slot's local owner and goes to the scene as
 * a new-character request. The Update methods pass property changes straight to the network
 * selector.
 */
using Balance;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MultiSelectionSlot : SelectionSlotRegime 
{
    public MultiSelectionSlot(CharacterSelectionSlot slot)
    {
        this.slot = slot;
    }

    public override bool Occupied
    {
        get { return slot.networkSelector.Occupied; }
    }

    public override void Init(bool isFree, UnityAction action,
        UnityAction<CharacterDescription, CharacterSelectionSlot> electAction,
        UnityAction<CharacterDescription> characterClickAction)
    {
        base.Init(isFree, action, electAction, characterClickAction);
        slot.networkSelector.Init(slot, false);
        // Removing runs the shared action, resets the slot to CONNECTED_PLAYER under the key "RPSS
        // {index}" (for index 2 that is "RPSS 2"), then asks the scene to drop the character from
        // the room.
        slot.networkSelector.removeButton.onClick.AddListener(delegate
        {
            if (slot.clickSound != null)
                SoundManager.StaticPlaySound(slot.clickSound);
            action();
            PhotonUtils.SetProperty(PhotonNetwork.room, string.Format("{0} {1}", "RPSS", slot.index.ToString()),
                SlotState.CONNECTED_PLAYER);
            slot.sceneSelection.RemoveCharacterFromRoom(slot.index);
        });
        slot.networkSelector.readyButton.onClick.AddListener(delegate
        {
            if (slot.clickSound != null)
                SoundManager.StaticPlaySound(slot.clickSound);
            PhotonUtils.SetProperty(PhotonNetwork.room, string.Format("{0} {1}", "RPSS", slot.index.ToString()),
                SlotState.READY);
        });
    }

    public override void OnDrop(PointerEventData eventData)
    {
        // Only the player who owns this slot, on their own client, may drop a character into it.
        if (slot.networkSelector.player == null || !slot.networkSelector.player.IsLocal)
            return;
        if (!slot.locked && slot.currentCharacter == null && eventData.button == PointerEventData.InputButton.Left)
        {
            var personalities = eventData.pointerDrag.GetComponentsInParent<CharactersSelectionPersonageIcon>();
            // Unlike the single mode, this also refuses an icon that another player has already
            // picked.
            if (personalities.Length == 0 || !personalities[0].IsAvailable || personalities[0].SelectedByOther)
            {
                return;
            }
            // Nothing is set on the slot here; the scene is asked to add the character for this
            // slot index instead.
            SceneCharactersSelection.NewCharacter(personalities[0].currentCharacter, slot.index);
        }
    }
    
    public override void UpdateSlotCharacter(string character)
    {
        slot.networkSelector.UpdateSlotCharacter(character);
    }

    public override void UpdateSlotOwner(PhotonPlayer owner)
    {
        slot.networkSelector.UpdateSlotOwner(owner);
    }

    public override void UpdateSlotOwner(string ownerSDK)
    {
        slot.networkSelector.UpdateSlotOwner(ownerSDK);
    }
    
    public override void UpdateSlotState(string state)
    {
        slot.networkSelector.UpdateSlotState(state);
    }
}

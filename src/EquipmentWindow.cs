/*
 * Shows one hero's outerwear slot and a display model, and equips outerwear from item images
 * dropped on it. Show stores the hero and its Ammo, subscribes to the Ammo change event and runs
 * an initial refresh. Each change re-equips the outerwear place and rebuilds the model through
 * CharacterModelCamera. Hide undoes the subscription and destroys the model. While the hero has an
 * active task, the outerwear place is disabled and Equip refuses drops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Balance;


public class EquipmentWindow : MonoBehaviour, IDropHandler
{
    [SerializeField]
    CharacterModelCamera charCameraPrefab;

    [SerializeField]
    ItemImagePlace outerwearPlace;

    Ammunition currentAmmunition;

    GameObject characterModel;
    CharacterModelCamera charCameraInstance;
    /// <summary>
    /// True while the image places are disabled.
    /// </summary>
    bool hasActiveTask = false;

    Hero character;

    Hero CurrentCharacter
    {
        get
        { 
            return character; 
        }
        set
        {
            character = value;
            currentAmmunition = value == null ? null : value.Ammo;
        }
    }

    /// <summary>
    /// Runs only while Show has left the component enabled, which needs a non-null hero. It toggles
    /// the places only when the active task appears or clears.
    /// </summary>
    void Update()
    {
        if (character.Entity.ActiveTask != null && !hasActiveTask)
        {
            SetEnabledImagePlaces(false);
        }
        else if (character.Entity.ActiveTask == null && hasActiveTask)
        {
            SetEnabledImagePlaces(true);
        }
    }

    void SetEnabledImagePlaces(bool enable)
    {
        outerwearPlace.SetEnabled(enable);
        hasActiveTask = !enable;
    }

    /// <summary>
    /// An existing model is destroyed one frame later by the coroutine, which then calls back here
    /// to create a new one. The new instance is placed 1000 units up.
    /// </summary>
    private void RebuildModel()
    {
        if(charCameraInstance != null)
        {
            StartCoroutine(WaitForDestroyEqipObj());
        }
        else if (charCameraPrefab != null)
        {
            charCameraInstance = Instantiate(charCameraPrefab);
            charCameraInstance.transform.position = Vector3.up * 1000;
            charCameraInstance.Ctor(CurrentCharacter);
        }
    }

    /// <summary>
    /// Succeeds only for outerwear with a positive amount that differs from what is worn, and only
    /// when there is no active task. An image from another Ammunition is swapped; otherwise the
    /// item is attached from the image's inventory pool.
    /// </summary>
    public bool Equip(ItemImage image)
    {
        var equipment = image == null ? null : image.Item.item as Equipment;
        if (hasActiveTask || equipment == null || image.Item.Amount <= 0)
            return false;

        if (equipment is Outerwear && currentAmmunition.CurrentOuterwear != image.Item.item)
        {
            if (image.FromAmmunition != null)
            {
                Ammunition.SwapOuterwear(image.FromAmmunition, currentAmmunition);
            }
            else
            {
                currentAmmunition.AttachOuterwear(image.Item, image.FromInventory.Pool);
            }

            return true;
        }

        return false;
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Equip(GetValidPointerData(eventData));
        }
    }

    public void Show(Hero character)
    {
        CurrentCharacter = character;
        enabled = CurrentCharacter != null;
        outerwearPlace.gameObject.SetActive(enabled);
        if (!enabled)
            return;

        currentAmmunition.OnAmmoChanged += OnCurrentAmmoChanged;
        gameObject.SetActive(true);
        OnCurrentAmmoChanged();
        SetEnabledImagePlaces(character.Entity.ActiveTask == null);        
    }

    public void Hide()
    {
        if (CurrentCharacter == null)
            return;

        currentAmmunition.OnAmmoChanged -= OnCurrentAmmoChanged;
        CurrentCharacter = null;
        outerwearPlace.Disarm();
        gameObject.SetActive(false);

        if(charCameraInstance != null)
        {
            Destroy(charCameraInstance.gameObject);
            charCameraInstance = null;
        }
    }

    ItemImage GetValidPointerData(PointerEventData eventData)
    {
        if (eventData != null && eventData.pointerDrag != null)
        {
            var image = eventData.pointerDrag.GetComponent<ItemImage>();
            if (image == null)
                return null;

            // Drop is called on any dragged ItemImage before the Equipment check, so images that
            // are not equipment are dropped too.
            image.Drop();
            if (!(image.Item.item is Equipment))
                return null;

            return image;
        }
        return null;
    }

	void OnCurrentAmmoChanged()
	{
        // The worn outerwear is wrapped in a new instance of amount 1 for the slot.
        outerwearPlace.Equip(new ItemInstance(currentAmmunition.CurrentOuterwear, 1), CurrentCharacter.ItemsPool, currentAmmunition, true);

        RebuildModel();
	}

    private IEnumerator WaitForDestroyEqipObj()
    {
        yield return null;
        Destroy(charCameraInstance.gameObject);
        charCameraInstance = null;
        RebuildModel();
    }
}

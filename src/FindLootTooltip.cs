using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short-lived panel telling the local player which items a character has just got, with the
/// character's portrait. Made from the Resources prefab "FindLootTooltip".
/// </summary>
public class FindLootTooltip : MonoBehaviour
{
    [SerializeField]
    private Image characterIcon;

    [SerializeField]
    private Text itemsText;

    [SerializeField]
    private float showTime = 3f;

    /// <summary>
    /// The items are read at once, so a lazy sequence lists what they are at the time of the call.
    /// Nothing is shown for an empty list or for another player's character.
    /// </summary>
    public static void ShowTooltip(CharacterEntity character, IEnumerable<ItemInstance> items)
    {
        List<ItemInstance> found = items.ToList();
        if (found.Count == 0 || !character.Instance.IsLocalPlayer)
        {
            return;
        }
        FindLootTooltip tooltip = (Instantiate(Resources.Load("FindLootTooltip")) as GameObject).GetComponent<FindLootTooltip>();
        SceneObj<GamePanel>.SceneInstance.SetTooltipParent(tooltip.gameObject);
        tooltip.characterIcon.sprite = character.Description.Icon;
        tooltip.itemsText.text = LC.T("find_loot_tooltip", string.Join(", ", found.Select(item => item.Amount > 1 ? item.item.Caption + " x" + item.Amount : item.item.Caption)));
        Destroy(tooltip.gameObject, tooltip.showTime);
    }
}

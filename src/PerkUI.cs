/*
 * Fills one perk entry from a Balance.Perk: the caption goes in as given, while the description is
 * localized through LC.T.
 */
using UnityEngine;
using UnityEngine.UI;
public class PerkUI : MonoBehaviour
{
    [SerializeField]
    Text perkCaption;
    [SerializeField]
    Text perkDescription;
    [SerializeField]
    Image perkIcon;
    public void Ctor(Balance.Perk perk)
    {
        perkIcon.sprite = perk.Icon;
        perkCaption.text = perk.Caption;
        // The description Text is optional; when it is unassigned, only the icon's tooltip gets
        // the description.
        if (perkDescription != null)
        {
            perkDescription.text = LC.T(perk.Description);
        }
        var desc = perkIcon.GetComponent<DescriptionToolTip>();
        if (desc != null)
        {
            desc.Text = LC.T(perk.Description);
        }
    }
}

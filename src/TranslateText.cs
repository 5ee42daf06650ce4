using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localised text of LocalizationKey in the Text of this object, wrapped at
/// wrapStringLength characters when that is positive.
/// </summary>
public class TranslateText : MonoBehaviour
{
    [SerializeField]
    private string localizationKey;

    public int wrapStringLength;

    public bool wrapStringOnlyForHieroglyphs;

    private Text targetText;

    public Text TargetText
    {
        get
        {
            if (this.targetText == null)
            {
                this.targetText = GetComponent<Text>();
            }
            return this.targetText;
        }
    }

    public string LocalizationKey
    {
        get { return this.localizationKey; }
        set
        {
            this.localizationKey = value;
            UpdateText();
        }
    }

    private void Start()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (!string.IsNullOrEmpty(this.localizationKey))
        {
            TargetText.text = LC.T(this.localizationKey).WrapStringByLength(this.wrapStringLength, this.wrapStringOnlyForHieroglyphs);
        }
    }
}

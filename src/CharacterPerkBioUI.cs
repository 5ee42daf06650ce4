/*
 * Rebuilds a row of pinsCount pins under pinContainer and lights the first one, two or three pins
 * for a Low, Medium or High stat value.
 */
using UnityEngine;

public class CharacterPerkBioUI : MonoBehaviour {

    [SerializeField]
    GameObject pinContainer;

    [SerializeField]
    int pinsCount;

    [SerializeField]
    PerkPinUI pinPrefab;

    public void Ctor(Balance.CharacterStatValue statValue) {
        pinContainer.transform.DestroyAllChildren();

        // Any other value leaves delta at 0, so every pin is off. For example, High with pinsCount
        // 5 lights pins 0 to 2 and leaves 3 and 4 off.
        int delta = 0;
        switch (statValue) {
            case Balance.CharacterStatValue.Low:
                delta = 1;
                break;
            case Balance.CharacterStatValue.Medium:
                delta = 2;
                break;
            case Balance.CharacterStatValue.High:
                delta = 3;
                break;
        }

        for(int i = 0; i < pinsCount; i++)
        {
            var pin = Instantiate(pinPrefab);
            pin.transform.SetParent(pinContainer);
            pin.transform.localPosition = Vector3.zero;
            pin.transform.localScale = Vector3.one;
            pin.Enable(i < delta);
        }
    }
}

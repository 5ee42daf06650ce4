/*
 * Fades the object by the mouse's distance from the position recorded in Awake, recomputing on
 * enable and every frame.
 */
using FullInspector;
using UnityEngine;
using DG.Tweening;

public class HideableObjectUI : BaseBehavior {

    [SerializeField]
    Balance.ValueFormula formula;

    Vector3 center;

    protected override void Awake() {
        base.Awake();
        center = transform.position;
    }

    void Update() {
        HideFromDistance();
    }

    void OnEnable() {
        HideFromDistance();
    }

    void HideFromDistance() {
        var distance = (center - InputController.MouseScreenPos).magnitude;
        // The formula turns the distance into an alpha clamped to 0..1, applied at once through a
        // zero-length fade.
        var distAlpha = Mathf.Clamp01((float)formula.GetValue(distance));
        gameObject.DOFade(distAlpha, 0f);
    }

}

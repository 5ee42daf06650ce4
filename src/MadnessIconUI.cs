using UnityEngine;

public class MadnessIconUI : EffectIconBigUI {
    protected override void Appear() {
        // Includes inactive children; the animator is enabled and its object is shown.
        Animator animator = GetComponentInChildren<Animator>( true );
        animator.enabled = true;
        animator.gameObject.SetActive( true );
    }
}

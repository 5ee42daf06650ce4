using UnityEngine;

public class MadnessIconUI : EffectIconBigUI {
    protected override void Appear() {
        // Includes inactive children; the animator is enabled but its object is hidden.
        Animator animator = GetComponentInChildren<Animator>( true );
        animator.enabled = true;
        animator.gameObject.SetActive( false );
    }
}

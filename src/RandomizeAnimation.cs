/*
 * On Awake, plays stateName on layer 0 of the nearest Animator here or above, starting from a
 * random point in the clip.
 */
using UnityEngine;

public class RandomizeAnimation : MonoBehaviour {

    public string stateName;

    private void Awake() {
        Animator animator = this.GetComponentInParent<Animator>();
        if (animator == null) {
            Debug.LogError("Game object does not have animator component");
            return;
        }
        animator.Play(this.stateName, 0, Random.value);
    }
}

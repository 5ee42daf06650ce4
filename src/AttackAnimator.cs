/*
 * Exposes this object's Animator, fetched with GetComponent on every read.
 */
using UnityEngine;

public class AttackAnimator : MonoBehaviour
{
    public Animator Animator
    {
        get { return GetComponent<Animator>(); }
    }
}

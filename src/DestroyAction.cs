/*
 * Play removes this GameObject after delay seconds.
 */
using UnityEngine;

public class DestroyAction : MonoBehaviour
{
    [SerializeField]
    float delay;

    public void Play()
    {
        Destroy(gameObject, delay);
    }
}

/*
 * Hides the target object while this trigger overlaps any wall tile and counts overlaps, so it
 * reappears only after the last one exits; the counter is kept at zero or above.
 */
using UnityEngine;

public class ObjectHideByCollistion : MonoBehaviour
{
	[SerializeField]
	private GameObject obj;
    private int enterCount;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<WallTile>() != null)
        {
            obj.SetActive(false);
            enterCount++;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<WallTile>() != null)
        {
            enterCount--;

            if (enterCount < 0)
                enterCount = 0;

            if (enterCount == 0)
                obj.SetActive(true);
        }
    }
}

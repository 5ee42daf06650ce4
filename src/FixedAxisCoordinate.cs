/*
 * Forces one coordinate of this object's transform to the configured value in every LateUpdate,
 * after this frame's Update logic has moved it, leaving the other two axes free.
 */
using UnityEngine;

public class FixedAxisCoordinate : MonoBehaviour
{
    [SerializeField]
    private Axis axis;

    [SerializeField]
    private float position;

    private enum Axis
    {
        x,
        y,
        z
    }

    private void LateUpdate()
    {
        switch (axis)
        {
            case Axis.x:
                transform.SetX(position);
                break;
            case Axis.y:
                transform.SetY(position);
                break;
            case Axis.z:
                transform.SetZ(position);
                break;
        }
    }
}

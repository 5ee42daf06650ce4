/*
 * Locks one Euler angle of the transform to the configured value in LateUpdate, after this frame's
 * movement; the other two angles are read back and kept.
 */
using UnityEngine;

public class FixedEulersAngle : MonoBehaviour
{
    [SerializeField]
    private Axis axis;

    [SerializeField]
    private float angle;

    private enum Axis
    {
        x,
        y,
        z
    }

    private void LateUpdate()
    {
        //We use transform.eulerAngles instead of transform.SetEulersAngle
        Vector3 resultAngles = transform.eulerAngles;
        switch (axis)
        {
            case Axis.x:
                resultAngles.x = angle;
                break;
            case Axis.y:
                resultAngles.y = angle;
                break;
            case Axis.z:
                resultAngles.z = angle;
                break;
        }
        // Writing the full vector back sets the world-space rotation, because eulerAngles is the
        // world-space property.
        transform.eulerAngles = resultAngles;
    }
}

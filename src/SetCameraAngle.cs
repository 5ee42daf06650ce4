/*
 * Copies the main camera's rotation each frame so the object faces the same way as the camera.
 */
using UnityEngine;

public class SetCameraAngle : MonoBehaviour
{
    void Update()
    {
        transform.eulerAngles = Camera.main.transform.eulerAngles;
    }
}

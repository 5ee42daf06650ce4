/*
 * Exposes an isometric position that is not stored here but read from and written to the transform
 * on every access.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IsoObject : MonoBehaviour {
    //Position in isometric world coordinates
    public Vector3 Position {
        get { return transform.GetIsometricPosition (); }
        set { transform.SetIsometricPosition (value); }
    }
}

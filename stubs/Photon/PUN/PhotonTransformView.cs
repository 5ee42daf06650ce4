// Stand-in for PUN's PhotonTransformView: a transform's sync, with no other machine to send it to.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
}

// Stand-in for PUN's Photon.MonoBehaviour: a script with its GameObject's PhotonView at hand.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView view;

        public PhotonView photonView
        {
            get
            {
                if (view == null)
                    view = GetComponent<PhotonView>();
                return view;
            }
        }
    }
}

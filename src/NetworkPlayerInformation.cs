/*
 * Holds one player row's character image and nickname text.
 */
using UnityEngine.UI;

public class NetworkPlayerInformation {
    public Image characterImage;
    public Text nickName;
}

/*
 * A popup listing friends who can be invited into a given slot. Open shows the panel and its
 * background, spawns one entry per friend detail and makes a background click close the panel.
 * Close destroys the entries and hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitePanelDetails {
    public FriendGUIDetails[] friends;
}

public class InvitePanelGUI : MonoBehaviour {
    [SerializeField]
    private Transform gridParent;
    [SerializeField]
    private GameObject friendPrefab;
    [SerializeField]
    private Button background;
    public void Open(InvitePanelDetails details, int slot) {
        gameObject.SetActive(true);
        background.gameObject.SetActive(true);
        CreateAllFriends(details, slot);
        // Listeners are cleared first so that repeated opens leave a single Close handler on the
        // background.
        background.onClick.RemoveAllListeners();
        background.onClick.AddListener(Close);
        LogModule<LogModuleConfigs.Global>.i("Open Invite Friend Panel");
    }

    public void Close() {
        gridParent.DestroyAllChildren(false);
        gameObject.SetActive(false);
        background.gameObject.SetActive(false);
        LogModule<LogModuleConfigs.Global>.i("Close Invite Friend Panel");
    }

    /// <summary>
    /// Each entry receives the slot index and Close as its callback.
    /// </summary>
    private void CreateAllFriends(InvitePanelDetails details, int fromSlot) {
        for (int i = 0; i < details.friends.Length; i++) {
            GameObject obj = Instantiate(friendPrefab);
            obj.transform.SetParent(gridParent);
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<FriendGUI>().Init(details.friends[i], fromSlot, Close);
        }
    }
}

/*
 * Extends the dialog bubble with a hero name and icon and, in multiplayer, a nickname and a
 * connection status badge. Ctor applies the status through SetDialogStatus first and then runs the
 * base fade and lifetime setup. A status change swaps the badge sprite, text and color, may post a
 * local chat line, and starts or stops the badge's loading animation. Flip mirrors the bubble for
 * placement on the other side.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Balance;

public class DialogTooltipIcon : DialogTooltip
{
    #region Serialized

    [SerializeField] Text heroName;
    [SerializeField] Image heroIcon;

    [SerializeField] VerticalLayoutGroup layout;

    [SerializeField, Header("MultiPlayer")] Text nickName;
    [SerializeField] Text connectionStatusText;
    [SerializeField] Image connectionStatusImage;
    [SerializeField] Sprite connectedImage;
    [SerializeField] Sprite disconnectedImage;
    [SerializeField] Sprite connectingImage;
    [SerializeField] Color connectedTextColor;
    [SerializeField] Color disconnectedTextColor;
    [SerializeField] Color connectingTextColor;

    #endregion

    Balance.CharacterDescription description;
    DialogStatus networkStatus;
    StringBuilder sb;

    /// <summary>
    /// Network mode shows the nickname and status parts in place of the hero name and makes the
    /// padding symmetric using the larger side: left 10 and right 30 become 30 and 30; passing
    /// false does not restore the old padding.
    /// </summary>
    public void NetworkStatusEnable(bool value)
    {
        heroName.SetActive(!value);
        nickName.SetActive(value);
        connectionStatusImage.SetActive(value);
        connectionStatusText.SetActive(value);

        if (value)
        {
            int padding = Mathf.Max(layout.padding.left, layout.padding.right);
            layout.padding.right = padding;
            layout.padding.left = padding;
        }
 
    }

    void SetDialogIconComponents(Sprite statusImage, string connectedStatusText, Color connectedStatusTextColor,
                                 bool NetworkStatusEnabled, bool sendToChat, bool animation = false)
    {
        NetworkStatusEnable(NetworkStatusEnabled);
        connectionStatusImage.sprite = statusImage;
        connectionStatusText.text = connectedStatusText;
        connectionStatusText.color = connectedStatusTextColor;
        // Reads Entity, so Entity must be set before a connection status is applied.
        nickName.text = Entity.NickName != null ? Entity.NickName : string.Empty;
        var chatPanel = SceneObj<GamePanel>.SceneInstance.chatPanel;
        if (sendToChat)
            chatPanel.SendLocalMessage(nickName.text, connectedStatusText, connectedStatusTextColor);
        if (animation)
            connectionStatusImage.GetComponent<LoadingAnimation>().StartAnimation();
        else
            connectionStatusImage.GetComponent<LoadingAnimation>().StopAnimation();
    }

    /// <summary>
    /// Connected and disconnected statuses post to chat; connecting animates the badge without a
    /// chat line; disconnected also sends a second line in black after the first.
    /// </summary>
    public void SetDialogStatus(DialogStatus status)
    {
        switch (status)
        {
            case DialogStatus.None:
                NetworkStatusEnable(false);
                break;
            case DialogStatus.PlayerConncected:
                SetDialogIconComponents(connectedImage, LC.T("Coop_PlayerConnected"), connectedTextColor, true, true);
                break;
            case DialogStatus.PlayerConnecting:
                SetDialogIconComponents(connectingImage, LC.T("Coop_PlayerConnecting"), connectingTextColor, true, false, true);
                break;
            case DialogStatus.PlayerDisconnected:
                SetDialogIconComponents(disconnectedImage, LC.T("Coop_PlayerLeft_1"), disconnectedTextColor, true, true);
                SceneObj<GamePanel>.SceneInstance.chatPanel.SendLocalMessage(nickName.text, LC.T("Coop_PlayerLeft_2"), Color.black);
                break;
            case DialogStatus.ChatMessage:
                // A chat message only hides the hero name and balances the padding; the network
                // parts are left as they are.
                heroName.SetActive(false);
                int padding = Mathf.Max(layout.padding.left, layout.padding.right);
                layout.padding.right = padding;
                layout.padding.left = padding;
                break;
        }
    }

    #region Public Methods

    public override void Ctor(float lifeTime, float fadeTime, float deferedTime, DialogStatus status = DialogStatus.None,
                              bool ignoreFade = false)
    {
        // The status is applied before the base setup so the bubble's content is set before its
        // fade and show coroutine begin.
        SetDialogStatus(status);
        base.Ctor(lifeTime, fadeTime, deferedTime, status, ignoreFade);
    }

    #endregion

    #region Properties

    public Balance.CharacterDescription Description
    {
        get { return description; }

        set
        {
            // Dereferences the value, so it must not be null.
            description = value;
            heroName.text = value.Caption;
            heroIcon.sprite = value.fullLengthIcon.asset;
        }
    }

    #endregion

    /// <summary>
    /// Mirror Tooltip component
    /// </summary>
    public void Flip()
    {
        // Anchors the bubble to the parent's right edge with a right pivot and negates its x
        // offset, moves the status badge anchor to the top left, moves the icon frame anchor to
        // the right, mirrors the icon horizontally and swaps left and right padding.
        var rectTransform = (RectTransform) transform;
        var pos = rectTransform.anchoredPosition;
        rectTransform.anchorMin = Vector2.right;
        rectTransform.anchorMax = Vector2.right;
        rectTransform.pivot = Vector2.right;
        pos.x = -pos.x;
        rectTransform.anchoredPosition = pos;
        var connectionStatus = (RectTransform) connectionStatusImage.transform;
        pos = connectionStatus.anchoredPosition;
        connectionStatus.anchorMin = Vector2.up;
        connectionStatus.anchorMax = Vector2.up;
        pos.x = -pos.x;
        connectionStatus.anchoredPosition = pos;
        var iconImage = (RectTransform) heroIcon.transform.parent;
        pos = iconImage.anchoredPosition;
        iconImage.anchorMin = Vector2.right;
        iconImage.anchorMax = Vector2.right;
        pos.x = -pos.x;
        iconImage.anchoredPosition = pos;
        heroIcon.transform.localScale = new Vector3(-1, 1, 1);
        var padding = layout.padding;
        var temp = padding.left;
        padding.left = padding.right;
        padding.right = temp;
        layout.padding = padding;
    }
}

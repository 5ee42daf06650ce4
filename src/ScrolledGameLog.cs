/*
 * Game log in a scroll view. After each printed message, the newest entry (messages.First) gets a
 * colour-tint transition and the oldest is destroyed once the count exceeds the configured
 * maximum. The view then jumps to the bottom unless the player is scrolling. Pointer hover is
 * mirrored into InputController.cursorOnGameLog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ScrolledGameLog : IGameLog, IPointerEnterHandler, IPointerExitHandler
{

    ScrollRect scroll;
    /// <summary>
    /// Toggled by PlayerStartScroll and PlayerStopScroll; it keeps new messages from pulling the
    /// view away while the player is scrolling.
    /// </summary>
    bool isPlayerScroll = false;
    public GameObject posIfLogOpen, posIfLogClose;
    protected override void Awake()
    {
        base.Awake();
        this.scroll = GetComponentInChildren<ScrollRect>();
    }
    protected override void PostPrintCallback()
    {
        messages.First.Value.transition = Selectable.Transition.ColorTint;
        // With a maximum of 50, the 51st message removes the Last node and destroys its object.
        if (messages.Count > B.gameSettings.gameLogSettings.InGameLogMaxMessagesCount)
        {
            Destroy(messages.Last.Value.gameObject);
            messages.RemoveLast();
        }
        // Rebuilds the layout first, so the scroll position takes the new entry into account.
        Canvas.ForceUpdateCanvases();
        ScrollDown();
    }
    private void OnEnable()
    {
        StartCoroutine(ScrollDownOnEnable());
    }

    void OnDisable()
    {
        // Clears the hover flag, since the object is disabled while it may still be set.
        InputController.cursorOnGameLog = false;
    }

    private void ScrollDown()
    {
        if (!isPlayerScroll)
        {
            scroll.verticalNormalizedPosition = 0;
        }
    }
    IEnumerator ScrollDownOnEnable()
    {
        // Waits one frame after enabling so the layout settles before scrolling to the bottom.
        yield return null;
        scroll.verticalNormalizedPosition = 0;
    }
    public void PlayerStartScroll()
    {
        isPlayerScroll = true;
    }
    public void PlayerStopScroll()
    {
        isPlayerScroll = false;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        InputController.cursorOnGameLog = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        InputController.cursorOnGameLog = false;
    }
}

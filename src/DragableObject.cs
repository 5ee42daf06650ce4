using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets the player drag this object with the pointer while isDraggable; it goes back to where it
/// was when dropped, the drop target having taken what it needs from the drag.
/// </summary>
public class DragableObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool isDraggable = true;

    public Action beginDragAction;

    private bool dragging;
    private Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!this.isDraggable)
        {
            return;
        }
        this.dragging = true;
        this.startPosition = transform.position;
        if (this.beginDragAction != null)
        {
            this.beginDragAction();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.dragging)
        {
            transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this.dragging)
        {
            this.dragging = false;
            transform.position = this.startPosition;
        }
    }
}

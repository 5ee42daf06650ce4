using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of modal windows. Shown (enabled) modals are stacked: the latest shown is
/// CurrentModalControl and its canvas is sorted above the ones before it; modals take the back
/// button while shown. Close and the back button go through DoClose, which subclasses may change;
/// the base DoClose destroys the window. A subclass that gives BackgroundDarkParent gets a dark
/// background there, shown with the window, that runs OnBackButton(parent) when clicked.
/// </summary>
public class ControlModal : MonoBehaviour, IBackButtonHandler
{
    private const int SortingOrderStep = 10;
    private static readonly Color DarkBackColor = new Color(0f, 0f, 0f, 0.5f);
    private static readonly List<ControlModal> openModals = new List<ControlModal>();

    private GameObject darkBack;

    public static ControlModal CurrentModalControl
    {
        get { return openModals.Count > 0 ? openModals[openModals.Count - 1] : null; }
    }

    protected virtual Transform BackgroundDarkParent
    {
        get { return null; }
    }

    /// <summary>
    /// Sorts canvas above the modals opened before modal; with no modal, above every open one.
    /// </summary>
    public static void SetCurrentUISortingLayer(Canvas canvas, ControlModal modal)
    {
        if (canvas == null)
        {
            return;
        }
        int level = modal != null ? openModals.IndexOf(modal) + 1 : openModals.Count + 1;
        canvas.sortingOrder = level * SortingOrderStep;
    }

    protected virtual void Awake()
    {
        AndroidBackButtonManager.AddHandler(this);
        Transform backParent = BackgroundDarkParent;
        if (backParent != null)
        {
            CreateDarkBack(backParent);
        }
    }

    protected virtual void OnEnable()
    {
        openModals.Add(this);
        SetCurrentUISortingLayer(GetComponent<Canvas>(), this);
        if (this.darkBack != null)
        {
            this.darkBack.SetActive(true);
        }
    }

    protected virtual void OnDisable()
    {
        openModals.Remove(this);
        if (this.darkBack != null)
        {
            this.darkBack.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        AndroidBackButtonManager.RemoveHandler(this);
        if (this.darkBack != null)
        {
            Destroy(this.darkBack);
        }
    }

    public void Close()
    {
        DoClose();
    }

    protected virtual void DoClose()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// What a click on the dark background under parent does.
    /// </summary>
    protected virtual Action OnBackButton(Transform parent)
    {
        return DoClose;
    }

    public virtual bool OnBackButton()
    {
        DoClose();
        return true;
    }

    private void CreateDarkBack(Transform parent)
    {
        this.darkBack = new GameObject("DarkBack", typeof(RectTransform));
        RectTransform rect = (RectTransform)this.darkBack.transform;
        rect.SetParent(parent, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        if (parent == transform)
        {
            rect.SetAsFirstSibling();
        }
        this.darkBack.AddComponent<Image>().color = DarkBackColor;
        this.darkBack.AddComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(OnBackButton(parent)));
    }
}

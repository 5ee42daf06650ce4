/*
 * Base component for objects that react to hover and click. Click, HightLightOn and HightLightOff
 * first raise their public event, then the hover methods set IsMouseOver, and then each calls its
 * protected virtual hook. Highlighted is true only when InputController's highlighted object is
 * this instance.
 */
using System;
using UnityEngine;

public class ObjectHighlight : MonoBehaviour
{
	public event Action OnClickCallback;
	public event Action HightLightOnCallback;
	public event Action HightLightOffCallback;

	public bool Highlighted
    {
        get { return InputController.HighlightedObject == this; }
    }

    public bool IsMouseOver { get; private set; }

    public virtual void Init()
    {
    }

    protected virtual void OnClick()
    {
    }

    protected virtual void OnHighlightOn()
    {

    }

    protected virtual void OnHighlightOff()
    {

    }

    public void Click()
    {
        if (OnClickCallback != null)
        {
            OnClickCallback();
        }
        OnClick();
    }

    public void HightLightOn()
    {
        if (HightLightOnCallback != null)
        {
            HightLightOnCallback();
        }
        // Event handlers run before IsMouseOver changes and still see the old value, while
        // OnHighlightOn overrides see the new one.
        IsMouseOver = true;
        OnHighlightOn();
    }

    public void HightLightOff()
    {
        if (HightLightOffCallback != null)
        {
            HightLightOffCallback();
        }
        IsMouseOver = false;
        OnHighlightOff();
    }
}

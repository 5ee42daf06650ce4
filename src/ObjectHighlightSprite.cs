/*
 * Gives hover feedback on sprites in one of three modes. It swaps render's sprite to
 * hightlightSprite, or tints render with SelectionGlow, or, when there is no render, tints every
 * child SpriteRenderer except the icon. Init must run before hovering, because it may fetch render
 * and records the sprite that OnHighlightOff puts back. An optional icon object is parented here
 * and shown while hovered unless disableIcon is set.
 */
using UnityEngine;

public class ObjectHighlightSprite : ObjectHighlight
{
	public bool disableIcon { get; set; }

	Color startcolor;
	Sprite startSprite;
	[SerializeField]
	SpriteRenderer render;
	[SerializeField]
	Sprite hightlightSprite;

	GameObject _hightlightIcon;
    public GameObject hightlightIcon
    {
        get
        {
            return _hightlightIcon;
        }
        set
        {
            // Assigning a new icon destroys the previous one.
            if (_hightlightIcon != null)
            {
                Destroy(_hightlightIcon);
                _hightlightIcon = value;
            }
            if (value != null)
            {
                _hightlightIcon = value;
                _hightlightIcon.SetParent(transform);
                // The icon sits one unit above this object's origin and stays hidden until a
                // hover.
                _hightlightIcon.transform.localPosition = new Vector3(0f, 1f, 0f);
                _hightlightIcon.SetActive(false);
            }
        }
    }


	public override void Init()
	{
		// render is fetched from this object only when a highlight sprite is set and none was
		// assigned; otherwise a missing render leads to the child-tint mode.
		if (hightlightSprite != null && render == null)
		{
			render = GetComponent<SpriteRenderer>();
		}

		if (render != null)
		{
		    startSprite = render.sprite;
        }
    }

	protected override void OnHighlightOn()
	{
		base.OnHighlightOn();
        if (_hightlightIcon != null)
        {
            _hightlightIcon.SetActive(!disableIcon);
        }
		if (hightlightSprite != null && render != null)
		{
			render.sprite = hightlightSprite;
		}
		else if (render != null)
		{
			// The colour is saved on each hover so that OnHighlightOff can restore it.
			startcolor = render.color;
			render.color = B.gameSettings.visual.selection.SelectionGlow;
		}
		else
		{
			SpriteRenderer[] renders = GetComponentsInChildren<SpriteRenderer>();
			if (renders != null && renders.Length > 0)
			{
				// Only the first child renderer's colour is saved, and OnHighlightOff writes that
				// one colour back to every child except the icon.
				startcolor = renders[0].color;
				foreach (SpriteRenderer render1 in renders)
				{
					// The icon is skipped, so it keeps its own colour.
					if (render1.gameObject == _hightlightIcon)
					{
						continue;
					}
					render1.color = B.gameSettings.visual.selection.SelectionGlow;
				}

			}
		}
	}

    protected override void OnHighlightOff()
    {
        base.OnHighlightOff();
        if (_hightlightIcon != null)
        {
            _hightlightIcon.SetActive(false);
        }
        if (hightlightSprite != null && render != null)
		{
			render.sprite = startSprite;
		}		
		else if (render != null)
		{
			render.color = startcolor;
		}
		else
		{
			SpriteRenderer[] renders = GetComponentsInChildren<SpriteRenderer>();
			if (renders != null && renders.Length > 0)
			{
				foreach (SpriteRenderer render1 in renders)
				{
                    if (render1.gameObject == _hightlightIcon)
                    {
                        continue;
                    }
                    render1.color = startcolor;
                }
			}
		}
    }
}

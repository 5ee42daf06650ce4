/*
 * Wraps a HighlightingSystem Highlighter to show a constant-colour outline with an optional lock
 * time. ContourOn and ContourOff switch the outline with a fade. A positive time argument sets
 * contourByTime and schedules TimeIsUp, and on/off calls are ignored until then. Init must run
 * first, because it finds or adds the Highlighter that the other methods use.
 */
using UnityEngine;
using HighlightingSystem;

public class ContourHighlighter : ObjectHighlight
{
	public bool IsContourOn { get; private set; }
	protected Highlighter highlighter;
	protected bool contourByTime;
	bool contourOn;
	bool seeThroughPermanentOn;

	public void ContourOn(Color color, float time = 0f, float timeFade = 0.25f)
	{
		// OnContourOn runs before the lock check, so IsContourOn changes even when the call is
		// then ignored.
		OnContourOn();

		if (contourByTime)
		{
			return;
		}

		// After the early return, temp is always false, so any time > 0 starts the lock; time 2
		// locks the contour for 2 seconds.
		bool temp = contourByTime;
		contourByTime = time > 0f;
		if (!temp && contourByTime)
		{
			Invoke("TimeIsUp", time);
		}


		contourOn = true;
		highlighter.ConstantOn(color, timeFade);
	}

	public void ContourOff(float time = 0f, float timeFade = 0.25f)
	{
		OnContourOff();
		if (contourByTime)
		{
			return;
		}
		bool temp = contourByTime;
		contourByTime = time > 0f;
		if (!temp && contourByTime)
		{
			Invoke("TimeIsUp", time);
		}

		contourOn = false;
		highlighter.ConstantOff(timeFade);
	}

	public override void Init()
	{   //Add outline
		highlighter = GetComponent<Highlighter>() ?? gameObject.AddComponent<Highlighter>();
	}

	public void OnDestroy()
	{
		// Destroys the Highlighter along with this component, including one that Init found rather
		// than added.
		Destroy(highlighter);
	}

	void OnEnable()
	{
		// Restores the outline without a fade on re-enable if it was last switched on.
		if (contourOn)
		{
			highlighter.ConstantOnImmediate();
		}
	}

	void OnContourOn()
	{
		IsContourOn = true;
		SeeThroughEnable(IsMouseOver);
	}

	void OnContourOff()
	{
		IsContourOn = false;
		SeeThroughEnable(false);
	}

	void SeeThroughEnable(bool state)
	{
	}

	protected override void OnHighlightOn()
	{
		SeeThroughEnable(IsContourOn);
	}

	protected override void OnHighlightOff()
	{
		SeeThroughEnable(false);
	}

	public void SetSeeThroughPermanentOn(bool state)
	{
		seeThroughPermanentOn = state;
	}

	void TimeIsUp()
	{
		contourByTime = false;
	}
}

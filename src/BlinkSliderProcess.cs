/*
 * Adds blinking on top of the stat-to-slider sync: objects blink while the slider is visible,
 * above zero and at or below the critical value, and are faded out once the value climbs above it.
 * Each blink run is started through the scene's GamePanel and kept in one field, so a new run
 * cannot start until the current one ends.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Stat = Balance.Stat;

public class BlinkSliderProcess : StatSliderProcess
{
    private readonly float criticalValue;

    private readonly IEnumerable<GameObject> objsToBlink;

    private Coroutine coroutine;

    public BlinkSliderProcess(Slider slider, Stat stat, IEnumerable<GameObject> objsToBlink, float criticalValue)
        : base(slider, stat)
    {
        this.objsToBlink = objsToBlink;
        this.criticalValue = criticalValue;
        // Objects start fully opaque when the slider is already empty and transparent otherwise.
        DoFade(slider.value <= 0f);
    }

    protected override void OnUpdate()
    {
        if (coroutine != null)
        {
            return;
        }
        if (slider.value > 0f && slider.value <= criticalValue && slider.isActiveAndEnabled)
        {
            SceneObj<GamePanel>.SceneInstance.StartCoroutine(WaitForBlinking());
        }
        else if (slider.value > criticalValue)
        {
            DoFade(fadeIn: false);
        }
    }

    private void DoFade(bool fadeIn)
    {
        foreach (GameObject item in objsToBlink)
        {
            item.DOFade((!fadeIn) ? 0f : 1f, 0f);
        }
    }

    private IEnumerator WaitForBlinking()
    {
        coroutine = SceneObj<GamePanel>.SceneInstance.StartBlinking(objsToBlink);
        yield return coroutine;
        SceneObj<GamePanel>.SceneInstance.StopBlinking(coroutine);
        coroutine = null;
    }
}

/*
 * Lifecycle for story events: Awake runs CheckCondition and destroys the object if it fails. Start
 * calls Play, then raises OnPlay, so listeners added in Awake run after Play.
 */
using System;
using System.Linq;
using UnityEngine;
using FullInspector;

public abstract class StoryEventPlayerBase : ObjectWithPrefabRef
{
    event Action can;
    public event Action OnPlay
    {
        add
        {
            can += value;
        }
        remove
        {
            can -= value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (!CheckCondition())
        {
            Destroy(gameObject);
        }
    }

    protected void Start()
    {
        Play();

        if(can != null)
        {
            can();
        }
    }

    protected abstract void Play();
    protected abstract bool CheckCondition();

    /// <summary>
    /// Viewport coordinates run from 0 to 1 across the screen, so (0.5, 0.3) passes and (1.2, 0.5)
    /// fails.
    /// </summary>
    public static bool CameraFrameCondition(Vector3 position)
    {
        var viewPos = Camera.main.WorldToViewportPoint(position);
        Rect unitRect = new Rect(0, 0, 1, 1);
        bool isInBounds = unitRect.Contains(viewPos);
        return isInBounds;
    }

}

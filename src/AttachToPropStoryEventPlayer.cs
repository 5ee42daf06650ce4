/*
 * Places a story event object on a randomly chosen prop and keeps it only when such a prop exists.
 * The base Awake calls CheckCondition, which runs SyncMatchedProps. That method filters every
 * room's props by type, camera visibility, state and prior use, then copies the chosen prop's
 * position and rotation plus offsets. Subclasses read AttachedToProp in Play.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using FullInspector;

public abstract class AttachToPropStoryEventPlayer : StoryEventPlayerBase
{
    [SerializeField]
    [InspectorHideIf("canAttachToFewProps")]
    Balance.CommonProps propsForAttach;

    [SerializeField]
    bool inCameraFrame;

    [HideInInspector]
    public PropsEntity AttachedToProp { get; protected set; }
    [SerializeField]
    bool canAttachToFewProps;
    [InspectorShowIf("canAttachToFewProps")]
    [SerializeField]
    Balance.CommonProps[] props;

    [SerializeField]
    Vector3 positionOffset;
    [SerializeField]
    Vector3 rotationOffset;

    [SerializeField]
    bool useCustomPropState = false;
    [SerializeField]
    [InspectorShowIf("useCustomPropState")]
    string customPropState;

    [SerializeField]
    bool canAttachToSamePropMultipleTimes = true;

    protected override bool CheckCondition()
    {
        SyncMatchedProps();

        return AttachedToProp != null;
    }

    /// <summary>
    /// Matches by the props array when canAttachToFewProps is set, otherwise by the single
    /// propsForAttach value. If nothing matches, AttachedToProp keeps its earlier value, which is
    /// null on a fresh object, so CheckCondition fails.
    /// </summary>
    protected void SyncMatchedProps()
    {
        List<PropsEntity> allProps = new List<PropsEntity>();

        foreach (RoomEntity e in R.game.world.AllRooms)
        {
            if (canAttachToFewProps)
            {
                allProps.AddRange(e.Props.FindAll(p => props.Contains(p.Props) && CameraFrameCondition(p.Instance)));
            }
            else
            {
                allProps.AddRange(e.Props.FindAll(p => p.Props == propsForAttach && CameraFrameCondition(p.Instance)));
            }

        }

        // Only StatePropEntity props are tested against customPropState; props without states pass
        // this filter.
        if (useCustomPropState)
        {
            allProps.RemoveAll(r => r is StatePropEntity && (r as StatePropEntity).CurrentState.Name != customPropState);
        }

        if (!canAttachToSamePropMultipleTimes)
        {
            // Drops only the props already used by another live player that shares this prefab.
            allProps.RemoveAll(r => ObjectWithPrefabRef.ObjectWithPrefabs.Any(x => x != this && x.PrefabRef == this.PrefabRef && x is AttachToPropStoryEventPlayer && (x as AttachToPropStoryEventPlayer).AttachedToProp == r));
        }

        if (allProps.Count > 0)
        {
            AttachedToProp = allProps.RandomChoice(R.game.regime.GetLogicRandom());
            // Offsets add to the prop's world values: a prop at (2, 0, 5) with positionOffset (0,
            // 1.5, 0) gives (2, 1.5, 5), and rotationOffset adds to Euler angles the same way.
            transform.position = ((Component)AttachedToProp.Instance).transform.position + positionOffset;
            transform.eulerAngles = ((Component)AttachedToProp.Instance).transform.eulerAngles + rotationOffset;
        }
        else
        {
            LogModule<LogModuleConfigs.Global>.w("Can't find prop for AttachToPropStoryEventPlayer " + name, gameObject);
        }
    }

    /// <summary>
    /// Accepts every prop when inCameraFrame is off; otherwise it tests the prop's world position
    /// against the main camera view.
    /// </summary>
    protected bool CameraFrameCondition(IProps p)
    {
        if (!inCameraFrame) return true;
        return CameraFrameCondition(((Component)p).transform.position);
    }
}

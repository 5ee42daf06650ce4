/*
 * Scene marker for where a character interacts with a prop, optionally limited to certain tasks
 * and with its own pose-change animations. Entity builds a fresh snapshot of these settings plus
 * the world position on each read.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

public class InteractionPoint : BaseBehavior
{
    public bool AnyAngle { get; private set; }

    [InspectorHideIf("AnyAngle")]
    public float Angle { get { return transform.eulerAngles.y - 90; } }

    public bool OverrideChangePose { get; private set; }

    [InspectorShowIf("OverrideChangePose")]
    public KeyValuePair<CharacterChangePoseAnimations, CharacterChangePoseAnimations> PoseAnimtaionsPair { get; set; }
    
    public Balance.Task[] OnlyForTasks { get; private set; }
    
    public InteractionPointEntity Entity {
        get {
            var entity = new InteractionPointEntity();
            entity.AnyAngle = AnyAngle;
            entity.Angle = Angle;
            entity.OverrideChangePose = OverrideChangePose;
            entity.PoseAnimtaionsPair = PoseAnimtaionsPair;
            entity.OnlyForTasks = OnlyForTasks;
            entity.Position = transform.position;
            return entity;
        }
    }
    
    void OnDrawGizmos() {
        if (Application.isPlaying && B.worldGeneration.Editor.hideInteractionPoints) {
            return;
        }
        var drawCorrectPos = true;
        
        Gizmos.color = drawCorrectPos ? Color.blue : Color.red;
        var start = transform.position;
        // Using 360 minus Angle makes the line follow the object's forward: yaw 0 gives Angle -90,
        // an angle of 450 degrees, and a line along +Z.
        var end = start + new Vector3(Mathf.Cos(Mathf.Deg2Rad * (360 - Angle)), 0, Mathf.Sin(Mathf.Deg2Rad * (360 - Angle)));
        Gizmos.DrawLine(start, end);
        Gizmos.DrawWireSphere(transform.position, drawCorrectPos ? .1f : .2f);
    }
}

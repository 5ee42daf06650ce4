/*
 * Plain data snapshot of an InteractionPoint's settings and world position, filled by that
 * component's Entity getter.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionPointEntity {
    public bool AnyAngle { get; set; }

    public float Angle { get; set; }

    public bool OverrideChangePose { get; set; }

    public KeyValuePair<CharacterChangePoseAnimations, CharacterChangePoseAnimations> PoseAnimtaionsPair { get; set; }

    public Balance.Task[] OnlyForTasks { get; set; }

    public Vector3 Position { get; set; }
}

/*
 * Story event gated on a wall: CheckCondition runs SyncMatchedWall, and the base Awake destroys
 * the object unless AttachedWall ends up non-null. When inCameraFrame is set, the camera test
 * checks the wall tile's world position against the main camera view.
 */
using UnityEngine;


public class AttachToWallStoryEventPlayer : StoryEventPlayerBase
{
    [SerializeField]
    bool ByName;

    [SerializeField]
    [FullInspector.InspectorShowIf("ByName")]
    string WallName;

    [SerializeField]
    bool UseRoomTag;

    [SerializeField]
    [FullInspector.InspectorShowIf("UseRoomTag")]
    RoomTag RoomTag;

    [SerializeField]
    bool inCameraFrame;

    [SerializeField]
    bool OnlyAvailableRoom;

    [SerializeField]
    bool HasCharactersInRoom;

    [HideInInspector]
    public WallTile AttachedWall { get; protected set; }

    protected override bool CheckCondition()
    {
        SyncMatchedWall();

        return AttachedWall != null;
    }

    protected override void Play()
    {
    }

    protected void SyncMatchedWall()
    {
    }

    protected bool CameraFrameCondition(WallTile w)
    {
        if (!inCameraFrame) return true;
        return CameraFrameCondition(w.transform.position);
    }
}

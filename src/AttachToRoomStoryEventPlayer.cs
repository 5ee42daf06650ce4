/*
 * Places a story event at a randomly chosen room that passes optional tag, light, availability and
 * camera filters, and keeps the object only when such a room is found. Grid coordinates from the
 * room's border map to world space as (x, 0, y) multiplied by GridCellSize. With the Center anchor
 * the event sits at the room center. With an edge anchor it sits on a random cell of a matching
 * border line and turns to face that side.
 */
using System;
using UniLinq;
using UnityEngine;

public class AttachToRoomStoryEventPlayer : StoryEventPlayerBase
{
    [SerializeField]
    bool UseRoomTag;

    [SerializeField]
    [FullInspector.InspectorShowIf("UseRoomTag")]
    RoomTag RoomTag;

    [SerializeField]
    bool inCameraFrame;

    [FullSerializer.fsIgnore]
    public RoomEntity AttachedRoom { get; protected set; }

    [SerializeField]
    GridAnchor Anchor;

    [SerializeField]
    bool UseLighCondition;
    [SerializeField]
    [FullInspector.InspectorShowIf("UseLighCondition")]
    bool lightOn;

    public AttachToRoomStoryEventPlayer()
    {
    }

    [SerializeField]
    bool OnlyAvailableRoom;

    protected override bool CheckCondition()
    {
        SyncMatchedProps();

        return AttachedRoom != null;
    }

    protected override void Play()
    {
    }

    protected void SyncMatchedProps()
    {
        // Each toggle that is off lets every room through its clause; the camera clause tests the
        // room center.
        var allRooms = R.game.world.AllRooms.FindAll(x => 
            (!UseRoomTag || x.Tag == RoomTag) &&
            (!UseLighCondition || x.IsLightOn == lightOn) &&
            (!OnlyAvailableRoom || x.IsAvailable) &&
            CameraFrameCondition(x)).ToList();

        if (allRooms.Count > 0)
        {
            AttachedRoom = allRooms.RandomChoice(R.game.regime.GetLogicRandom());

            if(Anchor == GridAnchor.Center)
            {
                // Example: a center of (3.5, 2) with a GridCellSize of 4 gives (14, 0, 8).
                var pos = AttachedRoom.Shape.border.CenterFloat;
                var position_01 = new Vector3(pos.x, 0, pos.y);
                position_01 *= B.worldGeneration.ArcticBaseConfig.GridCellSize;

                transform.position = position_01;

            }
            else
            {
                var line = AttachedRoom.Shape.border.GetGridLines().FindAll(x => x.anchor == Anchor).RandomChoice();

                var pos = new Vector2(UnityRandom.Range(line.Min.x, line.Max.x + 1), UnityRandom.Range(line.Min.y, line.Max.y + 1));

                var position_01 = new Vector3(pos.x, 0, pos.y);
                // Shifts half a cell across the line: a line along X moves z by 0.5 and other
                // lines move x by 0.5, so grid point (2, 5) on an X line becomes (2, 0, 5.5)
                // before scaling.
                var cell_dir = line.IsGridLineX ? new Vector2Int(0, 1) : new Vector2Int(1, 0);
                position_01 += new Vector3(cell_dir.x * .5f, 0, cell_dir.y * .5f);

                position_01 *= B.worldGeneration.ArcticBaseConfig.GridCellSize;

                bool isFiliped = false;

                var angle = new Quaternion();

                // With isFiliped false, Up gives 0°, Down 180°, Right 90° and Left -90° around the
                // Y axis.
                switch(line.anchor)
                {
                    case GridAnchor.Up: angle = Quaternion.AngleAxis(isFiliped ? 180 : 0, new Vector3(0, 1, 0)); break;
                    case GridAnchor.Down: angle = Quaternion.AngleAxis(isFiliped ? 0 : 180, new Vector3(0, 1, 0)); break;
                    case GridAnchor.Right: angle = Quaternion.AngleAxis(isFiliped ? -90 : 90, new Vector3(0, 1, 0)); break;
                    case GridAnchor.Left: angle = Quaternion.AngleAxis(isFiliped ? 90 : -90, new Vector3(0, 1, 0)); break;
                        
                }

                transform.position = position_01;
                transform.rotation = angle;
            }
        }
        else
        {
            LogModule<LogModuleConfigs.Global>.w("Can't find prop for AttachToRoomStoryEventPlayer " + name, gameObject);
        }
    }

    protected bool CameraFrameCondition(RoomEntity r)
    {
        if (!inCameraFrame) return true;

        var pos = r.Shape.border.CenterFloat;
        var position_01 = new Vector3(pos.x, 0, pos.y);
        position_01 *= B.worldGeneration.ArcticBaseConfig.GridCellSize;
        return CameraFrameCondition(position_01);
    }
}

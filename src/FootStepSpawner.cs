/*
 * Spawns footprint prefabs where this transform, after rising above groundY, comes back down below
 * it. Update runs a three-state cycle: Stand becomes MoveUp once the height passes groundY, MoveUp
 * becomes MoveDown once the height starts to fall, and MoveDown returns to Stand when it drops
 * below groundY, which is where one footprint is spawned. A static list shared by every spawner
 * records the spawned footprints. A new footprint is skipped when any recorded footprint lies
 * within skipSpawnRange on the horizontal plane.
 */
using Balance;
using UnityEngine;

public class FootStepSpawner : FullInspector.BaseBehavior
{
    /// <summary>
    /// Shared by all spawner instances. Destroyed footprints leave null entries, which
    /// ExistFootstepInPos removes as it meets them.
    /// </summary>
    private static System.Collections.Generic.List<UnityEngine.GameObject> allFootsteps = new System.Collections.Generic.List<UnityEngine.GameObject>();
 
    private FootStepSpawner.State state;
    
    public Balance.ICharacterModifyAction onStepAppears;
    
    public UnityEngine.GameObject prefab;
    
    private UnityEngine.Vector3 prevPos;
    
    public float groundY;
    
    public float skipSpawnRange = 0.1f;
    
    [UnityEngine.HideInInspector]
    public Character character;

    private void Start()
    {
        this.prevPos = base.transform.position;
        this.state = FootStepSpawner.State.Stand;
    }
    
    /// <summary>
    /// Compares X and Z only, using squared distances. Example: a range of 0.1 gives a threshold of
    /// 0.01, so a footprint 0.08 away (0.0064) blocks the spawn.
    /// </summary>
    private static bool ExistFootstepInPos(UnityEngine.Vector3 pos, float distRange)
    {
        pos.y = 0f;
        for (int i = 0; i < FootStepSpawner.allFootsteps.Count; i++)
        {
            UnityEngine.GameObject gameObject = FootStepSpawner.allFootsteps[i];
            if (gameObject == null)
            {
                // Decrementing i after RemoveAt stops the entry that shifts into slot i from being
                // skipped.
                FootStepSpawner.allFootsteps.RemoveAt(i--);
            }
            else
            {
                UnityEngine.Vector3 vector = gameObject.transform.position;
                vector.y = 0f;
                if ((vector - pos).sqrMagnitude < distRange * distRange)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    private void Update()
    {
        UnityEngine.Vector3 position = base.transform.position;
        switch (this.state)
        {
            case FootStepSpawner.State.Stand:
                if (position.y > this.groundY)
                {
                    this.state = FootStepSpawner.State.MoveUp;
                }
                break;
            case FootStepSpawner.State.MoveUp:
                // The comparison is with the previous frame's height, so this branch detects the
                // top of the lift.
                if (position.y < this.prevPos.y)
                {
                    this.state = FootStepSpawner.State.MoveDown;
                }
                break;
            case FootStepSpawner.State.MoveDown:
                if (position.y < this.groundY)
                {
                    // The state returns to Stand even when the spawn is skipped, so the next
                    // footprint needs another rise above groundY.
                    this.state = FootStepSpawner.State.Stand;
                    if (!FootStepSpawner.ExistFootstepInPos(position, this.skipSpawnRange))
                    {
                        UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(this.prefab);
                        if (this.character != null)
                        {
                            // The action runs only when a footprint is actually spawned and a
                            // character is assigned.
                            this.character.Entity.HandleAction(this.onStepAppears);
                        }
                        gameObject.transform.position = position;
                        gameObject.transform.rotation = base.transform.rotation;
                        FootStepSpawner.allFootsteps.Add(gameObject);
                    }
                }
                break;
        }
        // Updated every frame in every state, so the MoveUp peak test always compares consecutive
        // frames.
        this.prevPos = position;
    }
    
    private enum State
    {
        MoveUp,
        MoveDown,
        Stand
    }
}

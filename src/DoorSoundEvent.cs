/*
 * Plays a door's open or close sound once per animation state, after the looped normalized time
 * passes the door's delay. Action creates a 3D audio source and rearms the flag, OnUpdate polls,
 * and OnExit destroys the source.
 */
using Balance;
using UnityEngine;

public class DoorSoundEvent : AnimationStateEvent
{
    [SerializeField]
    private bool isOpen;

    private SoundConfig soundConfig;

    private AudioSource source;
    private bool done;

    protected override void Action(Animator animator)
    {
        source = AudioSourceCreator.Create3DAudioSource(animator.gameObject);
        done = false;
    }

    protected override void OnUpdate(Animator animator, AnimatorStateInfo stateInfo)
    {
        if (done)
            return;

        // Modulo 1 keeps only the fraction of the current loop, so 2.35 becomes 0.35 and the delay
        // is compared as a fraction of one cycle.
        var normalizeTime = stateInfo.normalizedTime % 1;
        var door = animator.gameObject.GetComponentInParent<Door>();
        var doorProps = door.Entity.Props as DoorProps;
        if (normalizeTime >= doorProps.delay && !done && doorProps.OpenSound.clips.Count > 0)
        {
            if (isOpen)
            {
                SingletonComponent<SoundManager>.Instance.PlaySound(source, doorProps.OpenSound);
            }
            else
            {
                SingletonComponent<SoundManager>.Instance.PlaySound(source, doorProps.CloseSound);
            }
            done = true;
        }
    }

    protected override void OnExit()
    {
        //Destroy source
        if (source != null)
            Destroy(source.gameObject);
    }
}

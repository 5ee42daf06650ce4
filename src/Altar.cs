using System.Collections;
using System.Linq;
using Balance;
using UnityEngine;

/// <summary>
/// The occult murder at an altar prop: the victim lies on the altar and the murderer stands at the
/// altar's interaction point facing it, the only two shown, and the victim dies. MurderCompleted
/// turns true once the victim's death animation has played.
/// </summary>
public class Altar : MonoBehaviour
{
    const float FadeTime = 0.5f;

    ITaskHolder holder;
    CharacterEntity murderer;
    CharacterEntity victim;

    public bool MurderCompleted { get; private set; }

    public static Altar Ctor(ITaskHolder holder, CharacterEntity murderer, CharacterEntity victim)
    {
        var altar = holder.InstanceGameObject.AddComponent<Altar>();
        altar.holder = holder;
        altar.murderer = murderer;
        altar.victim = victim;
        return altar;
    }

    public void StartAnimation()
    {
        this.StartCoroutine(this.Murder());
    }

    IEnumerator Murder()
    {
        var dying = this.victim.Instance;
        var killer = this.murderer.Instance;
        var point = this.holder.points.First();
        dying.TeleportTo(this.holder.InstancePos, true, true);
        killer.TeleportTo(point.transform.position, true, true);
        killer.Angle = killer.GetLookAtAngle(this.holder.InstancePos);
        dying.SetVisibleByFade(true, FadeTime);
        killer.SetVisibleByFade(true, FadeTime);
        yield return new WaitForSeconds(FadeTime);

        dying.Animator.SetTrigger("death");
        // The trigger is taken on the next animator update.
        yield return null;
        while (dying.Animator.IsInTransition(0) || dying.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        this.MurderCompleted = true;
        Destroy(this);
    }
}

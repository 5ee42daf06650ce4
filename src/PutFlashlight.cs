using UnityEngine;

/// <summary>
/// On the put-flashlight state: with OffLight the flashlight's light goes out once it lies on the
/// floor, and comes back when the take-flashlight state starts.
/// </summary>
public class PutFlashlight : StateMachineBehaviour
{
    static readonly int takeState = Animator.StringToHash("TakeFlashlight");

    bool switchedOff;

    public bool OffLight { get; set; }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!OffLight || stateInfo.shortNameHash == takeState)
            return;

        var flashlight = GetFlashlight(animator);
        if (flashlight != null && flashlight.IsOn)
        {
            flashlight.SwitchOnOff(false);
            switchedOff = true;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!switchedOff || stateInfo.shortNameHash != takeState)
            return;

        switchedOff = false;
        var flashlight = GetFlashlight(animator);
        if (flashlight != null)
            flashlight.SwitchOnOff(true);
    }

    static CursorFlashlight GetFlashlight(Animator animator)
    {
        var character = animator.GetComponentInParent<Character>();
        return character != null && character.Ammo != null ? character.Ammo.AccessoryObj as CursorFlashlight : null;
    }
}

/// <summary>
/// A hero's equipment slot.
/// </summary>
public enum ItemSlot
{
    LeftHand,
    RightHand
}

/// <summary>
/// A hero's equipment slot, named as the inventory names it.
/// </summary>
public class ItemSlot
{
    public static readonly ItemSlot LeftHand = new ItemSlot("LeftHand");
    public static readonly ItemSlot RightHand = new ItemSlot("RightHand");

    public readonly string slotName;

    private ItemSlot(string slotName)
    {
        this.slotName = slotName;
    }
}

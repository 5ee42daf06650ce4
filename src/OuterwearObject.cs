/// <summary>
/// Outerwear is part of the character's model already; wearing it only shows it.
/// </summary>
public class OuterwearObject : EquipmentObject
{
    protected override void OnInit()
    {
        gameObject.SetActive(true);
    }
}

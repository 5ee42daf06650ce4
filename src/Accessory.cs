/*
 * Adds no members to EquipmentTool; only the type differs.
 */
using Balance;

public class Accessory : EquipmentTool
{
}

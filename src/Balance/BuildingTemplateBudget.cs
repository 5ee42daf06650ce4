namespace Balance
{
    /// <summary>
    /// A budget that a building is generated with instead of the zone's.
    /// </summary>
    public class BuildingTemplateBudget : BalanceObject<BuildingTemplateBudget>
    {
    }
}

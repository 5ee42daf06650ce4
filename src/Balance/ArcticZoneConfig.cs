namespace Balance
{
    /// <summary>
    /// Generation settings of one zone of the base.
    /// </summary>
    public class ArcticZoneConfig : BalanceObject<ArcticZoneConfig>
    {
    }
}

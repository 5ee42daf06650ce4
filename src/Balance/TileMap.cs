namespace Balance
{
    /// <summary>
    /// A map of the base's tiles.
    /// </summary>
    public class TileMap : BalanceObject<TileMap>
    {
    }
}

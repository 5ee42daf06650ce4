namespace Balance.NPC
{
    /// <summary>
    /// Controller of the game's meta layer, offered by GameSessionControllersAggregator.MetaController.
    /// </summary>
    public class GameMetaController
    {
    }
}

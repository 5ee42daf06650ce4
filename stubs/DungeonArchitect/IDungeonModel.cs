// Stand-in for Dungeon Architect's dungeon model contract, as the game's models implement it.
namespace DungeonArchitect
{
    public interface IDungeonModel
    {
        DungeonToolData ToolData { get; set; }
        void ResetModel();
        DungeonToolData CreateToolDataInstance();
    }
}

// Stand-in for Dungeon Architect's dungeon configuration contract: the seed a build starts from.
namespace DungeonArchitect
{
    public interface IDungeonConfig
    {
        uint Seed { get; }
    }
}

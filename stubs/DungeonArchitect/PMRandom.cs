// Stand-in for Dungeon Architect's seeded random stream: the same seed gives the same sequence.
namespace DungeonArchitect
{
    public class PMRandom
    {
        readonly System.Random random;

        public PMRandom(uint seed)
        {
            random = new System.Random((int)seed);
        }

        public int GetNextUniformInt()
        {
            return random.Next();
        }
    }
}

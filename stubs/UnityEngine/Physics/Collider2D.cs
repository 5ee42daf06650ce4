// Stand-in for the engine's Collider2D: the argument type of the 2D trigger messages; no 2D shapes are simulated.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }
}

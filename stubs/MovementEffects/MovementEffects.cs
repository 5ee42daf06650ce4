// Stand-in for More Effective Coroutines (MovementEffects): src/ only imports the namespace and uses none of its types.
namespace MovementEffects
{
}

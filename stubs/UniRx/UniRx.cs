// Stand-in for UniRx: src/ only imports its namespaces and uses none of its types, so they are declared empty.
namespace UniRx
{
}

namespace UniRx.Triggers
{
}

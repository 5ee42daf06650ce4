/*
 * A predicate that decides whether an effect is blocked for a given character entity.
 */
namespace Balance
{
    public interface IEffectRestriction
    {
        bool IsRestrict(Effect effect, CharacterEntity context);
    }
}

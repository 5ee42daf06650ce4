/*
 * A factory that makes an interaction between a task holder and a character, and the instance it
 * makes exposes Start, Cancel and Complete.
 */
namespace Balance
{
    public interface IHolderInteraction
    {
        IHolderInteractionInstance CreateInstance(ITaskHolder holder, Character subject);
    }

    public interface IHolderInteractionInstance
    {
        void Start();
        void Cancel();
        void Complete();
    }
}

/// <summary>
/// Base of the session controllers: keeps the session environment they were made for.
/// </summary>
public abstract class ControllerBase : IGameSessionEnvironmentHolder
{
    protected ControllerBase(IGameSessionEnvironment env)
    {
        this.env = env;
    }

    public IGameSessionEnvironment env { get; private set; }
}

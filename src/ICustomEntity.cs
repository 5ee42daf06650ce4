/// <summary>
/// An entity that builds its own instance when CreatInstance is called.
/// </summary>
public interface ICustomEntity
{
    void CreatInstance();
}

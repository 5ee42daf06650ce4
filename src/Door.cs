using System.Linq;

/// <summary>
/// The scene object of a door. A door is locked while it still has a task to do, such as
/// breaking it open.
/// </summary>
public class Door : IProps<DoorEntity>
{
    public bool IsLocked
    {
        get { return this.Entity != null && this.Entity.Tasks.Any(task => task.enabled); }
    }
}

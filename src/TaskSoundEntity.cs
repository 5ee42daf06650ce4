/// <summary>
/// The sound a character plays while doing its current task.
/// </summary>
public class TaskSoundEntity
{
}

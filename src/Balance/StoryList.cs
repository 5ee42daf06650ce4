namespace Balance
{
    /// <summary>
    /// The quests and events of a story, started by StoryController.InitStory.
    /// </summary>
    public class StoryList : BalanceObject<StoryList>
    {
    }
}

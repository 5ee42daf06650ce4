namespace Balance
{
    /// <summary>
    /// The quests and events of a story, started by StoryController.InitStory: quests and events for
    /// every game, and events only for co-op (multiplayerEvents) or only for one player (signleEvents).
    /// </summary>
    public class StoryList : BalanceObject<StoryList>
    {
        public StoryQuest[] quests = new StoryQuest[0];

        public StoryQuest[] events = new StoryQuest[0];

        public StoryQuest[] multiplayerEvents = new StoryQuest[0];

        public StoryQuest[] signleEvents = new StoryQuest[0];
    }
}

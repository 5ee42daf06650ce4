/*
 * Story state: the quest list, a completion check, and an event raised when a quest changes state.
 */
using System;
using System.Collections.Generic;
using Balance;

public interface IStory
{
    event Action<StoryQuestInstance> onQuestChangeState;
    bool IsQuestCompleted(StoryQuest quest);
    IEnumerable<StoryQuestInstance> Quests { get; }
}

/*
 * Holds story quest instances and advances them when ProgressActions reports a met condition. The
 * constructor creates ProgressActions, subscribes to it, and registers both itself and the actions
 * on the environment. InitStory either builds fresh Available instances from a StoryList or adopts
 * a saved list and restores its actions. Each UpdateTime call restarts infinite quests that have
 * completed. On completion, a quest's story actions are applied to the environment.
 */
using System.Collections.Generic;
using Balance;

public class StoryController : ControllerBase, IStory, IUpdatable
{
    private List<StoryQuestInstance> quests = new List<StoryQuestInstance>();
    public event System.Action<StoryQuestInstance> onQuestChangeState;

    public StoryController(GameSessionEnvironment env)
        : base(env)
    {
        this.actions = new ProgressActions(env);
        actions.OnActionConditionMet += OnActionConditionMet;

        env.story = this;
        env.ProgressActions = this.actions;
    }

    public bool IsQuestCompleted(StoryQuest quest)
    {
        // Returns false for a quest with no instance; otherwise checks the first instance that
        // matches.
        StoryQuestInstance currentQuest = this.quests.Find(x => x.quest == quest);
        if (currentQuest == null)
        {
            return false;
        }
        return currentQuest.state == StoryQuestInstance.State.Completed;
    }

    public IEnumerable<StoryQuestInstance> Quests
    {
        get { return quests; }
    }

    public ProgressActions actions { get; private set; }

    public void InitStory(StoryList story, List<StoryQuestInstance> savedQuests, bool checkMet = true)
    {
        // Registered actions are cleared before any instance is created or restored.
        this.actions.ClearActions();
        if (savedQuests == null)
        {
            // init quests
            this.quests = new List<StoryQuestInstance>();
            foreach (var quest in story.quests)
            {
                this.quests.Add(new StoryQuestInstance(quest, StoryQuestInstance.State.Available, env, checkMet));          
            }

            foreach (var stages in story.events)
            {
                this.quests.Add(new StoryQuestInstance(stages, StoryQuestInstance.State.Available, env, checkMet));               
            }

			// Besides quests and common events, only the event list for the current mode is added.
			if (env.IsMultiplayer)
            {
                foreach (var events in story.multiplayerEvents)
                {
                    this.quests.Add(new StoryQuestInstance(events, StoryQuestInstance.State.Available, env, checkMet));
                }
            }
            else
            {
                foreach (var events in story.signleEvents)
                {
                    this.quests.Add(new StoryQuestInstance(events, StoryQuestInstance.State.Available, env, checkMet));
                }
            }
		}
        else
        {      
            // The saved list is adopted as the same reference. SetEnv runs on every quest before
            // any actions are restored.
            this.quests = savedQuests;

            var completedInfinites = this.quests.FindAll(q => q.state == StoryQuestInstance.State.Completed);
            foreach (var comrect in completedInfinites)
            {
               LogModule<LogModuleConfigs.Global>.i("Loaded Completed Quest {0}.", comrect.quest.name);
            }
            
            foreach (var quest in this.quests)
            {
                quest.SetEnv(env);
            }

            foreach (var quest in this.quests)
            {
                // Completed quests that are not infinite register no actions again.
                if(quest.state == StoryQuestInstance.State.Completed && !quest.quest.Infinite)
                {
                    continue;
                }

                quest.SetActionsAfterLoading();
            }           
        }
    }

    public void UpdateTime(double time)
    {
        RestartInfiniteQuests();
    }

    /// <summary>
    /// Called for each met action, but it acts only once all of the owner's conditions are met. It
    /// advances the quest and notifies listeners. It then opens a choice window, using
    /// activationChoises when Active or choises when Completed, and applies story actions if the
    /// quest is now Completed.
    /// </summary>
    private void OnActionConditionMet(ProgressActions.ActionInfo action)
    {
        if (action.owner.IsAllMet)
        {
            var quest = action.owner as StoryQuestInstance;
            quest.ToNextState();
            this.actions.OnQuestChanged();

            if (onQuestChangeState != null)
            {
				onQuestChangeState(quest);
			}

            if (quest.quest.HasChoises)
            {
                if (quest.state == StoryQuestInstance.State.Active || quest.state == StoryQuestInstance.State.Completed)
                {
                    var choises = quest.state == StoryQuestInstance.State.Active ? quest.quest.activationChoises : quest.quest.choises;
                    if (choises != null && choises.Length > 0)
                    {
                        var window = Scene.Instantiate(B.res.windows.questChoiseWindow);
                        window.Init(quest, () => { });
                    }
				}
            }

            if (quest.state == StoryQuestInstance.State.Completed)
            {
                if (quest.quest.actions != null)
                {
                    foreach (var storyAction in quest.quest.actions)
                    {
                        storyAction.Apply(env);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on every UpdateTime. Each completed infinite quest is moved to its next state and the
    /// actions are notified. Story actions apply only if the quest is still Completed after that
    /// transition.
    /// </summary>
    public void RestartInfiniteQuests()
    {
		foreach (var quest in quests)
		{
			if(quest.state == StoryQuestInstance.State.Completed && quest.quest.Infinite)
			{
				quest.ToNextState();
				this.actions.OnQuestChanged();
            
                if(quest.state == StoryQuestInstance.State.Completed)
                {
					if (quest.quest.actions != null)
					{
						foreach (var action in quest.quest.actions)
						{
							action.Apply(env);
						}
					}
				}
            }
        }
    }
}

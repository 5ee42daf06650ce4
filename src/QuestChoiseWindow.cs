/*
 * Modal window that presents a story quest's choices. Init clones a template plate for each
 * choice, fills the caption and description, and stops game time in single-player. Selecting any
 * plate closes the window, resumes time and then calls the caller's callback. In multiplayer, time
 * is left untouched and an error is logged instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestChoiseWindow : ControlModal
{
  [SerializeField]
  private Text caption;
  [SerializeField]
  private Text description;
  [SerializeField]
  private QuestChoisePlate choisePlate;
  private System.Action SelectAction;

  public void Init(StoryQuestInstance quest, System.Action selectAction)
  {
    // An Active quest shows its activation choices and activation description. Any other state
    // shows the regular choices and description.
    foreach (Balance.StoryEventChoise choise in (IEnumerable<Balance.StoryEventChoise>) (quest.state != StoryQuestInstance.State.Active ? quest.quest.choises : quest.quest.activationChoises))
    {
      // Each clone is parented next to the template and reports back through this window's
      // OnSelect.
      QuestChoisePlate questChoisePlate = Scene.Instantiate<QuestChoisePlate>(this.choisePlate);
      questChoisePlate.SetParent(this.choisePlate.transform.parent);
      questChoisePlate.Init(choise, new System.Action(this.OnSelect));
    }
    this.caption.text = quest.quest.caption;
    this.description.text = quest.state != StoryQuestInstance.State.Active ? quest.quest.description : quest.quest.activationDescription;
    // The template stays in the hierarchy only as a prototype, so it is hidden after cloning.
    this.choisePlate.SetActive(false);
    if (R.game.IsMultiPlayer)
      LogModule<LogModuleConfigs.UISystem>.e("TODO invalide usage of stop time QuestChoiseWindow", new object[0]);
    else
      R.game.regime.StopTime();
    this.SelectAction = selectAction;
  }

  private void OnSelect()
  {
    // The base close is called directly because this class's own DoClose override does nothing.
    base.DoClose();
    if (R.game.IsMultiPlayer)
      LogModule<LogModuleConfigs.UISystem>.e("TODO invalide usage of continue time QuestChoiseWindow", new object[0]);
    else
      R.game.regime.ContinueTime();
    if (this.SelectAction == null)
      return;
    this.SelectAction();
  }

  protected override void DoClose()
  {
  }
}

/*
 * One selectable choice in a quest dialog. Init stores the choice and callback and shows the
 * choice's text; OnSelect applies the choice to the game story and then calls the callback if one
 * was given.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestChoisePlate : MonoBehaviour
{
  [SerializeField]
  private Text description;
  private Balance.StoryEventChoise choise;
  private System.Action selectAction;

  public void Init(Balance.StoryEventChoise choise, System.Action selectAction)
  {
    this.choise = choise;
    this.selectAction = selectAction;
    this.description.text = choise.description;
  }

  public void OnSelect()
  {
    this.choise.Select(R.game.story);
    if (this.selectAction == null)
      return;
    this.selectAction();
  }
}

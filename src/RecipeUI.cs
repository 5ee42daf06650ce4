/*
 * Runs a digit-code puzzle on a prop. Each button press appends the digit to pressedPassword and
 * pours a matching powder animation into the recipe's layout group. Start waits for the prop's
 * locator, then attaches a recipe prefab to it. A wrong digit, or a full correct code, starts
 * BlinkButtons: it queues a temporary success or failure task on the prop, has the hero click it,
 * waits for it to finish, and then removes it. CompleteTask, also run on disable, shows the
 * locator again and clears the code and powders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Balance;

public class RecipeUI : PropsInterfaceUI
{
	[SerializeField]
	private List<RawImageAnimator> powders;

	[SerializeField]
	private Vector2 powderOffset;

	[SerializeField]
	private Vector2 bombOffset;

	/// <summary>
	/// Bounds for each password digit. Each digit also indexes powders as number - 1, so max must
	/// not exceed the powders count.
	/// </summary>
	[SerializeField]
	private Range<int> range = new Range<int>
	{
		min = 1,
		max = 3,
	};
	[SerializeField]
	private int passwordLength;

	private LayoutGroup recipeOrder;
	private GameObject bombInstance;

	private bool bombActiveOnLastFrame;

	public override void OnButtonPressed(int number, CharacterEntity hero = null)
	{
		pressedPassword += number;
		StartCoroutine(PourPowder (number, hero));

		// A correct prefix waits for more input and blinks success only once the full length
		// matches. The first wrong digit blinks failure at once.
		if (Password.StartsWith(pressedPassword))
		{
			if (Password.Length == pressedPassword.Length)
				StartCoroutine(BlinkButtons(true, hero));
		}
		else
			StartCoroutine(BlinkButtons(false, hero));
	}

	private IEnumerator Start()
	{
		yield return new WaitWhile(() => props.Locator == null);

		bombInstance = Instantiate(B.res.windows.RecipePrefab.asset);
		// Scale is saved before Attach and restored after it, so the recipe keeps its prefab scale
		// under the locator.
		Vector3 scale = bombInstance.transform.localScale;
		props.Locator.Attach(bombInstance);
		bombInstance.transform.SetAsFirstSibling();
		bombInstance.transform.localPosition = bombOffset;
		bombInstance.transform.localEulerAngles = Vector3.zero;
		bombInstance.transform.localScale = scale;
		recipeOrder = bombInstance.GetComponentInChildren<LayoutGroup>();
	}

	private void Update()
	{
		if (bombInstance == null)
			return;

		props.Locator.MoveOffset = powderOffset;

		// The fades are instant (duration 0) and fire only on the frame where the active state
		// flips.
		if (!bombActiveOnLastFrame && bombInstance.activeInHierarchy)
			bombInstance.DOFade(1f, 0f);
		else if (bombActiveOnLastFrame && !bombInstance.activeInHierarchy)
			bombInstance.DOFade(0f, 0f);

		bombActiveOnLastFrame = bombInstance.activeInHierarchy;
	}

	protected override string GeneratePassword()
	{
		var result = new StringBuilder();
		// Seeded from the game seed and this type's name, so the same seed yields the same
		// password. max + 1 is passed as the upper bound.
		var random = new StateRandom((int)R.Seed, GetType().Name, 0);
		for (int i = 0; i < passwordLength; i++)
		{
			result.Append(random.Next(range.min, range.max + 1));
		}

		return result.ToString();
	}

	private IEnumerator BlinkButtons(bool rightPassword, CharacterEntity hero)
	{
		yield return new WaitUntil(() => hero.ActiveTask == null);

		TaskInstance task = null;
		if (rightPassword && successCompletion != null)
			task = new TaskInstance(successCompletion, props.Holder);
		else if (!rightPassword && failureCompletion != null)
			task = new TaskInstance(failureCompletion, props.Holder);

		// State props keep tasks per current state, so the temporary task goes into that state's
		// list.
		var tasks = props.Holder is StatePropEntity ? (props.Holder as StatePropEntity).CurrentState.TaskInstances : props.Holder.Tasks;
		if (task != null)
		{
			tasks.Add(task);

			props.UpdateTaskLocator(tasks);
		}

		// Waits until the hero can move and its base layer plays a looping state before clicking.
		yield return new WaitUntil(() => hero.Instance.CanMove && hero.Instance.Animator.GetCurrentAnimatorStateInfo(0).loop);
		
		if (task != null)
			props.Locator.ClickButton(task, (Hero)hero.Instance, false);
		
		props.Locator.SetActive(false);

		// First waits for the hero to pick up a task, then for it to finish, before removing the
		// temporary task.
		yield return new WaitWhile(() => hero.ActiveTask == null);
		yield return new WaitUntil(() => hero.ActiveTask == null);

		if (task != null)
		{
			tasks.Remove(task);

			props.UpdateTaskLocator(tasks);
		}

		CompleteTask();
	}

	private void OnDisable()
	{
		CompleteTask();
	}

	private void CompleteTask()
	{
		if (props.Locator != null)
		{
			props.Locator.SetActive(true);
			props.Locator.RebuildTasks();
		}
		ClearPassword();
	}

	private IEnumerator PourPowder(int number, CharacterEntity hero)
	{
		var powder = powders[number - 1];
		var copy = Instantiate(powder);
		copy.SetParent(recipeOrder);
		var animator = copy.GetComponent<RawImageAnimator>();
		animator.Loop = false;

		copy.SetActive(false);
		yield return new WaitUntil(() => props.Locator.IsActiveButtonOnPlace);

		// ClearPassword may destroy the copy during the wait, and Unity's null check then skips
		// it.
		if (copy != null)
			copy.SetActive(true);
	}

	private void ClearPassword()
	{
		pressedPassword = string.Empty;
		if (recipeOrder != null)
			recipeOrder.transform.DestroyAllChildren(false);
	}
}

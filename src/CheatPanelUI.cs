/*
 * Debug panel whose click handlers fill a shared button panel with actions for the current
 * character. The actions toggle effects and madnesses, grant items and raise player stats. Each
 * list handler first clears the panel, then builds one button per entry through CreateButton,
 * capturing the data each click needs. Other handlers kill or drain heroes directly. The panel
 * object hides itself in Awake and is shown through OpenClose.
 */
using Balance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CheatPanelUI : MonoBehaviour
{
	public EffectApplierSettings effectApplier;
	public ItemBudgetTable budgetTable;
	public Character[] characters;
	public GameObject cheatPanel;
	public Transform panel;
	public Image image;
	public Font font;
	[SerializeField] private AllItemsList allItems;
	[SerializeField] private MadnessManagerConfig allMadnesses;

	private Button button;

	void Awake()
	{
		gameObject.SetActive(false);
	}

	void Start()
	{
		// With no characters assigned in the inspector, every Character in the scene is collected.
		// Update repeats this until some are found.
		if (this.characters == null || this.characters.Length <= 0)
		{
			this.characters = FindObjectsOfType<Character>();
		}
	}

	void Update()
	{
		if (this.characters == null || this.characters.Length <= 0)
		{
			this.characters = FindObjectsOfType<Character>();
		}
	}

	public void AddEffectClick()
	{
		RemoveAllButtons();
		foreach (var it in this.effectApplier.Introducers)
		{
			// Effects flagged as madness are left out here and listed by AddMadnessClick instead.
			if (it.isMadness)
			{
				continue;
			}

			string name = it.GetEffect().name;

			// The entity is captured when the list is built, and the click then toggles: it adds
			// the effect if no instance of it exists and removes the existing instance otherwise.
			// The add goes through whichever character is current at click time.
			var character = CharacterMoveController.SceneInstance.CurrentCharacter.Entity;
			var effect = it.GetEffect();
			
			CreateButton(this.panel, new Vector2(550, 50), name, delegate
			{
				var ef = character.Effects.Find(x => x.effect == effect);
				if (ef == null)
				{
					CharacterMoveController.SceneInstance.CurrentCharacter.Entity.HandleAction(new AddEffect(effect));
				}
				else
				{
					character.HandleAction(new RemoveEffectInstance(ef));
				}
			});
		}
	}

	public void AddItemClick()
	{
		RemoveAllButtons();
		foreach (var it in this.allItems.allItems)
		{
			if (it == null) continue;
			string name = it.name;
			var pool = CharacterMoveController.SceneInstance.CurrentCharacter.Entity.Items;
			// A per-iteration copy is captured so each button adds its own item, one unit at a
			// time.
			var curItem = it;
			CreateButton(this.panel, new Vector2(550, 50), name, delegate
			{
				pool.AddItems(new ItemInstance(curItem, 1), true);
			});
		}
	}

	public void AddMadnessClick()
	{
		RemoveAllButtons();
		foreach (var it in this.allMadnesses.AllMadnesses)
		{
			string name = it.madness.name;
			var character = CharacterMoveController.SceneInstance.CurrentCharacter.Entity;
			var madness = it.madness;
			CreateButton(this.panel, new Vector2(550, 50), name, delegate
			{
				var ef = character.Effects.Find(x => x.effect == madness);
				if (ef == null)
				{
					CharacterMoveController.SceneInstance.CurrentCharacter.Entity.HandleAction(new AddEffect(madness));
				}
				else
				{
					character.HandleAction(new RemoveEffectInstance(ef));
				}
			});
		}
	}

	public void AddPlayerStatsClick()
	{
		RemoveAllButtons();
		foreach (var tag in B.gameSettings.tagSettings.GetTags(new PlayerStatTag()))
		{
			var stat = new PlayerStatTag {name = tag};
			// The value is read once when the button is built. The click writes that value plus
			// one and rebuilds the whole list, so captions show the new totals.
			var num = SDK.Instance.GetStat(stat);
			var caption = string.Format("{0}: {1}", tag, num);
			CreateButton(this.panel, new Vector2(550, 50), caption, delegate
			{
				SDK.Instance.SetStat(stat, num + 1);
				AddPlayerStatsClick();
			});
		}
	}

	public void Anabiosis()
	{
		InputController.CurrentCharacter.Kill();
	}

	public void AnabiosisOther()
	{
		foreach (var ch in R.game.world.squad.Heroes)
		{
			if (ch.Instance != InputController.CurrentCharacter)
			{
				ch.Instance.Kill();
			}
		}
	}

	public void Die()
	{
		var hero = InputController.CurrentCharacter;
		if (hero.IsDead) return;

		// A hero without an anabiosis entity is killed and has the anabiosis and death animations
		// triggered. One that has an entity gets its fuel set to 0 instead.
		if (hero.Entity.AnabiosisEntity == null)
		{
			Anabiosis();
			hero.Animator.SetTrigger("anabiosis");
			hero.Animator.SetTrigger("death");
		}
		else
		{
			hero.Entity.AnabiosisEntity.Fuel = 0;
		}
	}

	public void RemoveAllButtons()
	{
		this.panel.DestroyAllChildren(false);
	}

	/// <summary>
	/// Each button is a new GameObject carrying both a Button and a Text under the given panel,
	/// sized by size and labelled at font size 20. The configured image is assigned only when one
	/// is set.
	/// </summary>
	public void CreateButton(Transform panel, Vector2 size, string caption, UnityAction method)
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.parent = panel;
		gameObject.AddComponent<Button>();
		gameObject.AddComponent<Text>();

		Canvas.ForceUpdateCanvases();
		gameObject.transform.GetComponent<RectTransform>().sizeDelta = size;
		Text component = gameObject.GetComponent<Text>();
		component.text = caption;
		component.font = font;
		component.fontSize = 20;

		Button component2 = gameObject.GetComponent<Button>();
		if (this.image != null)
		{
			component2.image = this.image;
		}
		component2.onClick.AddListener(method);
	}

	public void OpenClose()
	{
		this.cheatPanel.SetActive(!this.cheatPanel.activeSelf);
	}

	public void Close()
	{
		this.cheatPanel.SetActive(false);
	}
}

/*
 * Runs the local game regime. Characters are spawned with Object.Instantiate, and commands are
 * applied directly to the Character or its components. Madness choice uses the regime config, and
 * random numbers come from R.game.random. Time calls, including ScaleTime, go to the
 * TimeController passed to the constructor. The network hooks SendSaveFile, FinishGameLoading and
 * SetAnabiosisState do nothing, and NetLog writes to the global log.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using UniLinq;
using UnityEngine;

public class SinglePlayer : IGameRegime
{
	public SinglePlayer(TimeController timeController)
	{
		this.timeController = timeController;
	}

	public RegimeConfig Config { get { return B.worldGeneration.SinglePlayer; } }

    public IEnumerable<CharacterDescription> Characters
    {
		get
        {
            ArcticBaseConfig config = B.ABC;
            ArcticBaseEntity entity = R.game.world;
            // && binds tighter than ||, so this branch runs when coming from the main menu outside
            // a test, or from the character selection scene. It returns tutorial heroes or the
            // elected characters; otherwise every configured character is used. An error is logged
            // only when both the result and the current squad are empty.
            if (MainMenuScene.FromMainMenuScene && !GameTest.IsTest || SceneCharactersSelection.FromSceneCharactersSelection)
            {
                var result = (MainMenuScene.TutorialSelected) ? config.Tutorial.Heroes : SceneCharactersSelection.electedCharacters;
                if (!result.Any() && !entity.squad.Characters.Any()) { LogModule<LogModuleConfigs.Global>.e("No characters is selected! TutorialSelected:{0}", MainMenuScene.TutorialSelected); }
                return result;
            }

            {
                var result = config.characters.Characters;
                if (!result.Any() && !entity.squad.Characters.Any()) { LogModule<LogModuleConfigs.Global>.e("No characters is selected! The characters taken from ArcticBaseConfig"); }
                return result;
            }
        }
	}

    public bool WindowPause { get { return true; } }
    public bool IsWatingOtherPlayersForStartGame { get { return false; } }

	public bool PauseAvailable { get { return true; } }

    public bool ShowMadnessAppearance(CharacterEntity hero)
    {
		return true;
    }

    /// <summary>
    /// Instantiates every entity's prefab in the same frame, and the coroutine then ends at once.
    /// </summary>
    public IEnumerator CreateCharacters(IEnumerable<CharacterEntity> entities)
    {
        foreach (var hero in entities)
        {
            var instance = UnityEngine.Object.Instantiate(hero.Description.Prefab.asset);

            // The second Init argument is true only for non-NPC instances whose entity is not in
            // the squad.
            instance.Init(hero, instance is NPC == false && !hero.IsInSquad);
        }

        yield break;
    }

	/// <summary>
	/// Any caller can spawn here. A fresh entity is created at the position, and the NavMeshAgent
	/// is disabled before Init.
	/// </summary>
	public Character CharacterInstantiate(CharacterDescription description, Vector3 position)
    {
        Character slaveInstance = UnityEngine.Object.Instantiate(description.Prefab.asset);
        CharacterEntity entity = new CharacterEntity(description, position, Vector3.zero, R.game.world);
        slaveInstance.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
        slaveInstance.Init(entity, true);
        return slaveInstance;
    }
    
    public Hero GetFirstHero()
    {
        // Uses the one selected hero; SingleOrDefault throws if more than one is selected. With
        // none selected, it falls back to the first character button that can be selected.
        var selection = R.game.world.squad.Heroes.SingleOrDefault(hero => hero.IsThisSelected);
        return selection != null ? ((Hero)selection.Instance) : InputController.CharacterButtons.First(hero => hero.CanSelect);
    }

    public Hero SelectCharacter(Hero character, bool withSound = true)
    {
        CharacterMoveController.SceneInstance.SelectCharacter(character, withSound);
        return character;
    }

    public void SetTargetPoint(Character character, MoveData netData)
    {
        character.SetTargetPoint(netData);
    }

    public void StartTask(Character character, TaskData taskData)
    {
        character.StartTask(taskData);
    }

    public void RepairItem(Character character, ItemData repairData)
    {
        character.RepairItem(repairData);
    }

    public void AttachOuterwear(Character character, TaskData taskData)
    {
		character.AttachOuterwear(taskData);
    }

    public void DetachOuterwear(Character character)
    {
        character.Ammo.StartDetachOuterwear(null);
    }

    public void PutInPouch(Character character, ItemData itemData)
    {
        var pool = character.GetComponent<ItemsPoolComponent>();
        ItemsPoolComponent.StartPutInPouch(pool, itemData);
    }

    public void StopTask(Character character)
    {
        character.Entity.CancelTask(false);
    }

    public void SetAnabiosisState(Character character)
    {
    }

    public void ButtonPressed(Character character, bool yesButton)
    {
        character.MakingDecision.NetButtonPressed(yesButton);
    }

	public void NetLog(string format, params object[] args)
	{
		LogModule<LogModuleConfigs.Global>.i(format, args);
	}

	public float AngleToHorizontal(Character character)
	{
		// No networking here: the angle is always computed from the mouse position on the XZ
		// plane.
		Vector3 mouse3 = InputController.MouseWorldPosByObjects;
		Vector2 character2, mouse2;
		character2 = new Vector2(character.transform.position.x, character.transform.position.z);
        mouse2 = new Vector2(mouse3.x, mouse3.z);

        return -MathfExt.AngleLineToHorizontal(character2, mouse2);
    }

	public void SwitchActivePause()
	{
        GamePanel.SceneInstance.SwitchActivePause();
	}

    /// <summary>
    /// Returns null once the entity already has MaxMadnessCount madness effects. Otherwise it
    /// chooses from the list for the current count; for example, with 1 madness and a max of 2, the
    /// count-1 list is used. If nothing fits, it logs an error and chooses from all madnesses,
    /// which may still give null.
    /// </summary>
    public Madness ChooseRandomMandess(CharacterEntity context)
    {
        var madnessCount = context.Effects.Count(e => e.effect is Madness);
        if (madnessCount >= context.Description.MaxMadnessCount)
        {
            return null;
        }

        var madnessesMatchingCount = R.game.regime.Config.Madnesses.MadListForCount(madnessCount);
        var choosenMadness = R.game.regime.Config.Madnesses.ChooseMadness(madnessesMatchingCount, context, false);
        if (choosenMadness == null)
        {
            choosenMadness = R.game.regime.Config.Madnesses.ChooseMadness(R.game.regime.Config.Madnesses.AllMadnesses, context, false);
            LogModule<LogModuleConfigs.Global>.e("No suitable madnesses found. Current madCount = {0}, used random madness {1}", madnessCount, choosenMadness == null? "null": choosenMadness.madness.name);
        }
        return choosenMadness != null ? choosenMadness.madness : null;
    }

    public EffectInstance RemoveRandomMadness(CharacterEntity context)
    {
        var madness = context.Effects.Where(e => e.effect is Madness);
        // Picks one current madness effect using the logic random, which is the shared game random
        // here.
        return madness.ToList().RandomChoice(GetLogicRandom());
    }

    public System.Random GetLogicRandom()
    {
        return R.game.random;
    }

    public void SendSaveFile()
    {
    }

    public void FinishGameLoading()
    {
    }

    private TimeController timeController;

    public void StopTime()
    {
        timeController.Stop();
    }

    public void ContinueTime()
    {
        timeController.Continue();
    }

    public void ScaleTime(float scale)
    {
        timeController.ScaleTime(scale);
    }

    public void UpdatePauseTime(double timeInPause)
    {
        timeController.UpdatePauseTime(timeInPause);
    }
}

/*
 * Drives quick-time-event dialogs, the zone QTE picker, keypad codes and the recipe board through
 * the same headless game that TaskTests sets up. Each game test first calls
 * StartWithTheFirstHeroSelected, which copies TaskTests' hero and locker into this class's static
 * fields. Amount, WithTask, Press and Pour all act on that copied hero, so they are only valid
 * after that call. Balance assets such as QTEs and budget tables are fetched by type and name
 * through Asset. Progress is driven by stepping frames with Headless.RunUntil and checking the
 * hero's active task, inventory counts and Headless.Exceptions.
 */
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>QTE choices during a hero's task, and keypads on props.</summary>
public class QteAndKeypadTests
{
    /// <summary>
    /// Static state is shared across tests and helpers; each test that uses it must reset it
    /// through StartWithTheFirstHeroSelected or assign it itself, as the next-zone test does.
    /// </summary>
    static Hero hero;
    static PropsEntity locker;

    static void StartWithTheFirstHeroSelected()
    {
        // TaskTests builds the world and selects its hero; the two fields below are then read back
        // from it, so the order of these three lines matters.
        TaskTests.StartWithTheFirstHeroSelected();
        hero = TaskTests.hero;
        locker = TaskTests.locker;
    }

    /// <summary>
    /// Looks up the asset of type T by name in the runtime cache and fails the test if it is
    /// absent, before the cast can throw.
    /// </summary>
    static T Asset<T>(string name) where T : BalanceObject
    {
        BalanceObject asset;
        Assert.True(SingletonBalanceObject<BalanceObjectsRuntimeCache>.Instance.GetBalanceObject(typeof(T), name, out asset));
        return (T)asset;
    }

    static int Amount(string item)
    {
        // Sums the amounts of every stack whose item has this name, so split stacks count together
        // and an absent item gives 0.
        return hero.Entity.Items.InventoryItems.Where(i => i.item.name == item).Sum(i => i.Amount);
    }

    [Fact]
    public void AQteShowsHalfwayThroughTheTaskAndTheChoiceClickedRunsItsAction()
    {
        StartWithTheFirstHeroSelected();
        // Replaces the default locker with the nearest prop that carries this task.
        locker = WithTask("SearchByTheNoise");
        var task = locker.Tasks.Single();
        int canned = Amount("Canned"), bandages = Amount("Bandage");

        locker.Locator.StartTask(task, hero);
        // First waits until the hero has walked up and taken the task, then waits separately for
        // the decision dialog.
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == task, 600));
        Assert.True(Headless.RunUntil(() => hero.MakingDecision != null, 1000));
        var dialog = hero.MakingDecision;
        Assert.Same(Asset<QTE>("StrangeNoise"), dialog.CurrentQTE);
        var progress = task.lifeTime.NormalizedTime;
        // The dialog is expected only once the task's life is between 50% and 60% done.
        Assert.InRange(progress, 0.5, 0.6);
        var look = NewGameTests.Named<Button>(dialog, "yesButton");
        Assert.Equal("StrangeNoise_Look", look.GetComponentInChildren<TranslateText>().LocalizationKey);
        Assert.Equal("StrangeNoise_Ignore", NewGameTests.Named<Button>(dialog, "noButton").GetComponentInChildren<TranslateText>().LocalizationKey);

        // The task waits on the choice.
        Headless.RunUntil(() => false, 30);
        // Thirty more frames leave the normalized time exactly unchanged, which shows the task is
        // paused while the choice is open.
        Assert.Equal(progress, task.lifeTime.NormalizedTime);
        Assert.Same(hero.Entity.ActiveTask, task);

        look.onClick.Invoke();
        // The Look choice's reward lands during the click itself, before any frame runs; the
        // bandage count staying equal shows that only this outcome ran.
        Assert.Equal(canned + 1, Amount("Canned"));
        Assert.Equal(bandages, Amount("Bandage"));
        Assert.False(dialog.isActiveAndEnabled);
        // Unity's equality treats a destroyed object as null, so this waits for the dialog to be
        // destroyed, not merely hidden.
        Assert.True(Headless.RunUntil(() => dialog == null, 100));
        Assert.True(hero.MakingDecision == null);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 2000));
        // A finished task is removed from the prop's list.
        Assert.DoesNotContain(task, locker.Tasks);
        Assert.Equal(canned + 1, Amount("Canned"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ACoinQteTossesTheCoinWhenClickedRunsTheOutcomesActionAndTheContinueButtonLetsTheTaskFinish()
    {
        StartWithTheFirstHeroSelected();
        locker = WithTask("SearchInTheDark");
        var task = locker.Tasks.Single();
        int canned = Amount("Canned");
        var health = hero.Entity.stats[StatType.Health].value;

        locker.Locator.StartTask(task, hero);
        Assert.True(Headless.RunUntil(() => hero.MakingDecision != null, 1000));
        var coin = Assert.IsType<QTECoinWindow>(hero.MakingDecision);
        Assert.Same(Asset<QTE>("CoinToss"), coin.CurrentQTE);
        var yes = NewGameTests.Named<Button>(coin, "yesButton");

        // The toss plays out, its outcome's action runs, and the yes button turns into the continue button.
        yes.onClick.Invoke();
        // The button is disabled while the toss plays and becomes clickable again when it ends.
        Assert.False(yes.interactable);
        Assert.True(Headless.RunUntil(() => yes.interactable, 1000));
        Assert.Equal("QteCoinWindow_Continue", yes.GetComponentInChildren<TranslateText>().LocalizationKey);
        // The XOR requires exactly one outcome: either one more Canned, or lower health, but never
        // both and never neither.
        Assert.True(Amount("Canned") == canned + 1 ^ hero.Entity.stats[StatType.Health].value < health);
        // After the toss the task is still active; only Continue releases it.
        Assert.Same(hero.Entity.ActiveTask, task);

        yes.onClick.Invoke();
        Assert.True(Headless.RunUntil(() => hero.MakingDecision == null, 100));
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 2000));
        Assert.DoesNotContain(task, locker.Tasks);
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>The prop of the current zone nearest the hero whose task the zone's task table drew is this one.</summary>
    static PropsEntity WithTask(string task)
    {
        var position = hero.transform.position;
        // Filters the current zone's props to those that have the task, then takes the one with
        // the smallest squared distance to the hero. Squared distance gives the same order as
        // distance without a square root. First throws if no prop has the task.
        return R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == task)).OrderBy(p => (p.InstancePos - position).sqrMagnitude).First();
    }

    [Fact]
    public void TheQteControllerPicksEachQteInItsShareOfTheRollAndNothingInTheLeftover()
    {
        StartWithTheFirstHeroSelected();
        var creak = Asset<QTE>("Creak");
        var knock = Asset<QTE>("Knock");
        // A fresh controller starts with an empty History, so the counts below cover only these
        // 400 rolls.
        var controller = new QTEController();

        // Each roll may return creak, knock or null.
        var picks = Enumerable.Range(0, 400).Select(_ => controller.GetSuitableQTE(new[] { creak, knock })).ToList();
        // Out of 400 rolls the bounds centre on about 100 creak, 200 knock and 100 null, that is a
        // quarter, a half and a quarter of the roll.
        Assert.InRange(picks.Count(q => q == creak), 70, 130);
        Assert.InRange(picks.Count(q => q == knock), 165, 235);
        Assert.InRange(picks.Count(q => q == null), 70, 130);
        // Every non-null pick is recorded in History, in order; null rolls are not recorded.
        Assert.Equal(picks.Where(q => q != null), controller.History);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AQteThatComesOnceGivesWayToTheOneDependingOnItAndComesAgainInAnotherZone()
    {
        StartWithTheFirstHeroSelected();
        var first = Asset<QTE>("FirstHowl");
        var again = Asset<QTE>("HowlAgain");
        var here = R.game.world.ZoneEntities[0].QteController;
        var there = R.game.world.ZoneEntities[1].QteController;

        // FirstHowl is returned even though HowlAgain is listed first.
        Assert.Same(first, here.GetSuitableQTE(new[] { again, first }));
        // The second call in the same zone gives HowlAgain, since FirstHowl has already come
        // there.
        Assert.Same(again, here.GetSuitableQTE(new[] { again, first }));
        // The second zone's controller offers FirstHowl again.
        Assert.Same(first, there.GetSuitableQTE(new[] { again, first }));
        // The world-wide history keeps all three picks from both zones, in call order.
        Assert.Equal(new[] { first, again, first }, R.game.world.QTEHistory);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheZonesBudgetHidesTheKeypadsCodeOnPapersInTheLockersAndTheHeroPressesItsKeys()
    {
        StartWithTheFirstHeroSelected();
        var zone = R.game.world.CurrentZone;
        var intercom = zone.AllProps.First(p => p.Props.name == "Intercom");
        var keypad = intercom.Instance.GetComponentInChildren<IntercomUI>(true);

        // The zone's budget put the code's papers into the lockers' searches; the hero searches them.
        var searches = zone.AllProps.SelectMany(p => p.Tasks).Where(t => t.Loot.Any(i => i.item is PaperPartItem)).ToList();
        // Across all searches in the zone exactly two paper items are hidden, whether they sit in
        // one task or in two.
        Assert.Equal(2, searches.Sum(t => t.Loot.Count(i => i.item is PaperPartItem)));
        foreach (var search in searches)
        {
            // Each search starts from its own holder's locator; the loop waits for the task to
            // begin and then to end before moving on.
            search.TaskHolder.Locator.StartTask(search, hero);
            Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == search, 1000));
            Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 2000));
        }
        // Sorting by part index and joining the words gives the code. For example, part 0 with
        // word "3" and part 1 with word "1" give "31".
        var papers = hero.Entity.Items.InventoryItems.Select(i => i.item).OfType<PaperPartItem>().OrderBy(p => p.partIndex).ToList();
        var code = string.Concat(papers.Select(p => p.partWord));
        // A two-character code means each word is a single digit.
        Assert.Equal(2, code.Length);
        Assert.Equal(code, keypad.Password);

        // A wrong code (the papers' words swapped) runs the keypad's failure task, and the keypad clears.
        Press(keypad, code[1]);
        // A key shows its pressed state through a child named "Pressed"; digit '1' maps to button
        // index 0, so '3' maps to index 2.
        Assert.True(Headless.RunUntil(() => keypad.Buttons[code[1] - '1'].transform.FindChild("Pressed").gameObject.activeSelf, 1000));
        // After one press only that single key is shown pressed.
        Assert.Single(keypad.Buttons, b => b.transform.FindChild("Pressed").gameObject.activeSelf);
        Press(keypad, code[0]);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null && hero.Entity.ActiveTask.task.name == "WrongCode", 1000));
        // After the failure task ends, every key is enabled again, so a new code can be entered.
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null && keypad.Buttons.All(b => b.Enable), 2000));

        // The right code runs the success task, which opens the lock.
        int parkas = Amount("Parka");
        Press(keypad, code[0]);
        Assert.True(Headless.RunUntil(() => keypad.Buttons[code[0] - '1'].transform.FindChild("Pressed").gameObject.activeSelf, 1000));
        Press(keypad, code[1]);
        // The second correct digit completes the code and starts the success task; the lock's
        // reward is one more Parka.
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null && hero.Entity.ActiveTask.task.name == "OpenTheLock", 1000));
        Assert.True(Headless.RunUntil(() => Amount("Parka") == parkas + 1, 2000));
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>The hero clicks the keypad's key of the digit.</summary>
    static void Press(IntercomUI keypad, char digit)
    {
        // Maps the digit character to a button index by subtracting '1', so '1' to '9' map to
        // indexes 0 to 8.
        keypad.Buttons[digit - '1'].OnClick.Invoke();
    }

    [Fact]
    public void InTheNextZoneTheRecipeBoardsPosterNamesThePowdersWhichPouredInTheWrongOrderFailAndInItsOrderMixTheRecipe()
    {
        // IntoTheNextZone returns one hero (the victim). The helper hero is taken from the squad's
        // living heroes other than that one, and TaskTests.hero is set as well, so TaskTests'
        // walking helpers move the same hero.
        var victim = StoryAndZoneTests.IntoTheNextZone();
        hero = TaskTests.hero = R.game.world.squad.Heroes.Select(h => (Hero)h.Instance).First(h => h != victim && !h.IsDead);
        InputController.CharacterSelected(hero);
        Headless.Step();
        var board = R.game.world.CurrentZone.AllProps.Single(p => p.Props.name == "RecipeBoard");

        // The hero walks along the street up to the board's building.
        var door = board.room.Building.OutsideDoors.First().Instance.transform.position;
        // Converts each cell of the first lane to world space at the cell's centre (offset 0.5,
        // 0.5), then picks the point nearest the building's first outside door.
        var street = R.game.world.CurrentZone.Shape.Lanes[0].Select(cell => B.ABC.ToWorld(cell + new Vector2(0.5f, 0.5f))).OrderBy(p => (p - door).sqrMagnitude).First();
        TaskTests.Click(street);
        // Arrival counts only once the hero is within 0.1 of the point and has stopped moving.
        Assert.True(Headless.RunUntil(() => (hero.transform.position - street).magnitude < 0.1f && !hero.Goes, 1200));

        // The board's poster names the powders in words and stops the time until Escape closes it.
        TaskTests.WalkUpAndClickTheTaskButton(board, board.Tasks.Single(t => t.task.name == "ReadTheRecipe"));
        RecipePoster poster = null;
        Assert.True(Headless.RunUntil(() => (poster = Object.FindObjectOfType<RecipePoster>()) != null, 600));
        var texts = poster.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        Assert.Equal(LC.T("RecipePoster_label"), texts[0]);
        // Tries all 27 strings made of the digits 1 to 3, repeats included. Each is formatted into
        // the description with the powder names, for example "213" fills in powder2, powder1,
        // powder3. Single keeps the only string whose text matches the poster, which also proves
        // the match is unambiguous.
        var order = (from a in "123" from b in "123" from c in "123" select new string(new[] { a, b, c }))
            .Single(o => string.Format(LC.T("RecipePoster_description"), o.Select(d => (object)LC.T("RecipePoster_powder" + d)).ToArray()) == texts[1]);
        Assert.DoesNotContain("RecipePoster", texts[1]);
        // The poster stops the scheduler while it is open, and closing it restarts the scheduler.
        Assert.True(R.game.scheduler.IsStopped());
        Input.Press(KeyCode.Escape);
        Headless.Step();
        Input.Release(KeyCode.Escape);
        Assert.True(Headless.RunUntil(() => poster == null, 10));
        Assert.False(R.game.scheduler.IsStopped());

        // A wrong first powder runs the failure task.
        Pour(board, order[0] == '1' ? '2' : '1');
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null && hero.Entity.ActiveTask.task.name == "WrongCode", 600));
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 600));

        // The powders in the poster's order run the success task, which gives the mixture.
        int fuel = Amount("Fuel");
        foreach (var powder in order)
            Pour(board, powder);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null && hero.Entity.ActiveTask.task.name == "MixTheRecipe", 600));
        Assert.True(Headless.RunUntil(() => Amount("Fuel") == fuel + 1, 600));
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>The hero pours the powder of the digit from the board's task button.</summary>
    static void Pour(PropsEntity board, char powder)
    {
        // Powder tasks are named by digit, for example "Powder2".
        var task = board.Tasks.Single(t => t.task.name == "Powder" + powder);
        TaskTests.WalkUpAndClickTheTaskButton(board, task);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == task, 600));
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 600));
    }

    [Fact]
    public void TheCodePapersDrawnForAKeypadAreOnePerPartEachWithAnotherWordOfItsPart()
    {
        NewGameTests.StartToTheMenu();
        var table = Asset<ItemBudgetTable>("CodePapersBudget");
        // Seeds 0 to 39 make the forty draws repeatable.
        var draws = Enumerable.Range(0, 40).Select(seed => table.GenerateItems(new System.Random(seed), 3)).ToList();

        Assert.All(draws, papers =>
        {
            Assert.Equal(new[] { 0, 1 }, papers.Select(p => ((PaperPartItem)p.item).partIndex));
            Assert.All(papers, p => Assert.Equal(1, p.count));
            // Parses each word as a number and reduces it to a class with (n - 1) % 3. For
            // example, "4" gives 0 and "6" gives 2. The two papers of a draw must fall in
            // different classes.
            var words = papers.Select(p => (int.Parse(((PaperPartItem)p.item).partWord) - 1) % 3).ToList();
            Assert.NotEqual(words[0], words[1]);
        });
        // Over all draws exactly six distinct paper items appear, which matches two parts with
        // three word classes each.
        Assert.Equal(6, draws.SelectMany(papers => papers.Select(p => p.item)).Distinct().Count());
    }
}

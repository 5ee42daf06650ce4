/*
 * Keypad for a prop: a grid of task buttons placed over the prop's locator on screen, into which
 * the player enters a digit code. Awake builds the grid and makes every click run the shared
 * buttonPressed task. When that task completes, the button's digit is appended to the entry, or in
 * multiplayer sent through the hero's network controller. Once the entry is as long as the
 * password, BlinkButtons runs the success or failure task, flashes the pressed buttons green or
 * red, then clears the entry. The password joins the partWord of every paper-part loot in the
 * prop's zone, in part order.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine.Events;
using UnityEngine.UI;

public class IntercomUI : PropsInterfaceUI
{
    [SerializeField] private Task buttonPressed;
    [SerializeField] private Vector3 offset;

    private GridLayoutGroup buttonsParent;
    private Coroutine coroutine;
    private TaskButton[] buttons;
    private ObjectHighlight highlight;
    private Vector3 worldPos;
    /// <summary>
    /// Index of the latest clicked button. The single-player completion callback reads this field,
    /// not its own index, so a later click changes which digit gets recorded.
    /// </summary>
    private int completedButton;

    public TaskButton[] Buttons
    {
        get { return this.buttons; }
    }

    /// <summary>
    /// Logs an error and returns null for any index outside 0 to Length-1.
    /// </summary>
    public TaskButton GetTaskButton(int index)
    {
        if (index < 0 || index >= this.buttons.Length)
        {
            LogModule<LogModuleConfigs.Global>.e("Try to find IntercomButton: {0}. No such button", index.ToString());
            return null;
        }
        return this.buttons[index];
    }

    protected override sealed void Awake()
    {
        base.Awake();
        this.buttonsParent = (GridLayoutGroup)Instantiate(B.res.windows.IntercomButtons.asset);
        // SetParent keeps world scale, so the prefab's local scale is saved here and restored
        // after reparenting.
        var localScale = this.buttonsParent.transform.localScale;
        this.buttonsParent.transform.SetParent(SceneObj<GamePanel>.SceneInstance.locatorsParent);
        this.buttonsParent.transform.localScale = localScale;
        this.buttonsParent.transform.localRotation = Quaternion.identity;
        this.buttons = this.buttonsParent.GetComponentsInChildren<TaskButton>(true);
        // Sorting by sibling index ties each array index to the button's place in the grid. The
        // digit entered is index plus one, so index 0 enters 1.
        Array.Sort(this.buttons, (x, y) => x.transform.GetSiblingIndex().CompareTo(y.transform.GetSiblingIndex()));

        for (var index = 0; index < this.buttons.Length; index++)
        {
            var button = this.buttons[index];
            // Copied to a local so each click closure keeps its own index instead of sharing the
            // loop variable.
            var number = index;
            button.UpdateSlider(0f);
            // Every RectTransform under the button, the button's own included, is sized to the
            // grid cell.
            button.GetComponentsInChildren<RectTransform>(true).ForEach(image =>
            {
                image.sizeDelta = this.buttonsParent.cellSize;
            });
            button.OnClick.RemoveAllListeners();
            button.OnClick.AddListener(() =>
            {
                if (R.game.IsMultiPlayer)
                {
                    button.Click(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter, false, true);
                    var hero = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.Entity;
                    this.completedButton = number;
                    // The callback clears itself before running, so it fires once per completion
                    // of the shared task instance.
                    button.CurrentTask.OnCompleteAction = () =>
                        {
                            button.CurrentTask.OnCompleteAction = null;
                            var data = new TaskData(button.CurrentTask.task.name, button.CurrentTask.TaskHolder.name, button.CurrentTask.TaskHolder.GridPosition, false);
                            SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.GetComponent<HeroNetworkController>().StartIntercom(data, this.completedButton.ToString());
                            button.UpdateSlider(0f);
                        };

                }
                else
                {
                    button.Click(null);
                    var curHero = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.Entity;
                    // The completion hook is attached only if the hero's PotentialTask is this
                    // button's task after the click.
                    if (curHero.PotentialTask == button.CurrentTask)
                    {
                        this.completedButton = number;
                        button.CurrentTask.OnCompleteAction = () =>
                        {
                            this.OnButtonPressed(this.completedButton, curHero);
                            button.UpdateSlider(0f);
                        };
                    }
                }
            });
        }

        // The grid starts hidden, with the prop's locator shown instead.
        this.OnMouseExit();
    }

    IEnumerator Start()
    {
        // Waits for the locator to exist, because its task position anchors the grid.
        yield return new WaitWhile(() => props.Locator == null);
        worldPos = props.Locator.GetTaskPosition();
        highlight = props.GetComponentInChildren<ObjectHighlight>();

        // A single TaskInstance is given to every button, so all clicks run the same buttonPressed
        // task.
        var instance = new TaskInstance(buttonPressed, props.Holder);
        foreach (var button in buttons)
        {
            button.CurrentTask = instance;
            button.Points = props.Holder.points;
        }
    }

    private void Update()
    {
        // Tracks the task position on screen every frame without offset; offset is added only by
        // SetPosition.
        this.buttonsParent.transform.position = Camera.main.WorldToScreenPoint(worldPos);

        // A button with a character on it keeps the grid open whatever the mouse does.
        var isCharButton = this.buttons.Any(button => button.CurrentCharacter != null);
        if (this.buttonsParent.isActiveAndEnabled)
        {
            var refRes = SceneObj<GamePanel>.SceneInstance.GetComponent<CanvasScaler>().referenceResolution;
            // Half the grid size, as a fraction of the reference resolution, is compared with the
            // mouse offset from the grid centre passed through ScreenToViewportPoint. For example,
            // a grid 200 wide at a reference width of 1920 gives 100/1920, about 0.052.
            var rectSize = buttonsParent.transform.GetComponent<RectTransform>().sizeDelta / 2;

            rectSize.x = rectSize.x / refRes.x;
            rectSize.y = rectSize.y / refRes.y;

			var mousePos = InputController.MouseScreenPos;
            var v = Camera.main.ScreenToViewportPoint(mousePos - buttonsParent.transform.position);
            var isMouseOverButtons = Mathf.Abs(v.x) <= rectSize.x && Mathf.Abs(v.y) <= rectSize.y;

            // While BlinkButtons runs, the buttons are not refreshed and the grid is not hidden.
            if (this.coroutine == null)
            {
                // Already pressed buttons, whose Pressed child is active, get false as the second
                // argument.
                this.buttons.ForEach(button => button.UpdateTask(true, !button.transform.FindChild("Pressed").gameObject.activeInHierarchy));

                if (!isMouseOverButtons && !isCharButton)
                {
                    this.OnMouseExit();
                }
            }
        }
        else if ((isCharButton || (props.Locator != null && props.Locator.IsHighlighted && (highlight != null && highlight.IsMouseOver || props.Locator.IsMouseOver()))))
        {
            // The grid opens when a character is on a button, or when the highlighted locator or
            // the prop's highlight is under the mouse.
            this.OnMouseEnter();
            if (props.Locator != null)
            {
                SetPosition();
            }
        }
    }

    private void SetPosition()
    {
        var taskPosition = props.Locator.GetTaskPosition();
        buttonsParent.transform.position = Camera.main.WorldToScreenPoint(taskPosition) + offset;
    }

    private void OnDisable()
    {
        this.OnMouseExit();
    }

    private void OnMouseEnter()
    {
        if (props.Locator != null)
        {
            // The locator stays hidden while the grid shows, and OnMouseExit shows it again.
            props.Locator.gameObject.SetActive(false);
            this.SetPosition();
        }
        this.buttonsParent.gameObject.SetActive(true);
        // Making it the last sibling draws the grid above the other objects under locatorsParent.
        this.buttonsParent.transform.SetAsLastSibling();
    }

    private void OnMouseExit()
    {
        // props may still be null here when Awake calls this before Ctor has set it.
        if (props != null && props.Locator != null)
        {
            props.Locator.gameObject.SetActive(true);
        }
        this.buttonsParent.gameObject.SetActive(false);
    }

    private IEnumerator BlinkButtons(bool rightPassword, IEnumerable<TaskButton> buttons, Hero hero)
    {
        // Waits until the hero can move and its base-layer animation state is a looping one.
        yield return new WaitUntil(() => hero.CanMove && hero.Animator.GetCurrentAnimatorStateInfo(0).loop);

        // The completion task is looked up in the current state's list for state props and in the
        // single list otherwise. If it is not found, only the blinking runs.
        var tasks = !(props.Holder is StatePropEntity) ? props.Holder.Tasks : ((StatePropEntity)props.Holder).CurrentState.TaskInstances;
        var task = tasks.Find(t => t.task == (!rightPassword ? this.failureCompletion : this.successCompletion));

        if (task != null)
        {
            if (R.game.IsMultiPlayer)
            {
                props.Locator.ClickButton(task, hero, true);
            }
            else
            {
                // The locator builds its buttons only while shown; a pending task is clicked as soon as it shows.
                props.Locator.StartTask(task, hero);
            }
        }

        var buttonsToBlink = new List<GameObject>();
        // All buttons are locked during the blink. The buttons parameter holds only the pressed
        // ones and hides the field of the same name.
        this.buttons.ForEach(button => button.Enable = false);
        foreach (var button in buttons)
        {
            var child = button.transform.FindChild(!rightPassword ? "Red" : "Green");
            child.SetActive(true);
            buttonsToBlink.Add(child.gameObject);
        }

        var blinkTimes = B.gameSettings.visual.PropsUISettings.blinkTimes;
        var blinkDuration = B.gameSettings.visual.PropsUISettings.blinkDuration;
        var blinkMinValue = B.gameSettings.visual.PropsUISettings.blinkMinValue;
        var blink = SceneObj<GamePanel>.SceneInstance.StartBlinking(buttonsToBlink, blinkTimes, blinkDuration, blinkMinValue);
        yield return blink;
        SceneObj<GamePanel>.SceneInstance.StopBlinking(blink);
        // coroutine is cleared only once the hero's active task has ended, so Update leaves the
        // grid alone until then.
        yield return new WaitUntil(() => hero.Entity.ActiveTask == null);
        this.coroutine = null;
        this.buttons.ForEach(button => button.Enable = true);
        ClearPassword();
    }

    protected override string GeneratePassword()
    {
        // Finds the zone holding this prop, because the password draws on every prop in that zone.
        var zone = R.game.world.ZoneEntities.Find(entity => entity.AllProps.Contains((PropsEntity)props.Holder));
        // Paper parts are ordered by partIndex and their partWord values appended in turn. Parts
        // with index 0 and 1 and words 4 and 7 give 47.
        var digits = zone.AllProps.SelectMany(prop => prop.LootItemInstances(true)).Where(loot => loot.item is PaperPartItem).Select(loot => (PaperPartItem)loot.item).OrderBy(paper => paper.partIndex);
        var sb = new StringBuilder();
        foreach (var digit in digits)
        {
            sb.Append(digit.partWord);
        }
        return sb.ToString();
    }

    public override void OnButtonPressed(int number, CharacterEntity hero = null)
    {
        // Appends the one-based digit, so button 2 appends 3.
        this.pressedPassword += number + 1;
        this.buttons[number].transform.FindChild("Pressed").SetActive(true);
        // The check runs only when the entry reaches the password's length, and it is an exact
        // string comparison.
        if (this.pressedPassword.Length == this.Password.Length)
        {
            // The pressed buttons are collected before their child objects are switched off.
            var pressedButtons = this.buttons.Where(button => button.transform.FindChild("Pressed").gameObject.activeInHierarchy).ToList();
            this.buttons.ForEach(button => button.transform.SetActiveChildren(false));
            this.coroutine = this.StartCoroutine(BlinkButtons(this.pressedPassword == this.Password, pressedButtons, (Hero)hero.Instance));
        }
    }

    private void ClearPassword()
    {
        // Empties the entry and deactivates every child indicator of every button.
        this.pressedPassword = string.Empty;
        foreach (var button in this.buttons)
        {
            for (var i = 0; i < button.transform.childCount; i++)
            {
				button.transform.GetChild(i).SetActive(false);
            }
        }
    }

    public void ForceClick(int number, CharacterEntity hero)
    {
    }
}

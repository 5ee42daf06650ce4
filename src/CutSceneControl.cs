/*
 * Plays a dialogue cut scene over a dark background. Init creates one hero view per distinct hero
 * name, placing the first left and first right speaker and hiding the rest, then shows the first
 * speech. Each OnNext shows the next speech, and closing the control advances instead of closing
 * until the last speech has been shown; then onComplete fires and the base close runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CutSceneControl : ControlWithDarkBack
{
    public event Action onComplete = ()=>{};

    [SerializeField] protected Transform left;
    [SerializeField] protected Transform right;

    [SerializeField] protected Text heroName;
    [SerializeField] protected Text text;

    private Balance.Speech[] conversation;
    private int currentSpeech;
    private Dictionary<string, CutSceneHeroView> heroes;
    private CutSceneHeroView leftHero;
    private CutSceneHeroView rightHero;

    protected override void Awake()
    {
        base.Awake();
        heroes = new Dictionary<string, CutSceneHeroView>();
    }

    public void Init(Balance.CutScene cutScene)
    {
        Init(cutScene.conversation);
    }

    public void Init(Balance.Speech[] conversation)
    {
        this.conversation = conversation;

        foreach (var speech in conversation)
        {
            // Heroes are keyed by name, so a hero's side and mirroring are fixed by its first
            // speech.
            if (heroes.ContainsKey(speech.hero.name))
                continue;

            var hero = Scene.Instantiate(speech.hero.hero.asset);
            // Activate parents the view under left or right, so later heroes for an already filled
            // side go to the hidden branch.
            if (left.transform.childCount == 0 && speech.leftSide)
            {
                hero.Activate(left);
                hero.Deactivate();
            }
            else if (right.transform.childCount == 0 && !speech.leftSide)
            {
                hero.transform.InvertScaleX();
                hero.Activate(right);
                hero.Deactivate();
            }
            else
            {
                if (!speech.leftSide)
                    hero.transform.InvertScaleX();
                hero.Hide();
            }
            heroes.Add(speech.hero.name, hero);
        }

        OnNext();
    }

    public void OnNext()
    {
        // With three speeches, Init shows index 0, the next two calls show 1 and 2, and the fourth
        // call completes.
        if (conversation.Length == currentSpeech)
        {
            onComplete();
            base.DoClose();
            return;
        }

        var speech = conversation[currentSpeech];
        text.text = speech.message;
        heroName.text = speech.hero.heroName;

        var hero = heroes[speech.hero.name];
        // The speaker replaces a different hero on its own side, and the hero on the opposite side
        // is dimmed rather than hidden.
        if (speech.leftSide)
        {
            if (leftHero != null && leftHero != hero)
            {
                leftHero.Hide();
            }
            leftHero = hero;

            if (rightHero != null)
            {
                rightHero.Deactivate();
            }
        }
        else
        {
            if (rightHero != null && rightHero != hero)
            {
                rightHero.Hide();
            }
            rightHero = hero;

            if (leftHero != null)
            {
                leftHero.Deactivate();
            }
        }

        hero.Activate(speech.leftSide ? left : right);

        currentSpeech++;
    }

    protected override void DoClose()
    {
        OnNext();
    }
}

/*
 * Shows a spoken line for the character in the game panel, writes it to the game log and the
 * regime's net log. The phrase key is the fixed phraseKey, a probability-weighted pick from a
 * common phrase list, or a random numbered personal key. An optional repeat delay uses the panel's
 * lastPhraseTime map to drop a key shown too recently.
 */
using System.Collections.Generic;
using Balance;
using FullInspector;
using UnityEngine;

public class ShowDialogAction : ICharacterModifyAction
{
    [SerializeField]
    private bool showDialogAnyway = false;

    [InspectorShowIf("ShowPhraseKey")]
    [SerializeField]
    private string phraseKey;

    [SerializeField]
    private float customTime;

    [SerializeField]
    private float deferedTime;

    [SerializeField]
    private bool usePhraseList;

    [InspectorShowIf("usePhraseList")]
    [SerializeField]
    private bool usePersonalList;

    [InspectorShowIf("ShowCommonPhraseList")]
    [SerializeField]
    private DialogPhraseList phraseList;

    [SerializeField]
    private bool ApplyRepeatDelay;

    [InspectorShowIf("ApplyRepeatDelay")]
    [SerializeField]
    private double RepeatDelay = 0.0;

    /// <summary>
    /// Inspector visibility: phraseKey is shown when no list is used or the personal list is used;
    /// the common list is shown only for the common-list mode.
    /// </summary>
    private bool ShowPhraseKey { get { return !usePhraseList || usePersonalList; } }
    private bool ShowCommonPhraseList { get { return usePhraseList && !usePersonalList; } }

    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        // A fallen character stays silent unless showDialogAnyway is set. The hide-dialog cheat or
        // a pending zone transition also suppresses the line.
        if (!showDialogAnyway && context.Instance.IsFallen)
            yield break;
        if (B.gameSettings.cheats.hideDialog || SceneObj<GamePanel>.SceneInstance.NextZoneTransition)
            yield break;
        string key = phraseKey;
        if (usePhraseList)
        {
            if (!usePersonalList)
            {
                var phrase = phraseList.phrases.RandomChoiceProbability();
                key = phrase.phrase;
            }
            else
            {
                // Personal keys are the description name, "_", phraseKey, "_" and a number.
                // Counting stops at the first missing number, so keys _1 to _3 leave index at 4
                // and the pick is taken from that range. With no such keys, phraseKey is used as
                // is.
                string personalKey = context.Description.name + "_" + phraseKey + "_";
                int index = 1;
                while (LC.HasKey(personalKey + index)) index++;
                if (index > 1)
                {
                    int randomIndex = UnityRandom.Range(1, index);
                    key = personalKey + randomIndex;
                }
            }
        }

        // With RepeatDelay 30, a key last shown at 100 seconds is skipped at 120 and its time is
        // not updated. Otherwise the current time is recorded for the key before the line is
        // shown.
        if (key != null && ApplyRepeatDelay)
        {
            var lastPhraseTime = SceneObj<GamePanel>.SceneInstance.lastPhraseTime;
            if (lastPhraseTime.ContainsKey(key) && R.game.env.TimeSinceStartInSec - lastPhraseTime[key] < RepeatDelay)
            {
                yield break;
            }
            lastPhraseTime[key] = R.game.env.TimeSinceStartInSec;
        }

        var text = LC.T(key);
        SceneObj<GamePanel>.SceneInstance.ShowDialog(context, context.Description, text, customTime, deferedTime);
        GamePanelLog.Print(new GameLogMessage(string.Format("{0}: \"{1}\"", context.Description.Caption, text)));
        R.game.regime.NetLog("{0} told {1}", context.Description.name, key);
    }
}

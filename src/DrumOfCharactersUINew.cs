/*
 * Keeps a row of character icons in sync with the party. AddIcon replaces any icon for the same
 * entity and inserts the new one. UpdateSiblingIndexes orders the UI children by hotkey. Selection
 * changes from CharacterMoveController highlight the chosen character's icon and clear the rest.
 * Start waits until that controller exists before subscribing, and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Balance;

public class DrumOfCharactersUINew : MonoBehaviour
{
    [SerializeField] CharacterIconControlUI buttonPrefab;
    [SerializeField] Sprite disconnectedSprite;

    Hero currentCharacter;
    CharacterEntity entity;
    List<CharacterIconControlUI> icons = new List<CharacterIconControlUI>();

    public List<CharacterIconControlUI> Icons { get { return icons; } }

    public void AddIcon(Hero character)
    {
        CharacterIconControlUI newIcon = Instantiate(buttonPrefab);

        // Keeps one icon per entity: re-adding a hero with the same entity destroys the old icon
        // first.
        CharacterIconControlUI iconWithSameEntity = icons.Find(i => i.CurrentCharacter.Entity == character.Entity);
        if (iconWithSameEntity)
        {
            icons.Remove(iconWithSameEntity);
            Destroy(iconWithSameEntity.gameObject);
        }

        newIcon.Ctor(character);
        newIcon.SetParent(this);
        newIcon.SelectDeselect(false); // UI Indication that activeCharacter is null.
        var cond = false;
        if (R.game.IsMultiPlayer)
        {
            icons.Add(newIcon);
        }
        else
        {            
            // In single player the new icon fills the first gap in the hotkey sequence: with
            // hotkeys 1, 2, 4 the check fails at index 2, so it is inserted there and labelled 3;
            // with no gap it is appended.
            for (int i = 0; i < icons.Count; i++)
            {
                if (icons[i].HotKey != i + 1)
                {
                    icons.Insert(i, newIcon);
                    cond = true;
                    break;
                }
            }

            if (!cond)
            {
                icons.Add(newIcon);
            }

            // The label is the icon's 1-based position in the list after insertion.
            newIcon.SetKeyText((icons.FindIndex(ch => ch.CurrentCharacter == character) + 1).ToString());
        }
        UpdateSiblingIndexes();
    }

    /// <summary>
    /// In multiplayer each label comes from the character's own HotKey; sibling index is HotKey
    /// minus 1, so hotkey 1 becomes the first child.
    /// </summary>
    void UpdateSiblingIndexes()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            if (R.game.IsMultiPlayer)
            {
                icons[i].SetKeyText(icons[i].CurrentCharacter.HotKey.ToString());
            }

            icons[i].gameObject.transform.SetSiblingIndex(icons[i].HotKey - 1);
        }
    }

    /// <summary>
    /// Flags the icon and returns it, or returns null when the character has no icon; SceneLoading
    /// works the same way with its own flag.
    /// </summary>
    public CharacterIconControlUI Disconnected(Hero character)
    {
        var icon = icons.Find(i => i.CurrentCharacter == character);
        if (icon == null)
            return null;

        icon.isDisconnected = true;
        return icon;
    }

    public CharacterIconControlUI SceneLoading(Hero character)
    {
        var icon = icons.Find(i => i.CurrentCharacter == character);
        if (icon == null)
            return null;

        icon.isLoadingScene = true;
        return icon;
    }

    public void RemoveIcon(Hero character)
    { // UI-Only
        var icon = icons.Find(i => i.CurrentCharacter == character);
        if (icon == null)
            return;
        icons.Remove(icon);
        Destroy(icon.gameObject);
        UpdateSiblingIndexes();
    }

    void ChangedSelection(Hero character)
    { // UI-Only
        // Repeat selection of the current character changes nothing.
        if (character == currentCharacter)
            return;

        var icon = icons.Find(x => x.CurrentCharacter == character);
        currentCharacter = character;

        foreach (var i in icons)
            if (i != icon)
                i.SelectDeselect(false);

        // Icon is null if the character has no icon.
        if (icon != null)
            icon.SelectDeselect(true);
    }

    IEnumerator Start()
    {
        // WaitUntil checks every frame until the controller is present in the scene.
        yield return new WaitUntil(() => SceneObj<CharacterMoveController>.SceneInstanceSilent != null);
        SceneObj<CharacterMoveController>.SceneInstance.OnChangeSelection += ChangedSelection;
    }

    void OnDestroy()
    {
        SceneObj<CharacterMoveController>.SceneInstance.OnChangeSelection -= ChangedSelection;   
    }

    public int IndexOfIcon(Hero character) { return icons.FindIndex(i => i.CurrentCharacter == character); }

    public int IconsCount()
    {
        return icons.Count;
    }
}

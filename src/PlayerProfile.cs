/*
 * Reads and writes the player's settings through PlayerPrefs, saving to disk after every write.
 * FirstLaunch caches its answer for the run and marks the machine as launched on the first read,
 * so later runs see false. Key bindings are read per action from a saved string, falling back to
 * built-in defaults. GetKeys builds new binding objects on each call, so changing a result leaves
 * the defaults untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's settings kept in PlayerPrefs: brightness, launch and game counters, and the key
/// bindings.
/// </summary>
public static class PlayerProfile
{
    /// <summary>
    /// Member names form the saved keys, e.g. "Key_Menu", so renaming one orphans its stored
    /// binding.
    /// </summary>
    public enum Keys
    {
        Menu,
        Chat,
        Inventory,
        Tools,
        Minimap,
        Log,
        Pause,
        RotateLeft,
        RotateRight,
        ScrollLeft,
        ScrollRight,
        ScrollUp,
        ScrollDown,
        CenterCharacter,
        NextHero,
        Hero1,
        Hero2,
        Hero3,
    }

    /// <summary>
    /// A binding: either key triggers it.
    /// </summary>
    public class TwoKeyCode
    {
        public KeyCode primary;
        /// <summary>
        /// KeyCode.None when the binding has only one key.
        /// </summary>
        public KeyCode secondary;

        public TwoKeyCode(KeyCode primary, KeyCode secondary = KeyCode.None)
        {
            this.primary = primary;
            this.secondary = secondary;
        }
    }

    /// <summary>
    /// Stored key names; changing any of them loses the values already saved under it.
    /// </summary>
    private const string FirstLaunchKey = "Launched";
    private const string BrightnessKey = "Brightness";
    private const string GamesStartedKey = "GamesStarted";
    private const string ShownUnlock3rdPersonageKey = "ShownUnlock3rdPersonage";
    private const string KeyBindingPrefix = "Key_";

    /// <summary>
    /// GetKeys walks this table, so an action missing here gets no binding at all; every Keys
    /// member is present.
    /// </summary>
    private static readonly Dictionary<Keys, TwoKeyCode> defaultKeys = new Dictionary<Keys, TwoKeyCode>
    {
        { Keys.Menu, new TwoKeyCode(KeyCode.Escape) },
        { Keys.Chat, new TwoKeyCode(KeyCode.Return, KeyCode.KeypadEnter) },
        { Keys.Inventory, new TwoKeyCode(KeyCode.I) },
        { Keys.Tools, new TwoKeyCode(KeyCode.T) },
        { Keys.Minimap, new TwoKeyCode(KeyCode.M) },
        { Keys.Log, new TwoKeyCode(KeyCode.L) },
        { Keys.Pause, new TwoKeyCode(KeyCode.Space) },
        { Keys.RotateLeft, new TwoKeyCode(KeyCode.Q) },
        { Keys.RotateRight, new TwoKeyCode(KeyCode.E) },
        { Keys.ScrollLeft, new TwoKeyCode(KeyCode.A, KeyCode.LeftArrow) },
        { Keys.ScrollRight, new TwoKeyCode(KeyCode.D, KeyCode.RightArrow) },
        { Keys.ScrollUp, new TwoKeyCode(KeyCode.W, KeyCode.UpArrow) },
        { Keys.ScrollDown, new TwoKeyCode(KeyCode.S, KeyCode.DownArrow) },
        { Keys.CenterCharacter, new TwoKeyCode(KeyCode.C) },
        { Keys.NextHero, new TwoKeyCode(KeyCode.Tab) },
        { Keys.Hero1, new TwoKeyCode(KeyCode.Alpha1, KeyCode.Keypad1) },
        { Keys.Hero2, new TwoKeyCode(KeyCode.Alpha2, KeyCode.Keypad2) },
        { Keys.Hero3, new TwoKeyCode(KeyCode.Alpha3, KeyCode.Keypad3) },
    };

    /// <summary>
    /// Null until the first read of FirstLaunch in this run.
    /// </summary>
    private static bool? firstLaunch;

    /// <summary>
    /// True for the whole first run of the game on this machine; the run is recorded on first
    /// read.
    /// </summary>
    public static bool FirstLaunch
    {
        get
        {
            if (firstLaunch == null)
            {
                // HasKey must be checked before SetInt below, or the answer would always be false.
                firstLaunch = !PlayerPrefs.HasKey(FirstLaunchKey);
                PlayerPrefs.SetInt(FirstLaunchKey, 1);
                PlayerPrefs.Save();
            }
            return firstLaunch.Value;
        }
    }

    /// <summary>
    /// From 0 to 1; one half until the player sets it.
    /// </summary>
    public static float Brightness
    {
        // Setting it does not clamp, so values outside 0..1 are stored as given.
        get { return PlayerPrefs.GetFloat(BrightnessKey, 0.5f); }
        set
        {
            PlayerPrefs.SetFloat(BrightnessKey, value);
            PlayerPrefs.Save();
        }
    }

    public static int GamesStarted
    {
        get { return PlayerPrefs.GetInt(GamesStartedKey, 0); }
        set
        {
            PlayerPrefs.SetInt(GamesStartedKey, value);
            PlayerPrefs.Save();
        }
    }

    public static bool ShownUnlock3rdPersonage
    {
        // PlayerPrefs has no bool, so it is kept as 1 or 0; any nonzero value reads as true.
        get { return PlayerPrefs.GetInt(ShownUnlock3rdPersonageKey, 0) != 0; }
        set
        {
            PlayerPrefs.SetInt(ShownUnlock3rdPersonageKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Every binding: the one saved as "Key_&lt;name&gt;" = "Primary,Secondary" (KeyCode names),
    /// else the default.
    /// </summary>
    public static Dictionary<Keys, TwoKeyCode> GetKeys()
    {
        Dictionary<Keys, TwoKeyCode> result = new Dictionary<Keys, TwoKeyCode>();
        foreach (KeyValuePair<Keys, TwoKeyCode> binding in defaultKeys)
        {
            // For example "Key_Chat" may hold "Return,KeypadEnter".
            string saved = PlayerPrefs.GetString(KeyBindingPrefix + binding.Key, string.Empty);
            string[] codes = saved.Split(',');
            if (codes.Length == 2)
            {
                // A name that is not a KeyCode makes Enum.Parse throw.
                result[binding.Key] = new TwoKeyCode((KeyCode)Enum.Parse(typeof(KeyCode), codes[0]), (KeyCode)Enum.Parse(typeof(KeyCode), codes[1]));
            }
            else
            {
                // A copy, so callers that change the result never reach defaultKeys.
                result[binding.Key] = new TwoKeyCode(binding.Value.primary, binding.Value.secondary);
            }
        }
        return result;
    }
}

/*
 * Groups the game's look into serializable nested classes whose public fields carry their defaults
 * and are set as data. Only two members compute anything: the tooltip group turns a phrase's
 * length into a display time, and the frost group turns a temperature into an opacity. The two
 * blink groups hold the same kinds of values under different field names and types, so each group
 * keeps its own values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Look of the game: tooltips, selection contours, frost, light, task locators, blinking UI and
    /// the hero portraits.
    /// </summary>
    [Serializable]
    public class VisualSettings
    {
        public TooltipSettings tooltip;

        public SelectionSettings selection;

        public FrozenSettings Frozen;

        public LightSettings Light;

        public StreetPropsSettings streetProps;

        public TaskLocatorsSettings taskLocators;

        public BlinkSettings UIsettings;

        public PropsBlinkSettings PropsUISettings;

        public CharacterSettings CharacterSetting;

        public HieroglyphsSettings maxCharsInStringsForHieroglyphs;

        [Serializable]
        public class TooltipSettings
        {
            public float AppearTime = 0.5f;

            public float HideAfterTime = 3f;

            public Vector3 CursorOffset;

            public Vector3 DialogOffset;

            public float DialogFadeTime = 0.5f;

            public float MinDialogTime = 2f;

            public float PhraseTimePerChar = 0.08f;

            /// <summary>
            /// Three separate length caps, each 40 by default, for tooltip, dialog and coin QTE
            /// strings.
            /// </summary>
            public int MaxCharsInTooltipString = 40;

            public int MaxCharsInDialogString = 40;

            public int MaxCharsInCoinQTEString = 40;

            /// <summary>
            /// How long a phrase of charCount characters stays on screen, never less than MinDialogTime.
            /// </summary>
            public float PhraseTimeFromCharCount(int charCount)
            {
                // With the defaults, 40 characters give 40 × 0.08 = 3.2, above the floor of 2. Ten
                // characters give 0.8, so 2 is returned, as it is for any zero or negative count.
                return Mathf.Max(this.MinDialogTime, charCount * this.PhraseTimePerChar);
            }
        }

        [Serializable]
        public class SelectionSettings
        {
            public Color SelectionGlow = Color.white;

            public Color HighlightColor = Color.white;

            public Color TargetPropContour = Color.white;

            public Color LightGlow = Color.yellow;

            public Color HighlightCharacterColor = Color.white;

            public float HighlightCharacterFadeIn = 0.25f;

            public float HighlightCharacterFadeOut = 0.25f;

            public float HeroSelectedContourTime = 1f;

            public Color StatMinColor = Color.red;

            public Color StatMaxColor = Color.green;
        }

        [Serializable]
        public class FrozenSettings
        {
            /// <summary>
            /// At or below this temperature the frost is fully visible.
            /// </summary>
            public float FrozenMinTemperature = -40f;

            /// <summary>
            /// At or above this temperature there is no frost.
            /// </summary>
            public float FrozenMaxTemperature;

            public float CameraFrozenTime = 5f;

            public float CameraFrozenMax = 1f;

            public float CameraAnomalyWarningTimeSec = 1f;

            /// <summary>
            /// Frost opacity for a temperature: 1 at FrozenMinTemperature, 0 at FrozenMaxTemperature.
            /// </summary>
            public float TransparanseByTemperature(float temperature)
            {
                // With the defaults of -40 and 0, a temperature of -20 gives -20 / -40 = 0.5. A
                // temperature of 10 gives -0.25, which clamps to 0, and -50 gives 1.25, which
                // clamps to 1. The two bounds must differ, or the division is by zero.
                return Mathf.Clamp01((temperature - this.FrozenMaxTemperature) / (this.FrozenMinTemperature - this.FrozenMaxTemperature));
            }
        }

        [Serializable]
        public class LightSettings
        {
            public float DarkAmbient = 0.2f;

            public float LightAmbient = 1f;

            public float SmoothAmbientTime = 0.5f;

            public float WaitToSwitchOnFlashlightTime = 0.5f;
        }

        [Serializable]
        public class StreetPropsSettings
        {
            public bool changeInRuntime;

            /// <summary>
            /// SnowingMin and SnowingMax default to the range 0 to 1.
            /// </summary>
            public float SnowingMin;

            public float SnowingMax = 1f;

            public float BaseFrostFactor;

            public float FrostNormalScale = 1f;

            /// <summary>
            /// Defaults to the unit vector along +y, with w at zero.
            /// </summary>
            public Vector4 SnowingDirection = new Vector4(0f, 1f, 0f, 0f);

            public Color Color = Color.white;

            public Color FrostColor = Color.white;

            public Texture FrostAlbedo;

            public Texture FrostNormalMap;
        }

        [Serializable]
        public class TaskLocatorsSettings
        {
            /// <summary>
            /// By default the locator fades in and out over 0.25 each, and both appear delays start
            /// at zero.
            /// </summary>
            public float fadeInTime = 0.25f;

            public float fadeOutTime = 0.25f;

            public float constAppearDelay;

            public float randomAppearDelay;
        }

        [Serializable]
        public class BlinkSettings
        {
            /// <summary>
            /// Its defaults match PropsBlinkSettings, 3 blinks of 0.5, though the field names
            /// differ in case and wording.
            /// </summary>
            public int BlinkTimes = 3;

            public float BlinkDuration = 0.5f;

            public float BlinkMinFade;
        }

        [Serializable]
        public class PropsBlinkSettings
        {
            public int blinkTimes = 3;

            public float blinkDuration = 0.5f;

            public float blinkMinValue;
        }

        [Serializable]
        public class CharacterSettings
        {
            public AssetRef<Sprite> DeadCharacterIcon;

            /// <summary>
            /// Animated portrait icons: the sprite sheet and its frames per second.
            /// </summary>
            public KeyValuePair<AssetRef<Sprite>, float> RunCharacterIcon;

            /// <summary>
            /// Same sprite-and-rate pair as RunCharacterIcon.
            /// </summary>
            public KeyValuePair<AssetRef<Sprite>, float> WalkCharacterIcon;

            public KeyValuePair<AssetRef<Sprite>, float> IdleCharacterIcon;
        }

        [Serializable]
        public class HieroglyphsSettings
        {
            /// <summary>
            /// Defaults to 20, half the 40 used by the tooltip length caps.
            /// </summary>
            public int maxCharsInDescriptionString = 20;
        }
    }
}

/*
 * Effect restrictions and the Effect balance object. A restriction answers whether a given effect
 * is blocked for a character: by exact match, by exact match that depends on a probability, or
 * always. Effect is itself a restriction that reports true as soon as one of its configured
 * restrictions does. It also carries display data, stacking and substitution flags, a lifetime
 * factory, hero selection actions, and the actions run on apply and in its pre, periodic and post
 * stages.
 */
using FullInspector;
using System;
using UnityEngine;

namespace Balance
{
    public class RestrictEffectCondition : IEffectRestriction
    {
        [SerializeField]
        private Balance.Effect restrict;

        public bool IsRestrict(Effect effect, CharacterEntity context)
        {
            // Blocks only the configured effect.
            return restrict == effect;
        }
    }

    public class RestrictWithProbabiltyEffectCondition : IEffectRestriction
    {
        [SerializeField]
        private Balance.Effect restrict;

        /// <summary>
        /// probability to restrict
        /// </summary>
        [SerializeField]
        private double probability;

        public bool IsRestrict(Effect effect, CharacterEntity context)
        {
            // In multiplayer the random roll is replaced by a fixed threshold after an error is
            // logged: any probability above 0.5 restricts the matching effect every time, and any
            // lower one never does.
            if (MainMenuScene.MultiplayerSelected)
            {
                LogModule<LogModuleConfigs.Global>.e("RestrictWithProbabiltyEffectCondition shound't be used in multiplayer", new object[0]);
                return probability > 0.5 && restrict == effect;
            }
            // Offline the probability is compared with a draw from the regime's logic random: with
            // probability 0.3, the effect is blocked when the draw is below 0.3.
            return probability > R.game.regime.GetLogicRandom().NextDouble() && restrict == effect;
        }
    }

    public class DeathRestriction : IEffectRestriction
    {
        /// <summary>
        /// Blocks every effect for any character.
        /// </summary>
        public bool IsRestrict(Effect effect, CharacterEntity context)
        {
            return true;
        }
    }

	[InspectorDropdownName(null)]
	public class Effect : BalanceObject<Effect>, IActionContainer, IEffectRestriction, IViewable
	{
		public virtual EffectTag[] tags { get; private set; }

		public virtual bool hidden { get; private set; }

		public virtual bool spread { get; private set; }

		[SerializeField]
		private bool canApplyOnDead;

		public virtual bool CanApplyOnDead { get { return canApplyOnDead; } }

		[SerializeField]
		private bool dontSubstituteTheSame;

		public virtual bool DontSubstituteTheSame { get { return dontSubstituteTheSame; } }

		[SerializeField]
		private bool canStack;

		public virtual bool CanStack { get { return canStack; } }

		public virtual AssetRef<Sprite> Icon { get; private set; }

		public virtual string Caption { get { return LC.T(name + "_caption"); } }

		public virtual string Description { get { return LC.T(name + "_description"); } }

		public virtual string FullDescription { get { var caption = Caption; var descr = Description; return string.IsNullOrEmpty(descr) ? caption : caption + Environment.NewLine + descr; } }

		/// <summary>
		/// Gives IViewable the loaded sprite behind the Icon asset reference.
		/// </summary>
		Sprite IViewable.Icon { get { return Icon.asset; } }

        [SerializeField]
        private IEffectRestriction[] effectsRestrictions;

        public virtual IEffectRestriction[] EffectsRestrictions { get { return effectsRestrictions; } }

        /// <summary>
        /// Returns true at the first restriction that matches; an empty list returns false.
        /// </summary>
        public virtual bool IsRestrict(Effect effect, CharacterEntity context)
		{
			foreach (var condition in EffectsRestrictions)
			{
				if (condition.IsRestrict(effect, context))
					return true;
			}

			return false;
		}

		public virtual ICharacterModifyAction HeroDeselectedAction { get; private set; }

		public virtual ICharacterModifyAction HeroSelectedAction { get; private set; }

		public virtual bool DontRunHeroSelectedActionOnLoad { get; private set; }

		[SerializeField]
		private ILifeTimeGetter lifeTime;

		public virtual ILifeTimeGetter LifeTime { get { return lifeTime; } }

		/// <summary>
		/// Each call asks the configured lifetime getter to Create a lifetime.
		/// </summary>
		public virtual ILifeTime GetLifeTime()
		{
			return LifeTime.Create();
		}

        public virtual ICharacterModifyAction onApplyAction { get; private set; }

        public virtual ICharacterModifyAction preAction { get; private set; }

		public virtual ICharacterModifyAction periodicAction { get; private set; }

        /// <summary>
        /// Chooses which repeat settings the inspector shows: a fixed periodicActionRepeatTime, or
        /// a min and max range.
        /// </summary>
        [SerializeField] private bool randomRepeatTime;
        public virtual bool RandomRepeatTime { get { return randomRepeatTime; } }

        [InspectorHideIf("RandomRepeatTime")]
		public virtual double periodicActionRepeatTime { get; private set; }
       
        [InspectorShowIf("RandomRepeatTime")]
        public virtual double periodicActionRepeatTimeMin { get; private set; }
        [InspectorShowIf("RandomRepeatTime")]
        public virtual double periodicActionRepeatTimeMax { get; private set; }

        public ICharacterModifyAction postAction { get; private set; }
	}
}

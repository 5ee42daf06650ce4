/*
 * Holds one quick-time event as balance data: behaviour flags, a selection weight, a list of
 * conditions that decide whether it may appear, and yes/no buttons that each carry a text key, an
 * action and an enabling condition. QTEController.GetSuitableQTE calls IsSuitable on every entry
 * of Conditions and then draws among the QTEs that pass, using Probability. Count and Depend read
 * either the controller's history or the world-wide QTE history, so their answers change as picks
 * are recorded. A button action can wrap the hero's default decision action or list coin outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    public class QTE : BalanceObject<QTE>, IProbability
    {
        public virtual bool LockInput { get; private set; }

        public virtual bool UseQTEOnlyForLocalPlayer { get; private set; }

        public virtual bool UseInMultiplayer { get; private set; }

        public virtual bool ShowQTEInScreenCenter { get; private set; }

        public virtual bool hideOtherQTE { get; private set; }

        [FullInspector.InspectorRange(0f, 1f)]
        public virtual float Probability { get; private set; }

        /// <summary>
        /// A null list makes the QTE suitable; otherwise every entry must pass.
        /// </summary>
        public virtual List<IQTECondition> Conditions { get; private set; }

        /// <summary>
        /// True when either button's action is a coin action; the inspector shows OnAppearAction
        /// only in that case.
        /// </summary>
        public virtual bool IsCoinQTE
        {
            get { return YesButton.Action is QTEButton.QTECoinAction || NoButton.Action is QTEButton.QTECoinAction; }
        }

        [FullInspector.InspectorShowIf("IsCoinQTE")]
        public virtual ICharacterModifyAction OnAppearAction { get; private set; }

        public virtual QTEButton YesButton { get; private set; }

        public virtual QTEButton NoButton { get; private set; }

        public virtual bool UseCustomPrefab { get; private set; }

        [FullInspector.InspectorShowIf("UseCustomPrefab")]
        public virtual AssetRef<QTEDialogWindow> CustomQTEDialogWindow { get; private set; }

        /// <summary>
        /// Limits how often this QTE appears: it passes while it occurs fewer than times in the
        /// chosen history, so the default of 1 allows one appearance. With times = 2 and two
        /// recorded entries, 2 &lt; 2 fails, and the log names the session or the current zone.
        /// </summary>
        public class Count : IQTECondition
        {
            [SerializeField]
            private bool inWholeWorld;
            [SerializeField]
            private int times = 1;

            public bool IsSuitable(QTE self, QTEController controller)
            {
                var count = (inWholeWorld ? R.game.world.QTEHistory : controller.History)
                    .Count(q => q == self);
                var result = count < times;

                if (!result)
                    LogModule<LogModuleConfigs.Global>.i("QTE {0} fails because the same QTE occured in {1} for {2} times.",
                        self.name, inWholeWorld ? "session" : R.game.world.CurrentZone.Shape.config.name, count);

                return result;
            }
        }

        /// <summary>
        /// Gates this QTE on how often another QTE has occurred. Without except it passes once the
        /// other QTE has been recorded at least times; with except it passes only while that count
        /// stays below times. With times = 1 and except off, the other QTE must already have
        /// appeared once.
        /// </summary>
        public class Depend : IQTECondition
        {
            [SerializeField]
            private QTE qte;
            [SerializeField]
            private bool except;
            [SerializeField]
            private bool inWholeWorld;
            [SerializeField]
            private int times = 1;

            public bool IsSuitable(QTE self, QTEController controller)
            {
                var count = (inWholeWorld ? R.game.world.QTEHistory : controller.History)
                    .Count(q => q == qte);
                var result = except ? times > count : times <= count;

                if (!result)
                    LogModule<LogModuleConfigs.Global>.i("QTE {0} fails because dependent QTE {1} occured in {2} for {3} times.",
                        self.name, qte.name, inWholeWorld ? "session" : R.game.world.CurrentZone.Shape.config.name, count);

                return result;
            }
        }

        /// <summary>
        /// Builds a condition from the getter using the session environment of the controllers
        /// aggregator and returns its IsMet, with no logging.
        /// </summary>
        public class Condition : IQTECondition
        {
            [SerializeField]
            private IConditionGetter getter;

            public bool IsSuitable(QTE self, QTEController controller)
            {
                var env = SingletonComponent<GameSessionControllersAggregator>.Instance.env;
                var result = getter.Create(env).IsMet;
                return result;
            }
        }

        public class QTEButton
        {
            public string TextKey { get; private set; }

            public ICharacterModifyAction Action { get; private set; }

            public IConditionGetter ButtonEnabled { get; private set; }

            public class QTEModifyAction : ICharacterModifyAction
            {
                public bool AddDefaultAction { get; private set; }

                [FullInspector.InspectorShowIf("AddDefaultAction")]
                public bool ExecuteQTEActionFirst { get; private set; }

                public ICharacterModifyAction Action { get; private set; }

                /// <summary>
                /// Yields actions in order: only Action when AddDefaultAction is off; when it is
                /// on, Action and then the hero's decision default if ExecuteQTEActionFirst is set,
                /// otherwise the default first and Action after it.
                /// </summary>
                public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
                {
                    if (AddDefaultAction)
                    {
                        if (ExecuteQTEActionFirst)
                            yield return Action;

                        LogModule<LogModuleConfigs.Global>.i("Hero {0} handles default action {1} after making decision.",
                            context.Description.name, context.Instance.MakingDecision.DefaultAction);
                        yield return context.Instance.MakingDecision.DefaultAction;
                    }

                    if (!AddDefaultAction || !ExecuteQTEActionFirst)
                        yield return Action;
                }
            }

            public class QTECoinAction : ICharacterModifyAction
            {
                public class CoinAction : IProbability
                {
                    [SerializeField]
                    string description;

                    public string Description
                    {
                        get { return LC.T(description); }
                    }

                    public bool Success { get; private set; }

                    [FullInspector.InspectorRange(0f, 1f)]
                    public float Probability { get; private set; }

                    public ICharacterModifyAction Action { get; private set; }

                    public ICharacterModifyAction ContinueAction { get; private set; }
                }

                public RandomTag randomTag = new RandomTag { name = "QTE" };

                public CoinAction[] Actions { get; private set; }

                /// <summary>
                /// Always throws InvalidOperationException; the outcomes of a coin action are held
                /// in the entries of Actions.
                /// </summary>
                public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public interface IQTECondition
        {
            bool IsSuitable(QTE self, QTEController controller);
        }
    }
}

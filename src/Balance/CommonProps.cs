using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// A kind of prop placed in the base: how it is placed, shown and labelled.
    /// </summary>
    public class CommonProps : BalanceObject<CommonProps>
    {
        /// <summary>
        /// The scene object of the prop; it carries the IProps component the entity binds to.
        /// </summary>
        public GameObject prefab;

        public TaskTag[] taskTags = new TaskTag[0];

        /// <summary>
        /// Tasks every prop of this kind offers, besides those the zone's task tables draw for it.
        /// </summary>
        public Task[] tasks = new Task[0];

        /// <summary>
        /// Named states, the first one current at start; a prop with states offers the tasks of
        /// its current state.
        /// </summary>
        public State[] states = new State[0];

        /// <summary>
        /// Whether generation turns the prop by a random angle, in RotationStep steps up to MaxAngle
        /// either way.
        /// </summary>
        public bool RotateFurniture;

        public int RotationStep = 90;

        public float MaxAngle;

        /// <summary>
        /// Keeps the prop's meshes apart; otherwise a static prop's meshes are merged once into
        /// combinedMesh and shared by every instance.
        /// </summary>
        public bool AvoidCombineMesh;

        public bool castShadow = true;

        [NonSerialized]
        public CombineChildren.CombineResult combinedMesh;

        public bool labelDirectionLeft;

        public bool labelDirectionBottom;

        public bool AlwaysHighlight;

        /// <summary>
        /// The kind's own tasks and those of all its states.
        /// </summary>
        public IEnumerable<Task> AllTasks
        {
            get { return this.tasks.Concat(this.states.SelectMany(state => state.tasks)); }
        }

        [Serializable]
        public class State
        {
            public string name;

            public Task[] tasks = new Task[0];
        }
    }
}

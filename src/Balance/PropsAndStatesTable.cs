using System;
using System.Collections.Generic;
using System.Linq;

namespace Balance
{
    /// <summary>
    /// Pairs of a props kind in a state (left) with another kind in a state (right). CreatePair
    /// replaces a prop that matches one side of a pair by a new prop of the other side, standing in
    /// its place; an empty state matches any state and leaves the new prop in its first one.
    /// </summary>
    [Serializable]
    public class PropsAndStatesTable
    {
        public List<Pair> pairs = new List<Pair>();

        [Serializable]
        public class PropsAndState
        {
            public CommonProps props;

            public string state;

            public bool Matches(StatePropEntity holder)
            {
                return holder.Props == this.props && (string.IsNullOrEmpty(this.state) || holder.CurrentState.Name == this.state);
            }
        }

        [Serializable]
        public class Pair
        {
            public PropsAndState left;

            public PropsAndState right;
        }

        /// <summary>
        /// leftToRight replaces a left-side prop by its right side, otherwise a right-side prop by
        /// its left side. A prop that matches no pair stays.
        /// </summary>
        public void CreatePair(StatePropEntity holder, bool leftToRight)
        {
            var pair = this.pairs.FirstOrDefault(p => (leftToRight ? p.left : p.right).Matches(holder));
            if (pair == null)
            {
                return;
            }

            var target = leftToRight ? pair.right : pair.left;
            var entity = GameplayGenerator.CreateEntity(target.props);
            entity.Position = holder.Position;
            entity.Angle = holder.Angle;
            entity.Anchor = holder.Anchor;
            entity.room = holder.room;
            if (entity.room != null)
            {
                entity.room.Props.Add(entity);
            }
            else
            {
                R.game.world.CurrentZone.OtherProps.Add(entity);
            }
            var parent = holder.InstanceGameObject != null ? holder.InstanceGameObject.transform.parent : null;
            holder.DestroyProps();
            entity.CreateInstance().transform.SetParent(parent, true);

            var stateEntity = entity as StatePropEntity;
            if (stateEntity != null && !string.IsNullOrEmpty(target.state))
            {
                stateEntity.CurrentState = stateEntity.States.Find(state => state.Name == target.state);
            }
        }
    }
}

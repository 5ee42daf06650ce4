/*
 * Rules that decide whether a task may be generated for a task holder; each answers IsMet from the
 * holder's tags, room, name, or the number of rooms in its base.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using System;

namespace Balance.TaskGeneration
{
    public class TaskTagRule : ITaskGenerationRule
    {
        [SerializeField]
        TaskTag[] tags;

        /// <summary>
        /// Passes only when the holder has tags and every configured tag is among them; with tags A
        /// and B, a holder tagged A, B and C passes, and one tagged only A fails.
        /// </summary>
        public bool IsMet(ITaskHolder holder)
        {
            var result = holder.taskTags != null && holder.taskTags.Intersect(tags).Count() == tags.Length;
            return result;
        }
    }

    public class FurnitureTagRule : ITaskGenerationRule
    {
        [SerializeField]
        FurnitureTag[] tags;

        public bool IsMet(ITaskHolder holder)
        {
            LogModule<LogModuleConfigs.Global>.e("Not implemented! [FurnitureTagRule]");
            return false;
        }
    }

    public class RoomTagRule : ITaskGenerationRule
    {
        [SerializeField]
        RoomTag[] tags;

        public bool IsMet(ITaskHolder holder)
        {
            // Casts the room's Tag to RoomTag and passes when it is one of the configured tags.
            var extension = (RoomTag)holder.room.Tag;

            var result = extension != null && tags.Contains(extension);
            return result;
        }
    }

    public class FurnitureStateRule : ITaskGenerationRule
    {
        public bool IsMet(ITaskHolder holder)
        {
            LogModule<LogModuleConfigs.Global>.e("Not implemented FurnitureStateRule");
            return false;
        }
    }

    public class FurnitureSpecialNameRule : ITaskGenerationRule
    {
        [SerializeField]
        string specialName;

        public bool IsMet(ITaskHolder holder)
        {
            // Regex.IsMatch finds the pattern anywhere in the holder name unless the pattern is
            // anchored.
            var result = Regex.IsMatch(holder.name, specialName);
            return result;
        }
    }

    public class RoomsCountRule : ITaskGenerationRule
    {
        /// <summary>
        /// Only max has an initializer, so min starts at 0, giving an inclusive range of 0 to 1
        /// rooms until it is edited.
        /// </summary>
        [SerializeField]
        int min, max = 1;

        public bool IsMet(ITaskHolder holder)
        {
            int count = holder.room.Building.ArcticBase.AllRooms.Count();
            var result = count >= min && count <= max;
            return result;
        }
    }

    public class RoomsCountFormulaRule : ITaskGenerationRule
    {
        [SerializeField]
        int min, max = 1;

        [SerializeField]
        ValueWithMinMaxFormula formula;

        public bool IsMet(ITaskHolder holder)
        {
            int count = holder.room.Building.ArcticBase.AllRooms.Count();

            // if numRoom outta bounds [min, max], than its false
            if (count < min || count > max)
                return false;
            else
            {
                var g = holder.room.Building.ArcticBase.Random;
                // Inside the range, passes when the draw from the base's Random is greater than
                // the formula value computed from count, min and max.
                return g.NextDouble() > formula.GetValue(count, min, max);
            }
        }
    }
}

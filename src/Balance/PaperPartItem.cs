/*
 * Generates paper part rewards by picking one word per part from a flat budget table. Items is
 * read as partsCount rows of partwordCount entries each. Every part gets a word column that no
 * earlier part used, so the chosen columns all differ.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Balance
{
    public class PaperPartItem : Item
    {
        public int partIndex;
        public string partWord;
    }

    public class PapersItemBudgetTable : ItemBudgetTable
    {
        public int partsCount;
        public int partwordCount;

        public override List<ItemBudget> GenerateItems(System.Random rnd, int personageCount)
        {
            List<ItemBudget> items = new List<ItemBudget>();

            // A table of the wrong size yields an empty list after logging the expected count.
            if (this.Items.Length != partsCount * partwordCount)
            {
                LogModule<LogModuleConfigs.Global>.e("PaperItemBudgetTable : not enough elements, must be {0}", partsCount * partwordCount);
                return items;
            }

            int[] localIndexes = new int[partsCount];

            for (int i = 0; i < partsCount; i++)
            {
                int index = -1;
                do
                {
                    index = rnd.Next(partwordCount);

                    for (int j = 0; j < i; j++)
                    {
                        if (localIndexes[j] == index)
                        {
                            index = -1;
                            break;
                        }

                    }
                } while (index == -1);

                localIndexes[i] = index;
                // Row i, column index: with 4 words per part, part 2 using word 1 reads Items[2 *
                // 4 + 1] = Items[9].
                var budget = Items[i * partwordCount + index];

                ItemBudget item = new ItemBudget();
                item.item = budget.item;
                // The count is a random value within the budget range, rounded up.
                item.count = Mathf.CeilToInt(rnd.Range(budget.range.min, budget.range.max));
                item.tasks = budget.tasks;
                items.Add(item);
            }

            return items;
        }
    }
}

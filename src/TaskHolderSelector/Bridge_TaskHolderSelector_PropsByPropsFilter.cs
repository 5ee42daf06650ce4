/*
 * Keeps only the PropsEntity holders that sourceSelector returns for the input. It then flattens
 * selector.SelectBy of each into one sequence, cast back to ITaskHolder. The query runs lazily
 * when enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace TaskHolderSelector
{
    public class Bridge_TaskHolderSelector_PropsByPropsFilter : ITaskHolderSelector
    {
        public ITaskHolderSelector sourceSelector;
        public PropsByPropsSelector selector;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            var src = sourceSelector.GetTaskHolders(taskHolders).Where(th => th is PropsEntity).Select(pe => pe as PropsEntity);
            var result = src.SelectMany(src_ => selector.SelectBy(src_));
            return result.Select(s => s as ITaskHolder);
        }
    }
}

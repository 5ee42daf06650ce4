using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// A ValueFormula that may also use the bounds of x, as "min" and "max".
    /// </summary>
    [Serializable]
    public class ValueWithMinMaxFormula : ValueFormula
    {
        public double GetValue(double x, double min, double max)
        {
            return this.Evaluate(new Dictionary<string, double> { { "x", x }, { "min", min }, { "max", max } });
        }
    }
}

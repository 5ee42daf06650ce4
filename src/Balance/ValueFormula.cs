/*
 * Evaluates the formula text afresh on each call by recursive descent. GetValue puts x into a
 * variable table, and Evaluate builds a Parser over the text, asks it for a Sum, then demands the
 * end of the text. The parsing levels call downward in order of binding: Sum for + and -, Product
 * for * and /, Power for ^, Unary for a leading minus, and Atom for parentheses, numbers, names
 * and calls. The parser's only state is its position, which Peek moves past whitespace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Balance
{
    /// <summary>
    /// A balance formula of x written as text, e.g. "1 - x / 300" or "0.5 * x ^ 2": numbers, the
    /// variables, + - * / ^, parentheses and min(a, b), max(a, b), abs(a), clamp01(a).
    /// </summary>
    [Serializable]
    public class ValueFormula
    {
        public string formula = "x";

        public double GetValue(double x)
        {
            return this.Evaluate(new Dictionary<string, double> { { "x", x } });
        }

        protected double Evaluate(Dictionary<string, double> variables)
        {
            var parser = new Parser(this.formula, variables);
            var value = parser.Sum();
            // Without this, trailing text would be dropped: for "x 2", Sum stops after x, Peek
            // sees '2' and a FormatException is thrown.
            parser.Expect('\0');
            return value;
        }

        class Parser
        {
            readonly string text;
            readonly Dictionary<string, double> variables;
            int position;

            public Parser(string text, Dictionary<string, double> variables)
            {
                this.text = text ?? string.Empty;
                this.variables = variables;
            }

            /// <summary>
            /// Returns '\0' at the end of the text, which ends every operator loop.
            /// </summary>
            char Peek()
            {
                while (this.position < this.text.Length && char.IsWhiteSpace(this.text[this.position]))
                {
                    this.position++;
                }
                return this.position < this.text.Length ? this.text[this.position] : '\0';
            }

            public void Expect(char c)
            {
                if (this.Peek() != c)
                {
                    throw new FormatException(string.Format("Formula \"{0}\": expected '{1}' at {2}", this.text, c, this.position));
                }
                this.position++;
            }

            public double Sum()
            {
                var value = this.Product();
                // The loop makes + and - left-associative: "10 - 2 - 3" gives (10 - 2) - 3 = 5.
                for (var c = this.Peek(); c == '+' || c == '-'; c = this.Peek())
                {
                    this.position++;
                    value = c == '+' ? value + this.Product() : value - this.Product();
                }
                return value;
            }

            double Product()
            {
                var value = this.Power();
                for (var c = this.Peek(); c == '*' || c == '/'; c = this.Peek())
                {
                    this.position++;
                    // Division follows double rules, so "1 / 0" yields infinity instead of
                    // throwing.
                    value = c == '*' ? value * this.Power() : value / this.Power();
                }
                return value;
            }

            double Power()
            {
                var value = this.Unary();
                if (this.Peek() == '^')
                {
                    this.position++;
                    // Recursing into Power makes ^ right-associative, so "2 ^ 3 ^ 2" = 2 ^ 9 =
                    // 512. The base comes from Unary, so "-2 ^ 2" is (-2) ^ 2 = 4.
                    value = Math.Pow(value, this.Power());
                }
                return value;
            }

            double Unary()
            {
                if (this.Peek() == '-')
                {
                    this.position++;
                    // Recursion lets minus signs stack, so "--x" is x.
                    return -this.Unary();
                }
                return this.Atom();
            }

            double Atom()
            {
                var c = this.Peek();
                if (c == '(')
                {
                    this.position++;
                    var value = this.Sum();
                    this.Expect(')');
                    return value;
                }
                var start = this.position;
                if (char.IsDigit(c) || c == '.')
                {
                    while (this.position < this.text.Length && (char.IsDigit(this.text[this.position]) || this.text[this.position] == '.'))
                    {
                        this.position++;
                    }
                    // Digits and dots are scanned together and parsed with the invariant culture,
                    // so "1.5" reads the same in every locale, while "1.2.3" makes double.Parse
                    // throw.
                    return double.Parse(this.text.Substring(start, this.position - start), CultureInfo.InvariantCulture);
                }
                while (this.position < this.text.Length && (char.IsLetterOrDigit(this.text[this.position]) || this.text[this.position] == '_'))
                {
                    this.position++;
                }
                var name = this.text.Substring(start, this.position - start);
                // A name followed by '(' is a call whose arguments are whole comma-separated Sums.
                if (this.Peek() == '(')
                {
                    this.position++;
                    var args = new List<double> { this.Sum() };
                    while (this.Peek() == ',')
                    {
                        this.position++;
                        args.Add(this.Sum());
                    }
                    this.Expect(')');
                    return Call(name, args);
                }
                double variable;
                // Names resolve only against the passed table, so with ValueWithMinMaxFormula
                // "max(x, max)" calls the function and reads the variable.
                if (!this.variables.TryGetValue(name, out variable))
                {
                    throw new FormatException(string.Format("Formula \"{0}\": unknown name \"{1}\"", this.text, name));
                }
                return variable;
            }

            double Call(string name, List<double> args)
            {
                switch (name)
                {
                    // Extra arguments are ignored; too few make the list indexer throw
                    // ArgumentOutOfRangeException instead of FormatException.
                    case "min": return Math.Min(args[0], args[1]);
                    case "max": return Math.Max(args[0], args[1]);
                    case "abs": return Math.Abs(args[0]);
                    // clamp01(1.7) is 1 and clamp01(-0.2) is 0.
                    case "clamp01": return Math.Max(0.0, Math.Min(1.0, args[0]));
                }
                throw new FormatException(string.Format("Formula \"{0}\": unknown function \"{1}\"", this.text, name));
            }
        }
    }
}

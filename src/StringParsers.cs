/*
 * Maps each type to a registered string-to-value function and calls that function through
 * Parse<T>. Registering the same type again replaces the earlier function.
 */
using System;
using System.Collections.Generic;

public static class StringParsers
{
    static Dictionary<Type, object> Parsers = new Dictionary<Type, object>();

    static StringParsers()
    {
        // Splits on commas without trimming, so "a, b" gives "a" and " b". The number and bool
        // parsers use the current culture and throw on bad input.
        RegisterParser<string[]>(input => { return input.Split(','); });
        RegisterParser<int>(input => { return int.Parse(input); });
        RegisterParser<float>(input => { return float.Parse(input); });
        RegisterParser<double>(input => { return double.Parse(input); });
        RegisterParser<bool>(input => { return bool.Parse(input); });
    }

    public static void RegisterParser<T>(Func<string, T> parseFunction)
    {
        Parsers[typeof(T)] = parseFunction;
    }

    public static T Parse<T>(string input)
    {
        object rawParser;
        if (!Parsers.TryGetValue(typeof(T), out rawParser))
        {
            // Any type without a registered parser throws here.
            throw new Exception("Could not find a parser for type " + typeof(T).FullName);
        }

        // The cast holds because RegisterParser stores each function under its own typeof(T).
        Func<string, T> parser = (Func<string, T>)rawParser;
        return parser(input);
    }

}

/*
 * Splits semicolon-separated text into rows and fields, treating anything between double quotes as
 * literal so that newlines and semicolons inside quotes do not split. GetLines cuts the whole text
 * into rows, GetLine cuts one row into fields, and GetLine passes each field through StripQuotes
 * to remove the surrounding quotes and collapse doubled quotes.
 */
using System.Collections.Generic;
using UnityEngine;


public static class CSVParser
{

    public static List<string> GetLines(string data)
    {
        // A quote toggles quotes between 0 and 1, so a doubled quote inside a quoted field toggles
        // twice and leaves the state unchanged. A '\r' before '\n' stays at the end of the row.
        // When the text ends with '\n', the check after the loop finds i == k and adds no empty
        // last row.
        List<string> lines = new List<string>();
        int i;
        int quotes = 0;
        int k = 0;

        for (i = 0; i < data.Length ; i++)
        {
            if(data[i] == '"')
            {
                if(quotes == 0)
                {
                    quotes++;
                } else
                {
                    quotes--;
                }
            } else if(data[i]=='\n' && quotes == 0)
            {
                lines.Add(data.Substring(k, i - k));
                k = i + 1;
            }
        }
        if(i > k)
        {
            lines.Add(data.Substring(k, i - k));
        }
        return lines;
    }

    public static List<string> GetLine(string line)
    {
        List<string> result = new List<string>();
        int i;
        int quotes = 0;
        int k = 0;

        for (i = 0; i < line.Length; i++)
        {
            if (line[i] == '"')
            {
                if (quotes == 0)
                {
                    quotes++;
                }
                else
                {
                    quotes--;
                }
            }
            else if (line[i] == ';' && quotes == 0)
            {
                result.Add(StripQuotes(line.Substring(k, i - k)));
                k = i + 1;
            }
        }
        // A trailing separator adds no empty last field, so "a;b;" yields two fields: "a" and "b".
        if (line.Length > k)
        {
            result.Add(StripQuotes(line.Substring(k)));
        }
        return result;
    }

    /// <summary>
    /// When the input starts with a quote, the first and last characters are dropped and each pair
    /// of quotes becomes one. For example, "a""b" becomes a"b: the first quote inside only sets
    /// escaped, and the second is appended.
    /// </summary>
    public static string StripQuotes(string input) 
    {
        if(input.Length < 1 || input[0]!='"') 
        {
            return input;
        }

        string result = string.Empty;
        bool escaped = false;

        for (int i = 1; i < input.Length - 1; i++)
        {
            string c = input[i] + string.Empty;
            if(c == "\"")
            {
                if (escaped)
                {
                    result += c;
                }
                escaped = !escaped;
            }
            else
            {
                result += c;
            }
        }

        return result;
    }
}

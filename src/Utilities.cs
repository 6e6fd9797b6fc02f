using System;
using System.Collections.Generic;

/// <summary>
/// Helpers that Population and Genetic_Process_Script share.
/// </summary>
public static class Utilities
{
    // One generator for every draw: generators made by new Random() in quick succession can share
    // a clock seed and give the same numbers.
    public static Random shared_random = new Random();

    // The rule of Genetic_Process_Script.is_a_number: integer text is a piece, "H" and "V" are
    // operators.
    public static bool is_a_number(String str)
    {
        int n;
        return Genetic_Process_Script.is_a_number(str, out n);
    }

    // A double drawn from rnd, min included and max not.
    public static double get_random_double_between(double min, double max, Random rnd)
    {
        return min + rnd.NextDouble() * (max - min);
    }

    /// <summary>
    /// In place, each piece's list becomes every piece reachable from it through the recorded
    /// swaps, so that the repair in Population.crossover finds a missing piece several swaps away.
    /// </summary>
    public static void unfold_relationships(Dictionary<String, List<String>> relationships)
    {
        foreach (List<String> related in relationships.Values)
        {
            // related grows while it is read, so every piece added is followed in turn.
            for (int i = 0; i < related.Count; i++)
            {
                List<String> further = relationships[related[i]];
                for (int j = 0; j < further.Count; j++)
                {
                    if (!related.Contains(further[j]))
                    {
                        related.Add(further[j]);
                    }
                }
            }
        }
    }

    // The genes in order, separated by spaces.
    public static String list_toString(List<String> list)
    {
        return String.Join(" ", list);
    }
}

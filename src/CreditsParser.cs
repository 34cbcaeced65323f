/*
 * Turns a comma-separated text asset into a list of trimmed names sorted alphabetically, and each
 * GetRandom call returns that list in a new random order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreditsParser
{
    List<string> names;

    public CreditsParser(TextAsset textAsset)
    {
        Parse(textAsset);
    }

    void Parse(TextAsset textAsset)
    {
        names = textAsset.text.Split(',')
            .Select(s => s.Trim())
            .OrderBy(s => s)
            .ToList();
    }

    public IEnumerable<string> GetRandom()
    {
        // Shuffles in place (Fisher-Yates). Each call reorders and returns the same list.
        for (int i = names.Count - 1; i > 0; i--)
        {
            // Range with int arguments excludes the upper bound, so i + 1 lets j equal i and an
            // entry may stay where it is.
            int j = UnityEngine.Random.Range(0, i + 1);
            (names[i], names[j]) = (names[j], names[i]);
        }

        return names;
    }
}

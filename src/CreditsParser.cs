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
        // Shuffles in place with a comparer that returns random signs. Each call reorders and
        // returns the same list.
        names.Sort((a, b) => UnityEngine.Random.Range(int.MinValue, int.MaxValue));

        return names;
    }
}

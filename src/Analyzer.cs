/*
 * Scans the log lines of the latest expedition for key entries. For each key it returns the name
 * and two numbers, a zone and an ri. Both numbers are parsed from the first line at or after the
 * key line that carries "ri: ". A flag picks bulkhead keys (lines containing BULKHEAD_KEY_) or all
 * other keys, and the two branches are otherwise identical. Results come back as three lists that
 * Program reads by shared index.
 */
using System;
using System.Collections.Generic;

namespace GTFO_log_reader;

public class Analyzer
{
    /// <summary>
    /// Searches from lastDropIndex to the end, so only entries after the last expedition start are
    /// collected. Names, zones and ris are appended in the order their lines appear. A zone and ri
    /// are added only when some line from the key line onward contains "ri: ". Convert.ToInt32
    /// throws on a non-numeric value, and that exception is not caught here but reaches the caller.
    /// </summary>
    public static (List<string>, List<int>, List<int>) GetKey(List<string> data, int lastDropIndex, bool isBulkKey)
    {
        List<string> KeyNames = new List<string>();
        List<int> KeyZones = new List<int>();
        List<int> KeyRis = new List<int>();


        if (isBulkKey == true)
        {
            for (int i = lastDropIndex; i < data.Count; i++)
            {
                if (data[i].Contains("CreateKeyItemDistribution") && data[i].Contains("BULKHEAD_KEY_"))
                {
                    // The name is found by turning "PublicName: " into an @ marker and keeping
                    // each space-separated token that holds it. For example, "x PublicName: KEY_A
                    // y" splits into "x", "@KEY_A" and "y", which gives KEY_A.
                    string[] keyName = data[i].Replace("PublicName: ", "@").Split(' ');
                    foreach (string str in keyName)
                    {
                        if (str.Contains("@"))
                        {
                            KeyNames.Add(str.Replace("@", ""));
                        }
                    }

                    // The inner search starts at i itself, so a key line that already carries "ri:
                    // " supplies its own zone and ri. The break below stops at the first match, so
                    // each key takes at most one location.
                    for (int j = i; j < data.Count; j++)
                    {
                        if (data[j].Contains("ri: "))
                        {
                            // Both labels become @ markers, so "zone: ZONE5 ri: 12" turns into "@5
                            // @12". count moves from 0 to 1 after the first marker, so the first
                            // number goes to zones and later marked tokens go to ris, giving zone
                            // 5 and ri 12.
                            string[] _key = data[j].Replace("zone: ZONE", "@").Replace("ri: ", "@").Split(' ');
                            int count = 0;
                            foreach (string str in _key)
                            {
                                switch (count)
                                {
                                    case 0:
                                        if (str.Contains("@"))
                                        {
                                            KeyZones.Add(Convert.ToInt32(str.Replace("@", "")));
                                            ++count;
                                        }
                                        break;
                                    case 1:
                                        if (str.Contains("@"))
                                        {
                                            KeyRis.Add(Convert.ToInt32(str.Replace("@", "")));
                                        }
                                        break;
                                }
                            }

                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // Same scan as the bulkhead branch, but for key lines without BULKHEAD_KEY_, which
            // Program reports as color keys.
            for (int i = lastDropIndex; i < data.Count; i++)
            {
                if (data[i].Contains("CreateKeyItemDistribution") && !data[i].Contains("BULKHEAD_KEY_"))
                {
                    string[] keyName = data[i].Replace("PublicName: ", "@").Split(' ');
                    foreach (string str in keyName)
                    {
                        if (str.Contains("@"))
                        {
                            KeyNames.Add(str.Replace("@", ""));
                        }
                    }

                    for (int j = i; j < data.Count; j++)
                    {
                        if (data[j].Contains("ri: "))
                        {
                            string[] _key = data[j].Replace("zone: ZONE", "@").Replace("ri: ", "@").Split(' ');
                            int count = 0;
                            foreach (string str in _key)
                            {
                                switch (count)
                                {
                                    case 0:
                                        if (str.Contains("@"))
                                        {
                                            KeyZones.Add(Convert.ToInt32(str.Replace("@", "")));
                                            ++count;
                                        }
                                        break;
                                    case 1:
                                        if (str.Contains("@"))
                                        {
                                            KeyRis.Add(Convert.ToInt32(str.Replace("@", "")));
                                        }
                                        break;
                                }
                            }

                            break;
                        }
                    }
                }
            }

        }

        return (KeyNames, KeyZones, KeyRis);
    }
}

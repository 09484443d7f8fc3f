/*
 * Converts between a list of bools and a string with one '1' or '0' character per element. For
 * example, [true, false, true] becomes "101" and back again.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    public static string boolListToString(List<bool> boolArray)
    {
        string value = "";
        for (int i = 0; i < boolArray.Count; i++)
        {
            if (boolArray[i])
                value += 1.ToString();
            else
                value += 0.ToString();
        }

        return value;
    }

    public static List<bool> BoolStringToList(string boolString)
    {
        // Pre-sized with false entries so that each index can be assigned directly.
        List<bool> boolArray = new List<bool>(new bool[boolString.Length]);
        for (int i = 0; i < boolString.Length; i++)
        {
            // Any character other than '1' reads as false, so "1x0" gives [true, false, false]. An
            // empty string gives an empty list.
            if (boolString[i] == '1')
                boolArray[i] = true;
            else
                boolArray[i] = false;
        }

        return boolArray;
    }
}

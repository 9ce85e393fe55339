/*
 * Sanitizes and formats nicknames. CleanNickname strips quotes, commas and markup characters, then
 * calls Clean. Clean builds a letters-digits-spaces form with repeated characters collapsed and
 * tests it against the badWords pattern. When there is a match it returns that form with matches
 * replaced; otherwise it returns the input with only its first strip applied. VisibleNickname
 * collapses runs of spaces and brackets names that have fewer than three ASCII letters or digits.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

//This class is here to seperate the code used for string manipulation

public static class StringExtensions
{
	public static string badWords = @"(rape|porn|slut|whore|bitch|ashole|as hole|fag|niger|nigr|niga|nigg|fck|fuc|phuc|fuk|dick|cunt)";
    private static string alphaNumerics = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    public static string CleanNickname(this string txt)
    {
        txt = Regex.Replace(txt, @"(~|,|""|'|\n|<|>)", "");
        return txt.Clean();
    }

	public static string Clean(this string txt, string replaceWith = "")
    {
        txt = Regex.Replace(txt, @"(~|\n|<|>)", "");
        string cleanedName = Regex.Replace(txt, @"[^a-zA-Z0-9 ]", "");
        // The lookbehind drops each character equal to the one before it, so "aaab" becomes "ab".
        cleanedName = Regex.Replace(cleanedName, @"(.)(?<=\1\1)", "");
        cleanedName = Regex.Replace(cleanedName, @"\"".", "");

        // Removing the matches shortens the string only if badWords matched somewhere, so a length
        // change signals a hit.
        if (Regex.Replace(cleanedName, badWords, "", RegexOptions.IgnoreCase).Length != cleanedName.Length)
            return Regex.Replace(cleanedName, badWords, " " + replaceWith + " ", RegexOptions.IgnoreCase);
        return txt;
    }

    public static string VisibleNickname(this string txt)
    {
        // ToCharArray gives a fresh array, so the in-place compaction below leaves the original
        // string untouched.
        txt = txt.ToCharArray().removeDuplicates(' ');

        // For example, "ab" has two counted characters and becomes ">[[ ab ]]<".
        if (txt.CountAlphaNumeric() < 3)
            txt = ">[[ " + txt + " ]]<";
        return txt;
    }

    public static int CountAlphaNumeric(this string txt)
    {
        int count = 0;

        foreach (char ch in txt)
            if (alphaNumerics.Contains(ch))
                count++;

        return count;
    }

    private static string removeDuplicates(this char[] chars, char letter)
    {
        var length = chars.Length;

        // Arrays with zero or one character cannot hold a repeat, so they return unchanged.
        if (length < 2)
            return new string(chars);

        var destinationIndex = 0;
        for (var i = 1; i < length; i++)
        {
            // destinationIndex marks the last kept character; chars[i] is skipped only when both
            // it and that character equal letter, so "a␣␣␣b" compacts to "a␣b".
            if (chars[destinationIndex] != letter || chars[destinationIndex] != chars[i])
            {
                destinationIndex++;
                chars[destinationIndex] = chars[i];
            }
        }

        char[] noDuplicatesArray = new char[destinationIndex + 1];
        System.Array.Copy(chars, 0, noDuplicatesArray, 0, destinationIndex + 1);

        return new string(noDuplicatesArray);
    }
}

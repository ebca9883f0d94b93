/*
 * Makes the local player's nickname scroll like a marquee. The prefix swaps the Steam name for the
 * configured one and records where its visible characters sit. The postfix then rotates the name
 * to the next such start every Interval seconds and re-rolls the random-color placeholders. Each
 * result is trimmed to Length visible characters and then to 25 raw characters. _positions stays
 * null until the prefix runs, which keeps the postfix idle.
 */
namespace selledex.RunHorseLight;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using SNetwork;
using Steamworks;

public static class RunHorseLightHooks
{
    /// <summary>
    /// Full-width brackets mark a tag's '&lt;' and '&gt;' so the scan loops can tell tag bounds
    /// from literal text. Each replaces one char, so indices in the marked string match the
    /// original.
    /// </summary>
    private const char CharBegin = '＜';
    private const char CharEnd = '＞';

    private static List<int> _positions = null;
    private static Regex _pattern = new Regex("<([#a-zA-Z%=0-9/][^>]+)>");
    private static float _timeDiff = 0f;

    /// <summary>
    /// Last step index used; the name is rebuilt only when the computed index differs from it.
    /// </summary>
    public static int prevRound = 9999;
    public static System.Random _rnd = new System.Random();
    public static string prevName = "";

    /// <summary>
    /// Replaces the original nickname with the nickname specified in the config file.
    /// </summary>
    public static bool CreateLocalPlayer_Prefix(SNet_Core_STEAM __instance)
    {
        // Returning true lets the original CreateLocalPlayer run unchanged, and because _positions
        // stays null the postfix does nothing.
        if (string.IsNullOrEmpty(ConfigManager.Nickname))
        {
            return true;
        }

        InitArr();

        if (__instance.SteamIsShutdown)
        {
            return false;
        }
        
        SNet.LocalPlayer = __instance.CreatePlayer(SteamUser.GetSteamID(), false, false);
        SNet.LocalPlayer.NickName = ConfigManager.Nickname; /* Change nickname */
        return false;
    }

    /// <summary>
    /// Initializes the array containing the starting position of each character.
    /// </summary>
    public static void InitArr()
    {
        _positions = new List<int>();
        var withTagMarks = _pattern.Replace(ConfigManager.Nickname, $"{CharBegin}$1{CharEnd}");

        int nameCount = 0;
        bool isTag = false;

        foreach (char c in withTagMarks)
        {
            switch (c)
            {
                case CharBegin:
                    isTag = true;
                    nameCount++;
                    continue;
                case CharEnd:
                    isTag = false;
                    nameCount++;
                    continue;
            }
            if (!isTag)
            {
                // Stores the index of each visible character. For example, "<#F00>ab" yields [6,
                // 7], because the tag covers indices 0 to 5.
                _positions.Add(nameCount);
                var name = ConfigManager.Nickname;
                var left = name.Substring(0, nameCount);
                var right = name.Substring(nameCount);
                Logger.Log($"Possible Loc{nameCount}: {right}{left}");
            }
            nameCount++;
        }
    }

    public static string RandomColor()
    {
        int i = _rnd.Next(0, 16 * 16 * 16 - 1);
        return $"<#{i:X3}>";
    }

    /// <summary>
    /// Limits the text to the configured number of displayed characters; tags are not counted.
    /// </summary>
    public static string LimitLength(string input)
    {
        int nameCount = 0;
        int validCount = 0;
        int lastValid = 0;
        bool isTag = false;
        var withTagMarks = _pattern.Replace(input, $"{CharBegin}$1{CharEnd}");

        foreach (var c in withTagMarks)
        {
            switch (c)
            {
                case CharBegin:
                    isTag = true;
                    break;
                case CharEnd:
                    isTag = false;
                    break;
                default:
                    if (!isTag)
                    {
                        // Example with Length 3 and input "ab<#F00>cd": the loop stops at 'c'
                        // (index 8), and the method returns "ab<#F00>c" with the tag left whole.
                        lastValid = validCount;
                        nameCount++;
                    }
                    break;
            }

            if (nameCount >= ConfigManager.Length)
            {
                break;
            }
            validCount++;
        }

        return input.Substring(0, lastValid + 1);
    }


    /// <summary>
    /// Additionally limits the text to 25 characters, including color tags, so that it is not too long.
    /// </summary>
    public static string FixTotalLength(string input)
    {
        int lastValid = 0;
        input = input.Substring(0, System.Math.Min(25, input.Length));
        lastValid = input.Length - 1;
        for (int i = lastValid; i >= 0; i--)
        {
            // Scanning back from the cut, a '<' found before any '>' means the 25-char cut split a
            // tag, so the string ends just before that '<'.
            if (input[i] == '<')
            {
                return input.Substring(0, i);
            }
            else if (input[i] == '>')
            {
                return input;
            }
        }
        return input;
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    public static void Postfix_Update()
    {
        // Skip if player doesn't exists.
        if (SNet.LocalPlayer == null)
        {
            return;
        }

        // Skip if Array is null
        if (_positions == null)
        {
            return;
        }

        try
        {
            // Calculate time differential
            _timeDiff += Clock.Delta;
            if (_timeDiff > 100000f)
            {
                _timeDiff -= 100000f;
            }

            // Calculate position
            int index = ((int)(_timeDiff) / ConfigManager.Interval) % (_positions.Count);
            // With one visible character, modulo 1 always gives 0, so the round check would block
            // every update. Without the modulo the index grows each Interval and the colors still
            // re-roll.
            if (_positions.Count == 1)
            {
                index = (int)(_timeDiff) / ConfigManager.Interval;
            }

            // Skip if the round does not change
            if (index == prevRound)
            {
                return;
            }

            prevRound = index;

            string nickname = ConfigManager.Nickname;
            string result = null;
           
            // If movement is enabled, rotate the text to start at the current position
            if (ConfigManager.IsMove)
            {
                int pos = _positions[index % _positions.Count];
                string left = nickname.Substring(0, pos);
                result = nickname.Substring(pos) + left;
            }
            else
            {
                result = nickname;
            }
            // One generated tag replaces every match of a placeholder, so repeats of the same
            // placeholder share one color.
            result = result.Replace("<#R>", RandomColor());
            result = result.Replace("<#N>", RandomColor());
            result = result.Replace("<#D>", RandomColor());
            result = LimitLength(result);
            result = FixTotalLength(result);
            
            // Skips the assignment when nothing changed, for example when movement is off and
            // there are no random-color placeholders.
            if (result == prevName)
            {
                return;
            }
            prevName = result;
            
            SNet.LocalPlayer.NickName = result;
        }
        catch (System.Exception e)
        {
            Logger.Log(e.ToString());
        }
    }
}

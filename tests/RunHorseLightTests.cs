/*
 * Tests the RunHorseLight plugin through game runs and its static text helpers. Folder writes a
 * settings file before a run. The Marquee run happens once and is shared by several tests, which
 * read the "nickname:" lines it prints: the first line is the configured name and the later ones
 * are the moving, recoloured names.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using selledex.RunHorseLight;
using Xunit;

public class RunHorseLightTests
{
    private static string Folder(string settings)
    {
        var folder = GameRun.Folder("RunHorseLight");
        // The settings file has to exist under BepInEx/config before Play, so that the run reads
        // these values instead of writing the defaults.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config")).FullName, "HorseRacingLight.cfg"), settings);
        return folder;
    }

    /// <summary>
    /// The "# Nickname = ignored" line checks that comment lines are not read as a value.
    /// </summary>
    private static readonly Lazy<string> Marquee = new Lazy<string>(() =>
        GameRun.Play(Folder("[RunHorseLight]\n# Nickname = ignored\nNickname = <#R>Run<#N>Horse\nInterval = 1\n"), "join", "wait 4"));

    private static string[] Nicknames(string output) => Regex.Matches(output, "nickname: (.*)").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void FirstStartWritesTheSettingsAndANextStartReadsTheirEdits()
    {
        var folder = GameRun.Folder("RunHorseLight");
        GameRun.Play(folder, "join");
        var settings = File.ReadAllText(Path.Combine(folder, "BepInEx", "config", "HorseRacingLight.cfg"));
        foreach (var entry in new[] { "Nickname = \n", "Interval = 3\n", "IsMove = true\n", "Length = 26\n", "## Indicates whether the text will move over time.\n" })
            Assert.Contains(entry, settings);
        Assert.Equal("<#R>Run<#N>Horse", Nicknames(Marquee.Value)[0]);
    }

    [Fact]
    public void WithoutANicknameThePersonaNameStays()
    {
        Assert.Equal(new[] { "Prisoner" }, Nicknames(GameRun.Play(new[] { "RunHorseLight" }, "join", "wait 1.5")));
    }

    [Fact]
    public void NameMovesOneVisibleCharacterAnIntervalWithNewColours()
    {
        var names = Nicknames(Marquee.Value).Skip(1).ToArray();
        // Once the three-digit colour tags are stripped, the visible text shifts left by one
        // character per update: "RunHorse", then "unHorseR".
        Assert.Equal(new[] { "RunHorse", "unHorseR", "nHorseRu", "HorseRun" }, names.Take(4).Select(n => Regex.Replace(n, "<#[0-9A-F]{3}>", "")));
        Assert.All(names, n => Assert.DoesNotContain("<#N>", n));
        // With IsMove false the text keeps its order, but its tags still get colours.
        var still = Nicknames(GameRun.Play(Folder("[RunHorseLight]\nNickname = <#R>Run<#N>Horse\nInterval = 1\nIsMove = false\n"), "join", "wait 2.5")).Skip(1).ToArray();
        Assert.Equal(3, still.Length);
        Assert.All(still, n => Assert.Matches("^<#[0-9A-F]{3}>Run<#[0-9A-F]{3}>Horse$", n));
    }

    [Fact]
    public void InitArrStartsOnlyAtVisibleCharacters()
    {
        var starts = Regex.Matches(Marquee.Value, @"Possible Loc(\d+):").Select(m => int.Parse(m.Groups[1].Value));
        // In "<#R>Run<#N>Horse", indices 0-3 and 7-10 are tags, so only 4-6 and 11-15 can start
        // the text.
        Assert.Equal(new[] { 4, 5, 6, 11, 12, 13, 14, 15 }, starts);
    }

    [Fact]
    public void LimitLengthCountsOnlyVisibleCharactersAndDropsTrailingTags()
    {
        var letters = new string('a', 30);
        // Thirty letters are cut to their last 26, and the leading tag is kept.
        Assert.Equal("<#F00>" + letters.Substring(4), RunHorseLightHooks.LimitLength("<#F00>" + letters));
        Assert.Equal("x<#F00>y", RunHorseLightHooks.LimitLength("x<#F00>y<#0F0>"));
    }

    [Fact]
    public void FixTotalLengthCutsTo25WithNoTagLeftOpen()
    {
        // Tags count toward 25: the tag plus 17 letters is 23, so "<#0F0>" would overflow and is
        // dropped; in the next case 6+12+6+1 is exactly 25.
        Assert.Equal("<#F00>abcdefghijklmnopq", RunHorseLightHooks.FixTotalLength("<#F00>abcdefghijklmnopq<#0F0>x"));
        Assert.Equal("<#F00>abcdefghijkl<#0F0>x", RunHorseLightHooks.FixTotalLength("<#F00>abcdefghijkl<#0F0>xyz"));
        Assert.Equal("short", RunHorseLightHooks.FixTotalLength("short"));
    }
}

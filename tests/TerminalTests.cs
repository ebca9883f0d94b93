/*
 * Runs levels with the ConnectIPV6 and ComplicatedPassword plugins and checks the objectives and
 * terminal lines that each run prints. Objectives pulls the values out in print order, so tests
 * index into the result; filtering out indices 0 and 2 drops the addresses and keeps only codes.
 * The Level84 run happens once, and its values are typed into later runs of the same level and
 * seed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TerminalTests
{
    private static readonly string[] Both = { "ConnectIPV6", "ComplicatedPassword" };

    /// <summary>The addresses and codes that a level prints: uplink 0, code 0, uplink 1, code 1, reactor, password.</summary>
    private static string[] Objectives(string output) =>
        Regex.Matches(output, @"objective: (?:terminal \d (?:corrupted )?uplink (\S+), round code (\S+)|reactor override code (\S+)|terminal 0 password (\S+))")
            .SelectMany(m => m.Groups.Cast<Group>().Skip(1).Where(g => g.Success).Select(g => g.Value)).ToArray();

    /// <summary>
    /// Level 84 with seed 7 is fixed, so these values match any later run with the same arguments.
    /// </summary>
    private static readonly Lazy<string[]> Level84 = new Lazy<string[]>(() => Objectives(GameRun.Play(Both, "level 84 7")));

    [Fact]
    public void Ipv6AddressesFollowTheSeed()
    {
        var output = GameRun.Play(new[] { "ConnectIPV6" }, "level 84 7", "level 84 7", "level 84 8");
        var addresses = Regex.Matches(output, @"uplink (\S+),").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(6, addresses.Count);
        Assert.All(addresses, a => Assert.Matches("^[0-9A-F]{1,4}(:[0-9A-F]{1,4}){7}$", a));
        // The two seed-7 runs give equal addresses, and seed 8 gives different ones.
        Assert.Equal(addresses.Take(2), addresses.Skip(2).Take(2));
        Assert.NotEqual(addresses.Take(2), addresses.Skip(4));
    }

    /// <summary>
    /// Both cases expect the same lines, so line editing does not depend on ConnectIPV6.
    /// </summary>
    [Theory]
    [InlineData("ConnectIPV6", "ComplicatedPassword")]
    [InlineData("ComplicatedPassword")]
    public void KeysEditTheTerminalLine(params string[] plugins)
    {
        var output = GameRun.Play(plugins, "level 84 7", "terminal 0", "type enter_code abc", "key backspace", "key left", "type x",
            "key delete", "key delete", "key enter", "type re", "key tab", "type " + new string('1', 39) + "x", "type a~b", "key up", "key down");
        var lines = output.Split('\n').Where(l => l.StartsWith("terminal")).ToArray();
        // Typed text is shown upper case. Key left followed by "x" inserts before B, giving "AXB".
        // Tab completes "RE" to "REACTOR_VERIFY ". Of "a~b" only the A shows. Up recalls the sent
        // "ENTER_CODE A", and down clears the line.
        Assert.Equal(new[]
        {
            "terminal> ", "terminal> ENTER_CODE ABC", "terminal> ENTER_CODE AB", "terminal> ENTER_CODE AXB", "terminal> ENTER_CODE AX",
            "terminal> ENTER_CODE A", "terminal: > ENTER_CODE A", "terminal: ENTER_CODE refused", "terminal> ", "terminal> RE", "terminal> REACTOR_VERIFY ",
            "terminal> REACTOR_VERIFY " + new string('1', 39) + "X", "terminal> REACTOR_VERIFY " + new string('1', 39) + "XA",
            "terminal> ENTER_CODE A", "terminal> ",
        }, lines);
    }

    [Fact]
    public void UplinksConnectOnlyWithTheirAddress()
    {
        var level = Level84.Value;
        var output = GameRun.Play(Both, "level 84 7", "terminal 0", $"type UPLINK_CONNECT {level[0]}X", "key enter",
            $"type UPLINK_CONNECT {level[0]}", "key enter", "terminal 1", $"type UPLINK_CONNECT {level[2]}", "key enter");
        var answers = Regex.Matches(output, "UPLINK_CONNECT (accepted|refused)").Select(m => m.Groups[1].Value);
        // The address with an extra X is refused, and each terminal accepts its own address.
        Assert.Equal(new[] { "refused", "accepted", "accepted" }, answers);
    }

    [Fact]
    public void LongCodesAreSentHashedAndAccepted()
    {
        var level = Level84.Value;
        // Dropping the reactor code's first letter and adding A keeps its length but changes the
        // code, so it has to be refused before the real code is accepted.
        var output = GameRun.Play(Both, "level 84 7", "terminal 0", $"type UPLINK_CONNECT {level[0]}", "key enter",
            $"type UPLINK_VERIFY {level[1]}", "key enter", $"type REACTOR_VERIFY {level[4].Substring(1)}A", "key enter",
            $"type REACTOR_VERIFY {level[4]}", "key enter", $"type ENTER_CODE {level[5]}", "key enter");
        Assert.Contains("UPLINK_VERIFY accepted", output);
        Assert.Contains("REACTOR_VERIFY refused", output);
        Assert.Contains("REACTOR_VERIFY accepted", output);
        Assert.Contains("ENTER_CODE accepted", output);
        // The sent code appears as "Hashed Code:#" followed by 24 hex digits.
        Assert.Matches("Hashed Code:#[0-9A-F]{24}\n", output);
    }

    [Fact]
    public void CodesComeFromThe32LetterSet()
    {
        var codes = Objectives(GameRun.Play(new[] { "ComplicatedPassword" }, "level 85")).Where((_, i) => i != 0 && i != 2);
        Assert.All(codes, code => Assert.Matches("^[A-Z]{32}$", code));
    }

    [Fact]
    public void PasswordConfigGivesLevelsTheirCodeLists()
    {
        var fresh = GameRun.Folder("ComplicatedPassword");
        GameRun.Play(fresh);
        // A first run with no config writes one disabled entry for block 84.
        Assert.Equal("[{\"DataBlockId\":84,\"KeyList\":null,\"KeyRef\":0,\"internalEnabled\":false}]",
            File.ReadAllText(Path.Combine(fresh, "BepInEx", "Custom", "Password", "PasswordConfig.json")));

        var folder = GameRun.Folder("ComplicatedPassword");
        var password = Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "Custom", "Password")).FullName;
        // Block 86 refers to 84 before 84 is listed, 84 appears twice, 87 refers to 84 after it,
        // and 88 is disabled.
        File.WriteAllText(Path.Combine(password, "PasswordConfig.json"), @"[
            {""DataBlockId"": 86, ""KeyRef"": 84, ""internalEnabled"": true},
            {""DataBlockId"": 84, ""KeyList"": [""abcdefghijklmnopqrstuvwx""], ""internalEnabled"": true},
            {""DataBlockId"": 84, ""KeyList"": [""other""], ""internalEnabled"": true},
            {""DataBlockId"": 87, ""KeyRef"": 84, ""internalEnabled"": true},
            {""DataBlockId"": 88, ""KeyList"": [""never""], ""internalEnabled"": false}]");
        var output = GameRun.Play(folder, "level 84", "terminal 0", "type ENTER_CODE abcdefghijklmnopqrstuvwx", "key enter",
            "level 85", "level 86", "level 87", "level 88");
        // Splitting gives one chunk per level, 84 to 88 in order. The removed prefix is added back
        // so that Objectives still matches.
        var levels = output.Split("objective: terminal 0 uplink").Skip(1).Select(level => Objectives("objective: terminal 0 uplink" + level)).ToArray();
        string[] Codes(int level) => levels[level].Where((_, i) => i != 0 && i != 2).Distinct().ToArray();
        // Level 84 uses its first entry, upper-cased, and the lower-case typed code is accepted.
        Assert.Equal(new[] { "ABCDEFGHIJKLMNOPQRSTUVWX" }, Codes(0));
        Assert.Contains("ENTER_CODE accepted", output);
        Assert.DoesNotContain("Hashed Code", output);
        // Level 85 has no entry, 86's reference comes before the 84 entry, and 88 is disabled, so
        // these still get 32-letter codes.
        Assert.All(Codes(1).Concat(Codes(2)).Concat(Codes(4)), code => Assert.Matches("^[A-Z]{32}$", code));
        // Level 87, listed after the 84 entry, shares that entry's list.
        Assert.Equal(new[] { "ABCDEFGHIJKLMNOPQRSTUVWX" }, Codes(3));
    }
}

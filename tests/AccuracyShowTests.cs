/*
 * Runs the game with AccuracyShow and checks its HUD lines: one Accuracy: panel at (-70, -52),
 * placed lower when Playtime is loaded, and an Acc: readout of the local player's hits over shots.
 * The unknown command mark only puts a marker line in the output, so readouts can be ordered in
 * time.
 */
using System.Linq;
using Xunit;

public class AccuracyShowTests
{
    private static readonly string[] Plugin = { "AccuracyShow" };

    [Fact]
    public void PanelAppearsOnceAndReadsFromFiveSecondsOn()
    {
        var output = GameRun.Play(Plugin, "rundown", "rundown", "wait 4", "mark", "wait 2");
        Assert.Single(output.Split('\n'), l => l.StartsWith("hud: Accuracy:"));
        Assert.Contains("hud: Accuracy: @ (-70, -52)", output);
        Assert.True(output.IndexOf("hud: Acc: - @ (-70, -52)") > output.IndexOf("unknown command: mark"));
    }

    [Fact]
    public void WithPlaytimeThePanelMovesDownAndItsTimerIsHidden()
    {
        var output = GameRun.Play(new[] { "AccuracyShow", "Playtime" }, "rundown");
        Assert.Contains("hud: Accuracy: @ (-70, -122)", output);
        Assert.DoesNotContain("Playtime 0:00", output);
    }

    [Fact]
    public void CountsTheLocalPlayersShotsAndHits()
    {
        var output = GameRun.Play(Plugin, "rundown", "wait 6", "shoot hit", "shoot miss", "shoot hit miss", "shoot remote", "wait 2");
        // The frames count hit 1/1, miss 1/2, hit miss 2/3, and remote leaves it unchanged, so 2/3
        // shows as 66%, cut down rather than rounded.
        Assert.Contains("hud: Acc: 66%(2/3) @ (-70, -52)", output);
    }

    [Fact]
    public void CountsOneShotAndOneHitAFrameAndZeroesUnderTwoSeconds()
    {
        var output = GameRun.Play(Plugin,
            "shoot hit", "rundown", "shoot hit hit miss", "shoot remote", "shoot miss remote", "wait 6", "mark", "level 1", "wait 1.1");
        var shown = output.Split('\n').Where(l => l.StartsWith("hud: Acc")).ToList();
        // The filter also keeps the Accuracy: panel line, so the first readout is the second
        // match. It reads 1/2 because the shot before the rundown is not counted, hit hit miss
        // counts one shot and one hit, and miss remote counts one shot.
        Assert.Equal("hud: Acc: 50%(1/2) @ (-70, -52)", shown[1]);
        Assert.Equal("hud: Acc: - @ (-70, -52)", shown.Last());
        Assert.True(output.LastIndexOf("hud: Acc: -") > output.IndexOf("unknown command: mark"));
    }
}

/*
 * Runs the game with all five plug-ins for a second and checks that each is loaded exactly once,
 * with ConnectIPV6 loaded before ComplicatedPassword.
 */
using System.Linq;
using Xunit;

public class ChainloaderTests
{
    [Fact]
    public void LoadsTheFivePluginsWithConnectIPV6BeforeComplicatedPassword()
    {
        var output = GameRun.Play(GameRun.All, "wait 1");
        var loading = output.Split('\n').Where(l => l.Contains("Loading [")).ToList();
        Assert.Equal(5, loading.Count);
        foreach (var name in GameRun.All)
            Assert.Single(loading, l => l.Contains($"Loading [{name} "));
        Assert.True(loading.FindIndex(l => l.Contains("ConnectIPV6")) < loading.FindIndex(l => l.Contains("ComplicatedPassword")));
    }
}

/*
 * Checks DistancedInteract against the timed interaction. Holding and then walking away lets it
 * trigger instead of aborting, and it stays selected until after it triggers. Its WatchStack
 * patches log a stack per watched method, and the ladder flags are back after an interaction
 * update.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

public class DistancedInteractTests
{
    /// <summary>
    /// The first three tests share one game run, made on first use.
    /// </summary>
    private static readonly Lazy<string> HoldAndWalkAway = new Lazy<string>(() => GameRun.Play(new[] { "DistancedInteract" }, "hold", "away", "wait 3"));

    [Fact]
    public void HeldInteractionTriggersThoughThePlayerWalksAway()
    {
        Assert.Matches("interaction: started\n(.*\n)*interaction: triggered\n", HoldAndWalkAway.Value);
        Assert.DoesNotContain("interaction: aborted", HoldAndWalkAway.Value);
        // Without the plug-in, the same commands give only started, then aborted.
        var without = GameRun.Play(new string[0], "hold", "away", "wait 3");
        Assert.Equal(new[] { "interaction: started", "interaction: aborted" }, Regex.Matches(without, @"interaction: \w+").Select(m => m.Value));
    }

    [Fact]
    public void HeldInteractionStaysTheBestMatchWhileItRuns()
    {
        var output = HoldAndWalkAway.Value;
        Assert.Contains("Unselect WWW", output);
        Assert.True(output.IndexOf("Unselect WWW") > output.IndexOf("interaction: triggered"));
    }

    [Fact]
    public void WatchStackLogsTheStackOfEachWatchedMethod()
    {
        // Each watched method must appear as the patched caller just below WatchStack's own frame
        // in a logged trace.
        foreach (var method in new[] { "OnInteractorStateChanged", "SetActive", "OnSelectedChange", "PlayerSetSelected", "PlayerCheckInput" })
            Assert.Matches($@"\[Message:DistancedInteract\]    at selledex\.DistancedInteract\.WatchStack\.\w+\(\)\n   at Interact_\w+\.{method}_Patch", HoldAndWalkAway.Value);
    }

    [Fact]
    public void LadderFlagsAreBackAfterTheUpdateThatKeptTheSelection()
    {
        new selledex.DistancedInteract.EntryPoint().Load();
        var timed = new GameObject("Lever").AddComponent<Interact_Timed>();
        var interaction = new PlayerInteraction { m_owner = new PlayerAgent(), m_bestSelectedInteract = timed };
        interaction.UpdateWorldInteractions();
        Assert.Same(timed, interaction.m_bestSelectedInteract);
        Assert.True(PlayerInteraction.LadderInteractionEnabled);
        Assert.False(interaction.WantToEnterLadder);
    }
}

using System.Text.RegularExpressions;
using Xunit;

public class IslandTests
{
    static string Then(params string[] commands) => Host.Play(["look Floating World Origin", .. commands]);

    [Fact]
    public void ChunksStreamAroundThePlayer()
    {
        string[] looks = Then("hold Keyboard/a", "hold Keyboard/s", "wait 60", "look Floating World Origin").Split("Floating World Origin (");
        // The starting island and its rocks, trees and bushes come from its fixed seed.
        Assert.Contains("  Island (0, 0) (Top) (0.00, 0.00, 0.00)\n    Rock (11.70, 1.30, 4.81)", looks[1]);
        Assert.Contains("    Tree 2(Clone) (-8.99, -0.14, -17.19)", looks[1]);
        Assert.Contains("    Bush 2(Clone) (7.75, 1.41, -9.76)", looks[1]);
        // From chunk (0, 0) to (-1, -1): the row and column beyond load, those behind unload.
        foreach (string chunk in new[] { "(-1, -1)", "(0, 0)", "(1, 1)", "(1, -1)", "(-1, 1)" })
        {
            Assert.Contains("Island " + chunk, looks[1]);
        }
        Assert.DoesNotContain("Island (-2, ", looks[1]);
        foreach (string chunk in new[] { "(-1, -1)", "(0, 0)", "(-2, -2)", "(-2, 0)", "(0, -2)" })
        {
            Assert.Contains("Island " + chunk, looks[2]);
        }
        foreach (string chunk in new[] { "(1, 1)", "(1, 0)", "(1, -1)", "(0, 1)", "(-1, 1)" })
        {
            Assert.DoesNotContain("Island " + chunk, looks[2]);
        }
    }

    [Fact]
    public void LooseObjectsBelowTheFloorAreCleanedUpAsChunksChange()
    {
        // Carries the hull off the island's -x edge (chunk (-1, 0)), falls to death and drops it,
        // respawns and steps back into chunk (0, 0).
        string output = Then("hold Keyboard/w", "wait 20", "release Keyboard/w", "move Mouse/delta 0 -250",
            "press Mouse/leftButton", "move Mouse/delta -2250 250", "hold Keyboard/w", "wait 800", "release Keyboard/w",
            "look Airship", "click Respawn At Start", "hold Keyboard/s", "wait 60", "release Keyboard/s", "look Airship");
        // It stays while the player's chunk is the same, then goes when it changes.
        Assert.Matches(@"Airship \(\S+ -4\d\d\.\d\d, \S+\)\n  Hull", output);
        Assert.Single(Regex.Matches(output, "error: no object named 'Airship'"));
    }
}

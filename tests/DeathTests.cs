using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DeathTests
{
    // Turned right, the player walks off the starting island's edge and falls.
    static readonly string[] walkOff = { "move Mouse/delta 1200 0", "hold Keyboard/w", "wait 300", "release Keyboard/w" };

    static string Run(string[] before, params string[] after) => Host.Play(before.Concat(walkOff).Concat(after).ToArray());

    [Fact]
    public void FallingBelowTheDeathHeightShowsTheDeathScreenAndRespawnAtStartBringsThePlayerBack()
    {
        // The pause menu was never opened: the dead player's view stays locked.
        string output = Run(new string[0], "wait 500", "look Player Body", "look Camera", "move Mouse/delta 900 0", "move Mouse/scroll 0 3",
            "look Camera", "click Respawn At Start", "look Floating World Origin", "wait 60", "look Player Body");
        float[][] body = Host.Positions(output, "Player Body"), camera = Host.Positions(output, "Camera");
        Assert.True(body[0][1] < -400f);
        Assert.Equal(camera[0], camera[1]);
        Assert.Contains("Death Screen (960.00, 0.00, 0.00)", output);
        Assert.Contains("text \"You fell\"", output);
        Assert.Contains("Respawn At Start (", output);
        Assert.DoesNotContain("Respawn At Station (", output);
        // The cursor shows on the death screen, and goes with it.
        Assert.Single(Regex.Matches(output, @"^    Cursor \(960\.00, 540\.00", RegexOptions.Multiline));
        Assert.Contains("Part Spawner(Clone) (0.00, 15.00, 0.00)", output);
        Assert.InRange(body[1][0], -0.5f, 0.5f);
        Assert.InRange(body[1][1], 0f, 10f);
        Assert.InRange(body[1][2], -0.5f, 0.5f);
    }

    [Fact]
    public void DeathWithAStationAPartHeldAndThePauseMenuOpenDropsThePartClosesTheMenuLocksTheViewAndRespawnsAtTheStation()
    {
        // While landing, zoomed in so the camera is inside the rope's trigger: e on the Respawn Station, then pick up the Hull.
        string output = Run(new[] { "move Mouse/scroll 0 1", "move Mouse/delta 480 -450", "press Keyboard/e", "move Mouse/delta -480 0", "press Mouse/leftButton" },
            "press Keyboard/escape", "wait 60", "look Pause Menu", "wait 440", "look Camera", "move Mouse/delta 500 0", "press Keyboard/escape",
            "look Camera", "look Pause Canvas", "look Hull", "look Player Body", "click Respawn At Station", "look Player Body");
        Assert.Contains("Pause Menu (960.00, 540.00, 0.00)", output);
        Assert.Contains("Pause Canvas (960.00, 540.00, 0.00) inactive", output);
        float[][] camera = Host.Positions(output, "Camera"), body = Host.Positions(output, "Player Body");
        Assert.Equal(camera[0], camera[1]);
        Assert.True(Host.Positions(output, "Hull")[0][1] < body[0][1] - 1f);
        Assert.Contains("Respawn At Station (", output);
        Assert.Equal(new[] { 2f, 6f }, new[] { body[1][0], body[1][2] });
    }
}

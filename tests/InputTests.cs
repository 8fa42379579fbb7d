using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class InputTests
{
    static readonly string[] singlePlayer = { "wait 30", "click Start", "click Play", "click Single Player", "wait 120" };

    /// <summary>Positions (x, y, z) of the named objects, in the order printed.</summary>
    static float[][] At(string output, string name) => Regex.Matches(output, name + @" \((\S+), (\S+), (\S+)\)")
        .Select(m => new[] { 1, 2, 3 }.Select(i => float.Parse(m.Groups[i].Value)).ToArray()).ToArray();

    /// <summary>Where each camera is from its player: x turns with the view, z is the zoom.</summary>
    static string Offset(float[] body, float[] camera) => $"{camera[0] - body[0]:F2} {camera[2] - body[2]:F2}";

    [Fact]
    public void PlayerSprintsTurnsZoomsAndJumps()
    {
        string output = Host.Run(singlePlayer.Concat(new[] { "wait 120", "look Player Body", "hold Keyboard/leftShift", "hold Keyboard/s", "wait 30",
            "release Keyboard/s", "move Mouse/delta 90 0", "move Mouse/scroll 0 0.5", "press Keyboard/space", "wait 3", "look Player Body" }).ToArray());
        float[][] bodies = At(output, "Player Body"), cameras = At(output, "  Camera");
        // Walking, not sprinting, would reach about z -3.
        Assert.True(bodies[1][2] < -4.5f);
        Assert.True(bodies[1][1] > bodies[0][1] + 0.2f);
        Assert.Equal("-0.03 -0.50", Offset(bodies[1], cameras[1]));
    }

    [Fact]
    public void LockedViewDoesNotTurnAndLockedZoomDoesNotMove()
    {
        string output = Host.Run(singlePlayer.Concat(new[] {
            "hold Mouse/rightButton", "move Mouse/delta 90 0", "move Mouse/scroll 0 0.5", "look Player Body", "release Mouse/rightButton",
            // The pause menu locks both for every player.
            "press Keyboard/escape", "move Mouse/delta 90 0", "move Mouse/scroll 0 -1", "look Player Body",
            "press Keyboard/escape", "move Mouse/delta 90 0", "look Player Body" }).ToArray());
        float[][] bodies = At(output, "Player Body"), cameras = At(output, "  Camera");
        Assert.Equal(new[] { "0.00 -0.50", "0.00 -0.50", "-0.03 -0.50" }, bodies.Zip(cameras, Offset));
    }
}

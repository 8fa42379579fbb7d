using System.Linq;
using Xunit;

public class InputTests
{
    /// <summary>Where each camera is from its player: x turns with the view, z is the zoom.</summary>
    static string Offset(float[] body, float[] camera) => $"{camera[0] - body[0]:F2} {camera[2] - body[2]:F2}";

    [Fact]
    public void PlayerSprintsTurnsZoomsAndJumps()
    {
        string output = Host.Play("wait 120", "look Player Body", "hold Keyboard/leftShift", "hold Keyboard/s", "wait 30",
            "release Keyboard/s", "move Mouse/delta 90 0", "move Mouse/scroll 0 0.5", "press Keyboard/space", "wait 3", "look Player Body");
        float[][] bodies = Host.Positions(output, "Player Body"), cameras = Host.Positions(output, "  Camera");
        // Walking, not sprinting, would reach about z -3.
        Assert.True(bodies[1][2] < -4.5f);
        Assert.True(bodies[1][1] > bodies[0][1] + 0.2f);
        Assert.Equal("-0.03 -0.50", Offset(bodies[1], cameras[1]));
    }

    [Fact]
    public void LockedViewDoesNotTurnAndLockedZoomDoesNotMove()
    {
        string output = Host.Play(
            "hold Mouse/rightButton", "move Mouse/delta 90 0", "move Mouse/scroll 0 0.5", "look Player Body", "release Mouse/rightButton",
            // The pause menu locks both for every player.
            "press Keyboard/escape", "move Mouse/delta 90 0", "move Mouse/scroll 0 -1", "look Player Body",
            "press Keyboard/escape", "move Mouse/delta 90 0", "look Player Body");
        float[][] bodies = Host.Positions(output, "Player Body"), cameras = Host.Positions(output, "  Camera");
        Assert.Equal(new[] { "0.00 -0.50", "0.00 -0.50", "-0.03 -0.50" }, bodies.Zip(cameras, Offset));
    }
}

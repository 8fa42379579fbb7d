using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PartTests
{
    /// <summary>Single player, landed, the part spawner's balloon ahead.</summary>
    static string Play(params string[] commands) =>
        Host.Play(["wait 80", .. commands]);

    /// <summary>What each `look NAME` printed, in order.</summary>
    static string[] Looks(string output, string name) =>
        Regex.Matches(output, $"^{Regex.Escape(name)} .*(\n .*)*", RegexOptions.Multiline).Select(match => match.Value).ToArray();

    const string PlacedOnHull = @"\n  Balloon \(0\.00, [\d.]+, 5\.00\)";

    [Fact]
    public void PickUpAPartAndPlaceItOnAnother()
    {
        string output = Play("look Player Canvas", "look Part Spawner(Clone)", "press Mouse/leftButton", "look Camera",
            "move Mouse/delta 0 -150", "wait 20", "press Mouse/leftButton", "look Part Spawner(Clone)");
        Assert.Contains("text \"Balloon\"", output);
        Assert.Contains("text \"Lift\"", output);
        Assert.Matches(@"\n  Balloon .* materials \[.*, Outline Mask, Outline Fill\]", output);
        // Held before the camera, no longer outlined; placed against the hull, in the hull's airship.
        string held = Looks(output, "Camera")[0];
        Assert.Contains("  Balloon (", held);
        Assert.DoesNotContain("Outline", held);
        Assert.Matches(PlacedOnHull, Looks(output, "Part Spawner(Clone)")[1]);
    }

    [Fact]
    public void APartNeedsASurfaceAndTurnsWhileTheViewStaysStill()
    {
        string output = Play("press Mouse/leftButton", "move Mouse/delta 0 2000", "press Mouse/leftButton", "look Hint", "look Camera",
            "press Keyboard/escape", "hold Keyboard/r", "move Mouse/delta 100 100", "look Camera", "click Resume", "move Mouse/delta 100 100", "look Camera", "release Keyboard/r",
            "move Mouse/delta 0 -2150", "press Mouse/leftButton", "look Part Spawner(Clone)");
        // Aimed at the sky, the part stays held and a hint tells why.
        Assert.Contains("text \"Aim at a surface to place\"", output);
        string[] camera = Looks(output, "Camera");
        Assert.Contains("  Balloon", camera[0]);
        // Turning waits while the pause menu is open, then goes on once it closes.
        Assert.DoesNotContain("Rotation Arrows", camera[1]);
        Assert.StartsWith(camera[0].Split('\n')[0], camera[2]);
        Assert.Contains("  Rotation Arrows", camera[2]);
        // Turned, it is still placed on the hull.
        Assert.Matches(PlacedOnHull, output);
    }

    [Fact]
    public void RideTheRopeFromBeyondItsLength()
    {
        string output = Play("move Mouse/delta -2250 0", "hold Keyboard/w", "wait 90", "release Keyboard/w", "wait 20",
            "press Keyboard/space", "wait 3", "press Keyboard/e", "wait 2", "look Rideable Rope", "wait 60", "look Rideable Rope", "look Player Body");
        // The rope's end follows the rider, then hangs free once the landing ends the ride.
        string[] rope = Looks(output, "Rideable Rope");
        Assert.DoesNotContain("(-19.00, -8.00, 0.00)]", rope[0]);
        Assert.Contains("(-19.00, -8.00, 0.00)]", rope[1]);
        // Grabbed 10 m from the anchor, past the rope's 8, the ride keeps that distance: the rider lands by the grab, not flung.
        Assert.InRange(Host.Positions(output, "Player Body")[0][0], -12f, -11f);
    }
}

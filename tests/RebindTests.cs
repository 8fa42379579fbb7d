using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RebindTests
{
    /// <summary>Runs single player with the pause menu open, then the commands; returns the output and each looked Player Body's y and z.</summary>
    static (string output, float[] y, float[] z) Run(params string[] commands)
    {
        string output = Host.Play(["press Keyboard/escape", .. commands]);
        float[][] bodies = Host.Positions(output, "Player Body");
        return (output, bodies.Select(b => b[1]).ToArray(), bodies.Select(b => b[2]).ToArray());
    }

    [Fact]
    public void RebindingJumpShowsTheNewKeyAndJumpAnswersItAlone()
    {
        var (output, y, _) = Run("look Rebind Jump Text", "click Rebind Jump", "press Keyboard/k", "look Rebind Jump Text",
            "press Keyboard/escape", "wait 30", "look Player Body", "press Keyboard/space", "wait 5", "look Player Body",
            "press Keyboard/k", "wait 5", "look Player Body");
        Assert.Contains("text \"Space\"", output);
        Assert.Contains("text \"K\"", output);
        Assert.Equal(y[0], y[1]);
        Assert.True(y[2] > y[0] + 0.2f);
    }

    [Fact]
    public void EscapeCancelsTheRebindLeavingTheMenuOpenAndTheButtonTakingTheNextClick()
    {
        // Escape is also the Menu action: cancelling must not close the menu. The cancelled
        // button keeps its text, and its second click rebinds.
        var (output, y, _) = Run("click Rebind Jump", "press Keyboard/escape", "look Crosshair", "look Rebind Jump Text",
            "click Rebind Jump", "press Keyboard/k", "look Rebind Jump Text",
            "press Keyboard/escape", "wait 30", "look Player Body", "press Keyboard/k", "wait 5", "look Player Body");
        Assert.Contains("Crosshair (960.00, 540.00, 0.00) inactive", output);
        Assert.Contains("text \"Space\"", output);
        Assert.Contains("text \"K\"", output);
        Assert.True(y[1] > y[0] + 0.2f);
    }

    [Fact]
    public void RebindingMovementRebindsItsUpPart()
    {
        var (output, _, z) = Run("look Rebind Movement Text", "click Rebind Movement", "press Keyboard/k", "look Rebind Movement Text",
            "press Keyboard/escape", "wait 30", "hold Keyboard/w", "wait 20", "release Keyboard/w", "look Player Body",
            "hold Keyboard/k", "wait 20", "release Keyboard/k", "look Player Body");
        Assert.Contains("text \"W\"", output);
        Assert.Contains("text \"K\"", output);
        Assert.Equal(0f, z[0]);
        Assert.True(z[1] > 1f);
    }

    [Fact]
    public void TheMenuShowsItsOpenersKeysAndAStickBindingTakesOnlyAMovedStick()
    {
        // Player 2 (Gamepad1) opens the menu and rebinds Movement's stick: a button is ignored, the
        // moved right stick binds. Player 1 then opens it and sees their own key.
        string output = Host.Run("wait 30", "click Start", "click Play", "click Two Players", "press Keyboard/space", "press Gamepad1/buttonSouth",
            "wait 200", "press Gamepad1/start", "look Rebind Movement Text", "click Rebind Movement", "press Gamepad1/buttonNorth",
            "move Gamepad1/rightStick 0 1", "look Rebind Movement Text", "press Gamepad1/start", "wait 60", "press Keyboard/escape",
            "look Rebind Movement Text", "press Keyboard/escape", "wait 60", "hold Gamepad1/rightStick/y", "wait 20", "release Gamepad1/rightStick/y",
            "look Floating World Origin");
        Assert.Equal(new[] { "Left Stick", "Right Stick", "W" }, Regex.Matches(output, "Rebind Movement Text .* text \"(.*)\"").Select(m => m.Groups[1].Value));
        Assert.True(Host.Positions(output, @"\s*Player Body").Last()[2] > 1f);
    }
}

using System.Text.RegularExpressions;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void SinglePlayerGetsControlsOnceTheCameraHasFlownIn()
    {
        string output = Host.Run("wait 30", "click Start", "click Play", "click Single Player", "wait 20", "look Menu Camera",
            "hold Keyboard/w", "wait 20", "release Keyboard/w", "wait 60", "look Player Body", "hold Keyboard/w", "wait 30", "look Player Body");
        float[][] bodies = Host.Positions(output, "Player Body");
        Assert.Contains("Menu Camera (", output);
        // w held while the camera flies in does nothing; once it has landed, w walks.
        Assert.Equal(0f, bodies[0][2]);
        Assert.True(bodies[1][2] > 0.5f);
    }

    [Fact]
    public void TwoPlayersPairSplitTheScreenAndEachHearsOnlyItsOwnDevices()
    {
        string output = Host.Run("wait 30", "click Start", "click Play", "click Two Players", "wait 2",
            "press Keyboard/space", "press Gamepad1/buttonSouth", "wait 150",
            "move Gamepad/dpad 0 -1", "move Gamepad1/dpad 0 1", "move Mouse/delta 90 0", "look Floating World Origin", "look Player Select");
        // Player 1 (keyboard and mouse) turned; player 2 (Gamepad1) zoomed in; the unpaired Gamepad did nothing.
        Assert.Matches(@"Camera \(-0\.09, \S+, -1\.50\) camera rect \(0\.00, 0\.50, 1\.00, 0\.50\)", output);
        Assert.Matches(@"Camera \(0\.00, \S+, -0\.50\) camera rect \(0\.00, 0\.00, 1\.00, 0\.50\)", output);
        Assert.Equal(2, Regex.Matches(output, "Player Body").Count);
        Assert.Contains("Player Select 1 Text (960.00, 810.00, 0.00) colour (1.00, 1.00, 1.00, 1.00) text \"Mouse & Keyboard\"", output);
        Assert.Contains("Player Select 2 Text (960.00, 270.00, 0.00) colour (1.00, 1.00, 1.00, 1.00) text \"Gamepad1\"", output);
    }

    [Fact]
    public void BackingOutOfPairingFreesTheDevicesAndKeepsTheWorld()
    {
        string output = Host.Run("wait 30", "click Start", "click Play",
            // Escape before anyone joined, then after the keyboard joined, then the back button.
            "click Two Players", "wait 2", "press Keyboard/escape",
            "click Three Players", "wait 2", "look Two Players Title", "press Keyboard/space", "press Keyboard/escape", "look Player(Clone)",
            "click Three Players", "wait 2", "press Gamepad1/buttonSouth", "press Keyboard/space", "look Player Select 2 Text", "click Player Select Back",
            "click Three Players", "wait 2", "press Keyboard/space", "press Gamepad1/buttonSouth", "press Gamepad/buttonSouth",
            "wait 150", "look Floating World Origin", "look Player Select");
        Assert.Contains("Sky (", output);
        Assert.Matches(@"Two Players Title \(.*\) inactive", output);
        // The joined player's whole copy of the prefab is gone, not only its body.
        Assert.Contains("error: no object named 'Player(Clone)'", output);
        // The keyboard, freed each time, joins again; at the end its panel closes onto its screen.
        Assert.Matches("Player Select 2 Text .*\"Mouse & Keyboard\"", output);
        Assert.Contains("Player Select 1 Text (624.00, 810.00, 0.00) colour (1.00, 1.00, 1.00, 1.00) text \"Mouse & Keyboard\"", output);
        Assert.Contains("camera rect (0.65, 0.00, 0.35, 1.00)", output);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Assert.DoesNotContain("Sky", Host.Run("wait 5", "click Quit To Desktop", "look Sky"));
    }
}

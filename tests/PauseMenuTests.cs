using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PauseMenuTests
{
    [Fact]
    public void RaisedLookSensitivityTurnsThePlayerFurtherAfterResume()
    {
        string output = Host.Play("move Mouse/delta 100 0", "look Camera", "press Keyboard/escape", "wait 40",
            "move Mouse/delta 100 100", "look Camera", "look Pause Canvas", "look Cursor Canvas",
            "set Look Sensitivity 1 40", "click Resume", "wait 40", "move Mouse/delta 100 0", "look Camera");
        // The camera's x and z: 4 degrees at first, none while paused, then 20 more.
        string[] turns = Host.Positions(output, "Camera").Select(p => $"{p[0]:F2},{p[2]:F2}").ToArray();
        Assert.Equal(new[] { "-0.10,-1.50", "-0.10,-1.50", "-0.61,-1.37" }, turns);
        Assert.Contains("Pause Menu (960.00, 540.00, 0.00)", output);
        // The cursor is shown and follows the mouse at the player's cursor sensitivity.
        Assert.Contains("Cursor (995.00, 575.00, 0.00) colour (0.00, 0.00, 0.09, 0.86)", output);
    }

    [Fact]
    public void SettingsReachTheGame()
    {
        string output = Host.Play("look Sun Disc", "press Keyboard/escape", "set Inner Color 1 R 1", "click Player 2", "wait 180",
            "hover Rope Simulation Quality", "set Rope Simulation Quality 50", "set Time Of Day 0",
            "set Resolution Width 0", "set Screen Mode 3", "set Resolution Height 2", "look",
            "click Resume", "wait 40", "look Crosshair", "press Keyboard/escape", "click Quit", "look Crosshair");
        // Each choice starts where the game starts: noon, the screen's size and mode, the default cursor colours.
        Assert.Contains("Sun Disc (0.00, 100.00, ", output);
        Assert.Contains("Screen 1280 x 1440 Windowed", output);
        Assert.Contains("Player Settings 1 (1920.00, 720.00, 0.00)", output);
        Assert.Contains("Player Settings 2 (640.00, 720.00, 0.00)", output);
        Assert.Contains("text \"Rope Simulation Quality", output);
        // Half the segments: the 8 m rope is rebuilt with 1 m between points.
        Assert.Contains("line [(-19.00, 0.00, 0.00) (-19.00, -1.00, 0.00) (-19.00, -2.00, 0.00)", output);
        // Hour 6: the sun is on the horizon.
        Assert.Contains("Sun Disc (100.00, 0.00, 0.00)", output);
        // Applied on close; nothing is printed after Quit.
        Assert.Single(Regex.Matches(output, @"Crosshair Inner .* colour \(1.00, 0.14, 0.98, 1.00\)"));
    }

    [Fact]
    public void DoesNotOpenWhileSomeoneIsDead()
    {
        string output = Host.Play("hold Keyboard/a", "wait 200", "release Keyboard/a", "wait 800",
            "press Keyboard/escape", "wait 40", "look Player Body", "look Pause Menu");
        Assert.Contains("You fell", output);
        Assert.Contains("Pause Menu (960.00, 1620.00, 0.00)", output);
    }
}

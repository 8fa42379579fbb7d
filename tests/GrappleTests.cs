using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class GrappleTests
{
    /// <summary>Plays single player with the commands (split at ';'); returns each "look Player Body" and what follows it.</summary>
    static string[] Play(string commands) =>
        Host.Play(commands.Split(';')).Split("Player Body (");

    /// <summary>Distance from the player to the hook along the drawn rope's ends.</summary>
    static double Span(string look)
    {
        Match rope = Regex.Match(look, @" Rope \(.*?\) line \[\((.*?)\).*\((.*?)\)\]");
        double[] a = Array.ConvertAll(rope.Groups[1].Value.Split(", "), double.Parse), b = Array.ConvertAll(rope.Groups[2].Value.Split(", "), double.Parse);
        return Math.Sqrt(a.Zip(b, (x, y) => (x - y) * (x - y)).Sum());
    }

    [Fact]
    public void HookTheIslandReelInTheRopeHoldsThenLetGo()
    {
        string[] looks = Play("hold Keyboard/w;wait 40;release Keyboard/w;wait 30;move Mouse/delta 0 -800;press Keyboard/q;look Player Body;"
            + string.Concat(Enumerable.Repeat("move Mouse/scroll 0 1;", 10)) + "hold Keyboard/s;wait 60;release Keyboard/s;look Player Body;press Keyboard/q;look Player Body");
        Assert.Contains("(-0.04, 1.60, 6.03)]", looks[1]);
        // The rope starts as the straight line to the hook: its middle point is halfway.
        Assert.Contains("(-0.04, 2.28, 4.54)", looks[1]);
        Assert.Equal(3.28, Span(looks[1]), 0.01);
        // Reeled in past the minimum length of 2, then walking away is held at it.
        Assert.InRange(Span(looks[2]), 1.95, 2.1);
        Assert.DoesNotContain("line", looks[3]);
    }

    [Fact]
    public void HookedTreeHoldsThePlayerUntilPulledLoose()
    {
        // Hooked by its leaves (a child collider) and reeled in: the player hangs below them and the tree's body is what the rope pulls.
        string[] looks = Play("move Mouse/delta 1690 -650;hold Keyboard/w;wait 110;release Keyboard/w;wait 30;move Mouse/delta 0 850;press Keyboard/q;"
            + string.Concat(Enumerable.Repeat("move Mouse/scroll 0 1;", 40)) + "wait 300;look Player Body;look Floating World Origin");
        Assert.InRange(Span(looks[1]), 1.95, 2.1);
        Assert.Contains("\n  Tree 1(Clone)", looks[^1]);
    }

    [Fact]
    public void CollectingTheHookedPartEndsTheGrapple()
    {
        // The spawner's Balloon, on an airship that keeps its other parts.
        string[] looks = Play("wait 80;press Keyboard/q;look Player Body;press Mouse/leftButton;wait 60;look Player Body;look Part Spawner(Clone)");
        Assert.Contains("line [", looks[1]);
        Assert.Contains("Balloon", looks[2]);
        Assert.DoesNotContain("line", looks[2]);
        Assert.Contains("  Hull", looks[2]);
    }
}

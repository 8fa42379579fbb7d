using Xunit;

public class StartTests
{
    [Fact]
    public void SceneStartsWithTheMenuAndTheStartingIsland()
    {
        string output = Host.Run("wait 120", "look");
        Assert.Contains("Menu Camera (0.00, 30.00, -60.00) camera rect (0.00, 0.00, 1.00, 1.00)", output);
        Assert.Contains("text \"Sky Islands\"", output);
        Assert.Contains("Island (0, 0) (Top) (0.00, 0.00, 0.00)", output);
        // The loading panel slides away once the starting island is in.
        Assert.DoesNotContain("Loading", output);
    }
}

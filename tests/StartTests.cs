using Xunit;

public class StartTests
{
    [Fact]
    public void SceneStartsWithTheMenuAndTheStartingIsland()
    {
        string output = Host.Run("wait 120", "look");
        Assert.Contains("Island (0, 0) (Top) (0.00, 0.00, 0.00)", output);
        // The loading panel slides away once the starting island is in.
        Assert.DoesNotContain("Loading", output);
    }
}

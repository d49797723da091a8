using Xunit;

public class SmokeTest : GameTest
{
    [Fact]
    public void GameSceneLoads()
    {
        Load("game");
        Assert.NotNull(GameManager.Instance.CurrentMap);
        Assert.Empty(UnityEngine.Host.Errors);
    }
}

/*
 * Play on the main screen starts a run; after a restart, the characters button opens character
 * select without starting one.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void MainScreenPlayStartsARunAndCharactersOpensCharacterSelect()
    {
        StartGame();
        Assert.True(Shown("Main"));

        Tap("Main/playBtn");
        Assert.True(GameManager.IsGameStarted);
        Assert.True(Shown("Game"));
        Assert.False(Shown("Main"));

        Restart();
        Tap("Main/charSelect");
        Assert.True(Shown("CharSelect"));
        Assert.False(GameManager.IsGameStarted);
    }
}

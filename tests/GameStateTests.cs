/*
 * Checks that GameStateManager keeps its first instance and shows the panel for the state that was
 * set, one step later.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one scene for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameStateTests
{
    [Fact]
    public void SettingTheStateShowsItsPanel()
    {
        var scene = DemoScene.Build();
        var first = GameStateManager.instance;
        // A second manager leaves the first one as the instance.
        new GameObject("Second").AddComponent<GameStateManager>();
        Assert.Same(first, GameStateManager.instance);

        first.CurrentState = GameStateManager.GameState.InPlay;
        Engine.Step();
        Assert.True(scene.InPlayPanel.activeSelf);
        Assert.False(scene.LobbyPanel.activeSelf);

        first.CurrentState = GameStateManager.GameState.Lobby;
        Engine.Step();
        Assert.True(scene.LobbyPanel.activeSelf);
        Assert.False(scene.InPlayPanel.activeSelf);

        // Paused shows neither panel.
        first.CurrentState = GameStateManager.GameState.Paused;
        Engine.Step();
        Assert.False(scene.LobbyPanel.activeSelf);
        Assert.False(scene.InPlayPanel.activeSelf);
    }
}

/*
 * Checks that the demo scene's camera manager follows its target list. The camera centres between
 * the targets and zooms within clamped bounds, and the list skips duplicates, null and destroyed
 * transforms.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    private readonly DemoScene _scene = DemoScene.Build();

    [Fact]
    public void MaskBarAndPlayerTakeTheirRecord()
    {
        Engine.Step();
        Assert.Equal(_scene.Data.PlayerName, _scene.Player.name);
        Assert.Equal(_scene.Data.PlayerColor, _scene.Player.GetComponent<Player>().PlayerColor);
        Assert.Equal(_scene.Data.PlayerColor, _scene.MaskBarPanel.color);
    }

    [Fact]
    public void CameraCentresOnTargetsAndZoomsToFitThem()
    {
        _scene.Shooter.transform.position = new Vector3(10f, 0.5f, 0f);
        DemoScene.Wait(1f);
        var position = _scene.Camera.transform.position;
        // With the player at x 0 and the shooter at x 10, the midpoint is 5, and the camera keeps
        // z at -10.
        Assert.Equal(5f, position.x, 2);
        Assert.Equal(0.5f, position.y, 2);
        Assert.Equal(-10f, position.z);
        Assert.Equal(3.81f, _scene.Camera.orthographicSize, 2);
    }

    [Fact]
    public void ZoomIsClamped()
    {
        _scene.Shooter.transform.position = new Vector3(200f, 0.5f, 0f);
        DemoScene.Wait(1f);
        Assert.Equal(50f, _scene.Camera.orthographicSize, 2);
        // The null is skipped and only the player is left, so the size falls to its lower bound of
        // 3.
        _scene.CameraManager.SetTargets(new[] { _scene.Player.transform, null });
        DemoScene.Wait(1f);
        Assert.Equal(3f, _scene.Camera.orthographicSize, 2);
    }

    [Fact]
    public void TargetsIgnoreDuplicatesAndDropDestroyedOnes()
    {
        var manager = _scene.CameraManager;
        manager.AddTarget(_scene.Player.transform);
        manager.AddTarget(null);
        // Adding the player again and adding null still leave just the two starting targets.
        Assert.Equal(2, manager.Targets.Count);
        Object.Destroy(_scene.Shooter);
        DemoScene.Wait(1f);
        Assert.Equal(_scene.Player.transform, Assert.Single(manager.Targets));
        Assert.Equal(0f, _scene.Camera.transform.position.x, 2);

        manager.RemoveTarget(_scene.Player.transform);
        // The destroyed shooter is not added, so the list stays empty and moving the body leaves
        // the camera at x 0.
        manager.AddTarget(_scene.Shooter.transform);
        Assert.Empty(manager.Targets);
        _scene.Body.position = new Vector2(5f, 0.5f);
        DemoScene.Wait(1f);
        Assert.Equal(0f, _scene.Camera.transform.position.x, 2);
    }
}

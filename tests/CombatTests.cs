/*
 * Drives combat in the demo scene through projectiles, direct hits and mask actions, then checks
 * health, lives, effects and the printed sound lines. Each test builds a fresh scene and advances
 * game time with waits or steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    private readonly DemoScene _scene = DemoScene.Build();

    private float Health => _scene.Controller.CurrentHealth;
    private PowerMask Mask => _scene.Player.GetComponent<PowerMask>();

    private static void Tap(UnityEngine.InputSystem.InputAction action)
    {
        action.Press();
        action.Release();
    }

    [Fact]
    public void ProjectileDamagesSpawnsImpactAndIsGone()
    {
        var projectile = _scene.Shoot(30);
        DemoScene.Wait(1f);
        // A 30-damage shot takes health from 100 to 70. The == null check uses Unity's equality
        // for destroyed objects.
        Assert.Equal(70f, Health);
        Assert.True(projectile == null);
        var impact = Engine.Objects.Single(g => g.name == "Impact(Clone)");
        Assert.InRange(impact.transform.position.x, 0f, 1f);
        Assert.True(impact.activeSelf);
    }

    [Fact]
    public void ProjectilePassesOwnerTriggersAndOtherLayers()
    {
        // Moving the shooter to the ground layer, adding a player-layer trigger and adding a plain
        // wall box do not stop the shot, so the player still loses 30.
        _scene.Shooter.layer = DemoScene.GroundLayer;
        var sensor = new GameObject("Sensor") { layer = DemoScene.PlayerLayer };
        sensor.AddComponent<BoxCollider2D>().isTrigger = true;
        sensor.transform.position = new Vector3(4f, 0.5f, 0f);
        new GameObject("Wall").AddComponent<BoxCollider2D>().transform.position = new Vector3(2f, 0.5f, 0f);
        _scene.Shoot(30);
        DemoScene.Wait(1f);
        Assert.Equal(70f, Health);
    }

    [Fact]
    public void ProjectileThatHitsNothingIsGoneAfterLifetime()
    {
        var projectile = _scene.Shoot(30);
        // Aimed upward at 15, the projectile meets nothing. It still exists at 2.9 s and is gone
        // by 3.1 s.
        projectile.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0f, 15f);
        DemoScene.Wait(2.9f);
        Assert.True(projectile);
        DemoScene.Wait(0.2f);
        Assert.False(projectile);
    }

    [Fact]
    public void DeathHidesThePlayerAndRespawnsIt()
    {
        _scene.Body.position = new Vector2(3f, 0.5f);
        _scene.Shoot(100);
        DemoScene.Wait(0.6f);
        Assert.Equal(2, _scene.Controller.lives);
        // While the player is dead, the sprites and the trigger collider are off, and movement
        // input leaves x at 3.
        Assert.All(_scene.Player.GetComponentsInChildren<SpriteRenderer>(), r => Assert.False(r.enabled));
        Assert.False(_scene.Player.GetComponentsInChildren<Collider2D>().Single(c => c.isTrigger).enabled);
        _scene.Move.Press(new Vector2(1f, 0f));
        DemoScene.Wait(0.5f);
        Assert.Equal(3f, _scene.Body.position.x, 2);

        // About 2.6 s after the shot, the player is back at x 0 with 100 health, its colliders are
        // on, and it can move again.
        DemoScene.Wait(1.5f);
        Assert.Equal(0f, _scene.Body.position.x, 2);
        Assert.Equal(100f, Health);
        Assert.False(_scene.Controller.IsDead);
        Assert.All(_scene.Player.GetComponentsInChildren<Collider2D>(), c => Assert.True(c.enabled));
        _scene.Move.Press(new Vector2(1f, 0f));
        DemoScene.Wait(0.5f);
        Assert.True(_scene.Body.position.x > 2f);
    }

    [Fact]
    public void LastLifeDeactivatesThePlayer()
    {
        _scene.Controller.lives = 1;
        // With one life left, a lethal hit deactivates the player instead of respawning it.
        _scene.Controller.ReceiveHit(100, Vector2.zero, null);
        Assert.False(_scene.Player.activeSelf);
    }

    [Fact]
    public void HealMaskHealsInTicksWithEffectAndSound()
    {
        _scene.Controller.ReceiveHit(50, Vector2.zero, null);
        var output = TestOutput.Capture();
        Tap(_scene.Crouch);
        // Health goes from 50 to 60 at once, then 70 after 0.2 s and 90 after 1.2 s, in steps of
        // 10.
        Assert.Equal(60f, Health);
        DemoScene.Wait(0.2f);
        Assert.Equal(70f, Health);
        DemoScene.Wait(1f);
        Assert.Equal(90f, Health);
        Assert.True(Mask.HealEffect.isPlaying);
        Assert.Contains("sound Heal volume 0.3 pitch 1", output.ToString());
    }

    [Fact]
    public void UsesDuringTheCooldownAreIgnored()
    {
        Tap(_scene.Crouch);
        _scene.Controller.ReceiveHit(50, Vector2.zero, null);
        // The first heal at full health starts the cooldown. A tap at 9.8 s is ignored, and one at
        // 10 s heals.
        DemoScene.Wait(9.8f);
        Tap(_scene.Crouch);
        Assert.Equal(50f, Health);
        DemoScene.Wait(0.2f);
        Tap(_scene.Crouch);
        Assert.Equal(60f, Health);
    }

    [Fact]
    public void GodmodeMaskIgnoresHitsForThreeSeconds()
    {
        var output = TestOutput.Capture();
        // Two Previous taps from the starting heal mask select godmode. A shot within 2.9 s does
        // no harm, but a hit after 3.1 s does.
        Tap(_scene.Previous);
        Tap(_scene.Previous);
        Tap(_scene.Crouch);
        Assert.True(Mask.GodEffect.isPlaying);
        Assert.Contains("sound Invincibility volume 0.3 pitch 1", output.ToString());
        _scene.Shoot(30);
        DemoScene.Wait(2.9f);
        Assert.Equal(100f, Health);
        DemoScene.Wait(0.2f);
        _scene.Controller.ReceiveHit(30, Vector2.zero, null);
        Assert.Equal(70f, Health);
    }

    [Fact]
    public void SwitchSelectsThePreviousMaskWrapping()
    {
        _scene.Controller.ReceiveHit(50, Vector2.zero, null);
        // One Previous tap selects a mask that neither heals nor grants godmode, and a second tap
        // reaches godmode.
        Tap(_scene.Previous);
        Tap(_scene.Crouch);
        DemoScene.Wait(0.5f);
        Assert.Equal(50f, Health);
        Assert.False(_scene.Controller.IsGod);
        Tap(_scene.Previous);
        Tap(_scene.Crouch);
        Assert.True(_scene.Controller.IsGod);
    }

    [Fact]
    public void DestroyedPlayerNoLongerHearsTheMaskActions()
    {
        var map = _scene.Player.GetComponent<UnityEngine.InputSystem.PlayerInput>().currentActionMap;
        Object.Destroy(_scene.Player);
        // The map is enabled again after the destroy, so a Heal sound here would mean the
        // destroyed player still listened.
        map.Enable();
        var output = TestOutput.Capture();
        Tap(_scene.Crouch);
        Assert.DoesNotContain("sound Heal", output.ToString());
    }

    [Fact]
    public void SoundPlaysTheNamedClipOnly()
    {
        var output = TestOutput.Capture();
        DemoScene.Wait(0.1f);
        // The short wait lets the player land so the jump plays. The unknown clip then prints
        // nothing, which leaves one line.
        Tap(_scene.Jump);
        Engine.Step();
        Sound.Play("NoSuchClip", 1f, 1f);
        Assert.Equal("sound PlayerJump volume 0.4 pitch 1", output.ToString().Trim());
    }
}

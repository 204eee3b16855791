/*
 * Checks the player's running, jumping, falling, platform riding, dash and blocking by pressing
 * input actions and stepping the demo scene. It reads the body's velocity and position and the
 * animator's flags. On the ground the body's centre rests at y 0.5, which the height checks
 * subtract.
 */
using System;
using UnityEngine;
using Xunit;

public class MovementTests
{
    private readonly DemoScene _scene = DemoScene.Build();

    // The highest the player's feet get over the next seconds.
    private float PeakHeight(float seconds)
    {
        float peak = 0f;
        // Keeps the highest rise above the 0.5 resting height over that many steps.
        for (int i = 0; i < seconds / Time.deltaTime; i++)
        {
            Engine.Step();
            peak = Math.Max(peak, _scene.Body.position.y - 0.5f);
        }
        return peak;
    }

    // Jumps, then presses again in the air: true when that second jump takes.
    private bool SecondJumpTakes()
    {
        _scene.Jump.Press();
        DemoScene.Wait(0.2f);
        _scene.Jump.Release();
        _scene.Jump.Press();
        DemoScene.Wait(0.1f);
        // An upward speed above 10 means a new jump impulse, not what is left of the first jump
        // 0.3 s in.
        return _scene.Body.linearVelocity.y > 10f;
    }

    [Fact]
    public void RunAcceleratesTurnsAndStops()
    {
        _scene.Move.Press(new Vector2(1f, 0f));
        DemoScene.Wait(0.5f);
        // Half a second of input brings speed to about 8, and the sign of visualRoot's x scale
        // shows the facing.
        Assert.InRange(_scene.Body.linearVelocity.x, 7.5f, 8.5f);
        Assert.True(_scene.Animator.GetBool("IsMoving"));
        Assert.True(_scene.Controller.visualRoot.localScale.x > 0f);

        _scene.Move.Press(new Vector2(-1f, 0f));
        DemoScene.Wait(0.5f);
        Assert.InRange(_scene.Body.linearVelocity.x, -8.5f, -7.5f);
        Assert.True(_scene.Controller.visualRoot.localScale.x < 0f);

        _scene.Move.Release();
        DemoScene.Wait(0.5f);
        Assert.InRange(_scene.Body.linearVelocity.x, -0.1f, 0.1f);
        Assert.False(_scene.Animator.GetBool("IsMoving"));
    }

    [Fact]
    public void HeldJumpReachesJumpHeightAndLands()
    {
        DemoScene.Wait(0.1f);
        _scene.Jump.Press();
        // A held jump peaks 3.2 to 3.6 above the resting height, and then the player lands.
        Assert.InRange(PeakHeight(1.5f), 3.2f, 3.6f);
        Assert.True(_scene.Animator.GetBool("IsGrounded"));
    }

    [Fact]
    public void ReleasingEarlyCutsTheJump()
    {
        DemoScene.Wait(0.1f);
        _scene.Jump.Press();
        DemoScene.Wait(0.06f);
        _scene.Jump.Release();
        // Releasing after 0.06 s cuts the peak to between 1 and 2.5.
        Assert.InRange(PeakHeight(1f), 1f, 2.5f);
    }

    [Fact]
    public void OneAirJumpUntilTheNextLanding()
    {
        DemoScene.Wait(0.1f);
        Assert.True(SecondJumpTakes());
        // The ground jump and the air jump are spent, so a third press gives no new jump until the
        // 2 s wait lets the player land.
        _scene.Jump.Release();
        _scene.Jump.Press();
        DemoScene.Wait(0.1f);
        Assert.True(_scene.Body.linearVelocity.y < 10f);
        _scene.Jump.Release();
        DemoScene.Wait(2f);
        Assert.True(SecondJumpTakes());
    }

    [Fact]
    public void CoyoteJumpSpendsNoAirJump()
    {
        DemoScene.Wait(0.1f);
        // The player is moved to y 10, and a press 0.04 s later still counts as a ground jump, so
        // the air jump remains for the second press.
        _scene.Body.position = new Vector2(0f, 10f);
        DemoScene.Wait(0.04f);
        Assert.True(SecondJumpTakes());
    }

    [Fact]
    public void PressJustBeforeLandingIsBuffered()
    {
        DemoScene.Wait(0.1f);
        _scene.Body.position = new Vector2(0f, 3f);
        DemoScene.Wait(0.14f);
        _scene.Jump.Press();
        _scene.Jump.Release();
        // Steps until the player is falling with its centre at 0.9 or lower, just above the 0.5
        // rest, so the next press comes before landing.
        while (_scene.Body.linearVelocity.y > 0f || _scene.Body.position.y > 0.9f)
            Engine.Step();
        _scene.Jump.Press();
        Assert.True(PeakHeight(0.3f) > 1f);
    }

    [Fact]
    public void FallSpeedIsClamped()
    {
        _scene.Body.position = new Vector2(0f, 30f);
        float slowest = 0f;
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            slowest = Math.Min(slowest, _scene.Body.linearVelocity.y);
        }
        // Clamped in FixedUpdate; the physics step after it adds one step of gravity.
        Assert.InRange(slowest, -32.5f, -30f);
    }

    [Fact]
    public void GroundedOnGroundAndCarriedByPlatform()
    {
        DemoScene.Wait(0.1f);
        Assert.True(_scene.Animator.GetBool("IsGrounded"));

        _scene.Body.position = new Vector2(_scene.Platform.transform.position.x, 2f);
        Engine.Step();
        Assert.True(_scene.Animator.GetBool("IsGrounded"));
        // One step after being placed over the platform, the player is grounded and moves right
        // with it.
        Assert.True(_scene.Body.linearVelocity.x > 0f);
    }

    [Fact]
    public void DashGoesTheFacingWayAtDashSpeedWithCooldown()
    {
        var output = TestOutput.Capture();
        DemoScene.Wait(0.1f);
        _scene.Controller.BeginDash();
        Engine.Step(2);
        Assert.True(_scene.Controller.IsDashing);
        Assert.Equal(18f, _scene.Body.linearVelocity.x);
        // A second dash during the first is ignored, so only one DASH_SOUND line is printed.
        _scene.Controller.BeginDash();
        DemoScene.Wait(0.2f);
        Assert.False(_scene.Controller.IsDashing);
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("sound DASH_SOUND"));
    }

    [Fact]
    public void BlockingBrakesAndDropsJumps()
    {
        _scene.Move.Press(new Vector2(1f, 0f));
        DemoScene.Wait(0.5f);
        _scene.Controller.isBlocking = true;
        DemoScene.Wait(0.1f);
        // Blocking for 0.1 s brings a run of about 8 down to about 4. A jump pressed while
        // blocking never starts, which leaves y at 0.5.
        Assert.InRange(_scene.Body.linearVelocity.x, 3.5f, 4.5f);
        _scene.Jump.Press();
        DemoScene.Wait(0.1f);
        _scene.Controller.isBlocking = false;
        DemoScene.Wait(0.1f);
        Assert.InRange(_scene.Body.position.y, 0.49f, 0.51f);
    }
}

using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// 2D platformer controller using Unity's New Input System (PlayerInput + InputAction).
/// - Actions: "Move" (Vector2), "Jump" (Button), "Crouch" (mask power), "Previous" (mask switch).
/// - Visual flip only (does not change collider bounds).
/// - Responsive movement, variable jump height, coyote & buffer, better gravity feel.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(PlayerInput))]
public class PlayerController2D : Entity
{
    [Header("Movement")]
    public float moveSpeed = 8f;
    public float accel = 80f;     // accel while grounded
    public float decel = 100f;    // decel while grounded or no input
    public float velPower = 0.9f;    // higher = snappier reach of target speed
    public float airAccelMult = 0.6f;  // multiply accel in air
    public float airDecelMult = 0.5f;  // multiply decel in air (no input)

    [Header("Jump")]
    public float jumpHeight = 3.5f; // not crazy high
    public float timeToJumpApex = 0.35f;
    public float coyoteTime = 0.10f; // seconds after leaving ground 
    public float jumpBuffer = 0.12f; // seconds after pressing jump
    public float fallGravityMult = 1.8f;  // faster fall for tight landings
    public float jumpCutGravityMult = 2.2f;  // release jump early => shorter hop
    public float maxFallSpeed = -30f;
    public float airJumpAmount = 1f;
    private float _curJumpAmountRemaining;

    [Header("Platforms")]
    public bool inheritMovingPlatformVelocity = true;

    public float groundCheckDistance = 0.1f;
    bool prevGrounded = false;

    [Header("Blocking")]
    public bool blockDisableJump = true;
    public float blockBrake = 40f;           // how fast to brake to a stop while blocking

    [Header("Dash")]
    public float dashImpulse = 14f;
    public float dashSpeed = 18f;
    public float dashDuration = 0.18f;
    public float dashCooldown = 0.25f;
    [Header("Ground Check")]
    public LayerMask groundMask;
    public Transform groundCheckLeft;
    public Transform groundCheckCenter;
    public Transform groundCheckRight;
    public LayerMask movingPlatformMask;
    public int lives = 3;
    public float respawnDelay = 2f;
    public bool IsDashing => isDashing;
    public bool CanDash => !isDashing && dashCDTimer <= 0f;

    [Range(0, 1)]
    public float blockMoveMultiplier;

    [Header("Visuals")]
    public Transform visualRoot;

    public Transform respawnPoint;
    private bool isRespawning;

    private PlayerInput _playerInput;
    private InputAction _moveAction;
    private InputAction _jumpAction;
    private InputAction _maskPowerAction;
    private InputAction _maskSwitchAction;

    private Action<InputAction.CallbackContext> _onMovePerformed;
    private Action<InputAction.CallbackContext> _onMoveCanceled;
    private Action<InputAction.CallbackContext> _onJumpStarted;
    private Action<InputAction.CallbackContext> _onJumpCanceled;
    private Action<InputAction.CallbackContext> _onMaskPowerUsed;
    private Action<InputAction.CallbackContext> _onMaskSwitched;

    private float moveInputX;
    private bool jumpPressed;
    private bool jumpHeld;

    private bool grounded;
    private float lastGroundedTime;
    private float lastJumpPressedTime;

    float gravityScaleDefault;
    float gravity, jumpVelocity;

    Rigidbody2D currentPlatformRB;

    // Dash state
    private bool isDashing;
    private float dashTimer;
    private float dashCDTimer;

    [SerializeField] private Animator _playerAnimator;

    private Player _player;
    private float MaxHealth;

    protected override void Awake()
    {
        base.Awake();

        _playerInput = GetComponent<PlayerInput>();
        _player = GetComponent<Player>();

        // Kinematic jump from height h and apex time t: g = 2h/t², v = g·t. With 3.5 and 0.35, g ≈
        // 57.1 and v = 20.
        gravity = 2f * jumpHeight / (timeToJumpApex * timeToJumpApex);
        jumpVelocity = gravity * timeToJumpApex;
        // Rigidbody gravity is scaled relative to the project's gravity, so the derived g is
        // divided by |Physics2D.gravity.y|; with -9.81 and g ≈ 57.1 the scale is ≈ 5.82.
        gravityScaleDefault = gravity / Mathf.Abs(Physics2D.gravity.y);
        rb.gravityScale = gravityScaleDefault;

        // Air jumps are restored only when FixedUpdate sees a landing; this seeds the first
        // airborne period.
        _curJumpAmountRemaining = airJumpAmount;

        // Cache actions from this PlayerInput's asset
        var map = _playerInput.actions.FindActionMap("Player", true);
        _moveAction = map.FindAction("Move", true);
        _jumpAction = map.FindAction("Jump", true);
        _maskPowerAction = map.FindAction("Crouch", true);
        _maskSwitchAction = map.FindAction("Previous", true);

        // Subscribe callbacks
        _onMovePerformed = ctx => 
        {
            _playerAnimator.SetBool("IsMoving", true);
            moveInputX = ctx.ReadValue<Vector2>().x;
        };
        _onMoveCanceled = ctx =>
        {
            _playerAnimator.SetBool("IsMoving", false);
            moveInputX = 0f;
        };

        _onMaskPowerUsed = ctx =>
        {
            _player.UseMaskPower(ctx);
        };

        _onMaskSwitched = ctx =>
        {
            _player.SwitchMask(ctx);
        };

        // Jump listens on started so the press registers on the first frame; jumpPressed is a
        // one-frame flag cleared at the end of Update.
        _onJumpStarted = ctx => { jumpHeld = true; jumpPressed = true; };
        _onJumpCanceled = ctx => { jumpHeld = false; };

        _moveAction.performed += _onMovePerformed;
        _moveAction.canceled += _onMoveCanceled;

        _jumpAction.started += _onJumpStarted;
        _jumpAction.canceled += _onJumpCanceled;

        _maskPowerAction.performed += _onMaskPowerUsed;
        _maskSwitchAction.performed += _onMaskSwitched;

        // Optional: rebind UI or toggle hints when device changes
        _playerInput.onControlsChanged += OnControlsChanged;

        // Whatever health the base Awake leaves is taken as the maximum that respawn restores, so
        // base.Awake must run first.
        MaxHealth = CurrentHealth;
    }

    private void OnEnable()
    {
        _playerInput.currentActionMap?.Enable();
    }

    private void OnDisable()
    {
        _playerInput.currentActionMap?.Disable();
    }

    private void OnDestroy()
    {
        if (_moveAction != null)
        {
            _moveAction.performed -= _onMovePerformed;
            _moveAction.canceled -= _onMoveCanceled;
        }
        if (_jumpAction != null)
        {
            _jumpAction.started -= _onJumpStarted;
            _jumpAction.canceled -= _onJumpCanceled;
        }
        if (_maskSwitchAction != null)
        {
            _maskPowerAction.performed -= _onMaskPowerUsed;
            _maskSwitchAction.performed -= _onMaskSwitched;
        }
        if (_playerInput != null)
        {
            _playerInput.onControlsChanged -= OnControlsChanged;
        }
    }

    void Update()
    {
        // Grounded is written in FixedUpdate, so Update works from the most recent physics-step
        // value.
        // update timers
        if (grounded)
            lastGroundedTime = coyoteTime;
        else
            lastGroundedTime -= Time.deltaTime;

        if (jumpPressed)
        {
            lastJumpPressedTime = jumpBuffer;
            _playerAnimator.SetTrigger("JumpPressed");
            //Play Sound
            if (Sound.Instance)
            {
                Sound.Play("PlayerJump", 0.4f, 1.0f);
            }
        }
        else
        {
            lastJumpPressedTime -= Time.deltaTime;
        }

        // Cooldown timers
        if (dashCDTimer > 0f) dashCDTimer -= Time.deltaTime;

        // Dash fixed duration ends
        if (isDashing)
        {
            dashTimer -= Time.deltaTime;
            if (dashTimer <= 0f) isDashing = false;
        }
        if (!isBlocking)
        {
            if (lastJumpPressedTime > 0f)
            {
                // A coyote jump takes precedence and spends no air jump; clearing lastGroundedTime
                // stops a second ground jump in the same window.
                bool canGroundJump = lastGroundedTime > 0f;
                bool canAirJump = !canGroundJump && _curJumpAmountRemaining > 0f;
                if (canGroundJump)
                {
                    Jump();
                    lastJumpPressedTime = 0f;
                    lastGroundedTime = 0f;
                }
                else if (canAirJump)
                {
                    Jump();
                    // Air jumps are a float count; with airJumpAmount 1 one extra jump is allowed
                    // before the next landing.
                    _curJumpAmountRemaining--;
                    lastJumpPressedTime = 0f;
                }
            }
        }
        else
        {
            // With blockDisableJump, a buffered press made while blocking is dropped so it cannot
            // fire when blocking ends.
            if(blockDisableJump)
            lastJumpPressedTime = 0f;
        }

        // Visual flip only, don't change collider/anchors
        if (visualRoot != null && Mathf.Abs(moveInputX) > 0.05f)
        {
            Vector3 s = visualRoot.localScale;
            s.x = Mathf.Sign(moveInputX) * Mathf.Abs(s.x);
            visualRoot.localScale = s;
        }

        // Cleared after use so a single started callback buffers exactly one press.
        jumpPressed = false; // consume
    }

    void FixedUpdate()
    {
        // === Grounded detection (Raycast) ===
        grounded = CheckGrounded();

        _playerAnimator.SetBool("IsGrounded", grounded);

        // Dash overrides normal control while active
        if (isDashing)
        {
            // Dash direction comes from the visual facing; while dashing, the horizontal speed is
            // held and the rest of this step is skipped.
            float dir = Mathf.Sign(visualRoot != null ? visualRoot.localScale.x : transform.localScale.x);
            rb.linearVelocity = new Vector2(dir * dashSpeed, rb.linearVelocity.y);
            // you could skip gravity changes here if you want a ‘hang’ feel
            return;
        }
       
        // Air jumps are refilled only on the transition to grounded, not on every grounded step.
        if (grounded == true && prevGrounded == false)
        {
            _curJumpAmountRemaining = airJumpAmount;
        }
        prevGrounded = grounded;

        // === Horizontal movement (responsive acceleration) ===
        float targetSpeed = moveInputX * moveSpeed;
        if (isBlocking)
        {
            // blockMoveMultiplier in [0,1] scales the target, but while blocking the braking
            // branch below sets velocity and this target is unused.
            targetSpeed *= blockMoveMultiplier;
        }
        float speedDif = targetSpeed - rb.linearVelocity.x;

        // Separate rates for grounded vs air; decel when no input
        float accelRate = Mathf.Abs(targetSpeed) > 0.01f
            ? (grounded ? accel : accel * airAccelMult)
            : (grounded ? decel : decel * airDecelMult);

        if (isBlocking)
        {
            float newVx = Mathf.MoveTowards(rb.linearVelocity.x, 0f, blockBrake * Time.fixedDeltaTime);
            rb.linearVelocity = new Vector2(newVx, rb.linearVelocity.y);
        }
        else
        {
            // Power curve approach gives a responsive, natural feel
            float movement = Mathf.Pow(Mathf.Abs(speedDif) * accelRate, velPower) * Mathf.Sign(speedDif);
            rb.AddForce(movement * Vector2.right);
        }

        // === Jump gravity shaping ===
        float newGravityScale = gravityScaleDefault;

        // Falling is checked first, so a jump cut applies only while rising with the button
        // released.
        if (rb.linearVelocity.y < -0.01f)
        {
            // falling => stronger gravity for crisp landings
            newGravityScale *= fallGravityMult;
        }
        else if (!grounded && !jumpHeld && rb.linearVelocity.y > 0.01f)
        {
            // rising and player released => cut jump (variable height)
            newGravityScale *= jumpCutGravityMult;
        }

        rb.gravityScale = newGravityScale;

        // Clamp fall speed slightly if needed
        if (rb.linearVelocity.y < maxFallSpeed)
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, maxFallSpeed);

        // Optional: inherit platform velocity (only while grounded on a platform)
        if (inheritMovingPlatformVelocity && grounded && currentPlatformRB != null)
        {
            // small damping so we don’t add infinite energy
            rb.linearVelocity += currentPlatformRB.linearVelocity * Time.fixedDeltaTime * 0.5f;
        }
    }

    void Jump()
    {
        // Zero vertical velocity first for consistent jump strength
        rb.linearVelocity = new Vector2(rb.linearVelocity.x, 0f);
        rb.AddForce(Vector2.up * jumpVelocity, ForceMode2D.Impulse);
    }

    bool CheckGrounded()
    {
        bool hitAny = false;
        
        // Reset each check so a stale platform is not followed after walking off it.
        currentPlatformRB = null;

        // run each check, stop if any one hits
        Transform[] rays = new[] { groundCheckLeft, groundCheckCenter, groundCheckRight };

        foreach (var r in rays)
        {
            if (r == null) continue;

            RaycastHit2D hit = Physics2D.Raycast(
                r.position,
                Vector2.down,
                groundCheckDistance,
                groundMask | movingPlatformMask
            );

            Debug.DrawRay(
                r.position,
                Vector2.down * groundCheckDistance,
                hit ? Color.green : Color.red,
                0.02f
            );

            if (hit.collider != null)
            {
                hitAny = true;

                // Only a hit on a moving-platform layer records the rigidbody to inherit from.
                if (((1 << hit.collider.gameObject.layer) & movingPlatformMask.value) != 0)
                    currentPlatformRB = hit.collider.attachedRigidbody;

                // Snaps down to within 0.01 of the surface when the ray hit short of its full
                // length, keeping contact on slopes and platforms.
                float snap = hit.distance - 0.01f;
                if (snap > 0f && snap < groundCheckDistance)
                    rb.position = new Vector2(rb.position.x, rb.position.y - snap);

                break; // stop after first successful hit
            }
        }

        return hitAny;
    }

    public void BeginDash(
    float? overrideImpulse = null,
    float? overrideSpeed = null,     // if you decide to support Dash2, etc.
    float? overrideDuration = null) // if you decide Dash2 needs different length
    {
        // Only the cooldown is checked, so a dash can restart while one is in progress once the
        // cooldown has run out.
        if (dashCDTimer > 0f) return;
        if (Sound.Instance)
        {
            Sound.Play("DASH_SOUND", 0.3f, 1.0f);
        }

        isDashing = true;
        dashTimer = overrideDuration ?? dashDuration;

        // Direction from visualRoot or transform, same convention as your Move
        float dir = Mathf.Sign(visualRoot != null ? visualRoot.localScale.x : transform.localScale.x);

        // Optionally kill existing horizontal velocity so the dash feels crisp
        rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);

        // Impulse to start the dash (can be overridden by Dash 2 etc.)
        float impulse = overrideImpulse ?? dashImpulse;
        rb.AddForce(new Vector2(dir * impulse, 0f), ForceMode2D.Impulse);

        dashCDTimer = dashCooldown;
    }

    private void TryDashForward()
    {
        float dir = Mathf.Sign(transform.localScale.x); // or use your "facingDir"
        rb.linearVelocity = new Vector2(0f, rb.linearVelocity.y);
        rb.AddForce(new Vector2(dir * dashImpulse, 0f), ForceMode2D.Impulse);
    }

    // Optional: handle device control scheme changes in UI, logging, etc.
    void OnControlsChanged(PlayerInput pi)
    {
    }
    void OnValidate()
    {
        // Keeps the ray at least 0.02 long so the 0.01 snap margin stays inside it.
        groundCheckDistance = Mathf.Max(0.02f, groundCheckDistance);
    }

    protected override void DoRespawn()
    {
        // Stops a second death during the respawn delay from costing another life.
        if (isRespawning) return;


        lives--;
        // Lives reach zero here, so with lives 3 the third death deactivates the player instead of
        // respawning.
        if (lives <= 0)
        {
            Debug.Log("Player out of lives!");
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(SimpleRespawnCoroutine());
    }

    private IEnumerator SimpleRespawnCoroutine()
    {
        isRespawning = true;

        var pi = GetComponent<PlayerInput>();
        if (pi) pi.currentActionMap.Disable();

        foreach (var r in GetComponentsInChildren<SpriteRenderer>())
            r.enabled = false;

        // Only trigger colliders are toggled; solid colliders stay on while hidden.
        foreach (var c in GetComponentsInChildren<Collider2D>())
            if (c.isTrigger) c.enabled = false;

        rb.linearVelocity = Vector2.zero;

        yield return new WaitForSeconds(respawnDelay);

        Vector3 p = respawnPoint ? respawnPoint.position : transform.position;
        // Keeps the current Z so the player does not move out of the camera's draw depth.
        p.z = transform.position.z;               // << keep Z
        transform.position = p;

        CurrentHealth = MaxHealth;
        IsDead = false;

        foreach (var r in GetComponentsInChildren<SpriteRenderer>())
            r.enabled = true;

        foreach (var c in GetComponentsInChildren<Collider2D>())
            if (c.isTrigger) c.enabled = true;

        if (pi) pi.currentActionMap.Enable();
        isRespawning = false;
    }
}

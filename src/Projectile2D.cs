/*
 * Destroys a projectile after lifetime seconds or at its first qualifying contact. Trigger and
 * collision contacts take the same path: ShouldProcess filters the other collider, any Entity on
 * it takes damage, the impact effect spawns, and the projectile is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class Projectile2D : MonoBehaviour
{
    [Header("Stats")]
    public int damage = 1;
    public float lifetime = 3f;
    [Tooltip("Layers this projectile can hit (ground, player)")]
    public LayerMask hitMask;

    [Header("FX")]
    public GameObject impactVfxPrefab;
    [HideInInspector] public GameObject owner;

    private Rigidbody2D rb;
    private Collider2D col;
    private float lifeTimer;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
    }

    void OnEnable()
    {
        // Resetting here gives a re-enabled projectile its full lifetime again.
        lifeTimer = lifetime;
    }

    void Update()
    {
        // keep lifetime safety
        lifeTimer -= Time.deltaTime;
        if (lifeTimer <= 0f)
            Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Ignore owner or special cases
        if (!ShouldProcess(other)) return;

        // === Try damaging entity ===
        ApplyDamageIfPossible(other.gameObject);

        // === Spawn FX ===
        SpawnImpactFX();

        // === Despawn / destroy ===
        Destroy(gameObject);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Collider2D other = collision.collider;
        if (!ShouldProcess(other)) return;

        ApplyDamageIfPossible(other.gameObject);
        SpawnImpactFX();
        Destroy(gameObject);
    }

    private bool ShouldProcess(Collider2D other)
    {
        // valid?
        if (other == null) return false;

        // Trigger colliders on the other object are skipped, so only solid colliders end the
        // projectile.
        if (other.isTrigger) return false; // ignore triggers (like sensors)

        // ignore own collider or components on owner
        if (owner != null)
        {
            // Skips the owner and its children so a shooter cannot hit itself; with no owner set,
            // nothing is skipped here.
            if (other.gameObject == owner || other.transform.IsChildOf(owner.transform))
                return false;
        }

        // respect layer mask
        int layerBit = 1 << other.gameObject.layer;
        // Example: an object on layer 8 gives bit 256; if hitMask lacks that bit, the contact is
        // ignored and the projectile survives.
        if ((hitMask.value & layerBit) == 0)
            return false;

        return true;
    }

    private void ApplyDamageIfPossible(GameObject target)
    {
        if (target.TryGetComponent<Entity>(out var entity))
        {
            entity.ReceiveHit(damage, Vector2.zero, owner);
            return;
        }
    }

    void SpawnImpactFX()
    {
        if (!impactVfxPrefab) return;
        Instantiate(impactVfxPrefab, transform.position, Quaternion.identity);
    }
}

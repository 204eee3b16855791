using UnityEngine;

/// <summary>
/// Base of everything that has health and can be hit; subclasses decide what dying does.
/// </summary>
public abstract class Entity : MonoBehaviour
{
    public enum Team
    {
        Red,
        Blue
    }

    public float StartingHealth = 100f;
    public float CurrentHealth;
    public bool IsDead;
    public bool IsGod;
    // Set from outside (input or AI) while the entity guards.
    public bool isBlocking;

    protected Rigidbody2D rb;

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        CurrentHealth = StartingHealth;
    }

    public void ReceiveHit(int damage, Vector2 knockback, GameObject source)
    {
        if (IsDead || IsGod)
            return;

        CurrentHealth -= damage;
        rb.AddForce(knockback, ForceMode2D.Impulse);
        if (CurrentHealth <= 0)
        {
            IsDead = true;
            DoRespawn();
        }
    }

    protected abstract void DoRespawn();
}

/*
 * Runs one of three timed powers, chosen by MaskPower, on a given entity and then blocks reuse for
 * Cooldown seconds. UseMaskPower starts the power's coroutine and the cooldown coroutine side by
 * side, so the lock begins when the power is activated, not when it ends.
 */
using System.Collections;
using UnityEngine;

public class PowerMask : MonoBehaviour
{
    public enum MaskType
    {
        Beam,
        Godmode,
        Heal
    }
    public float Cooldown = 10;

    public float HealAmount = 40;
    public MaskType MaskPower;
    private bool _isOnCooldown;
    [HideInInspector] public Sprite CurrentMaskIcon;

    [HideInInspector] public ParticleSystem HealEffect;
    [HideInInspector] public ParticleSystem GodEffect;
    
    public void UseMaskPower(Entity playerEntity)
    {
        // Presses during the cooldown are dropped, not queued.
        if (_isOnCooldown)
            return;

        switch (MaskPower)
        {
            case MaskType.Beam:
                StartCoroutine(BeamPower(playerEntity));
                break;
            case MaskType.Godmode:
                StartCoroutine(Godmode(2.0f, playerEntity));
                if (Sound.Instance)
                {
                    Sound.Play("Invincibility", 0.3f, 1.0f);
                }
                break;
            case MaskType.Heal:
                StartCoroutine(Heal(HealAmount, playerEntity));
                if (Sound.Instance)
                {
                    Sound.Play("Heal", 0.3f, 1.0f);
                }
                break;  
        
        }

        StartCoroutine(MaskCooldown());
    }

    IEnumerator BeamPower(Entity playerEntity)
    {
        yield return new WaitForSeconds(2.0f);
    }

    IEnumerator Heal(float healAmount, Entity playerEntity)
    {
        print("Healing ..");
        float healRemaining = 0;
        float healTickSpeed = 0.2f;
        HealEffect.Play();
        // With HealAmount 40 and health at 50, four ticks of 10 raise it to 90 across four
        // 0.2-second waits; the loop also stops once health is 100 or more.
        while (healRemaining < healAmount && playerEntity.CurrentHealth < 100)
        {
            healRemaining += 10;
            playerEntity.CurrentHealth += 10;
            yield return new WaitForSeconds(healTickSpeed);
        }
    }

    IEnumerator Godmode(float duration, Entity playerEntity)
    {
        GodEffect.Play();
        // IsGod stays set for a fixed three seconds before being cleared.
        playerEntity.IsGod = true;
        yield return new WaitForSeconds(3);
        playerEntity.IsGod = false;
    }

    IEnumerator MaskCooldown()
    {
        _isOnCooldown = true;
        yield return new WaitForSeconds(Cooldown);
        _isOnCooldown = false; 
    }
}

/*
 * Plays the hurt, heal or death clip arrays through Sounds.Play as a Destructible's hit points
 * change or it dies.
 */
using UnityEngine;

public class DestructibleModifierSounds : DestructibleModifier
{
    public AudioClip[] hurtSounds;
    public AudioClip[] healSounds;
    public AudioClip[] deathSounds;
    
    public override void HitPointsChanged(float amount, Destructor source, bool willDie)
    {
        // A lethal hit skips the hurt sound, which leaves only the death sound played from Died.
        if (amount < 0 && !willDie)
        {
            Sounds.Play(hurtSounds);
        }
        else if (amount > 0)
        {
            Sounds.Play(healSounds);
        }
    }

    public override void Died(Destructor source)
    {
        Sounds.Play(deathSounds);
    }
}

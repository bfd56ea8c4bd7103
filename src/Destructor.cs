/*
 * Deals damage to a Destructible and passes itself as the source, so modifiers can read its
 * faction. The one-argument overload uses damageAmount.
 */
using UnityEngine;

public class Destructor : MonoBehaviour
{
    public float damageAmount = 1;
    public Faction faction;
    
    public virtual void DoDamage(Destructible destructible)
    {
        DoDamage(destructible, damageAmount);
    }

    public virtual void DoDamage(Destructible destructible, float amount)
    {
        destructible.TakeDamage(amount, this);
    }
}

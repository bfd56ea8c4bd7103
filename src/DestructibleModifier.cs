/*
 * Base class for components that hook into a Destructible's damage, healing and death steps. Each
 * hook passes its input through unchanged, and subclasses override the hooks they need.
 */
using UnityEngine;

[RequireComponent(typeof(Destructible))]
public class DestructibleModifier : MonoBehaviour
{
    protected Destructible destructible;
    protected bool readyToDie;

    public virtual void Awake()
    {
        destructible = GetComponent<Destructible>();
    }
    
    public virtual float ModifyHitPointsChange(float amount, Destructor source)
    {
        return amount;
    }

    public virtual void HitPointsChanged(float amount, Destructor source, bool willDie)
    { }

    public virtual bool ModifyShouldDie(bool shouldDie, Destructor source)
    {
        // Latches to true the first time a death check arrives with true; nothing here resets it.
        readyToDie |= shouldDie;
        return shouldDie;
    }

    public virtual void Died(Destructor source)
    { }
}

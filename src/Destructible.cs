/*
 * Holds hit points for an object and routes every change through the DestructibleModifier
 * components on it and its children. A change first passes through each modifier's
 * ModifyHitPointsChange in list order, and each modifier sees the previous one's result. The final
 * amount is applied and capped at the maximum, the modifiers are told about it, and reaching zero
 * or below calls Die. Die lets the modifiers veto the death, then marks the object as dying,
 * notifies them and can destroy the game object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Destructible : MonoBehaviour
{
    [Tooltip("If the descructible should destory the gameobject on death")]
    [SerializeField]
    protected bool destroySelf;
    
    [Tooltip("The maximum hit points we can have, also how many we start with.")]
    [SerializeField]
    protected float maximumHitPoints = 100;

    protected List<DestructibleModifier> destructibleModifiers;

    public virtual float HitPoints { get; protected set; }
    public virtual bool IsDying { get; protected set; }
    public virtual bool IsInvulnerable { get; set; }
    
    public virtual void Awake()
    {
        // The modifiers are gathered once, in Awake, so modifiers added later never take part.
        destructibleModifiers = new List<DestructibleModifier>(GetComponentsInChildren<DestructibleModifier>());
    }
    
    public virtual void Start ()
    {
        HitPoints = maximumHitPoints;
    }

    public virtual void TakeDamage(float amount, Destructor source = null)
    {
        ModifyHitPoints(-amount, source);
    }

    public virtual void RecoverHitPoints(float amount, Destructor source = null)
    {
        ModifyHitPoints(amount, source);
    }

    public virtual void ModifyHitPoints(float amount, Destructor source = null)
    {
        // Only losses are blocked; healing still goes through while the object is invulnerable.
        if(IsInvulnerable && amount < 0)
        {
            return;
        }
        
        foreach(DestructibleModifier desMod in destructibleModifiers)
        {
            amount = desMod.ModifyHitPointsChange(amount, source);
        }

        if(amount == 0)
        {
            // Nothing to do.
            return;
        }

        HitPoints += amount;
        // Only the upper end is capped. With a maximum of 100, healing 20 from 95 gives 100, while
        // 30 damage at 10 hit points gives -20.
        HitPoints = Mathf.Min(HitPoints, maximumHitPoints);

        // We need to check here once only sice dying is final.
        bool willDie = HitPoints <= 0;

        foreach(DestructibleModifier desMod in destructibleModifiers)
        {
            desMod.HitPointsChanged(amount, source, willDie);
        }
        
        if(willDie)
        {
            Die(source);
        }
    }

    public virtual void Die(Destructor source = null)
    {
        // Once the object is dying, further calls return here, so the modifiers are not told of a
        // second death.
        if(IsDying)
        {
            return;
        }

        bool shouldDie = true;

        foreach (DestructibleModifier desMod in destructibleModifiers)
        {
            // Each modifier receives the answer from the one before it, so a false from one
            // modifier can still be turned back to true by a later one.
            shouldDie = desMod.ModifyShouldDie(shouldDie, source);
        }
        
        if(shouldDie)
        {
            IsDying = true;

            foreach (DestructibleModifier desMod in destructibleModifiers)
            {
                desMod.Died(source);
            }

            if (destroySelf)
            {
                Destroy(gameObject);
            }
        }
    }
}

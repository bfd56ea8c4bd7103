/*
 * Blocks damage and death caused by a Destructor of the same faction as this object. Damage goes
 * through when there is no source, when either faction is 0, or when the two factions differ.
 */
using UnityEngine;

public class DestructibleModifierFaction : DestructibleModifier
{
    public Faction faction;

    public bool CanTakeDamageFrom(Destructor source)
    {
        if (source == null || source.faction == 0 || faction == 0 || source.faction != faction)
        {
            return true;
        }

        return false;
    }

    public override float ModifyHitPointsChange(float amount, Destructor source)
    {
        // Only losses are checked, so healing from any faction still goes through.
        if(amount < 0 && !CanTakeDamageFrom(source))
        {
            // We can't take damage from this faction.
            return 0;
        }

        return amount;
    }

    public override bool ModifyShouldDie(bool shouldDie, Destructor source)
    {
        // Unlike the damage check, this veto ignores shouldDie, so a same-faction source always
        // gets false.
        if(!CanTakeDamageFrom(source))
        {
            return false;
        }

        return shouldDie;
    }
}

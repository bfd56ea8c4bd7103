/*
 * Drives an Animator from a Destructible's events and holds back death until MarkReadyForDestroy
 * is called. The hurt and healed triggers fire based on the incoming amount, before any later
 * modifier changes it. The death check sets the dead bool but returns false until the flag is set.
 * After that, Update calls Die every frame, and the call now goes through.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DestructibleModifierAnimator : DestructibleModifier
{
    public bool setsHurtTrigger = true;
    public bool setsHealedTrigger = true;
    public bool setsDeadBool = true;

    protected bool playedDeathAnimation;
    protected bool shouldBeDestroyed;
    protected Animator animator;

    public override void Awake()
    {
        base.Awake();

        animator = GetComponent<Animator>();
    }

    public void MarkReadyForDestroy()
    {
        // Public so it can be called from outside this class; once the flag is set, Update retries
        // Die every frame.
        shouldBeDestroyed = true;
    }

    public void Update()
    {
        if(shouldBeDestroyed)
        {
            destructible.Die();
        }
    }

    public override float ModifyHitPointsChange(float amount, Destructor source)
    {
        if(amount < 0 && setsHurtTrigger)
        {
            animator.SetTrigger("hurt");
        }
        else if(amount > 0 && setsHealedTrigger)
        {
            animator.SetTrigger("healed");
        }

        return base.ModifyHitPointsChange(amount, source);
    }

    public override bool ModifyShouldDie(bool shouldDie, Destructor source)
    {
        if(shouldDie && !playedDeathAnimation && setsDeadBool)
        {
            animator.SetBool("dead", true);
        }

        // The base call comes first so that readyToDie is still updated while death is being held
        // back.
        return base.ModifyShouldDie(shouldDie, source) && shouldBeDestroyed;
    }
}

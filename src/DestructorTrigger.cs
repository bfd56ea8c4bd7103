/*
 * Wraps the Destructor on the same object, so subclasses decide when Trigger deals its default
 * damage to a target.
 */
using UnityEngine;

[RequireComponent(typeof(Destructor))]
public class DestructorTrigger : MonoBehaviour
{
    protected Destructor destructor;

    public virtual void Awake()
    {
        destructor = GetComponent<Destructor>();
    }

    public virtual void Trigger(Destructible target)
    {
        destructor.DoDamage(target);
    }
}

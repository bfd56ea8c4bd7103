/*
 * Deals damage when a 2D collision or trigger contact begins with a collider whose own game object
 * carries a Destructible.
 */
using UnityEngine;

public class DestructorTriggerCollision : DestructorTrigger
{
    public void OnCollisionEnter2D(Collision2D collision)
    {
        DoCollision(collision.collider);
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        DoCollision(coll);
    }

    protected virtual void DoCollision(Collider2D coll)
    {
        // GetComponent searches only the collider's own game object, so a Destructible placed on a
        // parent is not found.
        Destructible destructible = coll.GetComponent<Destructible>();
        if(destructible != null)
        {
            Trigger(destructible);
        }
    }
}

/*
 * Wins the current level when a collider with a KnightController enters this trigger.
 */
using UnityEngine;

public class WinArea : MonoBehaviour
{
    public void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.GetComponent<KnightController>() != null)
        {
            World.Instance.CurrentLevel.Win();
        }
    }
}

/*
 * Exposes the rune's main SpriteRenderer, set in the inspector, through a read-only property.
 */
using UnityEngine;

public class Rune : MonoBehaviour
{
    public SpriteRenderer MainSpriteRenderer { get { return mainSpriteRenderer; } }

    [Tooltip("The main sprite renderer for the rune.")]
    [SerializeField]
    protected SpriteRenderer mainSpriteRenderer;
}

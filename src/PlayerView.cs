/*
 * Presents the player: the held rune sprite, pickup and drop sounds, and an end-of-level emote.
 * HasWon and HasRune act only when their value changes. Winning shows "..." at once, then after
 * wonLevelEmotePause speaks a uniformly random wonLevel emote.
 */
using UnityEngine;

public class PlayerView : CharacterView
{
	[System.Serializable]
	public struct Emote
	{
		public string text;
		public AudioClip audio;
	}

	[System.Serializable]
	public struct EmoteList
	{
		public Emote[] wonLevel;
	}

	[Tooltip("This is our voice bubble, which we can use to say stuff.")]
	[SerializeField]
	protected VoiceBubbleView voiceBubbleView;
	[Tooltip("The sprite renderer for the object the player carries.")]
	[SerializeField]
	protected SpriteRenderer heldObjectSpriteRenderer;
	[Tooltip("These are the different things he says, both audio and string in the balloon.")]
	[SerializeField]
	protected EmoteList emotes;
	[Tooltip("How long after ... the player will speak on won level")]
	[SerializeField]
	protected float wonLevelEmotePause = 3.0f;
	[Tooltip("The sounds played upon grabbing a rune.")]
	[SerializeField]
	protected AudioClip[] gotRuneSounds;
	[Tooltip("The sounds played upon dropping a rune.")]
	[SerializeField]
	protected AudioClip[] dropRuneSounds;
	
	public EmoteList Emotes { get { return emotes; } }

	protected bool _hasWon = false;
	protected bool _hasRune = false;

	public void SetHeldSprite (Sprite newSprite)
	{
		heldObjectSpriteRenderer.sprite = newSprite;
	}

	public override bool IsFacingRight
	{
		set
		{
			base.IsFacingRight = value;
			voiceBubbleView.TextIsFlipped = transform.localScale.x < 0;
		}
	}

	public virtual bool HasWon
	{
		get { return _hasWon; }
		set
		{
			if (value != _hasWon)
			{
				_hasWon = value;
				PlayEndEmote();
			}
		}
	}

	public bool HasRune
	{
		get { return _hasRune; }
		set
		{
			if (_hasRune != value)
			{
				_hasRune = value;
				// The sound plays only on an actual change, so setting the same value twice stays
				// silent.
				Sounds.Play(_hasRune ? gotRuneSounds : dropRuneSounds, audioSource);
			}
		}
	}

	public void PlayEndEmote ()
	{
		voiceBubbleView.SetText("...");
		Invoke("CompleteEndEmote", wonLevelEmotePause);
	}

	public void CompleteEndEmote ()
	{
		if (emotes.wonLevel.Length == 0)
			return;

		// The choice is uniformly random, with none of the least-played balancing the knight uses.
		int i = Random.Range(0, emotes.wonLevel.Length);
		var selectedEmote = emotes.wonLevel[i];
		voiceBubbleView.SetText(selectedEmote.text);
		Sounds.Play(selectedEmote.audio, audioSource);
	}
}

/*
 * Presents the knight: animator flags, a voice bubble and spoken emotes chosen from configurable
 * lists. Non-forced emotes are throttled by minimumTimeBetweenEmotes. Arrays are played
 * least-used-first, with play counts kept in a static dictionary keyed by emote text, so every
 * KnightView shares them for as long as the app runs. A timed intro sequence advances itself
 * through Invoke until it completes or the knight has won.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightView : CharacterView
{
	public enum IntroEmoteStep
	{
		Unstarted = 0,
		Squire = 1,
		FindWoman = 2,
		LeadMe = 3,
		UseRune = 4,
		Complete = 5
	}

	[System.Serializable]
	public struct Emote
	{
		public string text;
		public AudioClip audio;
	}

	[System.Serializable]
	public struct EmoteList
	{
		public Emote introSquire;
		public Emote introFindWoman;
		public Emote introLeadMe;
		public Emote introUseRune;

		public Emote[] attracted;
		public Emote[] repulsed;
		public Emote[] stopped;
		public Emote[] wonLevel;
		public Emote[] died;
		public Emote[] gotStar;
	}

	[Tooltip("This is our voice bubble, which we can use to say stuff.")]
	[SerializeField]
	protected VoiceBubbleView voiceBubbleView;
	[Tooltip("These are the different things he says, both audio and string in the balloon.")]
	[SerializeField]
	protected EmoteList emotes;
	[Tooltip("How long between intro emotes.")]
	[SerializeField]
	protected float timeBetweenIntroEmotes = 1f;
	[Tooltip("The minimum time between playing other emotes.")]
	[SerializeField]
	protected float minimumTimeBetweenEmotes = 10f;
	[Tooltip("Set this bool in our Animator to set whether or not we've won.")]
	protected string animatorBoolWon = "won";
	[Tooltip("Set this bool in our Animator to set whether or not we're being attracted.")]
	protected string animatorBoolAttracting = "attracting";
	[Tooltip("Set this bool in our Animator to set whether or not we're being repelled.")]
	protected string animatorBoolRepelling = "repelling";
	[Tooltip("Set this bool in our Animator to set whether or not we're being stopped.")]
	protected string animatorBoolStopped = "stopped";

	public EmoteList Emotes { get { return emotes; } }

	protected IntroEmoteStep introEmoteStep = IntroEmoteStep.Unstarted;
	/// <summary>
	/// Keyed by text, so two emotes with identical text share one count.
	/// </summary>
	protected static Dictionary<string, int> emotePlayCounts;
	/// <summary>
	/// Starts at 0, so non-forced emotes are dropped until Time.time first reaches
	/// minimumTimeBetweenEmotes.
	/// </summary>
	protected float lastTimePlayedEmote;

	protected bool _hasWon = false;

	public override bool IsFacingRight
	{
		set
		{
			base.IsFacingRight = value;
			voiceBubbleView.TextIsFlipped = transform.localScale.x < 0;
		}
	}

	public override bool IsDead
	{
		set
		{
			// Plays the death emote on any change of state, forced past the throttle.
			if (IsDead != value)
			{
				PlayEmote(emotes.died, true);
			}
			base.IsDead = value;
		}
	}

	public virtual bool IsAttracting { set { animator.SetBool(animatorBoolAttracting, value); } }

	public virtual bool IsRepelling { set { animator.SetBool(animatorBoolRepelling, value); } }

	public virtual bool IsStopped { set { animator.SetBool(animatorBoolStopped, value); } }

	public virtual bool HasWon
	{
		get { return _hasWon; }
		set
		{
			if (value != _hasWon)
			{
				_hasWon = value;
				PlayEmote(emotes.wonLevel, true);
			}
			animator.SetBool(animatorBoolWon, value);
		}
	}

	public override void Awake ()
	{
		base.Awake();
		if (emotePlayCounts == null)
		{
			emotePlayCounts = new Dictionary<string, int>();
		}
	}

	public void PickUpStar ()
	{
		PlayEmote(emotes.gotStar, true);
	}

	public void PlayIntroEmotes ()
	{
		introEmoteStep = IntroEmoteStep.Unstarted;
		GoToNextIntroEmote();
	}

	public void PlayEmote (Emote emote, bool force)
	{
		// For example, with a 10 second minimum, a non-forced emote 4 seconds after the last one
		// is dropped silently.
		if (!force && Time.time - lastTimePlayedEmote < minimumTimeBetweenEmotes)
			return;

		voiceBubbleView.SetText(emote.text);
		Sounds.Play(emote.audio, audioSource);
		emotePlayCounts[emote.text] = GetEmotePlayCount(emote) + 1;
		lastTimePlayedEmote = Time.time;
	}

	public void PlayEmote (Emote emote)
	{
		PlayEmote(emote, false);
	}

	public void PlayEmote (Emote[] emotes)
	{
		PlayEmote(emotes, false);
	}

	public void PlayEmote (Emote[] emotes, bool force)
	{
		if (!force && Time.time - lastTimePlayedEmote < minimumTimeBetweenEmotes)
			return;

		if (emotes.Length == 0)
			return;

		// A single entry skips the count comparison and plays directly.
		if (emotes.Length <= 1)
		{
			PlayEmote(emotes[0], force);
			return;
		}

		// For counts [2,1,1], minCount becomes 1 and one of the last two is picked at random. Each
		// play raises that count, so repeats are spread across the list.
		int minCount = GetEmotePlayCount(emotes[0]);
		foreach (var e in emotes)
		{
			int count = GetEmotePlayCount(e);
			if (count < minCount)
			{
				minCount = count;
			}
		}
		var options = new List<Emote>();
		foreach (var e in emotes)
		{
			if (GetEmotePlayCount(e) == minCount)
			{
				options.Add(e);
			}
		}
		PlayEmote(options[Random.Range(0, options.Count)], force);
	}

	protected int GetEmotePlayCount (Emote emote)
	{
		if (!emotePlayCounts.ContainsKey(emote.text))
			return 0;

		return emotePlayCounts[emote.text];
	}

	protected void GoToNextIntroEmote ()
	{
		if (introEmoteStep >= IntroEmoteStep.Complete)
			return;

		if (HasWon)
		{
			introEmoteStep = IntroEmoteStep.Complete;
			return;
		}

		// Unstarted advances to Squire, which has no switch case and so keeps the introSquire
		// default. The following steps pick FindWoman, LeadMe and UseRune. Reaching Complete stops
		// before anything plays.
		introEmoteStep = introEmoteStep + 1;
		if (introEmoteStep >= IntroEmoteStep.Complete)
			return;

		Emote emote = emotes.introSquire;
		switch (introEmoteStep)
		{
		case IntroEmoteStep.FindWoman:
			emote = emotes.introFindWoman;
			break;
		case IntroEmoteStep.LeadMe:
			emote = emotes.introLeadMe;
			break;
		case IntroEmoteStep.UseRune:
			emote = emotes.introUseRune;
			break;
		}
		PlayEmote(emote, true);
		// Each step reschedules the next one. Winning mid-sequence ends it at the next call.
		Invoke("GoToNextIntroEmote", timeBetweenIntroEmotes);
	}
}

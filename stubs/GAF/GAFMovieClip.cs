// Stand-in for GAF's movie clips (GAF.Core): no art here, so sequences are named on first use and each round of a
// sequence lasts a fixed nominal length of game time, then raises on_stop_play; a looping one plays on (the scripts
// count rounds of a Loop sequence, e.g. Screen43's "rodeo_loop"), any other stops.
using System;
using System.Collections.Generic;
using GAFInternal.Core;
using UnityEngine;

namespace GAF.Core
{
	public class GAFMovieClip : MonoBehaviour, IGAFMovieClip
	{
		/// <summary>
		/// Every sequence lasts one second here whatever its frames. GAF plays the clip's own frame
		/// count.
		/// </summary>
		public const float NominalSequenceLength = 1f;

		private readonly List<string> mNames = new List<string> { "Default" };
		private uint mIndex;
		private float mTime;

		public event Action<IGAFMovieClip> on_stop_play;
		public event Action<IGAFMovieClip> on_start_play;
		public event Action<IGAFMovieClip> on_sequence_change;

		public GAFAnimationPlayerSettings settings { get; } = new GAFAnimationPlayerSettings();
		public GAFSequenceData currentSequence { get; private set; } = new GAFSequenceData("Default", 1);
		public uint currentFrameNumber { get; private set; } = 1;
		public bool isPlaying { get; private set; }

		public uint getCurrentSequenceIndex() { return mIndex; }
		public string sequenceIndexToName(uint index) { return mNames[(int)index]; }

		// Goes to the start of the named sequence; play (the default) starts it, false holds its first frame (the scripts pass false to hold a pose).
		public void setSequence(string name, bool play = true)
		{
			int index = mNames.IndexOf(name);
			if (index < 0) { index = mNames.Count; mNames.Add(name); }
			mIndex = (uint)index;
			currentSequence = new GAFSequenceData(name, 1);
			currentFrameNumber = 1;
			mTime = 0f;
			on_sequence_change?.Invoke(this);
			if (play) this.play(); else stop();
		}

		public void play()
		{
			if (mTime >= NominalSequenceLength) mTime = 0f;
			isPlaying = true;
			on_start_play?.Invoke(this);
		}

		public void stop() { isPlaying = false; }

		private void Update()
		{
			if (!isPlaying) return;
			mTime += Time.deltaTime;
			if (mTime >= NominalSequenceLength - 1e-5f) // frame times summed in float may fall just short
			{
				bool loop = settings.wrapMode == GAFWrapMode.Loop;
				mTime = loop ? mTime % NominalSequenceLength : NominalSequenceLength;
				currentFrameNumber = currentSequence.startFrame + (uint)(NominalSequenceLength * settings.targetFPS) - 1;
				isPlaying = loop;
				on_stop_play?.Invoke(this);
				return;
			}
			currentFrameNumber = currentSequence.startFrame + (uint)(mTime * settings.targetFPS);
		}
	}

	public class GAFBakedMovieClip : GAFMovieClip { }
}

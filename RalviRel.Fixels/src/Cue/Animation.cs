using System;
using System.Linq;

namespace RalviRel.Fixels.Cue
{
	// Sequences call partial cues for a given frame.
	public class Animation
	{
		CueEvent[] events;
		int currentFrame = 0;
		float currentTime = 0.0f;
		bool isPaused = false;
		AnimationPlaybackMode playbackMode = AnimationPlaybackMode.Forward;

		public float FrameDuration { get; set; }
		public AnimationPlaybackMode PlaybackMode { get { return playbackMode; } }

		public AnimationLoopMode LoopMode { get; set; }
		public bool IsPaused { get { return isPaused; } }
		public string Name { get; private set; }

		public event EventHandler AnimationFinished;

		/// <summary>
		/// An empty event list would make Update index outside the array.
		/// </summary>
		public Animation( string name, params CueEvent[] events )
		{
			Name = name;
			FrameDuration = 1.0f;
			// The array is copied so later changes by the caller do not alter the sequence.
			this.events = (CueEvent[]) events.Clone();
		}

		public void Reverse()
		{
			if ( playbackMode == AnimationPlaybackMode.Forward )
				playbackMode = AnimationPlaybackMode.Backward;
			else
				playbackMode = AnimationPlaybackMode.Forward;
		}

		public void Pause()
		{
			isPaused = true;
		}

		public void Play()
		{
			isPaused = false;
		}

		// Update the time.
		public void Update( float elapsed )
		{
			if ( !isPaused )
			{
				if ( playbackMode == AnimationPlaybackMode.Forward )
				{
					// Update current timer.
					currentTime = currentTime + elapsed;
					// Check to see if we should skip ahead a frame.
					if ( currentTime >= FrameDuration )
					{
						// Add one to current frame.
						currentFrame++;
						if ( currentFrame >= events.Length )
						{
							// Go back to the start or stop playing.
							LastFrame();
						}
						else
						{
							currentTime = 0.0f;
						}
					}
				}
				else
				{
					currentTime = currentTime - elapsed;
					if ( currentTime <= 0.0f )
					{
						// Subtract one from current frame.
						currentFrame--;
						if ( currentFrame <= -1 )
						{
							// Go back to the start or stop playing.
							LastFrame();
						}
						else
						{
							currentTime = FrameDuration;
						}
					}
				}
				// Apply.
				if ( !isPaused )
				{
					// Going backward, time counts down from FrameDuration, so mu runs from 1 to 0.
					events[ currentFrame ].Apply( currentTime / FrameDuration );
				}
			}
		}

		/// <summary>
		/// Loop restarts at the start of frame 0 going forward, or at the end of the last frame
		/// going backward; Rock flips the direction, so the animation plays back the way it came
		/// instead of stopping.
		/// </summary>
		void LastFrame()
		{
			if ( LoopMode == AnimationLoopMode.Rock )
			{
				if ( playbackMode == AnimationPlaybackMode.Forward )
				{
					currentFrame = events.Length - 1;
				}
				else
				{
					currentFrame = 0;
				}
				Reverse();
			}
			// Both modes start again from the end that the current direction runs from.
			if ( playbackMode == AnimationPlaybackMode.Forward )
			{
				currentFrame = 0;
				currentTime = 0.0f;
			}
			else
			{
				currentFrame = events.Length - 1;
				currentTime = FrameDuration;
			}
			// Raised each time the end is reached, in both loop modes.
			if ( AnimationFinished != null )
				AnimationFinished( this, EventArgs.Empty );
		}
	}
}

/*
 * Measures a span against Unity's Time.time. isEnd becomes true once the duration has passed since
 * Start, and it is false while stopped or before the first Start.
 */
using UnityEngine;

namespace UT_Core
{
	// A span of game time.
	public class FiniteTime
	{
		private float mStart;
		private float mDuration;

		public bool isRunning { get; private set; }
		public bool isEnd { get { return isRunning && Time.time - mStart >= mDuration; } }

		public void Start(float duration)
		{
			mStart = Time.time;
			mDuration = duration;
			isRunning = true;
		}

		public void Stop()
		{
			isRunning = false;
		}
	}
}

// Stands in for the studio framework's animation chains, sequences and easings.
using UnityEngine;

namespace PPTech
{
	public class AnimationChain : MonoBehaviour
	{
		// Seconds of game time the chain plays.
		public float duration;
	}

	public class AnimationSequence
	{
		private float _end;

		public static AnimationSequence Acquire()
		{
			return new AnimationSequence();
		}

		public void Play(AnimationChain chain)
		{
			_end = Time.time + chain.duration;
		}

		public bool CheckFinished()
		{
			return Time.time >= _end;
		}
	}

	public static class Easings
	{
		public static float easeOutQuad(float start, float end, float value)
		{
			end -= start;
			return -end * value * (value - 2f) + start;
		}
	}
}

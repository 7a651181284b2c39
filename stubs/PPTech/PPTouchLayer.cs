// Stands in for the studio framework's touch layer and touch areas.
using System.Collections.Generic;
using UnityEngine;

public enum PPTouchState
{
	Began,
	Moved,
	Ended
}

public class PPTouch
{
	public PPTouchState State;
}

public class PPTouchLayer : MonoBehaviour
{
	public class TouchesCollection
	{
		internal readonly List<PPTouch> list = new List<PPTouch>();

		public int Count
		{
			get { return list.Count; }
		}

		public PPTouch this[int index]
		{
			get { return list[index]; }
		}
	}

	public TouchesCollection Touches { get; } = new TouchesCollection();

	// Stand-in only: a touch seen in Touches during the next frame, cleared when that frame ends.
	public void Feed(PPTouchState state)
	{
		if (Touches.Count == 0)
		{
			Host.FrameEnded += ClearTouches;
		}
		Touches.list.Add(new PPTouch { State = state });
	}

	private void ClearTouches()
	{
		Host.FrameEnded -= ClearTouches;
		Touches.list.Clear();
	}
}

namespace PPTech
{
	public class TouchLayerArea : MonoBehaviour
	{
		public Rect TouchArea;
	}
}

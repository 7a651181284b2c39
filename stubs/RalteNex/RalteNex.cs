// Stands in for the RalteNex utility library.
using System;
using System.Collections.Generic;

namespace RalteNex
{
	[Serializable]
	public struct IntVector2
	{
		public int x;
		public int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[Serializable]
	public struct IntSegment
	{
		public int start;
		public int length;

		public IntSegment(int start, int length)
		{
			this.start = start;
			this.length = length;
		}

		public int end => start + length;
	}

	// Editor drop-down of strings; subclasses fill the choices.
	public class StringSelectAttribute : Attribute
	{
		public virtual void FillItems(List<string> items)
		{
		}
	}
}

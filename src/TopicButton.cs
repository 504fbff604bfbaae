using System;

namespace CalcMeasures
{
	/// <summary>
	/// ImageButton of a topic (category) - iNum holds the topic id
	/// </summary>
	public class TopicButton : ZENNODOR_ImageButton.ImageButton
	{
		public int iNum = 0;
	}
}

/*
 * Defines a stat bounded by Max = statBase + statGrowth*level, with the write-only Value clamping
 * to 0..Max. Adjust(int) adds points, while Adjust(float) adds a fraction of Max. For example,
 * PercentChange(8) on Max 120 from current 50 gives (int)59.6 = 59.
 */
using System;
using UnityEngine;

namespace ZalneLia.Character
{
	public enum StatTypes
	{
		Stamina,
		Happyness
	}

	[Serializable]
	public class Stats
	{
		public StatTypes stat;
		public int level;
		public int statBase = 100;
		public int statGrowth = 2;
		public int current = 100;

		public int Max
		{
			get { return statBase + statGrowth * level; }
		}

		public void Adjust(int amount)
		{
			Value = current + amount;
		}

		public void Adjust(float amount)
		{
			Value = (int)(current + Max * amount);
		}

		public void PercentChange(int amount)
		{ Adjust(amount/100f); }

		public int Value
		{
			set
			{
				if (value > Max)
				{ current = Max; }
				else if (value < 0)
				{ current = 0; }
				else
				{ current = value; }
			}
		}

		public int decay = 1;
		public void Decay()
		{
			Adjust(-decay); 
		}
	}
}

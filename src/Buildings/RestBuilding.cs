/*
 * Restores one chosen stat of workers standing inside this building each tick, and sends a worker
 * away once that stat is full. Workers assigned here but still walking gain nothing.
 */
using ZalneLia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZalneLia;
using ZalneLia.Timing;
using ZalneLia.AStar;
using ZalneLia.SerialEssence;
using ZalneLia.Crafting;

namespace ZalneLia.Buildings
{
  public class RestBuilding : BuildingEntity
  {
		public StatTypes regenStat;
		public int regen = 8;

  	internal override void OnTick(TickEventArgs e)
		{
			for (int i = 0; i < workers.Length; i++)
			{
				Actor actor = workers[i];
				if (actor != null && actor.insideBuilding == this)
				{
					// regen is a percent of the stat's Max; for example, 8 on a Max of 100 adds 8
					// per tick. LeaveJob frees the slot when current reaches Max.
					foreach (var stat in new[] {actor.happyness, actor.stamina})
					{
						if (stat.stat == regenStat)
						{
							stat.PercentChange(regen);
							if (stat.current == stat.Max)
							{ actor.LeaveJob(); }
						}
					}
				}
			}
		}
  }
}

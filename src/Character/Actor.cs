/*
 * Models a worker character. Each game tick while enabled it decays stamina and happyness and
 * subtracts its wage from Finance.Cash. It then either heads for a rest building when a stat falls
 * below `regenMargin` of its maximum, or takes a vacant crafting job when idle. Its fields are
 * saved to and restored from an aspect dictionary, with the job building resolved by Guid.
 */
using System;
using System.Collections.Generic;
using ZalneLia.Buildings;
using ZalneLia.Crafting;
using UnityEngine;
using UnityEngine.Assertions;
using ZalneLia;
using ZalneLia.Timing;
using ZalneLia.SerialEssence;

namespace ZalneLia.Character
{
	public class Actor : CharacterEntity
	{
		public string givenName = "Jim";
		public ExpTracking experience;
		public Stats stamina;
		public Stats happyness;

		public int processSkill = 1;
		public float wageFactor = 1f;
		/// <summary>
		/// Level is divided by 5 in integer math before scaling. Example: processSkill 1, level 12
		/// and wageFactor 1.5 give 1.5*(1+2) = 4.5, truncated to 4.
		/// </summary>
		public int Wage
		{
			get
			{ return (int)(wageFactor * (processSkill + experience.Level / 5)); }
		}

		public BuildingEntity jobBuilding;

		public float regenMargin = 0.2f;

    /// <summary>
    /// Both stats take the new level, which raises their Max through statGrowth.
    /// </summary>
    public void RecalculateExp(int amount)
    {
      int level = experience.Grow(amount);
      stamina.level = level;
      happyness.level = level;
    }

		/// <summary>
		/// The building drops the worker before the reference is cleared; with no job this does
		/// nothing.
		/// </summary>
		public void LeaveJob()
		{
			if (jobBuilding != null)
			{
				jobBuilding.RemoveWorker(this);
				this.jobBuilding = null;
			}
		}

		/// <summary>
		/// Does not leave the current job itself, so callers run LeaveJob first; a null building
		/// throws.
		/// </summary>
		public void StartJob(BuildingEntity buildingEntity)
		{
			this.jobBuilding = buildingEntity;
			this.jobBuilding.AddWorker(this);
		}

		/// <summary>
		/// Ticks are handled only while the component is enabled.
		/// </summary>
		void OnEnable()
		{
			GameTick.TickEvent += OnTick;
		}
		void OnDisable()
		{
			GameTick.TickEvent -= OnTick;
		}

		void OnTick(TickEventArgs e)
		{
			stamina.Decay();
			happyness.Decay();

			// The wage is charged every tick, whether or not the actor has a job.
			Finance.Cash -= Wage;

			// Skipped while inside or heading to a rest building, so a resting actor is not
			// rerouted each tick. Stamina is checked before happyness; with regenMargin 0.2 and
			// Max 100, a current of 19 triggers.
			if (!(this.insideBuilding is RestBuilding) && !(this.targetBuilding is RestBuilding))
			{
				// resting behaviour
				if (stamina.current < stamina.Max * regenMargin)
				{
					RestBuilding building = BuildingController.BuildingWithStat(StatTypes.Stamina);
					if (building != null)
					{
						// Returning right after assigning the rest building skips the job search
						// on this tick.
						PathToBuilding(building);
						LeaveJob();
						this.StartJob(building);
						return;
					}
				}

				if (happyness.current < happyness.Max * regenMargin)
				{
					RestBuilding building = BuildingController.BuildingWithStat(StatTypes.Happyness);
					if (building != null)
					{
						PathToBuilding(building);
						LeaveJob();
						this.StartJob(building);
						return;
					}
				}
			}

			// starting jobs
			if (jobBuilding == null && targetBuilding == null)
			{
				BuildingEntity building = BuildingController.CraftingBuildingWithVacancy();
				if (building != null)
				{
					LeaveJob();
					this.StartJob(building);
					PathToBuilding(building);
				}
			}
		}

		/// <summary>
		/// Lowers the shared actor count before the object is destroyed.
		/// </summary>
		public void Fire()
		{
			LeaveJob();
			CastController.NumberOfActors--;
			GameObject.Destroy(this.gameObject);
		}

		public override Dictionary<string, string> ToAspectDictionary()
		{
			Dictionary<string, string> dict = base.ToAspectDictionary();

			dict["givenName"] = this.givenName;
			dict["experience"] = experience.exp.ToString();
			dict["stamina"] = Serializer.SerializeObject(this.stamina);
			dict["happyness"] = Serializer.SerializeObject(this.happyness);

			// An empty string marks "no job" and is mapped back to null on load.
			dict["jobBuilding"] = this.jobBuilding == null ? string.Empty : jobBuilding.identifier;

			return dict;
		}

		public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
		{
			base.FromAspectDictionary(aspectDictionary);

			this.givenName = aspectDictionary["givenName"];
			// Only the exp total is restored; baseLevelExp and growthLevelExp keep their current
			// values, while both Stats objects are replaced whole.
			experience.exp = Convert.ToInt32(aspectDictionary["experience"]);
			this.stamina = (Stats)Serializer.DeserializeObject(aspectDictionary["stamina"]);
			this.happyness = (Stats)Serializer.DeserializeObject(aspectDictionary["happyness"]);


			// A non-empty value needs the job building to be present in Serializer.entityCache
			// when this runs.
			this.jobBuilding = (BuildingEntity)(string.IsNullOrEmpty(aspectDictionary["jobBuilding"])
					? null
					: Serializer.entityCache[new Guid(aspectDictionary["jobBuilding"])] );
		}
	}
}

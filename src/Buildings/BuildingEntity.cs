using System;
using System.Collections.Generic;
using ZalneLia.AStar;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Crafting;
using ZalneLia.SerialEssence;
using ZalneLia.Timing;
using ZalneLia.UI;
using UnityEngine;

namespace ZalneLia.Buildings
{
	/// <summary>
	/// Open: being placed, its cost still a pending transaction. Built: standing on the grid.
	/// </summary>
	public enum Placement
	{
		Open,
		Built
	}

	public class BuildingEntity : Entity, ISelectable
	{
		/// <summary>
		/// One slot per worker; crafting buildings have one per process.
		/// </summary>
		public Actor[] workers = new Actor[1];
		public Placement placement = Placement.Built;
		public BuildingNode node = new BuildingNode();
		/// <summary>
		/// Entrances relative to the node: the inner one inside the footprint, the outer one the
		/// cell just outside it, where paths start and end.
		/// </summary>
		public Vector2Int innerEntrance = Vector2Int.zero;
		public Vector2Int outerEntrance = new Vector2Int(0, -1);
		[HideInInspector] public int cost;

		public Vector2Int WorldInnerEntrance
		{
			get { return node.position + innerEntrance; }
		}

		public Vector2Int WorldOuterEntrance
		{
			get { return node.position + outerEntrance; }
		}

		void OnEnable()
		{ GameTick.TickEvent += OnTick; }

		void OnDisable()
		{ GameTick.TickEvent -= OnTick; }

		/// <summary>
		/// Scene buildings and loaded ones stand on the grid from their first frame.
		/// </summary>
		void Start()
		{
			if (placement == Placement.Built)
			{
				node.SaveNode();
				AStarFinder.InvalidateCache();
			}
		}

		/// <summary>
		/// Frees the footprint of a built building, whether it was sold or cleared by a load.
		/// </summary>
		void OnDestroy()
		{
			TouchScreenController.OnTap -= Place;
			if (placement == Placement.Built)
			{
				node.UnSaveNode();
				AStarFinder.InvalidateCache();
			}
		}

		/// <summary>
		/// Plain buildings have nothing to do per tick; rest and crafting buildings override it.
		/// </summary>
		internal virtual void OnTick(TickEventArgs e)
		{ }

		public void AddWorker(Actor actor)
		{
			for (int i = 0; i < workers.Length; i++)
			{
				if (workers[i] == null)
				{
					workers[i] = actor;
					return;
				}
			}
		}

		public void RemoveWorker(Actor actor)
		{
			for (int i = 0; i < workers.Length; i++)
			{
				if (workers[i] == actor)
				{ workers[i] = null; }
			}
		}

		public virtual void Select(Vector3 point)
		{ UIBuildingController.shared.ShowView(true, this); }

		public virtual void Deselect(Vector3 point)
		{ UIBuildingController.shared.HideView(true); }

		public void StartPlacement(int cost)
		{
			this.cost = cost;
			placement = Placement.Open;
			TouchScreenController.OnTap += Place;
		}

		/// <summary>
		/// Each world tap moves the footprint to the tapped point; a valid spot builds it there.
		/// </summary>
		void Place(object sender, EventArgs e)
		{
			node.AlignCenterTo(((TouchScreenController.TapEventArgs)e).point);
			transform.position = node.Center;
			if (node.SaveNode())
			{
				placement = Placement.Built;
				TouchScreenController.OnTap -= Place;
				Finance.EndTransaction(cost);
				AStarFinder.InvalidateCache();
			}
		}

		/// <summary>
		/// An open building refunds its cost; a built one sends its workers away and returns half
		/// of it. OnDestroy frees the footprint.
		/// </summary>
		public virtual void SellBuilding()
		{
			if (placement == Placement.Open)
			{ Finance.CancelTransaction(cost); }
			else
			{
				foreach (Actor worker in workers)
				{
					if (worker != null)
					{
						worker.LeaveJob();
						// A worker inside steps out: left in a sold building it stays hidden and,
						// in a rest building, never looks for rest again.
						if (worker.insideBuilding == this)
						{
							worker.insideBuilding = null;
							worker.EnableRender();
						}
					}
				}
				Finance.Cash += cost / 2;
			}

			Destroy(gameObject);
		}

		public override Dictionary<string, string> ToAspectDictionary()
		{
			// An open building is not saved; its pending cost is refunded on load.
			if (placement == Placement.Open)
			{ return null; }

			Dictionary<string, string> dict = base.ToAspectDictionary();
			dict["placement"] = placement.ToString();
			dict["node"] = Serializer.SerializeObject(node.position);
			dict["cost"] = cost.ToString();
			dict["workers"] = Serializer.SerializeObject(Array.ConvertAll(workers, worker => worker == null ? string.Empty : worker.Identifier().ToString()));
			return dict;
		}

		public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
		{
			base.FromAspectDictionary(aspectDictionary);

			placement = (Placement)Enum.Parse(typeof(Placement), aspectDictionary["placement"]);
			node.position = (Vector2Int)Serializer.DeserializeObject(aspectDictionary["node"]);
			cost = Convert.ToInt32(aspectDictionary["cost"]);
			string[] ids = (string[])Serializer.DeserializeObject(aspectDictionary["workers"]);
			workers = Array.ConvertAll(ids, id => string.IsNullOrEmpty(id) ? null : (Actor)Serializer.entityCache[new Guid(id)]);
		}
	}
}

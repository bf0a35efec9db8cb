/*
 * Models a building's rectangular footprint on the shared A* grid and reserves or releases its
 * cells. The footprint starts at the lowest-index corner cell given by `position` and spans `size`
 * cells. `FilledIndexes` lists the footprint, optionally grown by a border. `Valid` checks the
 * footprint plus a one-cell ring against the grid. `SaveNode` and `UnSaveNode` write true or false
 * into the footprint cells.
 */
using System;
using ZalneLia.Character;
using ZalneLia;
using ZalneLia.UI;
using ZalneLia.Timing;
using ZalneLia.AStar;
using ZalneLia.SerialEssence;
using ZalneLia.Crafting;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace ZalneLia.Buildings
{
  	[Serializable]
	public class BuildingNode
	{
    public Vector2Int position = Vector2Int.zero;
    public Vector2Int size = new Vector2Int(1, 1);
    /// <summary>
    /// Only a size of exactly (0,0) throws here; a size such as (0,3) passes and yields an empty
    /// footprint.
    /// </summary>
    internal Vector2Int Size
		{
			get
			{
				if (size == Vector2Int.zero)
				{ throw new System.InvalidOperationException("The size of a node cannot be zero."); }
				else
				{ return size; }
			}
		}

    public Vector3 Center
    {
      get {
				return AStarFinder.shared.grid.GlobalPosition(position, size);
      }
    }

    /// <summary>
    /// A set grid cell anywhere in the footprint or its one-cell ring makes this false, so a placed
    /// building needs a free gap around it. An index the grid rejects with IndexOutOfRangeException
    /// also counts as invalid.
    /// </summary>
    public bool Valid
    {
      get {
        Vector2Int[] indexes = FilledIndexes(1);
				AStarGrid grid = AStarFinder.shared.grid;

				foreach (var cell in indexes)
				{
					try
						{
							if (grid[cell.x, cell.y])
							{ return false; }
						}
					catch (System.IndexOutOfRangeException)
						{ return false; }
				}
				return true;
      }
    }

    public BuildingNode(){}
    /// <summary>
    /// Only a negative position is rejected; the size is stored unchecked and a zero size only
    /// fails later through Size.
    /// </summary>
    public BuildingNode(int x, int y, int sizeX, int sizeY)
    {
      if (x < 0 || y < 0)
      { throw new System.ArgumentException("the position of a node cannot be negative."); }

      position = new Vector2Int(x, y);
      size = new Vector2Int(sizeX, sizeY);
    }

		public void AlignCenterTo(Vector3 pos)
		{
			AStarGrid grid = AStarFinder.shared.grid;
			// Asks the grid which cell position places a rect of this Size around the world point.
			position = grid.CellPositionOfRect(pos, Size);
		}


		/// <summary>
		/// Cells are emitted with x in the outer loop and y in the inner loop. Example: position
		/// (3,4), size (2,1), border 1 gives x 2..5 and y 3..5, which is 4*3 = 12 cells.
		/// </summary>
		public Vector2Int[] FilledIndexes(int borderWidth)
		{
			int px = this.position.x;
			int py = this.position.y;
			Vector2Int[] cells = new Vector2Int[(Size.x + 2 * borderWidth) * (Size.y + 2 * borderWidth)];
			int i = 0;

			for (int x = px - borderWidth; x < px + borderWidth + Size.x; x++)
			{
				for (int y = py - borderWidth; y < py + borderWidth + Size.y; y++)
				{
					cells[i] = new Vector2Int(x, y);

					i++;
				}
			}

			return cells;
		}

		/// <summary>
		/// Validity is checked with the border, but only the bare footprint (border 0) is marked.
		/// It returns false without touching the grid when invalid.
		/// </summary>
		public bool SaveNode()
		{
			if (Valid)
			{
				AStarGrid grid = AStarFinder.shared.grid;

				foreach (Vector2Int nodeIndex in FilledIndexes(0))
				{ grid[nodeIndex.x, nodeIndex.y] = true; }

				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the footprint without checking Valid or whether the cells were saved, and returns
		/// true in every case.
		/// </summary>
		public bool UnSaveNode()
		{
			AStarGrid grid = AStarFinder.shared.grid;
			foreach (Vector2Int nodeIndex in FilledIndexes(0))
			{ grid[nodeIndex.x, nodeIndex.y] = false; }

			return true;
		}
  }
}

/*
 * A building that overrides Select and Deselect with empty bodies, so the base selection behaviour
 * never runs for it.
 */
using ZalneLia.UI;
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
  public class SceneryBuilding : BuildingEntity
  {
    public override void Select(Vector3 point)
    { }

    public override void Deselect(Vector3 point)
    { }
  }
}

using System.Linq;
using UnityEngine;
using Xunit;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Example;

// The engine stand-in keeps one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneLia.Tests
{
    /// <summary>
    /// Drives the example's scene: frames, cells of a list, buildings and actors as the game makes them.
    /// </summary>
    public static class Town
    {
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineHost.RunFrame();
            }
        }

        public static T[] Cells<T>(Transform content) where T : Component
        {
            return content.GetComponentsInChildren<T>();
        }

        /// <summary>
        /// Shows the build list and returns its cells after a frame.
        /// </summary>
        public static UIBuildingListItem[] BuildList(ExampleScene scene)
        {
            scene.buildList.ShowView(true);
            Frames(1);
            return Cells<UIBuildingListItem>(scene.buildList.content);
        }

        /// <summary>
        /// A built building of that prefab with its footprint at cell, standing from the next frame.
        /// </summary>
        public static T Place<T>(GameObject prefab, int x, int y) where T : BuildingEntity
        {
            var building = Object.Instantiate(prefab, BuildingController.SharedTransform()).GetComponent<T>();
            building.node.position = new Vector2Int(x, y);
            building.transform.position = building.node.Center;
            EngineHost.RunFrame();
            return building;
        }

        public static Actor Hire()
        {
            return CastController.SpawnCharacter(ExampleScene.staff.cards.First()).GetComponent<Actor>();
        }
    }
}

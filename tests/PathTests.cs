/*
 * Checks pathfinding on the town's shared grid: walks around walls into and out of buildings, a
 * walk resumed after save and load, footprints reserving cells, and the game tick clock. In
 * AStarFinder.shared's grid, true marks a blocked cell. Tests block cells directly, call
 * AStarFinder.InvalidateCache after changing them, and run frames so navigators can walk. Routes
 * are read back from each actor's AStarNavigator waypoints.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalneLia.AStar;
using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.Example;
using ZalneLia.Timing;
using static ZalneLia.Tests.Town;
using V = UnityEngine.Vector2Int;

namespace ZalneLia.Tests
{
    public class PathTests
    {
        static AStarGrid Grid => AStarFinder.shared.grid;

        static Renderer Body(Component c) => c.GetComponentInChildren<Renderer>();

        /// <summary>
        /// Null when the navigator has no current path.
        /// </summary>
        static V[] Route(Component c) => c.GetComponent<AStarNavigator>().currentPath?.waypoints;

        static void AssertWalkable(V[] path)
        {
            // Only interior waypoints are checked, since the ends may lie inside building
            // footprints. Each must be an open cell one straight step from the previous one; a
            // diagonal step gives 1+1 = 2 and fails. Paths of fewer than three waypoints pass
            // unchecked.
            for (int i = 1; i < path.Length - 1; i++)
            {
                Assert.False(Grid[path[i].x, path[i].y]);
                var d = path[i] - path[i - 1];
                Assert.True(d.x * d.x + d.y * d.y <= 1);
            }
        }

        [Fact]
        public void ActorWalksAroundAWallIntoTheInn()
        {
            var scene = ExampleScene.Load();
            // Row y = 8 is blocked from x = 0 to 18, leaving x = 19 as the only way through.
            for (int x = 0; x < 19; x++)
            {
                Grid[x, 8] = true;
            }
            var actor = Hire();
            // The body is hidden first, so the check one frame later shows that walking makes it
            // visible again.
            Body(actor).enabled = false;
            actor.PathToBuilding(scene.inn);
            var path = Route(actor);
            // The route starts at the actor's cell (2,2), crosses the gap at (19,8) and ends by
            // stepping from (14,13) into the inn at (14,14).
            Assert.Equal(new V(2, 2), path[0]);
            Assert.Contains(new V(19, 8), path);
            Assert.Equal(new[] { new V(14, 13), new V(14, 14) }, path.Skip(path.Length - 2));
            AssertWalkable(path);
            Frames(1);
            Assert.True(Body(actor).enabled);
            // After 90 frames the actor is inside with no target, hidden, and standing on the
            // global position of cell (14,14).
            Frames(90);
            Assert.Equal((scene.inn, null), (actor.insideBuilding, actor.targetBuilding));
            Assert.False(Body(actor).enabled);
            Assert.Equal(Grid.GlobalPosition(new V(14, 14)), actor.transform.position);
        }

        [Fact]
        public void WalkerInsideABuildingLeavesByItsEntrancesAndWaitsWhileNoRouteExists()
        {
            var scene = ExampleScene.Load();
            var park = Place<BuildingEntity>(ExampleScene.parkPrefab, 4, 4);
            var actor = Hire();
            actor.insideBuilding = park;
            Body(actor).enabled = false;
            // Blocking these three neighbours of (14,13) leaves it reachable only from the inn's
            // cell (14,14), so no route exists.
            Grid[13, 13] = Grid[15, 13] = Grid[14, 12] = true;
            actor.PathToBuilding(scene.inn);
            Frames(5);
            // While no route exists, the actor stays hidden inside the park with no current path.
            Assert.Null(Route(actor));
            Assert.Equal((park, false), (actor.insideBuilding, Body(actor).enabled));
            // The cache is cleared so the reopened cell is seen; the new route starts at the
            // park's cell (4,4) and leaves through (4,3).
            Grid[14, 12] = false;
            AStarFinder.InvalidateCache();
            actor.PathToBuilding(scene.inn);
            var path = Route(actor);
            Assert.Equal(new[] { new V(4, 4), new V(4, 3) }, path.Take(2));
            // Skipping the first waypoint also leaves the exit step from (4,4) to (4,3) out of the
            // check.
            AssertWalkable(path.Skip(1).ToArray());
            Frames(75);
            Assert.Equal(scene.inn, actor.insideBuilding);
        }

        [Fact]
        public void WalkerSavedMidwayResumesAfterLoadAndArrives()
        {
            var scene = ExampleScene.Load("paths.dat");
            var actor = Hire();
            actor.PathToBuilding(scene.inn);
            Frames(15);
            var nav = actor.GetComponent<AStarNavigator>();
            var (path, index) = (nav.currentPath.waypoints, nav.currentWaypointIndex);
            // Fifteen frames in, the actor is at least two waypoints away from either end of the
            // route.
            Assert.InRange(index, 2, path.Length - 3);
            scene.saveLoad.Save();
            // Save and load replace the actor, so the loaded one is looked up again under the
            // cast.
            scene.saveLoad.Load();
            Frames(1);
            var loaded = CastController.Shared.GetComponentInChildren<Actor>();
            nav = loaded.GetComponent<AStarNavigator>();
            Assert.Equal(path, nav.currentPath.waypoints);
            // The loaded walker keeps the same waypoints and resumes at the saved index or the
            // next one. It then reaches the inn within 60 frames.
            Assert.InRange(nav.currentWaypointIndex, index, index + 1);
            Frames(60);
            Assert.Equal("Inn", ((BuildingEntity)loaded.insideBuilding).cardName);
            Assert.False(Body(loaded).enabled);
        }

        [Fact]
        public void FootprintsKeepAGapAndANewBuildingReroutesAfterInvalidation()
        {
            var scene = ExampleScene.Load();
            var node = new BuildingNode(5, 5, 2, 2);
            Assert.True(node.SaveNode());
            // Cells are listed x-major over x 0–19 and y 0–13, so the sequence comparison also
            // fixes the order in which FilledIndexes(0) yields its cells.
            var cells = Enumerable.Range(0, 280).Select(i => new V(i / 14, i % 14));
            Assert.Equal(node.FilledIndexes(0), cells.Where(c => Grid[c.x, c.y]));
            // The overlapping node at (6,6) is refused. (7,5) is invalid while (8,5) is valid, so
            // a neighbour must keep a gap. (0,3) and (17,18) are invalid near the grid's edges.
            Assert.False(new BuildingNode(6, 6, 2, 2).SaveNode());
            Assert.False(new BuildingNode(7, 5, 2, 2).Valid);
            Assert.True(new BuildingNode(8, 5, 2, 2).Valid);
            Assert.False(new BuildingNode(0, 3, 2, 2).Valid);
            Assert.False(new BuildingNode(17, 18, 2, 2).Valid);
            Assert.True(node.UnSaveNode());
            Assert.False(Grid[6, 6]);
            // Centering on (10.6, 9.4) gives a center of (11,0,9) and a position of (10,8), one
            // cell left of and below the center.
            node.AlignCenterTo(new Vector3(10.6f, 0, 9.4f));
            Assert.Equal((new V(10, 8), new Vector3(11, 0, 9)), (node.position, node.Center));

            var before = scene.finder.FindPath(new V(0, 5), new V(6, 5)).waypoints;
            // After a 2×2 building is saved at (2,4) and the cache invalidated, the route from
            // (0,5) to (6,5) changes and stays walkable.
            Assert.True(new BuildingNode(2, 4, 2, 2).SaveNode());
            AStarFinder.InvalidateCache();
            var after = scene.finder.FindPath(new V(0, 5), new V(6, 5)).waypoints;
            Assert.NotEqual(before, after);
            AssertWalkable(after);
        }

        [Fact]
        public void GameTickCountsGameTimeAndPausesAtTimeScaleZero()
        {
            ExampleScene.Load();
            var ticks = new List<int>();
            // Ticks are numbered from 1 and follow game time: none in the first 8 frames, the
            // first on frame 9, and none while timeScale is 0. One frame of 2.5 brings two more,
            // and the fourth arrives within five further frames.
            TickEventHandler count = e => ticks.Add(e.tick);
            GameTick.TickEvent += count;
            try
            {
                Frames(8);
                Assert.Empty(ticks);
                Frames(1);
                Time.timeScale = 0;
                Frames(30);
                Assert.Single(ticks);
                Time.timeScale = 1;
                EngineHost.RunFrame(2.5f);
                Assert.Equal(3, ticks.Count);
                Frames(5);
                Assert.Equal(new[] { 1, 2, 3, 4 }, ticks);
            }
            finally
            {
                // Time.timeScale and TickEvent are static, so both are restored even when an
                // assertion fails, keeping later tests unaffected.
                Time.timeScale = 1;
                GameTick.TickEvent -= count;
            }
        }
    }
}

/*
 * Keeps a grid of blocked tiles for the current map and runs A* searches on it. SetMap rebuilds
 * the grid from every zone's occupied tiles, IsBlocked and FindPath read whichever grid is
 * current, and Reset drops it. Moves go to the 8 neighbours, costing 10 straight and 14 diagonal,
 * and a diagonal move needs both orthogonal neighbours free.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.model;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.ai
{
    /// <summary>
    /// Finds paths on the current map's tile grid (A*, 8 directions, no corner cutting), around
    /// the tiles covered by the map's static zones.
    /// </summary>
    public class PathFinderComponent : MonogameComponent
    {
        private static readonly Lazy<PathFinderComponent> Lazy = new Lazy<PathFinderComponent>(() => new PathFinderComponent());

        public static PathFinderComponent Instance => Lazy.Value;

        /// <summary>
        /// Set by the activity; paths are computed on the game thread (FindPath).
        /// </summary>
        public static int MaxThread = 2;

        /// <summary>
        /// Longest search, in visited tiles, before giving up.
        /// </summary>
        public static int MaxVisitedTiles = 20000;

        /// <summary>
        /// Empty until SetMap, so IsBlocked reports every tile blocked and FindPath finds nothing
        /// but the empty path.
        /// </summary>
        private bool[,] _blocked = new bool[0, 0];

        private PathFinderComponent()
        {
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Takes the blocked tiles of a new map (null: no map).
        /// </summary>
        public void SetMap(Map map)
        {
            if (map == null)
            {
                Width = Height = 0;
                _blocked = new bool[0, 0];
                return;
            }
            // Built aside and swapped in at the end, so readers never see a half-filled grid;
            // occupied tiles outside the map are dropped.
            var blocked = new bool[map.Width, map.Height];
            foreach (Zones zones in map.Zones)
            {
                for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
                {
                    zones.OccupiedTilesCoordinates.Get(i, out int x, out int y);
                    if (x >= 0 && y >= 0 && x < map.Width && y < map.Height)
                    {
                        blocked[x, y] = true;
                    }
                }
            }
            Width = map.Width;
            Height = map.Height;
            _blocked = blocked;
        }

        public bool IsBlocked(int tileX, int tileY)
        {
            // Copied once so that the bounds and the lookup use the same array even if SetMap
            // swaps it meanwhile.
            bool[,] blocked = _blocked;
            return tileX < 0 || tileY < 0 || tileX >= blocked.GetLength(0) || tileY >= blocked.GetLength(1) || blocked[tileX, tileY];
        }

        /// <summary>
        /// Computes a path now, on the current map.
        /// </summary>
        public List<Point> FindPath(Point start, Point goal)
        {
            return FindPath(_blocked, start, goal);
        }

        private static readonly Point[] Directions =
        {
            new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1),
            new Point(1, 1), new Point(1, -1), new Point(-1, 1), new Point(-1, -1)
        };

        /// <summary>
        /// Returns the tiles after start up to and including goal. It gives an empty list when
        /// start equals goal. It gives null when the goal is blocked or off the grid, is
        /// unreachable, or is not reached within MaxVisitedTiles dequeues. The start tile itself is
        /// never checked.
        /// </summary>
        private static List<Point> FindPath(bool[,] blocked, Point start, Point goal)
        {
            int width = blocked.GetLength(0);
            int height = blocked.GetLength(1);
            Func<int, int, bool> isFree = (x, y) => x >= 0 && y >= 0 && x < width && y < height && !blocked[x, y];
            if (!isFree(goal.X, goal.Y) || start == goal)
            {
                // start == goal wins even when the goal tile is blocked.
                return start == goal ? new List<Point>() : null;
            }

            var open = new PriorityQueue<Point, int>();
            var cost = new Dictionary<Point, int> { [start] = 0 };
            var cameFrom = new Dictionary<Point, Point>();
            open.Enqueue(start, Heuristic(start, goal));
            int visited = 0;

            // A tile can sit in the queue more than once after a cheaper route to it is found.
            // Stale entries are re-expanded with the best known cost and still count towards the
            // limit.
            while (open.Count > 0 && visited++ < MaxVisitedTiles)
            {
                Point current = open.Dequeue();
                if (current == goal)
                {
                    var path = new List<Point>();
                    // Walks cameFrom back from the goal; start has no entry and is not added to
                    // the path.
                    while (current != start)
                    {
                        path.Add(current);
                        current = cameFrom[current];
                    }
                    path.Reverse();
                    return path;
                }
                int currentCost = cost[current];
                foreach (Point direction in Directions)
                {
                    int x = current.X + direction.X;
                    int y = current.Y + direction.Y;
                    if (!isFree(x, y))
                    {
                        continue;
                    }
                    bool diagonal = direction.X != 0 && direction.Y != 0;
                    // No corner cutting: moving by (1, 1) from (2, 2) needs both (3, 2) and (2, 3)
                    // free.
                    if (diagonal && (!isFree(current.X + direction.X, current.Y) || !isFree(current.X, current.Y + direction.Y)))
                    {
                        continue;
                    }
                    var next = new Point(x, y);
                    // 10 and 14 stand for 1 and about √2, scaled to integers.
                    int nextCost = currentCost + (diagonal ? 14 : 10);
                    if (!cost.TryGetValue(next, out int known) || nextCost < known)
                    {
                        cost[next] = nextCost;
                        cameFrom[next] = current;
                        open.Enqueue(next, nextCost + Heuristic(next, goal));
                    }
                }
            }
            return null;
        }

        private static int Heuristic(Point a, Point b)
        {
            int dx = Math.Abs(a.X - b.X);
            int dy = Math.Abs(a.Y - b.Y);
            // Octile distance in the same units: dx = 3, dy = 1 gives 30 + 4 = 34, which is one
            // diagonal (14) plus two straight steps (20). It never overestimates, so the first
            // time the goal is dequeued its path is a shortest one.
            return 10 * Math.Max(dx, dy) + 4 * Math.Min(dx, dy);
        }

        public override void Reset()
        {
            SetMap(null);
        }
    }
}

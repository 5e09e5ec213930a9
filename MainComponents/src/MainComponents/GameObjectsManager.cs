/*
 * Keeps every tower, boss and obstacle of one grid level in an ObjectsMap plus typed lists, so one
 * object can sit in several lists at once, and drives their per-frame update, drawing and XML
 * saving. Objects are added through AddTower, AddObstcle or AddBoss, and Activate then hides the
 * ground cubes under holes and ground obstacles. CalcDistanceBetweenTowers must run once all
 * towers exist, because every pairwise query (paths, weighted distances, sorted neighbours,
 * active-wall blocking, damage-free routes) reads matrices it builds, indexed by each tower's
 * position in the tower list. Each Update rebuilds the per-team energy and tower counts and the
 * message list that UpdateInput hands back. GetState turns the obstacles around a projectile into
 * a fixed-size float vector for the neural net.
 */
using GameBackground;
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace MainComponents
{
    public class GameObjectsManager
    {
        // Contais all GridObjects: towers, walls, spawn location, holes, ... in grid format: Elements[index_r, index_c]
        private readonly ObjectsMap Map;

        /// <summary>
        /// Built with the same rows and columns as Map; GetCube may return null, which AddObstcle
        /// and RemoveObject check before changing a cube's visibility.
        /// </summary>
        public GroundManager Ground { get; protected set; }

        // Just contains all Towers in List format
        private readonly List<BaseObject> TowersOnly;

        // Just contains all Towers of type TowerDefence in List format
        private readonly List<BaseObject> DefenceTowersOnly;

        // Contains all obstacles: holes, checkpoints, walls, ...
        private readonly List<BaseObject> ObstaclesOnly;

        // Contains all ObstacleWalls: solid, broken
        private readonly List<BaseObject> WallsOnly;

        // Contains all ObstacleCheckPoints:
        private readonly List<BaseObject> CheckPointsOnly;

        // Contains all ObstacleActive: killer, spawn, attractive, checkpoints
        private readonly List<BaseObject> ActiveObstaclesOnly;

        // Contains only the Bosses
        private readonly List<BaseObject> BossOnly;

        // Contains only the holes
        private readonly List<BaseObject> HolesOnly;

        // Contains location for spawning
        public Cell SpawnLocation { get; protected set; }

        /// <summary>
        /// Per ordered tower pair, the number of gravity-field cells on the stored shortest path;
        /// GetTowersDistanceWithObstacles uses it to lengthen the weighted distance.
        /// </summary>
        private int[,] GravityFiledCells;

        /// <summary>
        /// Per ordered tower pair, the number of black-hole cells on the path; any nonzero count
        /// makes CalculatePathWithoutDamageObstacles treat the direct link as impassable.
        /// </summary>
        private int[,] BlackHoleCells;

        /// <summary>
        /// Per ordered tower pair, the number of active-wall cells on the path; a count above 1
        /// triggers the timing check in CalculateBlockedPathByActiveWall.
        /// </summary>
        private int[,] ActiveWallCells;

        /// <summary>
        /// 1 when the active walls on a pair's path have no common window in which a projectile can
        /// pass them all, else 0. It is always written for both orders of the pair.
        /// </summary>
        private int[,] BlockedPathByActiveWall;

        // Contains the length of the longest shortest path between the towers
        public int LongestPath { get; protected set; }


        // Contains the number of cells between the towers for the shortest path between them: setup in CalcDistanceBetweenTowers
        private int[,] TowersPathCellsNb;

        // Contains the distance between the towers: setup in CalcDistanceBetweenTowers
        public float[,] TowersDist;

        // Contains all pathes between all towers: setup in CalcDistanceBetweenTowers
        private List<List<Cell>>[,] TowersPath;

        // Contains all distance sorted between towers: setup in CalcDistanceBetweenTowers
        private List<int[][]> TowerDistSorted;

        // Contains all pathes between all towers: setup in CalcDistanceBetweenTowers
        private Dictionary<Point, List<Cell>> TowersPathSet;

        // Contains the cell containt for each path between towers
        private Dictionary<Point, List<BaseObject>> TowersPathObjectsSet;

        // Contains all pathes between towers without killer objects and obstacles.
        // Each path is a List<int> where each int is the id of the tower.
        private Dictionary<Point, List<int>> PathWithoutDamageObstacles;

        // Bounding box of all towers in the manager. It can be used for collision detection for projectiles
        // and the neural net code.
        // Index i in the Array is for Tower with ID i. So "int tower_id" is the index in the array.
        private readonly List<BoundingBox> TowersBoundingBox;
        /// <summary>
        /// Each read builds a new array from the list, so callers can't change the manager's list
        /// through it.
        /// </summary>
        public BoundingBox[] TowerBoundingBox { get { return TowersBoundingBox.ToArray(); } }

        // GameTimer
        public int ElapsedTime { get; protected set; }

        /// <summary>
        /// Spacing of event trigger times used by ComputeLatency; LocalGame sets it to 3 or 1000.
        /// </summary>
        private int EventInterval = 3; // in seconds

        /// <summary>
        /// Messages produced by the attacks of the current Update; a new list replaces it at the
        /// start of each Update.
        /// </summary>
        private List<BaseMessage> Messages = new List<BaseMessage>();

        /// <summary>
        /// Summed tower energy per team, indexed by team number. UpdateGameObjects rebuilds it from
        /// zero, so it reads zero before the first Update.
        /// </summary>
        private readonly int[] TowerEnergyPerTeam;
        /// <summary>
        /// Tower count per team, rebuilt alongside TowerEnergyPerTeam on every update.
        /// </summary>
        private readonly int[] TowerNumPerTeam;

        /// <summary>
        /// Re-raised from each added tower's OnLevelUpEnd, with the original sender and arguments
        /// passed through unchanged.
        /// </summary>
        public event EventHandler<BaseObjectArgs> OnTowerLevelUpEnd;
        public event EventHandler<BaseObjectArgs> OnTowerLevelUpStart;
        /// <summary>
        /// Raised with the manager as sender and the tower wrapped in BaseObjectArgs when an added
        /// tower's team changes.
        /// </summary>
        public event EventHandler<BaseObjectArgs> OnTowerTeamChange;
        /// <summary>
        /// Raised the same way when an added checkpoint fires its OnCheckEvent.
        /// </summary>
        public event EventHandler<BaseObjectArgs> OnCheckPoint;


        /// <summary>
        /// These properties build a new array on every access, so inside a loop it is cheaper to
        /// read one once into a local.
        /// </summary>
        public BaseObject[] Towers => TowersOnly.ToArray();
        public BaseObject[] Obstacles => ObstaclesOnly.ToArray();
        public BaseObject[] ObstaclesActive => ActiveObstaclesOnly.ToArray();
        /// <summary>
        /// Re-sorts all towers, bosses included, by descending energy on every access.
        /// </summary>
        public BaseObject[] TowersSortedByEnergy => (from item in TowersOnly orderby item.Energy descending select item).ToList().ToArray();
        public BaseObject[] Bosses => BossOnly.ToArray();
        public BaseObject[] Walls => WallsOnly.ToArray();
        public BaseObject[] Checkpoints => CheckPointsOnly.ToArray();



        /// <summary>
        /// Only allocates empty containers. The path matrices and dictionaries stay null until
        /// CalcDistanceBetweenTowers runs.
        /// </summary>
        public GameObjectsManager(int rows, int cols)
        {
            Map = new(rows, cols);
            Ground = new GroundManager(rows, cols);
            TowersOnly = new List<BaseObject>();
            DefenceTowersOnly = new List<BaseObject>();
            ObstaclesOnly = new List<BaseObject>();
            WallsOnly = new List<BaseObject>();
            HolesOnly = new List<BaseObject>();
            ActiveObstaclesOnly = new List<BaseObject>();
            BossOnly = new List<BaseObject>();
            CheckPointsOnly = new List<BaseObject>();
            TowersBoundingBox = new List<BoundingBox>();
            // Per-team arrays are sized by Settings.MaxCharactersNumber, so every tower's Team
            // must be below that value.
            TowerEnergyPerTeam = new int[Settings.MaxCharactersNumber];
            TowerNumPerTeam = new int[Settings.MaxCharactersNumber];

            // Restarts the shared tower id counter so the towers created for this manager are
            // numbered afresh.
            TowerBase.ResetIdCounter();
            SpawnLocation = null;
        }

        /// <summary>
        /// Call this after all objects are added. It activates the ground, hides the cubes under
        /// holes and under ground-type obstacles, and builds each obstacle's geometry.
        /// </summary>
        public void Activate()
        {
            Ground.Activate();

            foreach(var hole in HolesOnly)
            {
                Ground.GetCube(hole.GridPosition).IsVisible = false;
            }

            foreach (ObstacleBase obj in ObstaclesOnly)
            {
                obj.InitializeGeometry();
                if (obj.IsGround())
                {
                    Ground.GetCube(obj.GridPosition).IsVisible = false;
                }
            }
        }




        /// <summary>
        /// Truncates the path at its first non-empty cell, keeping only the leading run of empty
        /// cells. For five cells where the third is occupied, two remain, and an occupied first
        /// cell leaves the list empty. The list is changed in place.
        /// </summary>
        public void RemoveUnavailableCells(ref List<Cell> path)
        {
            int index = 0;
            foreach (Cell cell in path)
            {
                if (!IsCellEmpty(cell))
                {
                    break;
                }
                else
                {
                    index++;
                    continue;

                }
            }
            path.RemoveRange(index, path.Count() - index);
        }

        /// <summary>
        /// A non-local game uses an interval of 1000, so ComputeLatency rounds trigger times to
        /// much coarser steps.
        /// </summary>
        public void LocalGame(bool local_game)
        {
            if (local_game)
                EventInterval = 3;
            else
                EventInterval = 1000;
        }
        /// <summary>
        /// Passes through to a static setter on TowerDefence, so it affects every TowerDefence, not
        /// only the ones in this manager; the particle manager setter below works the same way.
        /// </summary>
        public void SetBackground(GroundManager background)
        {
            TowerDefence.SetBackground(background);
        }
        public void SetParticleManager(ParticleManager particle_manager)
        {
            TowerDefence.SetParticleManager(particle_manager);
        }

        public bool IsCellEmpty(Cell cell)
        {
            return Map.IsCellEmpty(cell);
        }
        public bool IsCellOccupied(Cell cell)
        {
            return Map.IsCellOccupied(cell);
        }
        public bool IsCellExist(Cell cell)
        {
            return Map.IsCellExist(cell);
        }
        public bool IsHole(Cell cell)
        {
            return Map.IsHole(cell);
        }
        public ObstacleWallActive GetActiveWall(Cell cell)
        {
            return Map.GetActiveWall(cell);
        }
        /// <summary>
        /// Reads the matrix built by CalcDistanceBetweenTowers, indexed by tower-list position.
        /// </summary>
        public int GetActiveWallCellsNum(int tower1_index, int tower2_index)
        {
            return ActiveWallCells[tower1_index, tower2_index];
        }


        #region UpdateObjectManager


        /// <summary>
        /// Returns false when the map rejects the tower, and then a TowerDefence gets its top layer
        /// hidden. On success the tower is listed and its team-change and level-up-end events are
        /// forwarded through the manager's own events.
        /// </summary>
        public bool AddTower(TowerBase tower)
        {
            if (AddObject(tower))
            {
                TowersOnly.Add(tower);
                if(tower is TowerDefence)
                    DefenceTowersOnly.Add(tower);
                tower.OnTeamChange += Tower_OnTeamChange;
                tower.OnLevelUpEnd += Tower_OnTowerLevelUpEnd;

                return true;
            }
            else
            {
                if (tower is TowerDefence tower_defence)
                {
                    tower_defence.HideTopLayer();
                }
                return false;
            }
        }

        private void Tower_OnTowerLevelUpEnd(object sender, BaseObjectArgs e)
        {
            if (OnTowerLevelUpEnd != null)
            {
                OnTowerLevelUpEnd(sender, e);
            }
        }

        /// <summary>
        /// Adds the obstacle to ObstaclesOnly and to each category list its type matches, so one
        /// object may sit in several lists. When the map rejects it, returns false and changes
        /// nothing else.
        /// </summary>
        public bool AddObstcle(ObstacleBase obstcale)
        {
            if (AddObject(obstcale))
            {
                ObstaclesOnly.Add(obstcale);
                if(obstcale is ObstacleWall)
                {
                    WallsOnly.Add(obstcale);
                }
                if (obstcale is ObstacleHole)
                {
                    HolesOnly.Add(obstcale);
                }
                if (obstcale is ObstacleActive)
                {
                    ActiveObstaclesOnly.Add(obstcale);
                }
                if (obstcale is ObstacleCheckPoint)
                {
                    CheckPointsOnly.Add(obstcale);
                    (obstcale as ObstacleCheckPoint).OnCheckEvent += CheckPointActivation;
                }
                // Only one spawn location is kept: every other spawn obstacle is removed through
                // RemoveObject. The loop runs backward because RemoveObject takes entries out of
                // ObstaclesOnly, and descending indices keep the entries still to be visited in
                // place.
                if (obstcale is ObstacleSpawnLocation)
                {
                    SpawnLocation = obstcale.GridPosition;
                    for (int i = ObstaclesOnly.Count - 1; i > -1; i--)
                    {
                        if (ObstaclesOnly[i] is ObstacleSpawnLocation && ObstaclesOnly[i] != obstcale)
                        {
                            RemoveObject(ObstaclesOnly[i].GridPosition);
                        }
                    }
                }
                // A ground-type obstacle takes the place of the floor cube under it, so that cube
                // is hidden.
                CubeBackground cube = Ground.GetCube(obstcale.GridPosition);
                if (cube != null && obstcale.IsGround())
                {
                    cube.IsVisible = false;
                }
            }

            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Bosses go into both BossOnly and TowersOnly, so they are updated and counted in the
        /// per-team totals like towers.
        /// </summary>
        public bool AddBoss(BossBase boss)
        {
            if (AddObject(boss))
            {
                BossOnly.Add(boss);
                TowersOnly.Add(boss);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Placement is decided only by the map; keeping the typed lists in step is left to the
        /// callers.
        /// </summary>
        private bool AddObject(BaseObject game_object)
        {
            if (Map.AddObject(game_object))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Finds the object at the cell by searching the lists in a fixed order: towers and bosses,
        /// walls, checkpoints, active obstacles, then any other obstacle. The first match is
        /// removed from the lists that branch names and from the map, then returned. Each branch
        /// returns at once, so removing from the list being enumerated does not disturb the loop.
        /// Returns null when no list has an object at that cell.
        /// </summary>
        public BaseObject RemoveObject(Cell cell)
        {

            
            foreach (BaseObject obj in TowersOnly)
            {
                if (obj.GridPosition == cell)
                {
                    TowersOnly.Remove(obj);
                    DefenceTowersOnly.Remove(obj);
                    BossOnly.Remove(obj);
                    Map.RemoveObject(obj.GridPosition);
                    if (obj is TowerDefence tower_defence)
                    {
                        tower_defence.HideTopLayer();
                    }

                    return obj;
                }
            }
            foreach (BaseObject obj in WallsOnly)
            {
                if (obj.GridPosition == cell)
                {
                    WallsOnly.Remove(obj);
                    ActiveObstaclesOnly.Remove(obj);
                    ObstaclesOnly.Remove(obj);
                    Map.RemoveObject(obj.GridPosition);
                    return obj;
                }

            }
            foreach (BaseObject obj in CheckPointsOnly)
            {
                if (obj.GridPosition == cell)
                {
                    CheckPointsOnly.Remove(obj);
                    ObstaclesOnly.Remove(obj);
                    ActiveObstaclesOnly.Remove(obj);
                    Map.RemoveObject(obj.GridPosition);
                    return obj;
                }
            }
            foreach (BaseObject obj in ActiveObstaclesOnly)
            {
                if (obj.GridPosition == cell)
                {
                    ActiveObstaclesOnly.Remove(obj);
                    ObstaclesOnly.Remove(obj);
                    HolesOnly.Remove(obj);
                    Map.RemoveObject(obj.GridPosition);
                    return obj;
                }
            }
            foreach (BaseObject obj in ObstaclesOnly)
            {
                if (obj.GridPosition == cell)
                {
                    // Only this last branch clears SpawnLocation and makes a ground obstacle's
                    // floor cube visible again.
                    if (obj is ObstacleSpawnLocation) SpawnLocation = null;
                    ObstaclesOnly.Remove(obj);
                    Map.RemoveObject(obj.GridPosition);
                    CubeBackground cube = Ground.GetCube(obj.GridPosition);
                    if (cube != null && (obj as ObstacleBase).IsGround())
                    {
                        cube.IsVisible = true;
                    }
                    return obj;
                }
            }

            return null;
        }

        public Cell GetSpawnLocation()
        {
            return SpawnLocation;
        }

        /// <summary>
        /// Returns a new list of the team's towers whose IsSelected flag Sellect has set.
        /// </summary>
        public List<TowerBase> GetSelectedTowers(int team)
        {
            List<TowerBase> selected_towers = new List<TowerBase>();

            foreach (TowerBase tower in TowersOnly)
            {
                if (tower.IsSelected && tower.Team == team)
                {
                    selected_towers.Add(tower);
                }
            }

            return selected_towers;
        }

        public TowerBase GetTower(Cell pos)
        {
            return Map.GetTower(pos);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by the caller alter the manager's
        /// state; the two getters below do the same.
        /// </summary>
        public List<BaseObject> GetDefenceTowers()
        {
            return DefenceTowersOnly;
        }

        public List<BaseObject> GetActiveObstacles()
        {
            return ActiveObstaclesOnly;
        }
        public List<BaseObject> GetObstacles()
        {
            return ObstaclesOnly;
        }



        /// <summary>
        /// Acts only on a tower owned by the given team, and passes it the latency that
        /// ComputeLatency derives from the event start time and the world time.
        /// </summary>
        public void LevelUp(Cell cell, int team, int event_start_time, int world_elapsed_time)
        {
            TowerBase tower = Map.GetTower(cell);
            if (tower != null && tower.Team == team)
            {
                int latency = ComputeLatency(event_start_time, world_elapsed_time);
                tower.LevelUp(latency);
            }
        }

        /// <summary>
        /// Selection changes apply only to a tower of the caller's team; any other cell is ignored.
        /// </summary>
        public void Sellect(Cell cell, int team)
        {
            TowerBase tower = Map.GetTower(cell);
            if (tower != null && tower.Team == team)
            {
                tower.IsSelected = true;
            }
        }

        public void UnSellect(Cell cell, int team)
        {
            TowerBase tower = Map.GetTower(cell);
            if (tower != null && tower.Team == team)
            {
                tower.IsSelected = false;
            }
        }
        public void UnSellectAll(int team)
        {
            foreach (TowerBase tower in TowersOnly)
            {
                if (tower.Team == team)
                {
                    tower.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Unlike RemoveObject, removes the object from every typed list whatever its type, deletes
        /// the cell content and calls Die on it. It does not change SpawnLocation, floor cubes or
        /// tower top layers.
        /// </summary>
        public bool DeleteGameObject(Cell cell)
        {
            BaseObject game_object = Map.GetCellContent(cell);
            if (game_object != null)
            {
                TowersOnly.Remove(game_object);
                DefenceTowersOnly.Remove(game_object);
                ObstaclesOnly.Remove(game_object);
                WallsOnly.Remove(game_object);
                CheckPointsOnly.Remove(game_object);
                ActiveObstaclesOnly.Remove(game_object);
                HolesOnly.Remove(game_object);
                BossOnly.Remove(game_object);
                Map.DeleteCellContent(cell);
                game_object.Die();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-raises with the manager as sender. The original tower travels inside BaseObjectArgs,
        /// so sender must be a BaseObject.
        /// </summary>
        private void Tower_OnTeamChange(object sender, EventArgs e)
        {
            if (OnTowerTeamChange != null)
            {
                OnTowerTeamChange(this, new BaseObjectArgs((BaseObject)sender));
            }
        }

        private void CheckPointActivation(object sender, EventArgs e)
        {
            if (OnCheckPoint != null)
            {
                OnCheckPoint(this, new BaseObjectArgs((BaseObject)sender));
            }
        }


        /// <summary>
        /// Weighted path length in cells, where each gravity-field cell counts SpeedReduction times
        /// instead of once, truncated to int. With 10 cells of which 4 are gravity fields and a
        /// SpeedReduction of 2, this gives 10 - 4 + 8 = 14. For a tower paired with itself both
        /// matrices hold 0, so the result is 0.
        /// </summary>
        public int GetTowersDistanceWithObstacles(int tower1_index, int tower2_index)
        {
            return TowersPathCellsNb[tower1_index, tower2_index] - GravityFiledCells[tower1_index, tower2_index] + (int)(GravityFiledCells[tower1_index, tower2_index] * ProjectileBase.SpeedReduction);
        }

        public int GetBlockedPathByActiveWall(int tower1_index, int tower2_index)
        {
            return BlockedPathByActiveWall[tower1_index, tower2_index];
        }
        /// <summary>
        /// Copies the cached row so callers may change the result freely. Element 0 holds weighted
        /// distances in ascending order and element 1 the matching tower indices. The length comes
        /// from the current tower count, so towers must not be added or removed after
        /// CalcDistanceBetweenTowers.
        /// </summary>
        public int[][] GetTowersDistSorted(int tower_index)
        {
            int[][] result = new int[2][] { new int[Towers.Count()], new int[Towers.Count()] };
            Array.Copy(TowerDistSorted[tower_index][0], result[0], result[0].Length);
            Array.Copy(TowerDistSorted[tower_index][1], result[1], result[1].Length);

            return result;
        }
        /// <summary>
        /// Returns the closest distance of the closest tower in the list "front_towers".
        /// </summary>
        /// <param name="tower_id"></param>
        /// <param name="front_towers"></param>
        /// <param name="front_tower_id"></param>
        /// <returns></returns>
        public int GetDistToClosestFrontTower(int tower_id, int[] front_towers, out int front_tower_id)
        {
            // front_towers is indexed by tower index and marks candidates with 1. Because the row
            // is sorted by ascending distance, the first marked entry is the nearest, and the
            // tower itself sits at distance 0. With nothing marked, both the result and
            // front_tower_id stay -1.
            int dist_to_closest_enemy = -1;
            front_tower_id = -1;
            int[][] towers_distance_sorted_by_distance = GetTowersDistSorted(tower_id);
            for (int j = 0; j < Towers.Count(); j++)
            {
                if (front_towers[towers_distance_sorted_by_distance[1][j]] == 1)
                {
                    front_tower_id = towers_distance_sorted_by_distance[1][j];
                    dist_to_closest_enemy = towers_distance_sorted_by_distance[0][j];
                    break;
                }
            }
            return dist_to_closest_enemy;
        }
        /// <summary>
        /// Returns the list of Cells between towers.
        /// </summary>
        /// <param name="tower1"></param>
        /// <param name="tower2"></param>
        /// <returns></returns>
        public List<Cell> GetPathBetweenTowers(int tower1, int tower2)
        {
            // Only ordered pairs of different towers are stored, so equal indices, or a call made
            // before CalcDistanceBetweenTowers, throw.
            return TowersPathSet[new Point(tower1, tower2)];
        }
        /// <summary>
        /// Returns the list of GameObjects between towers.
        /// </summary>
        /// <param name="tower1"></param>
        /// <param name="tower2"></param>
        /// <returns></returns> 
        public List<BaseObject> GetPathObjectsBetweenTowers(int tower1, int tower2)
        {
            return TowersPathObjectsSet[new Point(tower1, tower2)];
        }
        /// <summary>
        /// Computes a fresh shortest path on the current map and sums the 3D distances between
        /// consecutive cell V3 positions, scaled by Settings.WorldScale. TowersDist instead uses
        /// the cached path and 2D positions.
        /// </summary>
        public float GetPathLengthBetweenTowers(BaseObject tower1, BaseObject tower2)
        {
            List<Cell> cells = GetShortestPathBetweenTowers(tower1, tower2);
            float length = 0;
            for (int i = 0; i < cells.Count - 1; i++)
            {
                length += Vector3.Distance(cells[i].V3, cells[i + 1].V3) * Settings.WorldScale;
            }
            return length;
        }
        public List<Cell> GetShortestPathBetweenTowers(BaseObject tower1, BaseObject tower2)
        {
            return Map.GetShortestPath2(tower1.GridPosition, tower2.GridPosition);
        }
        public List<Cell> GetShortestPathBetweenTowers(Cell c1, Cell c2)
        {
            return Map.GetShortestPath2(c1, c2);
        }
        public List<Cell> GetStraightPath(Cell origine, Direction dir)
        {
            return Map.GetStraightPath(origine, dir);
        }

        /// <summary>
        /// Must to be called after all towers have been created
        /// </summary>
        public void CalcDistanceBetweenTowers()
        {
            // Everything built here is indexed by a tower's position in TowersOnly, so that list
            // must be final before this runs.
            int num_of_towers = TowersOnly.Count();

            TowersPathCellsNb = new int[num_of_towers, num_of_towers];
            TowersDist = new float[num_of_towers, num_of_towers];

            GravityFiledCells = new int[num_of_towers, num_of_towers];
            BlackHoleCells = new int[num_of_towers, num_of_towers];
            ActiveWallCells = new int[num_of_towers, num_of_towers];
            BlockedPathByActiveWall = new int[num_of_towers, num_of_towers];

            TowersPathSet = new Dictionary<Point, List<Cell>>();
            TowersPathObjectsSet = new Dictionary<Point, List<BaseObject>>();

            TowerDistSorted = new List<int[][]>();

            LongestPath = 0;


            // Each ordered pair's shortest path is stored in TowersPath as a one-element list of
            // paths.
            TowersPath = new List<List<Cell>>[num_of_towers, num_of_towers];
            for (int i = 0; i < num_of_towers; i++)
            {
                for (int j = 0; j < num_of_towers; j++)
                {
                    if (i != j)
                    {
                        List<Cell> temp = Map.GetShortestPath2(TowersOnly[i].GridPosition, TowersOnly[j].GridPosition);
                        var path = new List<List<Cell>> { temp };
                        TowersPath[i, j] = path;
                    }
                }
            }

            for (int i = 0; i < num_of_towers; i++)
            {
                for (int j = 0; j < num_of_towers; j++)
                {
                    if (i != j)
                    {
                        // The path is computed again for the flat lookups below, and from it come
                        // the cell count, the objects along it and the scaled 2D length.
                        List<Cell> path = Map.GetShortestPath2(TowersOnly[i].GridPosition, TowersOnly[j].GridPosition);

                        TowersPathSet.Add(new Point(i, j), path);

                        List<BaseObject> path_obj = Map.GetPathObjects(path);
                        TowersPathObjectsSet.Add(new Point(i, j), path_obj);

                        TowersPathCellsNb[i, j] = path.Count;

                        float temp_dist = 0;
                        for (int k = 0; k < path.Count - 1; k++)
                        {
                            temp_dist += Vector2.Distance(path[k].V2, path[k + 1].V2);
                        }
                        // TowersDist is the sum of 2D distances between consecutive path cells,
                        // scaled by Settings.WorldScale; a path of fewer than two cells gives 0.
                        temp_dist *= Settings.WorldScale;
                        TowersDist[i, j] = temp_dist;

                        // Compute the number of cells with obstacles
                        foreach (Cell cell in path)
                        {
                            // Each cell is counted under at most one kind, tested in the order
                            // gravity field, black hole, active wall, because every match
                            // continues to the next cell.
                            if (Map.IsGravityField(cell))
                            {
                                GravityFiledCells[i, j]++;
                                continue;
                            }
                            if (Map.IsBlackHole(cell))
                            {
                                BlackHoleCells[i, j]++;
                                continue;
                            }
                            if (Map.IsActiveWall(cell))
                            {
                                ActiveWallCells[i, j]++;
                                continue;
                            }
                        }
                    }
                }
            }

            // Builds, for each tower, its weighted distances to every tower sorted ascending, with
            // the tower indices carried along by Array.Sort(keys, items); the tower itself has
            // distance 0. LongestPath becomes the largest weighted distance of any pair.
            for (int i = 0; i < num_of_towers; i++)
            {
                int[] temp_distance = new int[num_of_towers];
                int[] temp_distance_per_tower = new int[num_of_towers];

                for (int j = 0; j < num_of_towers; j++)
                {
                    temp_distance[j] = GetTowersDistanceWithObstacles(i, j);
                    temp_distance_per_tower[j] = j;
                    if (temp_distance[j] > LongestPath)
                    {
                        LongestPath = temp_distance[j];
                    }
                }
                Array.Sort(temp_distance, temp_distance_per_tower);

                int[][] temp = new int[2][] { temp_distance, temp_distance_per_tower };

                TowerDistSorted.Add(temp);
            }

            // These two run last and in this order: the blocking check reads ActiveWallCells and
            // TowersPathSet, and the damage-free routes read BlockedPathByActiveWall and
            // BlackHoleCells.
            CalculateBlockedPathByActiveWall();
            CalculatePathWithoutDamageObstacles();
        }

        /// <summary>
        /// Returns tower indices from tower1 to tower2 along links free of black holes and
        /// active-wall blocking. Pairs without an entry, such as a tower with itself, give a new
        /// empty list. CalcDistanceBetweenTowers must run first, since the dictionary is null
        /// before it.
        /// </summary>
        public List<int> GetPathWithoutDamageObstacles(int tower1, int tower2)
        {
            if (PathWithoutDamageObstacles.ContainsKey(new Point(tower1, tower2)))
                return PathWithoutDamageObstacles[new Point(tower1, tower2)];
            else
                return new List<int>();
        }

        /// <summary>
        /// Returns inverted the path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private List<Cell> ReversePath(List<Cell> path)
        {
            List<Cell> temp = new(path);
            temp.Reverse();
            return temp;
        }

        /// <summary>
        /// For each unordered pair whose path from the lower to the higher index crosses more than
        /// one active-wall cell, predicts whether a projectile can pass every wall. The first wall
        /// gives a window of launch delays in units of ProjectileBase.TimeBetweenCells. Each later
        /// wall gives its own window, and the running window shrinks to their overlap. An empty
        /// overlap marks the pair blocked in both directions and stops the scan.
        /// </summary>
        private void CalculateBlockedPathByActiveWall()
        {
            for (int i = 0; i < TowersOnly.Count(); i++)
            {
                for (int j = i + 1; j < TowersOnly.Count(); j++)
                {
                    if (ActiveWallCells[i, j] > 1)
                    {
                        int time_min = 0;
                        int time_max = 0;
                        int n = GetActiveWallCellsNum(i, j);
                        List<Cell> path = GetPathBetweenTowers(i, j);
                        int k = 0;
                        for (; k < path.Count; k++)
                        {
                            ObstacleWallActive wall = GetActiveWall(path[k]);
                            if (wall != null)
                            {
                                // Time for a projectile to reach cell k. The wall toggles every
                                // ActivityTimer, so the number of toggles until then decides its
                                // state at arrival. Example: with k = 4, TimeBetweenCells 0.5,
                                // ActivityTimer 3 and ElapsedTime 1, arrival is at 2, one toggle
                                // is counted, and the next change comes 3 - 1 - 2 = 0 after
                                // arrival.
                                float projectile_arrr_time = k * ProjectileBase.TimeBetweenCells;
                                float num_tower_swap = (float)Math.Ceiling(projectile_arrr_time / wall.ActivityTimer);
                                float first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                // A negative value means that toggle happens before the projectile
                                // arrives, so the following period is used instead.
                                if (first_time_projectile_close < 0)
                                {
                                    num_tower_swap++;
                                    first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                }
                                bool wasactive = wall.IsActive;
                                // An odd toggle count flips the wall's current IsActive to give
                                // its state at arrival.
                                if ((num_tower_swap % 2) == 1)
                                {
                                    wasactive = !wasactive;
                                }
                                // When the wall is predicted active, the window start is capped at
                                // one period if it lies further out; otherwise it moves on by one
                                // more period.
                                if (wasactive)
                                {
                                    if (first_time_projectile_close > wall.ActivityTimer)
                                    {
                                        first_time_projectile_close = wall.ActivityTimer;
                                    }
                                    else
                                    {
                                        num_tower_swap++;
                                        first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                    }
                                }
                                // Converts the time to whole cell steps: the window opens at
                                // time_min and spans one ActivityTimer. In the example, 0 / 0.5
                                // gives time_min 0, and 3 / 0.5 gives time_max 6.
                                time_min = (int)Math.Ceiling(first_time_projectile_close / ProjectileBase.TimeBetweenCells);
                                time_max = time_min + (int)Math.Floor(wall.ActivityTimer / ProjectileBase.TimeBetweenCells);
                                break;
                            }

                        }

                        // Later walls are scanned starting after the first wall's cell.
                        if (n > 1)
                        {
                            k++;
                            for (; k < path.Count; k++)
                            {
                                ObstacleWallActive wall = GetActiveWall(path[k]);
                                if (wall != null)
                                {
                                    float projectile_arrr_time = k * ProjectileBase.TimeBetweenCells;
                                    float num_tower_swap = (float)Math.Ceiling(projectile_arrr_time / wall.ActivityTimer);
                                    float first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                    if (first_time_projectile_close < 0)
                                    {
                                        num_tower_swap++;
                                        first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                    }
                                    bool wasactive = wall.IsActive;
                                    if ((num_tower_swap % 2) == 1)
                                    {
                                        wasactive = !wasactive;
                                    }
                                    // For later walls, a predicted active state always advances
                                    // one full period, with no capping.
                                    if (wasactive)
                                    {
                                        num_tower_swap++;
                                        first_time_projectile_close = num_tower_swap * wall.ActivityTimer - wall.ElapsedTime - projectile_arrr_time;
                                    }
                                    int local_time_min = (int)Math.Ceiling(first_time_projectile_close / ProjectileBase.TimeBetweenCells);
                                    int local_time_max = local_time_min + (int)Math.Floor(wall.ActivityTimer / ProjectileBase.TimeBetweenCells);

                                    int common_time_min = Math.Max(time_min, local_time_min);
                                    int common_time_max = Math.Min(time_max, local_time_max);

                                    // The pair stays passable only while the overlap is non-empty.
                                    // For example, windows 0 to 6 and 4 to 10 leave 4 to 6, while
                                    // 0 to 6 and 7 to 13 block the pair.
                                    if (common_time_min < common_time_max && common_time_min >= time_min && common_time_max <= time_max)
                                    {
                                        time_min = common_time_min;
                                        time_max = common_time_max;
                                    }
                                    else
                                    {
                                        BlockedPathByActiveWall[i, j] = 1;
                                        BlockedPathByActiveWall[j, i] = 1;
                                        break;
                                    }
                                }

                            }

                        }
                    }

                }
            }
        }

        /// <summary>
        /// For each ordered pair of towers, returns a list of tower indices from i to j. A finite
        /// direct entry gives just [i, j]. Otherwise a Dijkstra-style search from i over
        /// PathMatrix, with float.MaxValue as a missing link, finds an indirect route through other
        /// towers.
        /// </summary>
        private Dictionary<Point, List<int>> ShortestPath(float[,] PathMatrix)
        {
            Dictionary<Point, List<int>> shortest_path = new Dictionary<Point, List<int>>(); ;
            for (int i = 0; i < TowersOnly.Count(); i++)
            {
                for (int j = 0; j < TowersOnly.Count(); j++)
                {
                    if (i != j)
                    {
                        if (PathMatrix[i, j] != float.MaxValue)
                        {
                            List<int> temp = new()
                            {
                                i,
                                j
                            };
                            shortest_path.Add(new Point(i, j), temp);
                        }
                        else
                        {
                            int num_nods = TowersOnly.Count();
                            int[] status = new int[num_nods];
                            float[] distance = new float[num_nods];
                            int[] parent = new int[num_nods];
                            // parent starts at i for every node, so a node that is never improved
                            // reports i as its predecessor; distance starts as the direct weights
                            // from i.
                            for (int a = 0; a < num_nods; a++)
                            {
                                parent[a] = i;
                            }
                            for (int a = 0; a < num_nods; a++)
                            {
                                float d = PathMatrix[i, a];
                                distance[a] = d;
                            }


                            int r = i;
                            status[r] = 1;
                            parent[r] = 0;
                            distance[r] = 0;
                            // Runs until every node is marked visited; status holds only 0 or 1,
                            // so its sum counts the visited nodes.
                            while (status.Sum() != num_nods)
                            {
                                float minvalue = float.MaxValue;
                                int minindex = -1;
                                for (int v = 0; v < num_nods; v++)
                                {
                                    if (status[v] != 1)
                                    {
                                        // The next node is picked by its accumulated distance
                                        // from the source.
                                        float tempvalue = distance[v];
                                        if (tempvalue < minvalue)
                                        {
                                            minvalue = tempvalue;
                                            minindex = v;
                                        }
                                    }
                                }
                                r = minindex;
                                // When every remaining distance is float.MaxValue, none is below
                                // minvalue, so the first unvisited node is taken to keep the loop
                                // moving.
                                if (r == -1)
                                {
                                    for (int v = 0; v < num_nods; v++)
                                    {
                                        if (status[v] == 0)
                                        {
                                            r = v;
                                            break;
                                        }
                                    }
                                }
                                if (r != -1)
                                {

                                    status[r] = 1;
                                    for (int v = 0; v < num_nods; v++)
                                    {
                                        float tempvalue = PathMatrix[r, v];
                                        // Relaxation step. Adding any weight to float.MaxValue
                                        // never gives a smaller value, so blocked links never
                                        // improve a distance.
                                        if (distance[v] > distance[r] + tempvalue)
                                        {
                                            distance[v] = distance[r] + tempvalue;
                                            parent[v] = r;
                                        }
                                    }
                                }
                            }
                            // Walks parent links back from j to i and then reverses them. If j was
                            // never reached, its parent is still i and the route is just [i, j].
                            List<int> temp_path = new List<int>();
                            int t = j;
                            temp_path.Add(t);
                            while (t != i)
                            {
                                temp_path.Add(parent[t]);
                                t = parent[t];
                            }
                            temp_path[temp_path.Count - 1] = i;
                            temp_path.Reverse();

                            shortest_path.Add(new Point(i, j), temp_path);
                        }
                    }
                }
            }
            return shortest_path;
        }

        /// <summary>
        /// The link weight is the pair's path cell count. A path crossing any black-hole cell, or
        /// found blocked by active walls, becomes float.MaxValue, so ShortestPath routes around it
        /// through other towers where it can.
        /// </summary>
        private void CalculatePathWithoutDamageObstacles()
        {
            float[,] PathMatrix = new float[TowersOnly.Count(), TowersOnly.Count()];
            for (int i = 0; i < TowersOnly.Count(); i++)
            {
                for (int j = 0; j < TowersOnly.Count(); j++)
                {
                    if (BlackHoleCells[i, j] != 0 || BlockedPathByActiveWall[i, j] != 0)
                    {
                        PathMatrix[i, j] = float.MaxValue;
                    }
                    else
                    {
                        PathMatrix[i, j] = TowersPathCellsNb[i, j];
                    }
                }
            }
            PathWithoutDamageObstacles = ShortestPath(PathMatrix);
        }

        private List<BaseObject> SortTowersByEnergy(List<Cell> cells)
        {
            return (from item in TowersOnly orderby item.Energy descending select item).ToList();
        }

        /// <summary>
        /// Compute the latency of an event scheduled to trigger at the first 
        /// coming moment after event_start_time
        /// </summary>
        /// <param name="event_start_time"></param>
        /// <param name="world_elapsed_time"></param>
        /// <returns></returns>
        private int ComputeLatency(int event_start_time, int world_elapsed_time)
        {
            int start_buffer = 0;
            int latency = 0;
            int trigger_time;

            if (event_start_time == 0)
            {
                start_buffer = world_elapsed_time; // Still haven't received any event
                trigger_time = (int)Math.Ceiling(start_buffer / (float)EventInterval) * EventInterval; // Round it to be multipler of EventInterval
                latency = world_elapsed_time - trigger_time;
            }
            else
            {
                start_buffer = event_start_time; // Normal case
                trigger_time = (int)Math.Ceiling(event_start_time / (float)EventInterval) * EventInterval; // Round it to be multipler of EventInterval
                if (trigger_time > world_elapsed_time)
                {
                    latency = world_elapsed_time - trigger_time;
                }
                else
                {
                    latency = world_elapsed_time - trigger_time;
                }
            }
            return latency;
        }
        #endregion

        #region Update
        /// <summary>
        /// The init and final animations reach the ground and obstacles only; towers are not
        /// animated here.
        /// </summary>
        public void UpdateInitAnimation(float t)
        {
            Ground.UpdateInitAnimation(t);
            UpdateGameObjectsInitAnimation(t);
        }
        public void UpdateFinalAnimation(float t)
        {
            Ground.UpdateFinalAnimation(t);
            UpdateGameObjectsFinalAnimation(t);
        }
        /// <summary>
        /// Starts each frame with a new message list, so UpdateInput returns only the messages of
        /// the latest Update. ElapsedTime accumulates UpdateCounter.
        /// </summary>
        public void Update(MyGameTime game_time)
        {
            Messages = new List<BaseMessage>();
            ElapsedTime += game_time.UpdateCounter;
            Ground.Update(game_time);
            UpdateGameObjects(game_time);
        }
        public List<BaseMessage> UpdateInput()
        {
            return Messages;
        }
        
        #endregion

        #region Tools
        /// <summary>
        /// TotalTeamEnergy and TowerEnergy read the same entry, as of the latest Update.
        /// </summary>
        public int TotalTeamEnergy(int team)
        {
            return TowerEnergyPerTeam[team];
        }

        /// <summary>
        /// Team indices start at 1 in these loops, so team 0 is never counted as an enemy or in
        /// TotalEnergy.
        /// </summary>
        public int TotalEnemyTowerEnergy(int myteam)
        {
            int energy = 0;
            for (int i = 1; i < TowerEnergyPerTeam.Length; i++)
            {
                if (i != myteam)
                {
                    energy += TowerEnergyPerTeam[i];
                }
            }
            return energy;
        }
        public int TowerEnergy(int team)
        {
            return TowerEnergyPerTeam[team];
        }
        /// <summary>
        /// Bounded by Properties.TeamsNumber rather than the array length, and returns 0 when no
        /// other team has energy.
        /// </summary>
        public int MaxTowerEnemyEnergy(int team)
        {
            int energy = 0;
            for (int i = 1; i < Properties.TeamsNumber; i++)
            {
                if (team != i)
                {
                    int temp = TowerEnergyPerTeam[i];
                    if (temp > energy)
                        energy = temp;
                }
            }
            return energy;
        }
        public int TotalTeamTowers(int team)
        {
            return TowerNumPerTeam[team];
        }

        /// <summary>
        /// Gives the same sum as TotalEnemyTowers: the towers of every team from 1 up, except the
        /// given one.
        /// </summary>
        public int TotalTeamTowersNotMy(int team)
        {
            int towers_num = 0;
            for (int i = 1; i < TowerNumPerTeam.Length; i++)
            {
                if (i != team)
                {
                    towers_num += TowerNumPerTeam[i];
                }
            }
            return towers_num;
        }
        public int TotalEnemyTowers(int myteam)
        {
            int towers_num = 0;
            for (int i = 1; i < TowerNumPerTeam.Length; i++)
            {
                if (i != myteam)
                {
                    towers_num += TowerNumPerTeam[i];
                }
            }
            return towers_num;
        }
        /// <summary>
        /// Returns the value of all Towers energy
        /// </summary>
        /// <returns></returns>
        public int TotalEnergy()
        {
            int energy = 0;
            for (int i = 1; i < TowerEnergyPerTeam.Length; i++)
            {
                int temp = TowerEnergyPerTeam[i];
                energy += temp;
            }
            return energy;
        }

        /// <summary>
        /// Counts only the entries whose Type is Checkpoint.
        /// </summary>
        public int CheckpointsNb()
        {
            int nb = 0;
            foreach (BaseObject obj in CheckPointsOnly)
            {
                if (obj.Type == ObjectType.Checkpoint)
                    nb++;
            }
            return nb;
        }
        /// <summary>
        /// Counts the checkpoints the given team has checked, as reported by each checkpoint.
        /// </summary>
        public int CheckpointsChecked(int team)
        {
            int nb = 0;
            foreach (BaseObject obj in CheckPointsOnly)
            {
                if (obj.Type == ObjectType.Checkpoint)
                    if ((obj as ObstacleCheckPoint).IsChecked(team))
                        nb++;
            }
            return nb;
        }

        /// <summary>
        /// Counts a checkpoint once if any listed team has checked it; the break stops it from
        /// being counted once per team.
        /// </summary>
        public int CheckpointsChecked(int[] teams)
        {
            int nb = 0;
            foreach (BaseObject obj in CheckPointsOnly)
            {
                foreach (int team in teams)
                {
                    if (obj.Type == ObjectType.Checkpoint)
                    {
                        if ((obj as ObstacleCheckPoint).IsChecked(team))
                        {
                            nb++;
                            break;
                        }
                    }
                }
            }
            return nb;
        }
        #endregion


        #region Setters



        /// <summary>
        /// Reset and Restart reach obstacles only; towers keep their state.
        /// </summary>
        public void Reset()
        {
            foreach (ObstacleBase obj in ObstaclesOnly)
            {
                obj.Reset();
            }
        }

        public void Restart()
        {
            foreach (ObstacleBase obj in ObstaclesOnly)
            {
                obj.Restart();
            }
        }


        #endregion
        #region Other
        private void UpdateGameObjects(MyGameTime game_time)
        {
            // Resetting arrays
            for (int i = 0; i < TowerEnergyPerTeam.Length; i++)
            {
                // Totals are rebuilt from scratch on every update, so they reflect the towers as
                // of this update.
                TowerEnergyPerTeam[i] = 0;
                TowerNumPerTeam[i] = 0;
            }

            // Updating towers states
            foreach (TowerBase tower in TowersOnly)
            {
                // tower.Team indexes the per-team arrays, so it must be below their length.
                tower.Update(game_time);
                TowerEnergyPerTeam[tower.Team] += tower.Energy;
                TowerNumPerTeam[tower.Team]++;
            }

            // Updating obstacle states
            foreach (ObstacleBase obs in ObstaclesOnly)
            {
                obs.Update(game_time);
            }

            // Update towers attack
            foreach (BaseObject obj in TowersOnly)
            {
                // Attacks run only after every tower and obstacle has been updated, so they see
                // this frame's state. Each attacking tower gets its own freshly sorted array of
                // towers by descending energy.
                if (obj is IAttack)
                {
                    List<BaseMessage> temp = (obj as IAttack).UpdateAttack(TowersSortedByEnergy);
                    Messages.AddRange(temp);
                }
            }
            // Updating obstacle attack
            foreach (var obs in ObstaclesActive)
            {
                if (obs is IAttack)
                {
                    // Obstacles attack with a null target list, and their messages are added after
                    // those of the towers.
                    List<BaseMessage> temp = (obs as IAttack).UpdateAttack(null);
                    Messages.AddRange(temp);
                }
            }
        }


        private void UpdateGameObjectsInitAnimation(float t)
        {

            foreach (ObstacleBase obs in ObstaclesOnly)
            {
                obs.UpdateInitAnimation(t);
            }
        }

        private void UpdateGameObjectsFinalAnimation(float t)
        {

            foreach (ObstacleBase obs in ObstaclesOnly)
            {
                obs.UpdateFinalAnimation(t);
            }
        }
        #endregion

        #region Neural net

        /// <summary>
        /// Return the state for the neural net.
        /// Please note that (1 / distance) and is between 0.0 (0 distance) and 1.0 (1 max distance)
        /// </summary>
        /// <param name="proj"></param>
        /// <returns></returns>
        public float[] GetState(ProjectileBase proj)
        {
            // The state holds three sector blocks of Settings.NNDirections values each, then 100
            // checkpoint slots. Block 0 is for map edges, holes and walls, block 1 for killers,
            // and block 2 for unchecked checkpoints. Each sector keeps the largest closeness value
            // seen, so the nearest object in each direction wins. Positions use the X and Z of the
            // projectile center.
            int max_points_per_type_of_obstacles = 100;
            int nbr_of_type_of_obstacles = 3; // "KILLER, ATRACTIVE, HOLE"

            // to get wall, take the block values, but use a smaller distance.
            float[] state = new float[Settings.NNDirections * nbr_of_type_of_obstacles + max_points_per_type_of_obstacles];
            float[] angles = new float[Settings.NNDirections * nbr_of_type_of_obstacles + max_points_per_type_of_obstacles]; // In Radians

            for (int i = 0; i < Settings.NNDirections; i++)
            {
                angles[i] = MathHelper.Pi;
            }
            int check_point_counter = 0;

            Vector2 proj_pos = new Vector2(proj.Center.X, proj.Center.Z);

            #region Find the walls
            // Visits the ring of virtual cells one step outside the grid, rows -1 to Rows and
            // columns -1 to Cols, to mark the map edges; the test below skips the inner cells.
            for (int row = -1; row <= Map.Rows; row++)
            {
                for (int col = -1; col <= Map.Cols; col++)
                {
                    if (col == -1 || col == Map.Cols || row == -1 || row == Map.Rows)
                    {
                        // Column maps to X and row to Y, both scaled by Settings.WorldScale, to
                        // match the X and Z of world positions.
                        Vector2 obj_pos = new Vector2(
                            col * Settings.WorldScale,
                            row * Settings.WorldScale);

                        Vector2 dir_dir = obj_pos - proj_pos;
                        dir_dir.Normalize();

                        float atan_angle = (float)Math.Atan2(dir_dir.Y, dir_dir.X);
                        if (atan_angle < 0)
                        {
                            atan_angle = MathHelper.TwoPi + atan_angle;
                        }
                        // Sector by truncation: the full turn splits into NNDirections equal
                        // sectors counted from angle 0. With 8 directions, an angle of 100 degrees
                        // falls in sector 2.
                        int index = (int)(atan_angle / ((Math.PI * 2) / Settings.NNDirections));

                        // Get the wall value
                        float dist = Vector2.Distance(proj_pos, obj_pos);
                        dist /= Settings.WorldScale;
                        // The distance in cells becomes closeness 1 / (dist + 1). For example, 3
                        // cells give 0.25, and with dist above 0 every value stays below 1.
                        float temp_val = 1.0f / (dist + 1);
                        if (dist > 0 && state[index] < temp_val)
                        {
                            state[index] = temp_val;
                        }
                    }
                }
            }
            #endregion

            #region get the other points
            foreach (ObstacleBase obj in ObstaclesOnly)
            {

                // Spawn locations never appear in the state.
                if (obj.Type == ObjectType.SpawnLocation)
                    continue;

                Vector2 obj_pos = new Vector2(
                            obj.Center.X,
                            obj.Center.Z);
                Vector2 proj_pos1 = new Vector2(proj.Center.X, proj.Center.Z);
                Vector2 dir = obj_pos - proj_pos1;
                Vector2 dir_dir = obj_pos - proj_pos1;
                dir_dir.Normalize();

                int offset = -1;

                float atan_angle = (float)Math.Atan2(dir_dir.Y, dir_dir.X);
                if (atan_angle < 0)
                {
                    atan_angle = MathHelper.TwoPi + atan_angle;
                }

                float hemi_angle = (float)(Math.PI * 2 / Settings.NNDirections / 2);
                // Unlike the edge scan, sectors here are rounded to the nearest sector center and
                // wrapped. With 8 directions, 350 degrees rounds to 8, which wraps to sector 0.
                offset = (int)(Math.Round(atan_angle / hemi_angle / 2)) % Settings.NNDirections;

                // An obstacle at the projectile's exact position is skipped.
                if (dir.X == 0 && dir.Y == 0)
                    continue;

                Vector2 proj_pos_1 = new Vector2(proj.Center.X, proj.Center.Z);
                Vector2 obj_pos_1 = new Vector2(obj.Center.X, obj.Center.Z);



                float dist = Vector2.Distance(proj_pos_1, obj_pos_1);
                dist /= Settings.WorldScale;

                bool check_point = false;
                // Holes and walls share block 0 with the edges, killers go to block 1 and
                // unchecked checkpoints to block 2; any other obstacle type is skipped.
                if (obj is ObstacleHole)
                {
                    offset += 0;
                }
                else if (obj is ObstacleKiller)
                {
                    offset += Settings.NNDirections;
                }
                else if (obj is ObstacleCheckPoint)
                {
                    // The counter grows for every checkpoint, checked or not, so each checkpoint
                    // keeps the same trailing slot, and a checked one leaves its sector and slot
                    // untouched. The trailing slots hold at most 100 checkpoints.
                    check_point_counter++;
                    if ((obj as ObstacleCheckPoint).IsChecked(proj.Team))
                    {
                        continue;
                    }
                    offset += Settings.NNDirections * 2;
                    check_point = true;
                }
                else if (!(obj is ObstacleWall))
                {
                    continue;
                }

                // Closeness here is 1 / dist without the +1 of the edge scan, so obstacles closer
                // than one cell give values above 1.
                float value =
                       1.0f / (dist);
                if (dist == 0)
                    value = 1.0f;

                if (state[offset] < value)
                {
                    state[offset] = value;
                }
                // The checkpoint slot is overwritten with this checkpoint's closeness rather than
                // kept at a maximum.
                if (check_point)
                    state[Settings.NNDirections * nbr_of_type_of_obstacles + check_point_counter - 1] =
                        1.0f / (dist);
            }
            #endregion
            Vector3.Normalize(proj.Center - proj.CenterPrev);

            return state;
        }
        /// <summary>
        /// Records proj.Steps in a checkpoint's slot the first time the projectile's team is seen
        /// to have checked it; a slot holding 0 means not yet recorded. Slots follow the order of
        /// Checkpoint-type obstacles in ObstaclesOnly, so the array needs one slot per checkpoint.
        /// </summary>
        public void UpdateCheckPointsSteps(ProjectileBase proj, float[] checkpoint_steps)
        {
            int index = 0;
            foreach (ObstacleBase obj in ObstaclesOnly)
            {
                if (obj.Type == ObjectType.Checkpoint)
                {
                    if ((obj as ObstacleCheckPoint).IsChecked(proj.Team) && checkpoint_steps[index] == 0)
                    {
                        checkpoint_steps[index] = proj.Steps;
                    }
                    index++;
                }
            }
        }
        #endregion

        /// <summary>
        /// Draws the ground and obstacles only; towers are not drawn here, and DrawText covers
        /// their text.
        /// </summary>
        public void Draw(Effect effect)
        {
            Ground.Draw(effect);
            foreach (ObstacleBase obj in ObstaclesOnly)
            {
                obj.Draw(effect);
            }
        }

        public void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            foreach (var tower in TowersOnly)
            {
                (tower as TowerBase).DrawText(sprite_batch, camera);
            }

        }


        /// <summary>
        /// Builds a boss from the current XML element. Only the TargetTowerBoss type is recognised;
        /// any other Type gives null.
        /// </summary>
        public static BossBase LoadBoss(XmlReader reader)
        {

            if (reader["Type"] == "TargetTowerBoss")
            {
                BossTargetTower boss = new BossTargetTower(reader);
                return boss;
            }
            return null;
        }



        /// <summary>
        /// Towers are written first, in list order, then obstacles.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            SaveTower(writer);
            SaveObstacle(writer);
        }
        private void SaveTower(XmlWriter writer)
        {
            foreach (TowerBase tower in TowersOnly)
            {
                tower.Save(writer);
            }
        }
        private void SaveObstacle(XmlWriter writer)
        {
            // Obstacles are ordered by type, then grid X, then grid Y, so the output does not
            // depend on the order in which they were added.
            foreach (ObstacleBase obs in ObstaclesOnly.OrderBy(c => c.Type).ThenBy(c => c.GridPosition.X).ThenBy(c => c.GridPosition.Y))
            {
                obs.Save(writer);
            }
        }



        /// <summary>
        /// Removes the most recently added obstacle by its cell, through RemoveObject's search;
        /// returns false when there are no obstacles.
        /// </summary>
        public bool RemoveLastObstacle()
        {
            if (ObstaclesOnly.Count > 0)
            {
                RemoveObject(ObstaclesOnly.Last().GridPosition);
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Looks only at obstacles: returns the last one added, or null when there are none.
        /// </summary>
        public BaseObject GetLastObject()
        {
            if (ObstaclesOnly.Count > 0)
            {
                return ObstaclesOnly.Last();
            }
            else
            {
                return null;
            }

        }
    }
}

/*
 * Holds one playable level: it loads the grid, tiles, towers, obstacles and bosses from level XML,
 * read either from a cached string or from a file, and Save writes them back out as a Level
 * element. Objects live in a GameObjectsManager and a ProjectileManager, asteroids in an
 * AsteroidManager, and collision meshes in a PhysicalSpace. Obstacle adds and removals and
 * projectile creation also update that physics space. SetSize must run before anything is added,
 * because it replaces every manager and rewires the manager events, which the world re-raises with
 * itself as sender. After loading, Activate builds the ground, geometry and physics once; each
 * frame, Update advances time and the managers, and HandleInput turns messages into actions and
 * then resolves collisions.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.Managers;
using MainComponents.GameObjects;
using AsteroidManager = Managers.AsteroidManager;

namespace MainComponents
{
	//----------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------
	public class World
    {
        /// <summary>
        /// Both projectile events are re-raised from the ProjectileManager with this world as
        /// sender. The handlers then also add the projectile to the physics space, or its bits when
        /// it is destroyed.
        /// </summary>
        public event EventHandler<ProjectileManagerArgs> OnProjectileCreation;
        public event EventHandler<ProjectileManagerArgs> OnProjectileDestruction;

        /// <summary>
        /// Subscribing to these world events rather than to the manager still works after SetSize,
        /// which replaces the manager and hooks the new one to the same forwarding handlers.
        /// </summary>
        public event EventHandler<BaseObjectArgs> OnTowerLevelUpEnd;
        public event EventHandler<BaseObjectArgs> OnTowerLevelUpStart;
        public event EventHandler<BaseObjectArgs> OnTowerTeamChange;
        /// <summary>
        /// Raised with empty EventArgs after any of the three asteroid kinds is queued.
        /// </summary>
        public event EventHandler<EventArgs> OnAsteroidCreation;

        public event EventHandler<EventArgs> OnCheckpointActivation;

        private GameObjectsManager GameObjectsManager;
        private ProjectileManager ProjectileManager;
        private readonly ParticleManager ParticleManager = new ParticleManager();
        private AsteroidManager AsteroidManager;
        /// <summary>
        /// One trace plane per grid cell, indexed [column, row], marking cells that lie on any
        /// shortest tower-to-tower path. UpdateVisualPath rebuilds it.
        /// </summary>
        private PlaneActive[,] StartTowerPlaneAll;
        /// <summary>
        /// Orange segment lists for each tower pair, indexed by tower indices. Each pair's list is
        /// stored under both [i, j] and [j, i].
        /// </summary>
        private List<PlaneStretchable>[,] TowersPathLines;
		/// <summary>
		/// Started in SetSize and restarted by StopStartTimer at both ends of Update.
		/// </summary>
		private Stopwatch StopWatch;
		/// <summary>
		/// When a level is loaded, this is chosen from the level number, not read from the file.
		/// Save writes it out as BkgId.
		/// </summary>
		public int BackgroundInd;
		public int Rows { get; protected set; }
        public int Cols { get; protected set; }
        public MyGameTime MyTime { get; protected set; }

        public GameObjectsManager ObjectsManager { get { return GameObjectsManager; } }
        public ProjectileManager ProjectilesManager { get { return ProjectileManager; } }
        public BoundingBox[] TowerBoundingBox { get { return GameObjectsManager.TowerBoundingBox; } }
        public BoundingBox[][] BackgroudBoundingBox { get { return GameObjectsManager.Ground.BoundingBox; } }

        public BaseObject[] Towers { get { return GameObjectsManager.Towers; } }
        public BaseObject[] Obstacles { get { return GameObjectsManager.Obstacles; } }
        public BaseObject[] ObstaclesActive { get { return GameObjectsManager.ObstaclesActive; } }
        public BaseObject[] ObstaclesPassive { get { return GameObjectsManager.Walls; } }

        public int TowersNum { get { return GameObjectsManager.Towers.Length; } }
        /// <summary>
        /// Fixed at two, whatever number of teams the managers hold.
        /// </summary>
        public int TeamsNum { get { return 2; } }

        public Cell SpawnLocation { get { return GameObjectsManager.SpawnLocation; } }

        /// <summary>
        /// Starting energy for characters added through AddCharacter(team) and
        /// AddCharacterAtLoaction. The protected constructor sets it to 1.
        /// </summary>
        public int InitEnergy { get; protected set; }

        public int PhysicalObjectsNb { get { return PhysicalSpace.Size; } }

        /// <summary>
        /// Filled by AddMessage and AddMessages. HandleInput and HandleMessages work on the list
        /// passed to them instead, because their parameter has the same name and hides this field.
        /// </summary>
        private readonly List<BaseMessage> Messages = new List<BaseMessage>();
        /// <summary>
        /// One slot per character index. A slot is filled from GameObjectsManager.GetState on each
        /// update while that character exists; otherwise it keeps its last value, or null.
        /// </summary>
        public float[][] CharacterState = new float[Settings.MaxCharactersNumber][];
        /// <summary>
        /// Holds, per character, one value per checkpoint. AddCharacter creates the array and
        /// UpdateCharacterState refreshes it in place.
        /// </summary>
        public float[][] CheckPointsMinSteps = new float[Settings.MaxCharactersNumber][];

        private readonly Physics.PhysicalSpace PhysicalSpace;

        //----------------------------------------------------------------------------------
        protected World()
        {
            // Every public constructor chains here, so these defaults and the physics space exist
            // before SetSize runs or loading starts.
            InitEnergy = 1;
            // A bow obstacle raises this to its Team only when that team is higher. The value
            // therefore stays 1000 unless some bow has a larger team.
            MaxBowTeam = 1000;
            PhysicalSpace = new Physics.PhysicalSpace();
        }

        //----------------------------------------------------------------------------------
        public World(int rows, int cols)
            : this()
        {
            // Builds empty managers for a rows by cols grid. No tiles or objects are loaded.
            SetSize(rows, cols);
        }

        //----------------------------------------------------------------------------------
        public World(World world)
            : this()
        {
            // Size comes first because SetSize replaces the managers. Towers and then obstacles
            // are cloned through the normal add methods, so the copy gets its own physics entries
            // and the respawn difficulty filter is applied again.
            SetSize(world.Rows, world.Cols);
            CopyTowers(world);
            CopyObstacles(world);
        }

        //----------------------------------------------------------------------------------
        private XmlReader Reader;
        /// <summary>
        /// Guards Activate so its setup runs only once. AddObstcle also reads it, to build geometry
        /// for obstacles added after activation.
        /// </summary>
        private bool IsActivated = false;
        public int MaxBowTeam;
        /// <summary>
        /// Tile ids in the order of the Level attributes t0, t1, and so on. Activate hands them to
        /// the ground.
        /// </summary>
        public int[] TilesId;
        private int BkgId;

        /// <summary>
        /// Two loading modes. With load_object_in_update, the constructor stops after the Level
        /// element and leaves Reader open, so LoadNextObjects can add objects a few at a time.
        /// Otherwise every object is created here and tower distances are computed at the end.
        /// </summary>
        public World(int level, bool load_object_in_update = true, bool from_cache = true) : this()
        {
            // This array is static, so it is shared by every world and reset each time a level is
            // loaded through this constructor.
            TowerMagic.EnergyMagic = new int[Settings.MaxTeamsNumber];
            Stream fs = null;
            // Cached levels come from Settings.LevelData, which is indexed from 0 while level
            // numbers start at 1.
            if (from_cache)
                Reader = XmlReader.Create(new StringReader(Settings.LevelData[level - 1]));
            else
            {
                // Any failure to open the file surfaces as a FieldAccessException carrying the
                // full level path, in place of the original I/O exception.
                try
                {
                    fs = new FileStream(Settings.FullLevelPath(level), FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception)
                {
                    throw new FieldAccessException("cant find level:" + Settings.FullLevelPath(level));
                }
                Reader = XmlReader.Create(fs);
            }

            // Only elements with attributes matter. The Level element must come before any object,
            // because SetSize inside it replaces the managers and would drop anything added
            // earlier, and obstacles take Rows and Cols from it.
            while (Reader.Read())
            {
                if (Reader.HasAttributes)
                {
                    switch (Reader.Name)
                    {
                        case "Level":
                            int cols = int.Parse(Reader["Cols"]);
                            int rows = int.Parse(Reader["Rows"]);

                            // Levels share a background in blocks of six and wrap around the list.
                            // With a three-entry list, level 7 gives (6 / 6) % 3 = 1, and level 19
                            // gives 18 / 6 = 3 and 3 % 3 = 0.
                            BackgroundInd = Settings.BackgroundsIndGame[((level-1) / 6) %Settings.BackgroundsIndGame.Length];
                            TilesId = new int[cols * rows];
                            // Reads t0, t1 and onward until the first missing attribute; later
                            // entries stay 0. With 20 cells and only t0 to t4 present, TilesId[5]
                            // onward is 0.
                            for (int i = 0; i < cols * rows; i++)
                            {
                                if (Reader["t" + i] != null)
                                {
                                    int id = int.Parse(Reader["t" + i]);
                                    TilesId[i] = id;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            SetSize(rows, cols);
                            // In deferred mode the reader, and any file stream behind it, stay
                            // open here for LoadNextObjects, which later closes the reader.
                            if (load_object_in_update) 
                                return;
                            break;
                        case "Tower":
                            if (!load_object_in_update) 
                                AddTower(Reader);
                            break;
                        case "Obstacle":
                            if (!load_object_in_update) 
                                AddObstcle(Reader, Rows, Cols);
                            break;
                        case "Boss":
                            if (!load_object_in_update) 
                                AddBoss(Reader);
                            break;
                        default:
                            break;
                    }
                }
            }
            // Only reached in full-load mode, after the whole document has been read.
            Reader.Close();
            if (!from_cache) fs.Close();

            // Runs after every tower is in place, so the pair distances cover all of them.
            GameObjectsManager.CalcDistanceBetweenTowers();
        }
        /// <summary>
        /// Should follow loading. Obstacles added after this point build their geometry at once,
        /// because IsActivated is then true.
        /// </summary>
        public void Activate()
        {
            if (IsActivated) return;

            // The tiles go to the ground before the manager activates, so activation can use them.
            GameObjectsManager.Ground.TilesId = TilesId;
            GameObjectsManager.Activate();
            SetBackgroundVisibility();
            PhysicsInitializeGeometry();
            // A null selection highlights nothing, so every path is drawn red.
            UpdateVisualPath(null);
            IsActivated = true;
        }
        /// <summary>
        /// An obstacle whose first mesh already has physics is skipped, so meshes added earlier by
        /// AddObstcle are not registered twice. Holes are never given meshes in physics, matching
        /// AddObstcle.
        /// </summary>
        public void PhysicsInitializeGeometry()
        {
            PhysicalSpace.CreateGround(GameObjectsManager.Ground);
            foreach (BaseObject o in GameObjectsManager.Obstacles)
            {
                if (!(o is ObstacleHole) && o.Geometry3D.Count > 0 && !o.Geometry3D[0].PhysicsInitialized)
                    PhysicalSpace.AddObjects(o.Geometry3D);
            }
        }
        public void DisposePhysics()
        {
            PhysicalSpace.Dispose();
        }
        /// <summary>
        /// Obstacles with DrawGround false hide the ground cube in their cell. Checkpoints copy
        /// that cube's texture as their second texture.
        /// </summary>
        private void SetBackgroundVisibility()
        {
            foreach (BaseObject o in GameObjectsManager.Obstacles)
            {
                ObstacleBase ob = o as ObstacleBase;
                if (!ob.DrawGround)
                    GameObjectsManager.Ground.CubeVisibility(o.GridPosition, false);

                BaseObject3D cube = GameObjectsManager.Ground.GetCube(o.GridPosition);
                if (cube != null && o.Type == ObjectType.Checkpoint)
                    o.Geometry3D[0].Texture2 = cube.Texture;
            }
        }
        //----------------------------------------------------------------------------------
        public void SetSize(int rows, int cols)
        {
            // Calling this again discards every object, projectile and asteroid, because all three
            // managers and both path arrays are created anew.
            Rows = rows;
            Cols = cols;
            MyTime = new MyGameTime(16);
            StartTowerPlaneAll = new PlaneActive[Cols, Rows];
            TowersPathLines = new List<PlaneStretchable>[Cols, Rows];

            // The event hookups must follow creation, since each call makes new manager instances
            // that have no subscribers yet.
            GameObjectsManager = new GameObjectsManager(Rows, Cols);
            ProjectileManager = new ProjectileManager(Rows, Cols);
            AsteroidManager = new AsteroidManager();

            GameObjectsManager.OnTowerLevelUpStart += Event_OnTowerLevelUpStart;
            GameObjectsManager.OnTowerLevelUpEnd += Event_OnTowerLevelUpEnd;
            GameObjectsManager.OnTowerTeamChange += Event_OnTowerTeamChange;
            GameObjectsManager.OnCheckPoint += Event_OnCheckPointActivation;
            ProjectileManager.OnProjectileCreation += Event_OnProjectileCreation;
            ProjectileManager.OnProjectileDestruction += Event_OnProjectileDestruction;
            // Defence towers take their laser beams and their zone's ground cubes from these as
            // they are built, so both are handed on before any tower is added.
            GameObjectsManager.SetParticleManager(ParticleManager);
            GameObjectsManager.SetBackground(GameObjectsManager.Ground);

            StopWatch = new Stopwatch();
            StopWatch.Start();
        }
        //----------------------------------------------------------------------------------
        public void RemoveUnavailableCells(ref List<Cell> path)
        {
            GameObjectsManager.RemoveUnavailableCells(ref path);
        }
        //----------------------------------------------------------------------------------
        private void Event_OnTowerLevelUpStart(object sender, BaseObjectArgs event_args)
        {
            if (OnTowerLevelUpStart != null)
                OnTowerLevelUpStart(this, event_args);
        }
        //--------------------------------------------------------
        private void Event_OnTowerLevelUpEnd(object sender, BaseObjectArgs event_args)
        {
            if (OnTowerLevelUpEnd != null)
                OnTowerLevelUpEnd(this, event_args);
        }
        //--------------------------------------------------------
        private void Event_OnTowerTeamChange(object sender, BaseObjectArgs event_args)
        {
            if (OnTowerTeamChange != null)
                OnTowerTeamChange(this, event_args);
        }
        //-------------------------------------------------
        private void Event_OnCheckPointActivation(object sender, BaseObjectArgs event_args)
        {
            if (OnCheckpointActivation != null)
                OnCheckpointActivation(this, event_args);
        }
        //-------------------------------------------------
        private void Event_OnProjectileCreation(object sender, ProjectileManagerArgs event_args)
        {
            // External subscribers are told first, then the new projectile joins the physics
            // space.
            if (OnProjectileCreation != null)
                OnProjectileCreation(this, event_args);
            PhysicalSpace.AddObjects(event_args.Projectile);
        }
        //-------------------------------------------------
        private void Event_OnProjectileDestruction(object sender, ProjectileManagerArgs event_args)
        {
            if (OnProjectileDestruction != null)
                OnProjectileDestruction(this, event_args);
            // On destruction, the projectile's bits are added to physics; nothing is removed here.
            PhysicalSpace.AddProjectileBits(event_args.Projectile);
        }

        //----------------------------------------------------------------------------------
        public bool AddTower(TowerBase tower)
        {
            // Clearing the cell first drops any existing object there, together with its physics
            // meshes, so the tower replaces it.
            RemoveObject(tower.GridPosition);
            return GameObjectsManager.AddTower(tower);
        }

        //----------------------------------------------------------------------------------
        public bool AddTower(XmlReader reader)
        {
            // Each tower kind accepts its short name or the name with a Tower suffix, so both
            // "Fast" and "FastTower" build a TowerFast.
            string type = reader["Type"];
            TowerBase tower = null; ;

            switch (type)
            {
                case "OrdinaryTower":
                case "Ordinary":
                    tower = new TowerOrdinary(reader);
                    break;
                case "DefenceTower":
                case "Defence":
                    tower = new TowerDefence(reader);
                    break;
                case "AttackTower":
                case "Attack":
                    tower = new TowerAttack(reader);
                    break;
                case "MagicTower":
                case "Magic":
                    tower = new TowerMagic(reader);
                    break;
                case "FastTower":
                case "Fast":
                    tower = new TowerFast(reader);
                    break;
                default:
                    break;
            }
            return AddTower(tower);
        }

        //----------------------------------------------------------------------------------
        public BaseObject GetObject(Cell object_pos)
        {
            // Towers are searched before obstacles, and the first object found in the cell is
            // returned. Returns null when nothing occupies the cell.
            foreach (var tower in Towers)
            {
                if (tower.GridPosition == object_pos)
                    return tower;
            }
            foreach (var obstacle in Obstacles)
            {
                if (obstacle.GridPosition == object_pos)
                    return obstacle;
            }
            return null;
        }
        //----------------------------------------------------------------------------------
        public bool AddObstcle(ObstacleBase obstacle)
        {
			// Outside the editor, a respawn location whose DifficultyLevel is below the user's
			// difficulty is rejected with false and nothing changes. With difficulty 2, a level 1
			// respawn is dropped and a level 2 or 3 respawn is kept.
			if(!Settings.Editor && obstacle.Type == ObjectType.RespawnLocation && (obstacle as ObstacleRespawnLocation).DifficultyLevel < Settings.UserSettings.Difficulty)
				return false;

			// Visibility is read before RemoveObject, because that call can put a ground box back
			// into physics when it removes a hole or mover.
			bool isVisible = false;
            CubeBackground oldObs = GameObjectsManager.Ground.GetCube(obstacle.GridPosition);
            if (oldObs != null && oldObs.IsVisible) 
                isVisible = true;

            RemoveObject(obstacle.GridPosition);
            bool addObstacle = GameObjectsManager.AddObstcle(obstacle);
            // Before activation, Activate builds the geometry later. After activation, the
            // obstacle must build its own here, before its meshes go to physics.
            if (IsActivated)
                obstacle.InitializeGeometry();

            // A hole or mover takes the place of solid ground, so the visible cube's box leaves
            // physics when the obstacle is accepted. A hole on a visible cube removes the box and
            // adds no meshes; a mover removes the box and adds its own meshes.
            if ((obstacle is ObstacleHole) || (obstacle is ObstacleMover))
            {
                if (addObstacle && isVisible)
                    PhysicalSpace.RemoveObject(oldObs);
            }
            // Holes never add meshes to physics; every other obstacle does.
            if (!(obstacle is ObstacleHole))
                PhysicalSpace.AddObjects(obstacle.Geometry3D);

            return addObstacle;
        }
        //----------------------------------------------------------------------------------
        public bool AddObstcle(XmlReader reader, int world_rows, int world_cols, bool init_geometry = false)
        {
            string type = reader["Type"];
            ObstacleBase obstacle = null; ;

            switch (type)
            {
                case "Wall":
                    obstacle = new ObstacleWall(reader);
                    break;
                case "Water":
                    obstacle = new ObstacleWater(reader);
                    break;
                case "ActiveWall":
                    obstacle = new ObstacleWallActive(reader);
                    break;
                case "Hole":
                    obstacle = new ObstacleHole(reader);
                    break;
                case "BlackHole":
                    obstacle = new ObstacleBlackHole(reader);
                    break;
                case "ActiveHole":
                    obstacle = new ObstacleActiveHole(reader);
                    break;
                case "GravityField":
                    obstacle = new ObstacleGravityField(reader);
                    break;
                case "SpeedField":
                    obstacle = new ObstacleSpeedField(reader);
                    break;
                case "ToxicField":
                    obstacle = new ObstacleToxicField(reader);
                    break;
                case "WeakGround":
                    obstacle = new ObstacleWeakGround(reader);
                    break;
                case "Killer":
                    obstacle = new ObstacleKiller(reader);
                    break;
                // "Pyramid" builds the same ObstacleKiller as "Killer".
                case "Pyramid":
                    obstacle = new ObstacleKiller(reader);
                    break;
                case "Mover":
                    obstacle = new ObstacleMover(reader);
                    break;
                case "Bow":
                    obstacle = new ObstacleBow(reader);
                    // MaxBowTeam keeps the highest bow team seen, starting from 1000.
                    if (obstacle.Team > MaxBowTeam)
                        MaxBowTeam = obstacle.Team;
                    break;
                case "Laser1D":
                    // Laser obstacles receive the grid size, which the loaders pass in from the
                    // Level element's Rows and Cols.
                    obstacle = new ObstacleLaser1D(reader, world_rows, world_cols);
                    break;
                case "Laser2D":
                    obstacle = new ObstacleLaser2D(reader, world_rows, world_cols);
                    break;
                case "Checkpoint":
                    obstacle = new ObstacleCheckPoint(reader);
                    break;
                case "SpawnLocation":
                    obstacle = new ObstacleSpawnLocation(reader);
                    break;
                case "RespawnLocation":
                    obstacle = new ObstacleRespawnLocation(reader);
                    break;
                case "Mill":
                    obstacle = new ObstacleMill(reader);
                    break;
            }
            return AddObstcle(obstacle);
        }

        //----------------------------------------------------------------------------------
        public bool AddBoss(BossBase boss)
        {
            return GameObjectsManager.AddBoss(boss);
        }

        //----------------------------------------------------------------------------------
        public bool AddBoss(XmlReader reader)
        {
            string type = reader["Type"];
            BossBase boss = null;

            // Only the TargetTowerBoss type is recognised.
            if (type == "TargetTowerBoss")
            {
                boss = new BossTargetTower(reader);
            }
            return AddBoss(boss);
        }

        //----------------------------------------------------------------------------------
        public bool AddGround(Cell cell)
        {
            // Removing first frees the cell and its physics meshes, then the ground cube is shown
            // again in its default colour. Always returns true.
            RemoveObject(cell);
            GameObjectsManager.Ground.CubeVisibility(cell, true);
            GameObjectsManager.Ground.SetDefaultColor(cell);
            return true;
        }

        //----------------------------------------------------------------------------------
        public bool RemoveLastObject()
        {
            // The last object's cell is turned back into plain ground through AddGround. Returns
            // false only when the manager has no last object.
            BaseObject temp_obj = GameObjectsManager.GetLastObject();
            if (temp_obj != null)
            {
                AddGround(temp_obj.GridPosition);
                return true;
            }
            return false;
        }

        //----------------------------------------------------------------------------------
        public bool RemoveObject(Cell cell)
        {
            // When the removed object had meshes, they leave physics. When a hole or mover is
            // removed, a solid ground box is restored in its cell. The result is true only when
            // the object had meshes.
            BaseObject obj = GameObjectsManager.RemoveObject(cell);
            if (obj != null && obj.Geometry3D != null && obj.Geometry3D.Count > 0)
            {
                PhysicalSpace.RemoveObjects(obj.Geometry3D);
                if (obj is ObstacleHole || obj is ObstacleMover)
                    PhysicalSpace.AddBox(GameObjectsManager.Ground.GetCube(obj.GridPosition));
                return true;
            }
            else if (obj is ObstacleHole || obj is ObstacleMover)
            {
                CubeBackground cube = GameObjectsManager.Ground.GetCube(obj.GridPosition);
                PhysicalSpace.AddBox(cube);
            }

            return false;
        }

        //----------------------------------------------------------------------------------
        private void CopyTowers(World world)
        {
            foreach (BaseObject old_tower in world.Towers)
            {
                // Each source tower is cloned, so the two worlds do not share tower instances.
                BaseObject temp_tower = (old_tower as TowerBase).Clone() as TowerBase;
                AddTower(temp_tower as TowerBase);
            }
        }

        //----------------------------------------------------------------------------------
        private void CopyObstacles(World world)
        {
            foreach (BaseObject old_obstacle in world.Obstacles)
            {
                BaseObject temp_obstacle = (old_obstacle as ObstacleBase).Clone() as ObstacleBase;
                AddObstcle(temp_obstacle as ObstacleBase);
            }
        }

        //----------------------------------------------------------------------------------
        public void AddMessage(BaseMessage msg)
        {
            Messages.Add(msg);
        }
        public void AddMessages(List<BaseMessage> messages)
        {
            foreach (var message in messages)
            {
                Messages.Add(message);
            }
        }
        /// <summary>
        /// Passes the target, the elapsed time, a zero time shift and the start value to the
        /// asteroid manager, then notifies subscribers. Ice and toxic asteroids follow the same
        /// steps with a start value of 9000 instead of 10.
        /// </summary>
        public void AddAsteroidFire(Cell target, int world_elapsed_time, int event_start_time = 0)
        {
            int start = 10;

            var r = new Random(Guid.NewGuid().GetHashCode());
            int fire_time_shift = 0;

            AsteroidManager.AddAsteroidFire(target, world_elapsed_time, fire_time_shift, start);
            if (OnAsteroidCreation != null)
                OnAsteroidCreation(this, new EventArgs());
        }
        public void AddAsteroidIce(Cell target, int world_elapsed_time, int event_start_time = 0)
        {
            int start = 9000;

            var r = new Random(Guid.NewGuid().GetHashCode());
            int fire_time_shift = 0;

            AsteroidManager.AddAsteroidIce(target, world_elapsed_time, fire_time_shift, start);
            if (OnAsteroidCreation != null)
                OnAsteroidCreation(this, new EventArgs());
        }
        public void AddAsteroidToxic(Cell target, int world_elapsed_time, int event_start_time = 0)
        {
            int start = 9000;

            var r = new Random(Guid.NewGuid().GetHashCode());
            int fire_time_shift = 0;
            AsteroidManager.AddAsteroidToxic(target, world_elapsed_time, fire_time_shift, start);
            if (OnAsteroidCreation != null)
                OnAsteroidCreation(this, new EventArgs());
        }
        public void AttackFromSellected(Cell destination_pos, int team, ProjectileEnergy energy, int world_elapsed_time, int latency = 0)
        {
            // The destination is looked up once. If the cell holds no tower, nothing is fired, but
            // selections are still cleared.
            TowerBase destination_tower = GameObjectsManager.GetTower(destination_pos);
            // Every selected tower of the team fires except the destination itself, and each is
            // deselected afterwards whether or not it fired. With towers A and B selected and A as
            // the target, only B fires and both end up unselected.
            foreach (var tower in GameObjectsManager.GetSelectedTowers(team))
            {
                if (destination_tower != null && tower != destination_tower)
                {
                    // HandleMessages passes the current tick as latency, so the projectile's delay
                    // equals that tick.
                    int delay = latency;

                    // Uses the path stored for the two towers' IDs rather than a fresh search.
                    var path = GameObjectsManager.GetPathBetweenTowers(tower.ID, destination_tower.ID);
                    ProjectileManager.AddProjectile(tower, destination_tower, team, path ,energy, delay, 0);
                }
                tower.IsSelected = false;
            }
        }

        //----------------------------------------------------------------------------------
        public void AddCharacter(int team)
        {
            // Does nothing when the map has no spawn location.
            if (SpawnLocation != null)
                AddCharacter(SpawnLocation, team, InitEnergy);
        }
        //----------------------------------------------------------------------------------
        public void AddCharacterAtLoaction(Cell spawn_location, int team)
        {
            if (spawn_location != null)
                AddCharacter(spawn_location, team, InitEnergy);
        }
        //----------------------------------------------------------------------------------
        public void RemoveCharacter(int team)
        {
            // Removal is delegated to the projectile manager; the character's state and checkpoint
            // arrays here are left as they were.
            ProjectileManager.RemoveCharacter(team);
        }
        //----------------------------------------------------------------------------------
        public void AddCharacter(Cell pos, int team, int energy)
        {
            ProjectileManager.AddCharacter(pos, team, energy);
            // A new character starts with no checkpoint steps and a state the bots can read at once.
            CheckPointsMinSteps[team] = new float[CheckpointsNb()];
            UpdateCharacterState(team);
        }

        //----------------------------------------------------------------------------------
        public void AddProjectileStraight(Cell pos, int team, int speed, int acceleration, int damage, int direction, int form_type, int appering_time, int size_xyz)
        {
            ProjectileManager.AddStraightProjectile(pos, team, speed, acceleration, damage, direction, form_type, appering_time, size_xyz);
        }

        //----------------------------------------------------------------------------------
        public void MoveCharacter(float shift_x, float shift_y, int team)
        {
            ProjectileManager.MoveCharacter(shift_x, shift_y, team);
        }

        //----------------------------------------------------------------------------------
        public void LevelUp(Cell cell, int team, int event_start_time, int world_elapsed_time)
        {
            GameObjectsManager.LevelUp(cell, team, event_start_time, world_elapsed_time);
        }

        //----------------------------------------------------------------------------------
        public void Sellect(Cell cell, int team)
        {
            GameObjectsManager.Sellect(cell, team);
        }

        //----------------------------------------------------------------------------------
        public void UnSellect(Cell cell, int team)
        {
            GameObjectsManager.UnSellect(cell, team);
        }

        //----------------------------------------------------------------------------------
        public void LocalGame(bool local_game)
        {
            GameObjectsManager.LocalGame(local_game);
        }

        //----------------------------------------------------------------------------------
        public void UpdateVisualPath(BaseObject selected_object)
        {
            // With no towers, the previous planes and lines are left untouched.
            if (Towers.Length == 0) return;

            // Every cell is cleared before rebuilding, so paths to towers that no longer exist
            // disappear.
            for (int i = 0; i < Cols; i++)
                for (int j = 0; j < Rows; j++)
                {
                    StartTowerPlaneAll[i, j] = null;
                    TowersPathLines[i, j] = new List<PlaneStretchable>();
                }

            // Index into colors: 0 gives red for ordinary paths, 1 gives green for paths that
            // touch the selected object.
            int mod = 0;
            var colors = new Color[] { Color.Red, Color.Green };
            var stretch_coef = new Vector3(1, 1, 0.025f);
            // Each unordered pair is visited once; three towers give the pairs (0,1), (0,2) and
            // (1,2).
            for (int i = 0; i < Towers.Length; ++i)
            {
                for (int j = i + 1; j < Towers.Length; ++j)
                {
                    mod = 0;
                    if (Towers[i] == selected_object || Towers[j] == selected_object)
                        mod = 1;

                    var path = GameObjectsManager.GetShortestPathBetweenTowers(Towers[i], Towers[j]);
                    if (path != null)
                    {
                        for (int k = 0; k < path.Count; k++)
                        {
                            // A cell gets a plane when it is empty, and its plane is replaced when
                            // the current pair is highlighted. Green therefore overwrites red, but
                            // red never overwrites an existing plane.
                            if (StartTowerPlaneAll[path[k].X, path[k].Y] == null
                                || StartTowerPlaneAll[path[k].X, path[k].Y] != null && mod == 1)
                            {
                                StartTowerPlaneAll[path[k].X, path[k].Y] = new PlaneActive(new Vector3(0), colors[mod], new Vector3(1, 1, 1) * Settings.WorldScale, GraphicManager.ProjectileTrace);
                                // Planes sit at height 2, above the cell's X and Y scaled by
                                // WorldScale.
                                StartTowerPlaneAll[path[k].X, path[k].Y].Position = new Vector3(path[k].X * Settings.WorldScale, 2, path[k].Y * Settings.WorldScale);
                            }
                        }

                        // One segment is made per consecutive pair of cells, so a 4-cell path
                        // gives 3 segments, each stored under both tower orders.
                        for (int k = 0; k < path.Count - 1; k++)
                        {
                            TowersPathLines[i, j].Add(
                                new PlaneStretchable(
                                    new Vector3(4), Color.Orange,
                                    Vector3.One * Settings.WorldScale,
                                    GraphicManager.Pixel,
                                    stretch_coef));

                            TowersPathLines[i, j][TowersPathLines[i, j].Count - 1].SetPosition(
                                path[k].V3 * Settings.WorldScale,
                                path[k + 1].V3 * Settings.WorldScale,
                                0);

                            TowersPathLines[j, i].Add(
                                new PlaneStretchable(
                                    new Vector3(4), Color.Orange,
                                    Vector3.One * Settings.WorldScale,
                                    GraphicManager.Pixel,
                                    stretch_coef));

                            TowersPathLines[j, i][TowersPathLines[j, i].Count - 1].SetPosition(
                                path[k].V3 * Settings.WorldScale,
                                path[k + 1].V3 * Settings.WorldScale,
                                0);
                        }
                    }
                }
            }
        }

        //----------------------------------------------------------------------------------
        public int[] TowersPerTeam()
        {
            // Counts are indexed by each tower's Team, in an array sized to the maximum number of
            // teams.
            int[] ret = new int[Settings.MaxTeamsNumber];

            foreach (var tower in GameObjectsManager.Towers)
                ret[tower.Team]++;

            return ret;
        }
        //----------------------------------------------------------------------------------
        public List<Cell> GetShortestPathBetweenTowers(int tower_ind1, int tower_ind2)
        {
            // The arguments are indices into Towers, not tower IDs.
            return GameObjectsManager.GetShortestPathBetweenTowers(Towers[tower_ind1], Towers[tower_ind2]);
        }
        //----------------------------------------------------------------------------------
        public List<Cell> GetShortestPathBetweenObjects(BaseObject obj1, BaseObject obj2)
        {
            return GameObjectsManager.GetShortestPathBetweenTowers(obj1, obj2);
        }
        //----------------------------------------------------------------------------------
        public float GetShortestDistanceBetweenObjects(BaseObject obj1, BaseObject obj2)
        {
            // Sums the segment lengths along the shortest path. The first point is replaced by
            // obj1.Center and the last by obj2.Center. A path of fewer than two cells gives 0.
            float distance = 0;
            List<Cell> path = GameObjectsManager.GetShortestPathBetweenTowers(obj1, obj2);

            for (int i = 0; i < path.Count - 1; ++i)
            {
                // For the path (0,0), (1,0), (2,0), the segments run from obj1.Center to cell
                // (1,0) scaled by WorldScale, then from there to obj2.Center.
                Vector3 start = (i == 0) ? obj1.Center : path[i].V3 * Settings.WorldScale;
                Vector3 end = (i + 1 == path.Count - 1) ? obj2.Center : path[i + 1].V3 * Settings.WorldScale;
                Vector3 vector = start - end;
                // Only X and Z are used, so differences in height add nothing to the distance.
                float temp = vector.X * vector.X + vector.Z * vector.Z;
                distance += (float)Math.Sqrt(temp);
            }

            return distance;
        }
        //----------------------------------------------------------------------------------
        public float GetShortestDistanceBetweenObjects(BaseObject obj1, BaseObject obj2, out List<Cell> path)
        {
            float distance = 0;
            path = GameObjectsManager.GetShortestPathBetweenTowers(obj1, obj2);
            // An empty path is replaced by a direct two-cell path, so the result is the straight
            // XZ distance between the two centres and the caller still gets a usable path.
            if (path.Count == 0)
            {
                path.Add(obj1.GridPosition);
                path.Add(obj2.GridPosition);
            }
            for (int i = 0; i < path.Count - 1; ++i)
            {
                Vector3 start = (i == 0) ? obj1.Center : path[i].V3 * Settings.WorldScale;
                Vector3 end = (i + 1 == path.Count - 1) ? obj2.Center : path[i + 1].V3 * Settings.WorldScale;
                Vector3 vector = start - end;
                float temp = vector.X * vector.X + vector.Z * vector.Z;
                distance += (float)Math.Sqrt(temp);
            }

            return distance;
        }
        //----------------------------------------------------------------------------------
        public float GetShortestDistanceBetweenObjects(ProjectileFreeMove obj1, BaseObject obj2, out List<Cell> path)
        {
            float distance = 0;

            // Searches from the current cell only when it lies inside the grid and is not a hole.
            // Otherwise it searches from the previous cell, covering a character that has left the
            // board or stands over a hole.
            if (obj1.GridPosition.X >= 0 && obj1.GridPosition.X < Cols &&
                obj1.GridPosition.Y >= 0 && obj1.GridPosition.Y < Rows &&
                !GameObjectsManager.IsHole(obj1.GridPosition))
                path = GameObjectsManager.GetShortestPathBetweenTowers(obj1.GridPosition, obj2.GridPosition);
            else
                path = GameObjectsManager.GetShortestPathBetweenTowers(obj1.GridPositionPrevious, obj2.GridPosition);
            
            if (path.Count == 0)
            {
                // The fallback path still starts with the current cell, even when the search used
                // the previous one.
                path.Add(obj1.GridPosition);
                path.Add(obj2.GridPosition);
            }

            for (int i = 0; i < path.Count - 1; ++i)
            {
                Vector3 start = (i == 0) ? obj1.Center : path[i].V3 * Settings.WorldScale;
                Vector3 end = (i + 1 == path.Count - 1) ? obj2.Center : path[i + 1].V3 * Settings.WorldScale;
                Vector3 vector = start - end;
                float temp = vector.X * vector.X + vector.Z * vector.Z;
                distance += (float)Math.Sqrt(temp);
            }

            return distance;
        }
        //----------------------------------------------------------------------------------
        public float GetShortestDistanceBetweenObjects(BaseObject obj1, BaseObject obj2, List<Cell> path)
        {
            float distance = 0;
            // Uses the given path as it is, with no search. A path of fewer than two cells gives
            // 0.
            for (int i = 0; i < path.Count - 1; ++i)
            {
                Vector3 start = (i == 0) ? obj1.Center : path[i].V3 * Settings.WorldScale;
                Vector3 end = (i + 1 == path.Count - 1) ? obj2.Center : path[i + 1].V3 * Settings.WorldScale;
                Vector3 vector = start - end;
                float temp = vector.X * vector.X + vector.Z * vector.Z;
                distance += (float)Math.Sqrt(temp);
            }

            return distance;
        }
        //----------------------------------------------------------------------------------
        public void UpdateInitAnimation(float t)
        {
            GameObjectsManager.UpdateInitAnimation(t);
            ProjectileManager.UpdateInitAnimation(t);
        }

        //----------------------------------------------------------------------------------
        public void UpdateFinalAnimation(float t)
        {
            // Unlike the initial animation, the final animation also reaches the physics space.
            GameObjectsManager.UpdateFinalAnimation(t);
            ProjectileManager.UpdateFinalAnimation(t);
            PhysicalSpace.UpdateFinalAnimation(t);
        }


        //----------------------------------------------------------------------------------
        public void Update(GameTime game_time)
        {
            // Restarts the stopwatch here and again at the end, so the work between the two calls
            // is timed.
            StopStartTimer();

            // Time advances before any manager updates, so all of them see this frame's time.
            MyTime.Update(game_time);

            ProjectileManager.Update(MyTime);
            GameObjectsManager.Update(MyTime);
            PhysicalSpace.Update(MyTime);
            AsteroidManager.Update(MyTime);
            // Character states are refreshed last, after projectiles, objects and physics have
            // moved the characters.
            UpdateCharacterState();

            StopStartTimer();
        }
        //----------------------------------------------------------------------------------
        private void UpdateCharacterState(int team = -1)
        {
            // A team of -1 covers every character slot; a given team limits the loop to that one
            // slot, so team 2 gives from = 2 and to = 3.
            int from = 0, to = ProjectileManager.Characters.Length;
            if (team > -1)
            {
                from = team;
                to = team + 1;
            }

            for (int i = from; i < to; i++)
            {
                ProjectileFreeMove p = ProjectileManager.Characters[i];
                if (p != null)
                {
                    var a = GameObjectsManager.GetState(p);
                    CharacterState[i] = a;
                    // Updates the steps array in place, so AddCharacter must already have created
                    // it for this slot.
                    GameObjectsManager.UpdateCheckPointsSteps(p, CheckPointsMinSteps[i]);
                }
            }
        }

        //----------------------------------------------------------------------------------
        private TimeSpan StopStartTimer()
        {
			// Returns the time since the previous call, or since SetSize, and restarts the count
			// from zero.
			TimeSpan temp = StopWatch.Elapsed;
			StopWatch.Reset();
			StopWatch.Start();
			return temp;
        }


        //----------------------------------------------------------------------------------
        public void HandleCollisions(MyGameTime game_time)
        {
            // Resolved in a fixed order: defence towers first, then active obstacles, then
            // asteroids against towers and against projectiles.
            CollisionDefenseTowerProjectile();

            CollisionActiveObstacleProjectile();

            CollisionAsteroidTower();
            CollisionAsteroidProjectile();
        }

        //----------------------------------------------------------------------------------
        private void CollisionDefenseTowerProjectile()
        {
            List<BaseObject> defense_towers = GameObjectsManager.GetDefenceTowers();
            for (int i = 0; i < defense_towers.Count; i++)
            {
                // Each defence tower sees only the projectiles inside its own active zone.
                var tower = defense_towers[i] as TowerDefence;
                List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(tower.ActiveZone);
                tower.AttackProjectilesInZone(projectiles);
            }
        }

        //----------------------------------------------------------------------------------
        private void CollisionActiveObstacleProjectile()
        {
            List<BaseObject> active_obstacles = GameObjectsManager.GetActiveObstacles();
            List<BaseObject> walls_that_hit = new List<BaseObject>();
            for (int i = 0; i < active_obstacles.Count; i++)
            {
                ObstacleActive obs = active_obstacles[i] as ObstacleActive;
                // First pass over active walls. Each projectile the wall hits adds that wall to
                // walls_that_hit again, so a wall can be listed several times.
                if (obs is ObstacleWall && obs.IsActive)
                {
                    List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(obs.ActiveZone);
                    for (int j = 0; j < projectiles.Count; ++j)
                    {
                        if (obs.AttackProjectile(projectiles[j]))
                            walls_that_hit.Add(obs);
                    }
                }
            }
            // Second pass: AttackProjectile2 runs on every projectile in the zone, once for each
            // entry in walls_that_hit, not once per wall.
            for (int i = 0; i < walls_that_hit.Count; i++)
            {
                ObstacleActive obs = walls_that_hit[i] as ObstacleActive;
                List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(obs.ActiveZone);
                for (int j = 0; j < projectiles.Count; ++j)
                {
                    obs.AttackProjectile2(projectiles[j]);
                }
            }

            // In this pass every mover records which projectiles stand on its platform. The next
            // pass lets movers attack, so all platform checks are done before any mover acts.
            for (int i = 0; i < active_obstacles.Count; i++)
            {
                ObstacleActive obs = active_obstacles[i] as ObstacleActive;
                if (obs is ObstacleMover && obs.IsActive)
                {
                    List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(obs.ActiveZone);
                    for (int j = 0; j < projectiles.Count; ++j)
                    {
                        (obs as ObstacleMover).CheckIsOnPlatform(projectiles[j]);
                    }
                }
            }

            for (int i = 0; i < active_obstacles.Count; i++)
            {
                ObstacleActive obs = active_obstacles[i] as ObstacleActive;
                if (obs is ObstacleMover && obs.IsActive)
                {
                    List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(obs.ActiveZone);
                    for (int j = 0; j < projectiles.Count; ++j)
                    {
                        obs.AttackProjectile(projectiles[j]);
                    }
                }
            }

            for (int i = 0; i < active_obstacles.Count; i++)
            {
                ObstacleActive obs = active_obstacles[i] as ObstacleActive;
                // The remaining active obstacles, which are neither walls nor movers, act on their
                // zones last.
                if (!(obs is ObstacleWall) && !(obs is ObstacleMover) && obs.IsActive)
                {
                    List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(obs.ActiveZone);
                    for (int j = 0; j < projectiles.Count; j++)
                    {
                        obs.AttackProjectile(projectiles[j]);
                    }
                }
            }
        }

        //----------------------------------------------------------------------------------
        private void CollisionAsteroidTower()
        {
            for (int i = 0; i < AsteroidManager.Count; ++i)
            {
                // Towers are tested in order and the loop stops at the first hit, so one asteroid
                // collides with at most one tower per call.
                foreach (var item in Towers)
                {
                    if (AsteroidManager[i].TowerCollison(item as TowerBase))
                        break;
                }
            }
        }

        //----------------------------------------------------------------------------------
        private void CollisionAsteroidProjectile()
        {
            for (int i = 0; i < AsteroidManager.Count; ++i)
            {
                // An asteroid's zone is only the cell it occupies.
                List<Cell> zone = new List<Cell>();
                zone.Add(AsteroidManager[i].GridPosition);
                List<ProjectileBase> projectiles = ProjectileManager.GetProjectiles(zone);
                AsteroidManager[i].ProjectileCollision(projectiles);
            }
        }

        //----------------------------------------------------------------------------------
        public void HandleInput(List<BaseMessage> Messages)
        {
            // Input from the objects manager is appended to the caller's list, which therefore
            // grows. The parameter hides the private Messages field.
            Messages.AddRange(GameObjectsManager.UpdateInput());
            HandleMessages(Messages);
            HandleCollisions(MyTime);
        }
        public void HandleMessages(List<BaseMessage> Messages)
        {
            // Read once, so every message in this call sees the same tick.
            int current_tick = MyTime.UpdateCounterTotal;

            for (int i = 0; i < Messages.Count; i++)
            {
                BaseMessage msg = Messages[i];
                // Each message updates itself before its Execute flag is read. Messages are not
                // removed from the list here.
                msg.Update();

                if (msg.Execute)
                {
                    switch (msg.Type)
                    {
                        // Layout of Data: Data[0] and Data[1] give the cell or the move shift, and
                        // Data[2] gives the team. Character takes its energy from Data[5].
                        case MsgType.Character:
                            AddCharacter(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], msg.Data[5]);
                            break;
                        case MsgType.Move:
                            MoveCharacter(msg.Data[0], msg.Data[1], msg.Data[2]);
                            break;
                        case MsgType.Attack:
                            // Data[5] picks the energy type and Data[3] the elapsed time; the
                            // current tick goes in as latency.
                            AttackFromSellected(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], new ProjectileEnergy() { EnergyType = (ProjectilesAmount)msg.Data[5] }, msg.Data[3], current_tick);
                            break;
                        case MsgType.ProjectileStraight:
                            // Straight projectiles take speed, acceleration, damage, direction,
                            // form, appearing time and size from Data[5] through Data[11].
                            AddProjectileStraight(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], msg.Data[5], msg.Data[6], msg.Data[7], msg.Data[8], msg.Data[9], msg.Data[10], msg.Data[11]);
                            break;
                        case MsgType.Upgrade:
                            // Data[4] is the event start time, and the current tick is passed as
                            // the elapsed time.
                            LevelUp(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], msg.Data[4], current_tick);
                            break;
                        case MsgType.Select:
                            Sellect(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2]);
                            break;
                        case MsgType.Unselect:
                            UnSellect(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2]);
                            break;
                        case MsgType.AsteroidFire:
                            // Asteroids take the elapsed time from Data[3] and the current tick as
                            // the event start.
                            AddAsteroidFire(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], current_tick);
                            break;
                        case MsgType.AsteroidIce:
                            AddAsteroidIce(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], current_tick);
                            break;
                        case MsgType.AsteroidToxic:
                            AddAsteroidToxic(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], current_tick);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        //----------------------------------------------------------------------------------
        public int TotalTeamEnergy(int team)
        {
            // Energy held in the team's objects plus energy carried by its projectiles.
            return GameObjectsManager.TotalTeamEnergy(team) + ProjectileManager.TeamsEnergy[team];
        }
        //----------------------------------------------------------------------------------
        public int TotalTeamEnergy(int[] teams)
        {
            int result = 0;
            // A team listed twice is counted twice.
            foreach (int team in teams)
            {
                result += GameObjectsManager.TotalTeamEnergy(team) + ProjectileManager.TeamsEnergy[team];
            }
            return result;
        }
        //----------------------------------------------------------------------------------
        public int TotalTeamTowers(int team)
        {
            return GameObjectsManager.TotalTeamTowers(team);
        }
        //----------------------------------------------------------------------------------
        public int TotalTowersNumExceptOne(int team)
        {
            int result = 0;
            // Team 0 is never counted. With TeamsNumber 3 and team 1, only team 2's towers are
            // summed.
            for (int i = 1; i < Properties.TeamsNumber; i++)
                if (i != team)
                    result += GameObjectsManager.TotalTeamTowers(i);
            return result;
        }
        //----------------------------------------------------------------------------------
        public int TotalEnergy()
        {
            return GameObjectsManager.TotalEnergy() + ProjectileManager.TotalEnergy();
        }
        //----------------------------------------------------------------------------------
        public int CheckpointsNb()
        {
            // Also sizes each character's checkpoint steps array in AddCharacter.
            return GameObjectsManager.CheckpointsNb();
        }
        //----------------------------------------------------------------------------------
        public int CheckpointsChecked(int team)
        {
            return GameObjectsManager.CheckpointsChecked(team);
        }
        //----------------------------------------------------------------------------------
        public int CheckpointsChecked(int[] teams)
        {
            return GameObjectsManager.CheckpointsChecked(teams);
        }
        //----------------------------------------------------------------------------------
        public BaseObject[] Checkpoints()
        {
            return GameObjectsManager.Checkpoints;
        }

        //----------------------------------------------------------------------------------
        public void Reset()
        {
            // Touches only the object manager; projectiles are kept.
            GameObjectsManager.Reset();
        }
        //----------------------------------------------------------------------------------
        public void Restart()
        {
            // Projectiles are cleared first, then objects are reset and restarted.
            ProjectileManager.Reset();
            GameObjectsManager.Reset();
            GameObjectsManager.Restart();
        }
        //----------------------------------------------------------------------------------
        public void KillProjectiles()
        {
            // Without a team, every projectile is cleared through the manager's Reset.
            ProjectileManager.Reset();
        }
        //----------------------------------------------------------------------------------
        public void KillProjectiles(int team)
        {
            ProjectileManager.Kill(team);
        }
        //----------------------------------------------------------------------------------
        public void RemovePhysicalObjects()
        {
            // Hidden ground cubes are skipped. Meshes of every obstacle are then removed, holes
            // included.
            for (int i = 0; i < GameObjectsManager.Ground.Cubes.Length; i++)
                for (int j = 0; j < GameObjectsManager.Ground.Cubes[i].Length; j++)
                    if (GameObjectsManager.Ground.Cubes[i][j].IsVisible)
                        PhysicalSpace.RemoveObject(GameObjectsManager.Ground.Cubes[i][j]);

            for (int i = 0; i < GameObjectsManager.Obstacles.Length; i++)
                PhysicalSpace.RemoveObjects(GameObjectsManager.Obstacles[i].Geometry3D);
        }

        public void CheckAllCheckpoint(int team)
        {
            // Marks each checkpoint as checked for the given team.
            foreach (var point in Checkpoints())
                ((point as ObstacleCheckPoint)).Check(true, team);
        }
        public void CheckAllCheckpoint(int[] teams)
        {
            foreach (var point in Checkpoints())
                foreach (var team in teams)
                    ((point as ObstacleCheckPoint)).Check(true, team);
        }

        //----------------------------------------------------------------------------------
        public ProjectileFreeMove GetCharacter(int team)
        {
            // Null when the team has no character.
            return ProjectileManager.Characters[team];
        }
        //----------------------------------------------------------------------------------
        public void Draw(Effect effect)
        {
            // Draw order: objects, then projectiles, then physics bodies, then asteroids.
            GameObjectsManager.Draw(effect);
            ProjectileManager.Draw(effect);
            PhysicalSpace.Draw(effect);
            AsteroidManager.Draw(effect);
        }
        //----------------------------------------------------------------------------------
        public void DrawEnergy(SpriteBatch sprite_batch, Vector2 start_point, Vector2 size)
        {
            // Teams 1 to MaxTeamsNumber - 1 share the bar width in proportion to their energy;
            // team 0 is left out.
            float sum = 0;
            int last_success = -1;
            int last_x = (int)(start_point.X + size.X);

            // This first pass sums the energies and records the last team whose energy is above 0.
            for (int i = 1; i < Settings.MaxTeamsNumber; i++)
            {
                var tmp = GameObjectsManager.TotalTeamEnergy(i) + ProjectileManager.TeamsEnergy[i];
                sum += tmp;
                if (tmp > 0)
                    last_success = i;
            }

            for (int i = 1; i < Settings.MaxTeamsNumber; i++)
            {
                float energy_p = (GameObjectsManager.TotalTeamEnergy(i) + ProjectileManager.TeamsEnergy[i]) / sum;
                int x = (int)start_point.X;
                int y = (int)start_point.Y;
                int w = (int)(size.X * energy_p);
                int h = (int)size.Y;
                // The last team with energy stretches to the bar's right end to absorb rounding.
                // With width 100 and energies 1 and 2, team 1 gets w = 33 and team 2 gets 100 - 33
                // = 67 instead of 66.
                if (i == last_success)
                    w = last_x - x;
                Rectangle energyBar = new Rectangle(x, y, w, h);
                sprite_batch.Draw(GraphicManager.Pixel, energyBar, null, Properties.TeamColors[i]);
                // The next segment starts where this one ended, so teams with zero energy get zero
                // width.
                start_point.X += (int)(size.X * energy_p);
            }
        }

        //----------------------------------------------------------------------------------
        public bool LoadNextObjects()
        {
            // Counts the obstacles added in this call and returns true right after the second one.
            // Each call therefore adds at most two obstacles, plus any towers and bosses met
            // before them.
            int add = 0;
            while (Reader.Read())
            {
                if (Reader.HasAttributes)
                {
                    if (Reader.Name == "Obstacle")
                    {
                        AddObstcle(Reader, Rows, Cols, true);
                        if (add == 1) return true;
                        add++;
                    }
                    else if (Reader.Name == "Tower")
                        AddTower(Reader);
                    else if (Reader.Name == "Boss")
                        AddBoss(Reader);
                }
            }
            // At the end of the document the reader is closed and tower distances are computed;
            // false tells the caller that loading is finished. Expects a reader left open by the
            // constructor's deferred mode.
            Reader.Close();
            GameObjectsManager.CalcDistanceBetweenTowers();
            return false;
        }
        //----------------------------------------------------------------------------------
        public void Save(int level)
        {
            FileStream fs;
            // FileMode.Create overwrites any existing level file at this path.
            string level_file_name = Settings.FullLevelPath(level);
            try
            {
                fs = new FileStream(level_file_name, FileMode.Create);
            }
            catch (Exception)
            {
                throw;
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            // Indented output writes each element on its own line.
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(fs, settings);

            // The Level element is opened, the manager writes its objects inside it, and
            // SaveLevelDataEnd closes it. Closing the writer flushes it before the stream is
            // closed.
            SaveLevelDataBegin(writer);
            GameObjectsManager.Save(writer);
            SaveLevelDataEnd(writer);

            writer.Close();
            fs.Close();
        }

        //----------------------------------------------------------------------------------
        private void SaveLevelDataBegin(XmlWriter writer)
        {
            // Loading reads Rows and Cols from this element but does not read BkgId back.
            writer.WriteStartElement("Level");
            writer.WriteAttributeString("Rows", Rows.ToString());
            writer.WriteAttributeString("Cols", Cols.ToString());
            writer.WriteAttributeString("BkgId", BackgroundInd.ToString());
        }
        //----------------------------------------------------------------------------------
        private void SaveLevelDataEnd(XmlWriter writer)
        {
            // WriteEndDocument also closes any element that is still open.
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        //----------------------------------------------------------------------------------
        private static Random Rand = new Random(Guid.NewGuid().GetHashCode());
        //----------------------------------------------------------------------------------
    }
}

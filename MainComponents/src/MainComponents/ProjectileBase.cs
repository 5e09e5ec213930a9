/*
 * A projectile that travels from a start tower along a list of grid cells toward a target tower
 * and damages the target when it arrives. After construction, InitiateAttack runs Initialize
 * (energy, team, spawn position, appearing delay), then InitiliseAttack (path, direction, total
 * length), then registers the projectile with its start tower. Update then runs a state machine of
 * Appearing, Moving and Dying. While moving, the projectile steps from cell to cell, can sidestep
 * out and back through the shift states, is stopped by freeze time and drained by toxic time, and
 * raises events on cell change, appearance, tower hit and death. Speed multipliers and the
 * platform flag are reset after every Update, so whatever sets them must do so again each frame.
 */
using System;
using System.Collections.Generic;

using System.Linq;








using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Input;
using MainComponents.Graphic3D;
using MainComponents.GameObjects;
using MainComponents.Managers;

namespace MainComponents
{
    public class ProjectileBase : BaseObject, SyncDataInterface, IDrawObjectData, IAsteroidDamageable, IDamageable
    {
        /// <summary>
        /// Sidestep stages: Non is normal travel, Out moves along DirectionPerpendicular, Forward
        /// advances while held aside, and In moves back toward the path line.
        /// </summary>
        enum ProjectileShift
        {
            Non,
            Out,
            In,
            Forward
        }

        /// <summary>
        /// Counted down in milliseconds by AsteroidsImpact; any positive value makes IsFreezed or
        /// IsToxic true.
        /// </summary>
        protected int FreezeTime;
        protected int ToxicTime;
        /// <summary>
        /// World position of the next path cell; the moving state compares the frame's step length
        /// with the distance to it to decide when to advance CurrentPathIndex.
        /// </summary>
        protected Vector3 CenterNext;
        /// <summary>
        /// Base appearing delay (15 from the default Initialize); the attack Initialize overloads
        /// subtract latency from it to get AppearingTime.
        /// </summary>
        protected float AppearingTimeInitial;
        public float AppearingTime;
        private float DyingTime;
        public List<List<Cell>> PathAll { get; protected set; }
        protected List<Cell> Path;
        protected int CurrentPathIndex;
        /// <summary>
        /// Added to CurrentPathIndex to find the next cell; both initializers set it to +1.
        /// </summary>
        protected int PathDirection;
        public float Speed { get; protected set; }
        /// <summary>
        /// Product of SpeedMultiplayerDown and SpeedMultiplayerUp, applied to Speed in
        /// AmountToMove; all three go back to 1 at the end of each Update.
        /// </summary>
        protected float SpeedMultiplayer;
        protected float SpeedMultiplayerDown;

        protected float SpeedMultiplayerUp;

        public float Steps { get; protected set; }
        public float Acceleration { get; protected set; }
        private ProjectileShift ShiftPose;
        public Vector3 DirectionPerpendicular;
        /// <summary>
        /// Accumulated sideways offset; its dot product with DirectionPerpendicular is how far the
        /// projectile sits off the path line.
        /// </summary>
        private Vector3 PerpendicularShift;
        /// <summary>
        /// Distance covered in the Forward stage; once it reaches Size.X the sidestep switches to
        /// In.
        /// </summary>
        private float ForwardShift;
        public ObjectType CollisionObject;



        /// <summary>
        /// Path length in world units, summed by the single-path InitiliseAttack; PassedDistance
        /// grows every moving update and TimeLeft uses the difference.
        /// </summary>
        private float TotalDistance;
        private float PassedDistance;

        public Vector3 Direction { get; protected set; }
        private bool _is_active;
        /// <summary>
        /// World time plus appearing delay; sent as the second value of GetSyncData.
        /// </summary>
        private int LaunchTime;
        private Vector3 CenterFinal;
        /// <summary>
        /// Static, so all projectiles share these values, and every constructor call writes them
        /// again.
        /// </summary>
        public static float DistanceBetweenCells { get; protected set; }
        public static float SpeedReduction { get; protected set; }
        public static float TimeBetweenCells { get; protected set; }
        public Cell GridPositionPrevious { get; protected set; }
        public Cell GridPositionFinal { get; protected set; }
        
        public event EventHandler<EventArgs> CellPositonChangedEvent;
        public event EventHandler<EventArgs> GridPositionNextEntranceEvent;
        public event EventHandler<EventArgs> GridPositionLeftEvent;
        public event EventHandler<EventArgs> TowerHitEvent;
        public event EventHandler<EventArgs> DyingEvent;
        public event EventHandler<EventArgs> EnergyChangeEvent;
        public event EventHandler<EventArgs> AppearedEvent;
        public event EventHandler<EventArgs> CanCollideOnEvent;
        


        
        public TowerBase StartTower { get; protected set; }
        public TowerBase TargetObject { get; protected set; }
        /// <summary>
        /// When set, the next moving update does nothing and clears it, but only while no sidestep
        /// is in progress.
        /// </summary>
        public bool SkipOneUpdate { get; private set; }
        /// <summary>
        /// Hides the base State, so code that holds the object as BaseObject reads a different
        /// property.
        /// </summary>
        public new ActiveObjectState State { get; protected set; }

        
        public Vector3 Move;
        /// <summary>
        /// False means Energy has not yet been taken from the start tower; UpdateApperingState
        /// fills it in when the delay ends, and ExpectedEnergy asks the tower in the meantime.
        /// </summary>
        private bool EnergyInitialized;
        public ProjectileEnergy Amount { get; private set; }
        public int ID { get; protected set; }
        public int RemainedCells { get; protected set; }
        public bool IsReachedDestination { get; protected set; }
        /// <summary>
        /// Setting it also calls SetIsActive, which recolors the projectile by team.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _is_active;
            }
            protected set
            {
                _is_active = value;
                SetIsActive();
            }
        }
        public bool IsToxic { get
            {
                if (ToxicTime <= 0)
                    return false;
                return true;
            }
        }
        public bool IsFreezed { get
            {
                if (FreezeTime <= 0)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Duration from the most recent ToxicDamage; passed on to other projectiles in Damage and
        /// Fuse.
        /// </summary>
        public int ToxicTimeLast { get; protected set; }

        /// <summary>
        /// Half of Scale; AddShift adds it before flooring, so cell boundaries fall halfway between
        /// cell centers.
        /// </summary>
        protected float Scale2;
        protected Cell CurrentGridPos;
        protected float DirectionAngle;
        public static int UID;

        /// <summary>
        /// Sixteen line planes drawn around the projectile by DrawState.
        /// </summary>
        protected Graphic3D.PlaneStretchable[] StateLines;

        protected bool IsColided;

        public bool DrawEnergy
        {
            get
            {
                return true;
            }
        }

        public bool DrawID 
        {
            get 
            { 
                return false; 
            }
        }
        public bool IsOnPlatform { get; protected set; }

        /// <summary>
        /// The projectile never reserves its cell.
        /// </summary>
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        /// <summary>
        /// Leaves the projectile inactive with default values until InitiateAttack is called.
        /// </summary>
        public ProjectileBase() : base()
        {
            Type = ObjectType.Projectile;
            Initialize();
        }
        /// <summary>
        /// Energy stays 0 here unless the type is _custom; otherwise it comes from the tower when
        /// appearing ends. Latency shortens the delay: with AppearingTimeInitial 15, latency 4
        /// gives 11 and latency 20 gives 0.
        /// </summary>
        private void Initialize(int world_elapsed_time_total, TowerBase start_tower, int team, Cell init_pos, ProjectileEnergy amount, int latency, int id)
        {
            ID = id;
            Energy = 0;
            EnergyInitialized = false;
            State = ActiveObjectState.Appearing;
            Amount = amount;
            if (Amount.EnergyType == ProjectilesAmount._custom)
            {
                Energy = amount.Energy;
                EnergyInitialized = true;
            }

            CanCollide = false;
            IsReachedDestination = false;
            StartTower = start_tower;
            Team = team;
            AppearingTime = Math.Max(0, AppearingTimeInitial - latency);
            // InitiateAttack passes 0 for the world time, so LaunchTime then equals AppearingTime
            // truncated.
            LaunchTime = (int)(world_elapsed_time_total + AppearingTime);



            Scale2 = Scale / 2f;

            GridPositionPrevious = new Cell(init_pos);
            GridPosition = new Cell(init_pos);
            CurrentGridPos = new Cell(init_pos);
            
            Center = init_pos.V3 * Settings.WorldScale;
            // Lowers Y by half the gap between the world cell size and the projectile height, so
            // the cube rests at the bottom of the cell.
            Center.Y = Center.Y - (Settings.WorldScale - Size.Y) / 2f;
            
            // Must come before InitializeGeometry, because SetIsActive sets the Color that the
            // cube is built with.
            IsActive = true;

            InitializeGeometry();
        }


        /// <summary>
        /// Energy is fixed at once and marked initialized, so the tower is not asked for energy
        /// when appearing ends; the start tower's ProjectileSpeed replaces Speed when a tower is
        /// given.
        /// </summary>
        private void Initialize(int world_elapsed_time_total, TowerBase start_tower, int team, Cell init_pos, int amount, int latency, int id)
        {
            ID = id;
            Energy = amount;
            
            EnergyInitialized = false;
            State = ActiveObjectState.Appearing;
           
            Speed = start_tower != null ? start_tower.ProjectileSpeed : Speed;
            EnergyInitialized = true;

            CanCollide = false;
            IsReachedDestination = false;
            StartTower = start_tower;
            Team = team;
            AppearingTime = Math.Max(0, AppearingTimeInitial - latency);
            LaunchTime = (int)(world_elapsed_time_total + AppearingTime);



            Scale2 = Scale / 2f;

            GridPositionPrevious = new Cell(init_pos);
            GridPosition = new Cell(init_pos);
            CurrentGridPos = new Cell(init_pos);

            Center = init_pos.V3 * Settings.WorldScale;
            Center.Y = Center.Y - (Settings.WorldScale - Size.Y) / 2f;

            IsActive = true;

            InitializeGeometry();
        }

        /// <summary>
        /// Default values for a fresh projectile; Size is 0.4 of Scale on every axis.
        /// </summary>
        private void Initialize()
        {
            Team = 0;
            IsActive = false;

            GridPositionFinal = new Cell(-1, -1);
            Size = new Vector3(4) * Scale / 10;

            SpeedReduction = 5;

            DistanceBetweenCells = 1;
            TimeBetweenCells = DistanceBetweenCells / (float)Speed;
            AppearingTimeInitial = 15;
            AppearingTime = 15;
            DyingTime = 15;
            CurrentPathIndex = 0;
            PathDirection = 1;
            SpeedMultiplayer = 1.0f;
            SpeedMultiplayerDown = 1.0f;
            SpeedMultiplayerUp = 1.0f;
            IsOnPlatform = false;
            ShiftPose = ProjectileShift.Non;
            PerpendicularShift = Vector3.Zero;
            ForwardShift = 0f;


            Speed = 10f;
        }


        /// <summary>
        /// Copies the outer list (the inner cell lists are shared) and follows the first path; the
        /// final cell is the target's grid position. The first path needs at least two cells
        /// because CenterNext reads index 1.
        /// </summary>
        private void InitiliseAttack(TowerBase target_object, List<List<Cell>> path)
        {
            CurrentPathIndex = 0;
            PathDirection = 1;
            TargetObject = target_object;
            GridPositionFinal = target_object.GridPosition;
            CenterFinal = GridPositionFinal.V3 * Scale;
            PathAll = new List<List<Cell>>();
            for( int i = 0; i < path.Count; i++)
            {
                PathAll.Add(path[i]);
            }
            if (path.Count > 0)
            {
                Path = PathAll[0];
            }
            Center = Path[CurrentPathIndex].V3 * Scale;
            Center.Y = Center.Y - (Settings.WorldScale - Size.Y) / 2f;
            CenterPrev = Path[CurrentPathIndex].V3 * Scale;
            CenterNext = Path[CurrentPathIndex + PathDirection].V3 * Scale;
            UpdateDirection();
        }
        /// <summary>
        /// The final cell is the last path cell, and Center is recomputed from the first cell with
        /// Scale, replacing the position set by Initialize. The path needs at least two cells.
        /// </summary>
        private void InitiliseAttack(TowerBase target_object, List<Cell> path)
        {
            CurrentPathIndex = 0;
            PathDirection = 1;
            TargetObject = target_object;
            if (path != null)
            {
                GridPositionFinal = path[path.Count - 1];
            }
            CenterFinal = GridPositionFinal.V3 * Scale;
            Path = path;
            Center = Path[CurrentPathIndex].V3 * Scale;
            CenterPrev = Path[CurrentPathIndex].V3 * Scale;
            CenterNext = Path[CurrentPathIndex + PathDirection].V3 * Scale;
            UpdateDirection();


            TotalDistance = 0;
            PassedDistance = 0;
            // Sums segment lengths times Scale; for example, straight segments of length 1 and 2
            // give 3 times Scale.
            for (int i = 0; i < path.Count - 1; i++)
            {
                TotalDistance += Vector3.Distance(path[i].V3, path[i + 1].V3) * Scale;
            }
            
        }
        /// <summary>
        /// The order matters: Initialize resets state, InitiliseAttack then places the projectile
        /// on the path, and the tower registration is undone in UpdateApperingState when the delay
        /// ends.
        /// </summary>
        public void InitiateAttack(
            TowerBase start_tower, 
            TowerBase target, int team, 
            List<Cell> path, 
            ProjectileEnergy energy, 
            int latency = 0,
            int id = 0)
        {
            
            Initialize(0, start_tower, team, path[0], energy, latency, id);
            InitiliseAttack(target, path);
            if (start_tower != null)
            {
                start_tower.AddPreparingProjectile(this);
            }
        }

        /// <summary>
        /// Same sequence as the overload above, but with a fixed integer energy.
        /// </summary>
        public void InitiateAttack(
            TowerBase start_tower,
            TowerBase target, int team,
            List<Cell> path,
            int energy,
            int latency = 0,
            int id = 0)
        {

            Initialize(0, start_tower, team, path[0], energy, latency, id);
            InitiliseAttack(target, path);
            if (start_tower != null)
            {
                start_tower.AddPreparingProjectile(this);
            }
        }

        /// <summary>
        /// The cube at index 0 is the one UpdateGeometry moves; the state lines use the team color
        /// until DrawState turns them red.
        /// </summary>
        public override void InitializeGeometry()
        {
            Geometry3D = new List<Graphic3D.BaseObject3D>();
            Vector3 size = new Vector3(4) * Scale / 10;
            Geometry3D.Add(new CubeActive(Center, Color, size));
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(size);
            StateLines = new PlaneStretchable[16];
            for (int k = 0; k < StateLines.Length; k++)
            {
                StateLines[k] = new MainComponents.Graphic3D.PlaneStretchable(
                    new Vector3(0.004f), Properties.TeamColors[Team], Vector3.One * Settings.WorldScale, GraphicManager.LaserH, false);
                StateLines[k].ReduceLenght = 0.75f;
                StateLines[k].DirectionalLight = false;
            }
        }

        public override string GetObjectInfo()
        {
            return "" +
                "ID:" + ID.ToString() + "\n" +
                "Team:" + Team.ToString() + "\n" +
                "Energy:" + Energy.ToString() + "\n" +
                ""
                ;
        }

        public override string GetObjectName()
        {
            return "Projectile";
        }

        /// <summary>
        /// The modulo lets any non-negative team number map to a color.
        /// </summary>
        protected virtual void SetIsActive() { 
			Color = Properties.TeamColors[Team % Properties.TeamColors.Length];
        }

        /// <summary>
        /// Raisers for the public events; subclasses can override them to add behavior around the
        /// notification.
        /// </summary>
        public virtual void OnCellPositonChanged()
        {
            if (CellPositonChangedEvent != null)
            {
                CellPositonChangedEvent.Invoke(this, EventArgs.Empty);
            }
        }
        public virtual void OnGridPositionNextEntrance()
        {
            if (GridPositionNextEntranceEvent != null)
            {
                GridPositionNextEntranceEvent.Invoke(this, EventArgs.Empty);
            }
        }
        public virtual void OnGridPositionLeft()
        {
            if (GridPositionLeftEvent != null)
            {
                GridPositionLeftEvent.Invoke(this, EventArgs.Empty);
            }
        }
        public virtual void OnTowerHit()
        {
            if (TowerHitEvent != null)
            {
                TowerHitEvent.Invoke(this, EventArgs.Empty);
            }
        }
        public virtual void OnDying()
        {
            if (DyingEvent != null)
            {
                DyingEvent.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void OnEnergyChange()
        {
            if (EnergyChangeEvent != null)
            {
                EnergyChangeEvent.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void OnAppeared()
        {
            if (AppearedEvent != null)
            {
                AppearedEvent.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void OnCanCollideOn()
        {
            if (CanCollideOnEvent != null)
            {
                CanCollideOnEvent.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Remaining path length divided by Speed, ignoring multipliers; for example, total 30,
        /// passed 10 and Speed 10 give 2.
        /// </summary>
        public float TimeLeft()
        {
            return (TotalDistance - PassedDistance) / Speed;
        }

        /// <summary>
        /// Straight-line distance to the target center, not distance along the path.
        /// </summary>
        public double DistanceToDestination()
        {
            return Vector3.Distance(Center, CenterFinal);
        }
        /// <summary>
        /// Sets Direction to the unit vector from the current cell to the next one, and sets
        /// DirectionPerpendicular to that vector turned 90 degrees in the XZ plane, so (1,0,0)
        /// gives (0,0,1). RemainedCells is Count - index - 2, so 5 cells at index 0 give 3. At the
        /// end of the path it returns false and keeps the old direction.
        /// </summary>
        protected bool UpdateDirection()
        {
            if (Path == null)
            {
                return false;
            }
            int path_index = CurrentPathIndex + PathDirection;
            RemainedCells = Path.Count - CurrentPathIndex - 2;
            if (path_index > -1 && path_index < Path.Count)
            {
                Direction = Path[path_index].V3 - Path[CurrentPathIndex].V3;
                float path_lenght = (float)Math.Sqrt(Direction.X * Direction.X + Direction.Y * Direction.Y + Direction.Z * Direction.Z);
                Direction /= path_lenght;
                DirectionPerpendicular = new Vector3(-Direction.Z, 0, Direction.X);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chebyshev distance, the largest axis difference; (0,0) and (3,1) give 3.
        /// </summary>
        private float Distance(Vector2 v1, Vector2 v2)
        {
            return (float)Math.Max(Math.Abs(v1.X - v2.X), Math.Abs(v1.Y - v2.Y));
        }

        private float Distance(Vector3 v1, Vector3 v2)
        {
            return (float)Math.Max(Math.Max(Math.Abs(v1.X - v2.X), Math.Abs(v1.Y - v2.Y)), Math.Abs(v1.Z - v2.Z));
        }

        /// <summary>
        /// Absolute difference on each axis, kept as a vector.
        /// </summary>
        private Vector3 DistanceV3(Vector3 v1, Vector3 v2)
        {
            return new Vector3(Math.Abs(v1.X - v2.X), Math.Abs(v1.Y - v2.Y), Math.Abs(v1.Z - v2.Z));
        }


        /// <summary>
        /// Sideways movement uses the same speed, including the multiplier, as forward travel.
        /// </summary>
        protected Vector3 AmountToMovePerpendicular(float dt)
        {
            return AmountToMove(DirectionPerpendicular, Speed * SpeedMultiplayer, dt);
        }
        protected Vector3 AmountToMove(float dt)
        {
            return AmountToMove(Direction, Speed * SpeedMultiplayer, dt);
        }

        /// <summary>
        /// For example, direction (1,0,0), speed 10 (Speed 20 times multiplier 0.5) and dt 2 give
        /// (20,0,0).
        /// </summary>
        private static Vector3 AmountToMove(Vector3 direction, float speed, float dt)
        {
            return (direction * speed) * dt;
        }
        
        
        /// <summary>
        /// Time shows the remaining appearing delay only in the Appearing state and is 0 otherwise.
        /// </summary>
        public override string ToString()
        {
            int time = 0;
            if (State == ActiveObjectState.Appearing)
            {
                time += (int)AppearingTime;
            }
            
            return string.Format(
                    "location:({0},{1}) team:{2} energy:{3} time:{4} id:{5}",
                    Center.X, Center.Y, Team, Energy, time, ID
                );
        }

        /// <summary>
        /// Nine ints: message type, launch time, X and Z times 10000 truncated (1.23456 becomes
        /// 12345), team, energy, path length, start tower ID, target ID. A missing tower leaves its
        /// slot at the array's default 0.
        /// </summary>
        public SyncData GetSyncData()
        {
            int time = 0;
            if (State == ActiveObjectState.Appearing)
            {
                time += (int)AppearingTime;
            }

            int di = 0;
            int[] data = new int[9];
            data[di++] = (int)SyncDataMessageType.GameObject;
            data[di++] = LaunchTime;
            data[di++] = (int)(this.Center.X * 10000);
            data[di++] = (int)(this.Center.Z * 10000);
            data[di++] = Team;
            data[di++] = Energy;
            data[di++] = this.Path.Count;
            if (StartTower != null)
            {
                data[di++] = StartTower.ID;
            }
            else
            {
                di++;
            }
            if (TargetObject != null)
            {
                data[di++] = TargetObject.ID;
            }
            return new SyncData(data);
        }
        
        
        
        /// <summary>
        /// Before appearing ends, reports what the start tower would give for this energy type
        /// instead of the stored 0.
        /// </summary>
        public int ExpectedEnergy()
        {
            if (!EnergyInitialized && StartTower != null)
            {
                return StartTower.GetProjectilesExpectedAttackEnergy(Amount.EnergyType);
            }
            return Energy;
        }
        
        /// <summary>
        /// Starts a sidestep; UpdateMovingState then goes Out, Forward, In and back to Non.
        /// </summary>
        public void Shift()
        {
            ShiftPose = ProjectileShift.Out;
        }

        /// <summary>
        /// Ignored by UpdateMovingState while a sidestep is in progress, and kept until then.
        /// </summary>
        public void SkipOneMoveUpadet()
        {
            SkipOneUpdate = true;
        }

        /// <summary>
        /// Ignored while CanCollide is false, which covers the appearing delay and death. Energy
        /// below 1 kills: 5 energy hit for 7 ends at -2 and dies.
        /// </summary>
        public override void Damage(int damage_energy)
        {
            if (!CanCollide)
            {
                return;
            }
            Energy -= damage_energy;
            OnEnergyChange();
            if (Energy < 1)
            {
                Die();
            }
        }

        /// <summary>
        /// Subtracts the other projectile's whole energy and takes on its toxicity for the same
        /// duration.
        /// </summary>
        public void Damage(MainComponents.ProjectileBase projectile)
        {
            if (!CanCollide)
            {
                return;
            }
            Energy -= projectile.Energy;
            OnEnergyChange();
            if (Energy < 1)
            {
                Die();
            }
            if (projectile.IsToxic)
            {
                ToxicDamage(projectile.ToxicTimeLast);
            }
        }

        /// <summary>
        /// Adds the other projectile's energy (3 plus 4 gives 7) and takes on its toxicity.
        /// </summary>
        public void Fuse(MainComponents.ProjectileBase projectile)
        {
            if (!CanCollide)
            {
                return;
            }
            Energy += projectile.Energy;
            OnEnergyChange();
            if (projectile.IsToxic)
            {
                ToxicDamage(projectile.ToxicTimeLast);
            }
        }

        /// <summary>
        /// Subtracts only when energy stays above zero; energy 5 minus 5 returns false and leaves
        /// 5. No energy change event is raised.
        /// </summary>
        public bool ReduceEnergy(int energy_subtractor)
        {
            if (Energy > energy_subtractor)
            {
                Energy -= energy_subtractor;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A value below 1 replaces the slowdown, above 1 replaces the speedup, and exactly 1
        /// changes nothing. 0.5 then 1.5 gives 0.75; 0.5 then 0.8 gives 0.8, because the last
        /// slowdown wins.
        /// </summary>
        public void SetSpeedMultiplayer(float speed_multiplayer)
        {
            if (speed_multiplayer < 1f)
            {
                SpeedMultiplayerDown = speed_multiplayer;
            } else if (speed_multiplayer > 1f)
            {
                SpeedMultiplayerUp = speed_multiplayer;
            }
            SpeedMultiplayer = SpeedMultiplayerDown * SpeedMultiplayerUp;
        }
        /// <summary>
        /// Lasts only until the end of the current Update, when RestoreDefaultParams clears it.
        /// </summary>
        public void SetPlatformFlag()
        {
            IsOnPlatform = true;
        }


        /// <summary>
        /// Moves the projectile by an outside offset. The cell is floor((coordinate + Scale/2) /
        /// Scale) from X and Z, so with Scale 10, X 14 maps to 1 and X 15 to 2. The existing Cell
        /// objects are updated in place, and Steps counts the calls.
        /// </summary>
        public void AddShift(Vector3 move)
        {
            Center.X += move.X;
            Center.Y += move.Y;
            Center.Z += move.Z;
            CurrentGridPos.X = (int)Math.Floor((Center.X + Scale2) / Scale);
            CurrentGridPos.Y = (int)Math.Floor((Center.Z + Scale2) / Scale);
            if (GridPosition != CurrentGridPos)
            {
                GridPositionPrevious.X = GridPosition.X;
                GridPositionPrevious.Y = GridPosition.Y;
                GridPosition.X = CurrentGridPos.X;
                GridPosition.Y = CurrentGridPos.Y;
                OnCellPositonChanged();
            }
            UpdateGeometry();
            Steps ++;
        }


        /// <summary>
        /// Freezing and toxicity exclude each other: each one clears the other before adding its
        /// own time.
        /// </summary>
        public virtual void FreezeDamage(int time)
        {
            ToxicTime = 0;
            FreezeTime += time;
        }
        public virtual void ToxicDamage(int time)
        {
            FreezeTime = 0;
            ToxicTime += time;
            ToxicTimeLast = time;
        }
        public virtual void FireDamage(int energy)
        {
            Damage(energy);

        }
        /// <summary>
        /// Damage equal to the current energy takes it to 0 and kills, unless CanCollide is false.
        /// </summary>
        public virtual void NeutronDamage()
        {
            Damage(Energy);
        }
        /// <summary>
        /// Raises DyingEvent, then detaches the dying, tower hit, cell change and appeared handlers
        /// so they cannot fire again. The other events keep their subscribers. The state goes
        /// straight to Dead, skipping the Dying stage.
        /// </summary>
        public override void Die()
        {
            OnDying();

            DyingEvent = null;
            TowerHitEvent = null;
            CellPositonChangedEvent = null;
            AppearedEvent = null;

            ElapsedTime = 0;
            IsActive = false;
            CanCollide = false;
            State = ActiveObjectState.Dead;
        }
        /// <summary>
        /// Tests only the axis with the largest center separation against half the summed sizes.
        /// With summed sizes (4,4,4), a separation of (3,0,1) fails on X (3 is not below 2), while
        /// (1.5,0,1) passes.
        /// </summary>
        public bool Collide(BaseObject obj)
        {
            if (CanCollide && obj.CanCollide)
            {

                Vector3 distance = this.Center - obj.Center;
                float d = Math.Abs(distance.X);
                int dir = 1;
                if (d < Math.Abs(distance.Y))
                {
                    dir = 2;
                    d = Math.Abs(distance.Y);
                }
                if (d < Math.Abs(distance.Z))
                {
                    dir = 3;
                    d = Math.Abs(distance.Z);
                }
                Vector3 sizes = this.Size + obj.Size;
                if (dir == 1)
                {
                    if (d < sizes.X / 2)
                    {
                        return true;
                    }
                }
                else if (dir == 2)
                {
                    if (d < sizes.Y / 2)
                    {
                        return true;
                    }
                }
                else if (dir == 3)
                {
                    if (d < sizes.Z / 2)
                    {
                        return true;
                    }
                }


            }
            return false;
        }
        
        /// <summary>
        /// IsColided is cleared first, so the orange label lasts only for the frame in which
        /// Colided was called.
        /// </summary>
        public override void Update(MyGameTime game_time)
        {
            IsColided = false;
            if (!IsActive)
            {
                return;
            }
            if (State == ActiveObjectState.Appearing)
            {
                UpdateApperingState(game_time);
            }
            else if (State == ActiveObjectState.Moving)
            {
                UpdateMovingState(game_time);
            } else if (State == ActiveObjectState.Dying)
            {
                UpdateDyingState(game_time);
            }
            UpdateGeometry();

            RestoreDefaultParams();
        }

        /// <summary>
        /// ElapsedTime grows by UpdateCounter until it passes AppearingTime. Then the projectile
        /// leaves the tower's preparing list, takes its energy, and either dies (no energy, or the
        /// tower has changed team) or starts moving and becomes collidable. It always returns 0.
        /// </summary>
        protected virtual int UpdateApperingState(MyGameTime game_time)
        {
            int remained_time = 0;
            ElapsedTime += game_time.UpdateCounter;
            if (ElapsedTime > AppearingTime)
            {
                if (StartTower != null) {
                    StartTower.RemovePreparingProjectile(this);
                }
                if (!EnergyInitialized)
                {
                    Energy = StartTower.GetEnergy(Amount.EnergyType);
                    EnergyInitialized = true;
                }

                if (Energy <= 0 || (StartTower != null && Team != StartTower.Team))
                {
                    Die();
                    return remained_time;
                }
                State = ActiveObjectState.Moving;
                CanCollide = true;
                OnAppeared();
                OnCanCollideOn();
            }
            return remained_time;
        }


        /// <summary>
        /// While frozen, only the freeze timer runs down and true is returned, so the whole move is
        /// skipped. Toxic time runs down without stopping movement. Both timers are clamped at 0.
        /// </summary>
        private bool AsteroidsImpact(MyGameTime game_time)
        {
            if (FreezeTime > 0)
            {
                FreezeTime -= game_time.ElapsedTimeMilliseconds;
                if (FreezeTime < 0)
                {
                    FreezeTime = 0;
                }
                return true;
            }

            if (ToxicTime > 0)
            {
                ToxicTime -= game_time.ElapsedTimeMilliseconds;
                if (ToxicTime < 0)
                {
                    ToxicTime = 0;
                }
            }

            return false;
        }
        protected virtual void UpdateMovingState(MyGameTime game_time)
        {
            // Saved before anything else, so MoveDelta and RemakeMove refer to the position at the
            // start of this frame.
            CenterPrev = Center;
            if (AsteroidsImpact(game_time))
            {
                return;
            }
            bool shifted = false;
            if (SkipOneUpdate && ShiftPose == ProjectileShift.Non)
            {
                SkipOneUpdate = false;
                return;
            }

            // If the projectile is already far enough aside, this frame only switches to Forward
            // and does not move.
            if (ShiftPose == ProjectileShift.Out && Vector3.Dot(PerpendicularShift, DirectionPerpendicular) >= Size.X / 2)
            {

                ShiftPose = ProjectileShift.Forward;
                return;
            }

            // dt is the frame's update count, not milliseconds, unlike the freeze and toxic
            // timers.
            float dt = game_time.UpdateCounter;
            if (ShiftPose == ProjectileShift.Out)
            {
                Move = AmountToMovePerpendicular(dt);
            }
            else if (ShiftPose == ProjectileShift.In)
            {
                Move = -AmountToMovePerpendicular(dt);
            }
            else
            {
                Move = AmountToMove(dt);
            }

            float PathDistance;
            float to_move_size = Move.Length();

            // When offset sideways, the distance is measured to the next cell plus the same
            // offset, keeping the aside position.
            if (Vector3.Dot(PerpendicularShift, DirectionPerpendicular) == 0)
            {
                PathDistance = Vector3.Distance(Center, CenterNext);
            }
            else
            {
                PathDistance = Vector3.Distance(Center, CenterNext + PerpendicularShift);
            }
            // Out moves sideways until the offset reaches half the projectile width (0.2 of Scale
            // with the default Size).
            if (ShiftPose == ProjectileShift.Out)
            {
                PerpendicularShift = PerpendicularShift + Move;
                if (Vector3.Dot(PerpendicularShift, DirectionPerpendicular) >= Size.X / 2)
                {
                    ShiftPose = ProjectileShift.Forward;
                }
                Center = Center + Move;
                shifted = true;
            }
            else if (ShiftPose == ProjectileShift.Forward)
            {
                ForwardShift = ForwardShift + to_move_size;
                if (ForwardShift >= Size.X)
                {
                    ShiftPose = ProjectileShift.In;
                    ForwardShift = 0;
                }
            }
            else if (ShiftPose == ProjectileShift.In)
            {
                PerpendicularShift = PerpendicularShift + Move;
                if (Vector3.Dot(PerpendicularShift, DirectionPerpendicular) <= 0)
                {
                    ShiftPose = ProjectileShift.Non;
                    if (Vector3.Dot(PerpendicularShift, DirectionPerpendicular) != 0)
                    {
                        if (Math.Abs(Move.X) > 0)
                        {
                            Move.X = (float)Math.Round(Center.X) - Center.X;
                        }
                        else
                        {
                            Move.Y = (float)Math.Round(Center.Y) - Center.Y;
                        }
                        PerpendicularShift = Vector3.Zero;
                    }
                }
                Center = Center + Move;
                shifted = true;
            }


            if (ShiftPose != ProjectileShift.In || ShiftPose != ProjectileShift.Out)
            {
                if (!shifted)
                {
                    // When this frame's step reaches the next cell, the leftover carries on along
                    // the new direction: a step of 3 with 1 to the cell places it 2 units past (3
                    // × 2/3 of the new move).
                    if (to_move_size >= PathDistance)
                    {
                        int path_index = CurrentPathIndex + PathDirection;
                        // Only interior indices advance, so reaching the last cell counts as
                        // arrival; with 4 cells, index 3 triggers the hit.
                        if (path_index > 0 && path_index < Path.Count - 1)
                        {
                            CurrentPathIndex = path_index;
                            UpdateDirection();
                            Center = CenterNext + AmountToMove(dt) * (to_move_size - PathDistance) / to_move_size;
                            Center = Center + PerpendicularShift;
                            CenterNext = Path[CurrentPathIndex + PathDirection].V3 * Scale;
                            // While toxic, each cell crossed costs 1 energy, and the projectile
                            // dies when that reaches exactly 0.
                            if (ToxicTime > 0)
                            {
                                Energy -= 1;
                                if (Energy == 0)
                                {
                                    Die();
                                }
                            }

                        }
                        else
                        {
                            // Snaps to the final cell, passes itself to the target's Damage,
                            // raises the tower hit event and dies.
                            IsReachedDestination = true;
                            Center = CenterNext;
                            if (TargetObject != null)
                            {
                                TargetObject.Damage(this);
                            }
                            OnTowerHit();
                            Die();
                        }

                    }
                    else
                    {
                        // Only X and Z move; the height set at spawn is kept.
                        Center.X += Move.X;
                        Center.Z += Move.Z;
                    }
                    
                }
            }
            // Includes sideways sidestep movement as well as travel along the path.
            PassedDistance += Vector3.Distance(CenterPrev, Center);
            // The cell is taken from X and Z here, the same axes AddShift uses.
            Cell c = new Cell((int)Math.Floor((float)(Center.X / Scale)), (int)Math.Floor((float)(Center.Z / Scale)));
            // Unlike AddShift, no half-cell offset is added (X 15 with Scale 10 maps to 1), and
            // GridPositionPrevious takes the old Cell object itself rather than copying its
            // fields.
            if (GridPosition != c)
            {
                GridPositionPrevious = GridPosition;
                GridPosition = c;
                OnCellPositonChanged();
            }
        }

        /// <summary>
        /// Returns true only while no sidestep is in progress.
        /// </summary>
        public bool IsShifted()
        {
            if (ShiftPose == ProjectileShift.Non)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Displacement from the start of the last moving update.
        /// </summary>
        public Vector3 MoveDelta()
        {
            return Center - CenterPrev;
        }

        /// <summary>
        /// Replaces this frame's move with the caller's X and Z (the second argument goes to Z) and
        /// recomputes Center from CenterPrev; Move.Y is kept.
        /// </summary>
        public virtual void RemakeMove(float new_move_x, float new_move_y)
        {
            Move.X = new_move_x;
            Move.Z = new_move_y;
            Center = CenterPrev + Move;
            UpdateGeometry();
        }

        public void Colided()
        {
            IsColided = true;
        }

        /// <summary>
        /// Tests the dominant X or Z separation against half the summed sizes; ties use Z.
        /// </summary>
        private bool IsInteresct2D(Vector3 center1, Vector3 size1, Vector3 center2, Vector3 size2)
        {
            Vector3 distance = center1 - center2;
            Vector3 sizes = size1 + size2;                   
            if (Math.Abs(distance.X) > Math.Abs(distance.Z))
            {
                if (sizes.X / 2 > Math.Abs(distance.X))
                {
                    return true;
                }
            }
            else
            {
                if (sizes.Z / 2 > Math.Abs(distance.Z))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when strictly inside on the dominant axis, 0 exactly on the border, and -1
        /// outside. With sizes 10 and 4 (half difference 3), distances 2, 3 and 4 give 1, 0 and -1.
        /// </summary>
        private int IsInsideCell(Vector3 center1, Vector3 size1, Vector3 center2, Vector3 size2)
        {
            Vector3 distance = center1 - center2;
            Vector3 sizes = size1 - size2;
            if (Math.Abs(distance.X) > Math.Abs(distance.Z))
            {
                if (Math.Abs(sizes.X) / 2 > Math.Abs(distance.X))
                {
                    return 1;
                }
                else if (Math.Abs(sizes.X) / 2 == Math.Abs(distance.X))
                {
                    return 0;
                }
            }
            else
            {
                if (Math.Abs(sizes.Z) / 2 > Math.Abs(distance.Z))
                {
                    return 1;
                }
                else if (Math.Abs(sizes.Z) / 2 == Math.Abs(distance.Z))
                {
                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same overlap test as IsInteresct2D.
        /// </summary>
        private bool IsAtBorderCell(Vector3 center1, Vector3 size1, Vector3 center2, Vector3 size2)
        {
            Vector3 distance = center1 - center2;
            Vector3 sizes = size1 + size2;
            if (Math.Abs(distance.X) > Math.Abs(distance.Z))
            {
                if (sizes.X / 2 > Math.Abs(distance.X))
                {
                    return true;
                }
            }
            else
            {
                if (sizes.Z / 2 > Math.Abs(distance.Z))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// X is used only when its separation is strictly larger than both Y and Z; otherwise Z is
        /// tested. Full summed sizes are compared, not halves.
        /// </summary>
        private bool IsInteresct3D(Vector3 center1, Vector3 size1, Vector3 center2, Vector3 size2)
        {
            Vector3 distance = center1 - center2;
            Vector3 sizes = size1 + size2;
            if (Math.Abs(distance.X) > Math.Abs(distance.Y) && Math.Abs(distance.X) > Math.Abs(distance.Z))
            {
                if (sizes.X > Math.Abs(distance.X))
                {
                    return true;
                }
            }
            else
            {
                if (sizes.Z > Math.Abs(distance.Z))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// After DyingTime update ticks in this state, the projectile becomes inactive and Dead.
        /// </summary>
        private void UpdateDyingState(MyGameTime game_time)
        {
            ElapsedTime += game_time.UpdateCounter;
            if (ElapsedTime > DyingTime)
            {
                IsActive = false;
                State = ActiveObjectState.Dead;
            }
        }

        /// <summary>
        /// Only the cube at index 0 follows Center.
        /// </summary>
        public virtual void UpdateGeometry()
        {
            Geometry3D[0].Position = Center;
        }

        protected virtual void RestoreSpeedMultiplier()
        {
            SpeedMultiplayer = 1.0f;
            SpeedMultiplayerDown = 1.0f;
            SpeedMultiplayerUp = 1.0f;
        }

        /// <summary>
        /// Called at the end of every Update, so speed effects and the platform flag hold for one
        /// frame only.
        /// </summary>
        protected virtual void RestoreDefaultParams()
        {
            RestoreSpeedMultiplier();
            IsOnPlatform = false;   
        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        /// <summary>
        /// Draws only with the effect named Effect/Lighting. Entry k is read at offset
        /// NNDirections, so state_data must hold at least NNDirections + 16 values. Line length is
        /// WorldScale divided by the value (2 gives half of WorldScale), and only positive values
        /// are drawn, in red.
        /// </summary>
        public void DrawState(Effect effect, float[] state_data)
        {
            if (String.Compare(effect.Name, "Effect/Lighting") != 0)
            {
                return;
            }
            for (int k = 0; k < StateLines.Length; k ++ )
            {
                int dataindex = k + Settings.NNDirections;
                float line_length = Settings.WorldScale / state_data[dataindex];
                if (line_length != 0)
                {
                    Vector3 shift;
                    shift.Y = 0;
                    // Lines are spaced by 2π/NNDirections; k equal to a quarter of NNDirections
                    // points along +Z.
                    float angle = ((float)k / (float)Settings.NNDirections * (float)Math.PI * 2);
                    shift.X = line_length * (float)Math.Cos(angle);
                    shift.Z = line_length * (float)Math.Sin(angle);
                    if (state_data[dataindex] > 0)
                    {
                        StateLines[k].Color = Color.Red;
                        StateLines[k].SetPosition(Center, Center + shift, 1f);
                        StateLines[k].Draw(effect);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is drawn for energy below 1. The label is the energy (ID is hidden because
        /// DrawID is false), white, or orange in a frame where Colided was called.
        /// </summary>
        public override void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            if (Energy < 1)
            {
                return;
            }
            float p = 1f;

            string text = "";
            if (DrawEnergy)
            {
                text += Energy.ToString();
            }
            if (DrawID)
            {
                text = text + "-" + ID.ToString();
            }
            Color text_color = Color.White;
            if (IsColided)
            {
                text_color = Color.Orange;
            }
            // A factor p of 1 leaves the color unchanged; the text scale is WorldScale/100.
            DrawStringIn3D(sprite_batch, GraphicManager.FontGameObjects, camera, Center, text, text_color * p, Settings.WorldScale / 100);
        }
    }
}

/*
 * Defines a wall that switches between raised and sunk, flipping whether it attacks each time it
 * moves. ChangeState reverses MoveDirection, turns movement back on and inverts IsAttackActive.
 * UpdateAttackState then moves Center by AmountToMove each frame until Y reaches the lower limit
 * -Size.Y + Yoffset or the upper limit Yoffset. At either limit movement stops until the next
 * state change. The size is kept in world units and converted to rounded percentages for cloning
 * and XML, with Speed saved beside it.
 */
namespace MainComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Graphic3D;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml;
    using Managers;

    /// <summary>
    /// Wall obstacle that rises from and sinks into the ground.
    /// </summary>
    public class ObstacleWallActive : ObstacleActive
    {
        /// <summary>
        /// Shared by all instances, so each wall draws its texture choice from one shared sequence.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// True only while the wall is travelling between its limits; ChangeState sets it, and
        /// reaching a limit clears it.
        /// </summary>
        private bool WallMovable;

        /// <summary>
        /// The vertical shift (Size.Y - Scale) / 2 is applied to the start position and both
        /// movement limits; for example, height 150 at Scale 100 gives 25.
        /// </summary>
        private float Yoffset;

        public ObstacleWallActive(Cell cell, int speed, int size_x, int size_y, int size_z, int active_time, int start_delay)
            : base(cell)
        {
            Speed = speed;
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(size_x, size_y, size_z);
            ElapsedTime = ActivityTimer;
            SetSizeSpeed();
        }

        public ObstacleWallActive(Cell cell, int[] team_all, int speed, int size_x, int size_y, int size_z, int active_time, int start_delay)
            : base(cell, team_all, active_time, start_delay)
        {
            Speed = speed;
            ElapsedTime = ActivityTimer;
            // This constructor scales with float math; for example, 50 percent at Scale 30 gives
            // 15.
            Size = new Vector3(size_x, size_y, size_z) / 100f * Scale;
            Yoffset = (Size.Y - Scale) / 2f;
            SetSizeSpeed();
        }

        public ObstacleWallActive(XmlReader reader)
            : base(reader)
        {
            ElapsedTime = ActivityTimer;
            SetSizeSpeed();
        }

        protected override void LoadObjectParams(XmlReader reader)
        {
            base.LoadObjectParams(reader);
            Speed = float.Parse(reader["Speed"]);
            int sizex = int.Parse(reader["SizeX"]);
            int sizey = int.Parse(reader["SizeY"]);
            int sizez = int.Parse(reader["SizeZ"]);
            Size = new Vector3(sizex, sizey, sizez) / 100f * (float)Settings.WorldScale;
            // Yoffset is derived from the loaded height so the movement limits match it.
            Yoffset = (Size.Y - Scale) / 2f;
        }

        /// <summary>
        /// Initializes the position and movement direction of the wall.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Type = ObjectType.ActiveWall;
            // The wall starts one Scale below zero, raised by Yoffset, with its direction pointing
            // down.
            Center = new Vector3(Center.X, -1 * Scale + Yoffset, Center.Z);
            MoveDirection = new Vector3(0.0f, -1f, 0.0f);
            Color = Color.White;
        }

        private void SetSizeSpeed()
        {
            WallMovable = false;
        }

        public override bool IsGround()
        {
            return false;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        public override string GetObjectName()
        {
            return "Active Wall Obstacle: " + this.Size.ToString();
        }

        protected override void ChangeTeam()
        {
        }

        protected override void ChangeState()
        {
            AnimationInitDirection = -1;
            // Each call reverses the direction of travel, so successive state changes alternate
            // between rising and sinking.
            MoveDirection *= -1;
            WallMovable = true;
            this.IsAttackActive = !this.IsAttackActive;
        }
        /// <summary>
        /// Initialize 3d geometry.
        /// </summary>
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();
            // The drawn cube is one unit larger than Size on each axis.
            Vector3 geometrySize = Size + new Vector3(1);
            // The upper bound of rnd.Next is exclusive, so index is already in range and the
            // modulo leaves it unchanged.
            int index = rnd.Next(0, GraphicManager.WallTexture.Length);
            Texture2D texture2D = GraphicManager.WallTexture[index % GraphicManager.WallTexture.Length];
            Geometry3D.Add(new CubeBackground(Center, Color, geometrySize, texture2D, Color.White, true));
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(geometrySize);
        }

        protected override void UpdateAttackState(MyGameTime game_time)
        {
            if (WallMovable)
            {
                Vector3 velocity;

                float elapsTime = game_time.ElapsedTimeMilliseconds;
                // The step comes from AmountToMove using the elapsed milliseconds for this frame.
                velocity = AmountToMove(elapsTime);
                Center.X += velocity.X;
                Center.Y += velocity.Y;
                Center.Z += velocity.Z;

                // The lower limit is -Size.Y + Yoffset; for height 150 and Yoffset 25, the wall
                // stops at -125. The upper limit stops it at Y = Yoffset, which is 25.
                if (Center.Y <= -Size.Y + Yoffset)
                {
                    Center.Y = -Size.Y + Yoffset;
                    WallMovable = false;
                    // ChangeTeam is empty in this type, so this call changes nothing here.
                    ChangeTeam();
                }
                else if (Center.Y - Yoffset >= 0)
                {
                    Center.Y = 0 + Yoffset;
                    WallMovable = false;
                }
            }

            // This runs on every update, whether the wall is moving or not, so the drawn cube
            // always follows Center, including after Restart.
            Geometry3D[0].Position = this.Center;
        }

        public override bool AttackProjectile(ProjectileBase projectile)
        {
            if (this.Team == projectile.Team)
            {
                return false;
            }

            if (this.IsIntersect3(projectile))
            {
                this.AttackAction(projectile);
                // CollisionObject is recorded only when the hit left the projectile dead.
                if (projectile.State == ActiveObjectState.Dead)
                {
                    projectile.CollisionObject = this.Type;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restores the start position, direction and colour; WallMovable and IsAttackActive are
        /// left as they are.
        /// </summary>
        public override void Restart()
        {
            Center = new Vector3(Center.X, -1 * Scale + Yoffset, Center.Z);
            MoveDirection = new Vector3(0.0f, -1f, 0.0f);
            Color = Color.White;
        }

        public override BaseObject Clone()
        {
            int size_x = (int)Math.Round(Size.X * 100f / Scale);
            int size_y = (int)Math.Round(Size.Y * 100f / Scale);
            int size_z = (int)Math.Round(Size.Z * 100f / Scale);
            // Speed is cast to int for the constructor, which drops any fraction.
            return new ObstacleWallActive(GridPosition, TeamAll, (int)Speed, size_x, size_y, size_z, ActivityTimer, StartDelayTimer);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            int size_x = (int)Math.Round(Size.X * 100f / Scale);
            int size_y = (int)Math.Round(Size.Y * 100f / Scale);
            int size_z = (int)Math.Round(Size.Z * 100f / Scale);
            return new ObstacleWallActive(GridPosition + pos_offset, TeamAll, (int)Speed, size_x, size_y, size_z, ActivityTimer, StartDelayTimer);
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            // Speed is saved next to the rounded size percentages, which LoadObjectParams reads
            // back by name.
            writer.WriteAttributeString("Speed", Speed.ToString());
            int sizex = (int)Math.Round(Size.X * 100f / Scale);
            int sizey = (int)Math.Round(Size.Y * 100f / Scale);
            int sizez = (int)Math.Round(Size.Z * 100f / Scale);
            writer.WriteAttributeString("SizeX", sizex.ToString());
            writer.WriteAttributeString("SizeY", sizey.ToString());
            writer.WriteAttributeString("SizeZ", sizez.ToString());
        }
    }
}

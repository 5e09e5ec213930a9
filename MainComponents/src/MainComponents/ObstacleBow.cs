/*
 * Implements a turret obstacle that occupies its cell and fires straight projectiles in groups of
 * directions, using one group per attack and moving to the next non-empty group afterwards. When a
 * rotation speed is set, UpdateBody accumulates an orientation each frame that turns the model and
 * is added to every shot angle. As in the other active obstacles, Update clears the attack flag
 * and ChangeState sets it, so UpdateAttack fires only after ChangeState has run since the last
 * Update. The direction groups are saved as a flat comma-separated list that the XML constructor
 * parses back.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Managers;
using System.Xml;
using System.Linq;

namespace MainComponents
{
    class ObstacleBow : ObstacleActive, IAttack
    {

        /// <summary>
        /// Each entry is one firing group; one attack shoots one projectile for each direction in
        /// the group at OrderInd.
        /// </summary>
        public List<Direction[]> Directions;
        public int Acceleration;
        int OrderInd;
        bool Attack = false;
        float TotalOrientation;

        
        /// <summary>
        /// Rotation is held back until ElapsedRotationDelayTime reaches this limit. UpdateAttack
        /// resets the counter after each shot; with the limit at 0 the body turns every frame.
        /// </summary>
        int ShotDelayTimeLimit = 0;
        int ElapsedRotationDelayTime = 0;

        public ObstacleBow(Cell cell, int size_x, int size_y, int size_z, int[] teams_all, int activity_timer,
            int start_pause_timer, List<Direction[]> directions, int speed, int acceleration, int damage, int rotation_speed) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.Bow;
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z* Scale / 100;
            Size = new Vector3(
                size_x,
                size_y,
                size_z);
            Speed = speed;
            // Speed2 holds the rotation speed. A value of 0 disables UpdateBody.
            Speed2 = rotation_speed;
            Acceleration = acceleration;
            // Energy carries the damage value, which is passed on to each projectile.
            Energy = damage;
            Directions = directions;
            ElapsedTime = activity_timer;
            TotalOrientation = 0;

            MoveDirection = new Vector3(1);
        }
        public ObstacleBow(XmlReader reader) : base(reader)
        {
            Type = ObjectType.Bow;
            int sizeX = int.Parse(reader["SizeX"]);
            int sizeY = int.Parse(reader["SizeY"]);
            int sizeZ = int.Parse(reader["SizeZ"]);

            Size = new Vector3(
                sizeX,
                sizeY,
                sizeZ) / 100 * Settings.WorldScale;

            Energy = int.Parse(reader["damage"]);

            Acceleration = int.Parse(reader["acceleration"]);
            Speed = int.Parse(reader["speed"]);
            try
            {
                // A missing attribute makes int.Parse throw, and the catch treats that, like a
                // malformed value, as no rotation.
                Speed2 = int.Parse(reader["RotationSpeed"]);
            }
            catch
            {
                Speed2 = 0;
            }
            // The format is the group count, then for each group its length followed by its
            // values. For example, "2,1,0,2,1,3" gives [0] and [1,3], each value cast to
            // Direction. A string that is too short throws IndexOutOfRangeException.
            string[] ar = reader["directions"].Split(',');
            int i = 0;

            Directions = new List<Direction[]>();

            int command_num = int.Parse(ar[i++]);
            for (int j = 0; j < command_num; j++)
            {
                List<Direction> dirs = new List<Direction>();
                int dir_num = int.Parse(ar[i++]);
                for (int d = 0; d < dir_num; d++)
                {
                    dirs.Add((Direction)int.Parse(ar[i++]));
                }
                Directions.Add(dirs.ToArray());
            }
            ElapsedTime = ActivityTimer;
            TotalOrientation = 0;
            MoveDirection = new Vector3(1);
        }
        public override bool AttackProjectile(ProjectileBase projectile)
        {
            if (IsIntersect3(projectile))
            {
                AttackAction(projectile);
                if (projectile.State == ActiveObjectState.Dead)
                {
                    projectile.CollisionObject = Type;
                }
                return true;
            }
            return false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Firing always starts from the first group.
            OrderInd = 0;

            Color = Color.LightBlue;
            TotalOrientation = 0;
        }
        public override void InitializeGeometry()
        {
            Geometry3D = new List<MainComponents.Graphic3D.BaseObject3D>();

            Vector3 headSize = Size;

            Geometry3D.Add(new MainComponents.Graphic3D.CubeTower(Center, Color, Size,
                GraphicManager.CannonTexture, Color));
            Geometry3D.Last().Bloom = false;
            Geometry3D.Last().DirectionalLight = true;
            Geometry3D.Last().AmbientColor = new Color(200, 200, 200);

            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);

            // A second offset/size pair is appended, although only one geometry object is created
            // above.
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(headSize);
        }
        public override bool IsGround()
        {
            return false;
        }
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Occupied;
        }
        public override bool IsIntersect2(BaseObject obj)
        {
            return base.IsIntersect2(obj);
        }
        public override string GetObjectInfo()
        {
            string result = "";
            result += "Directions:\n";
            // Formats each group as "[a,b] " using the Direction names.
            for (int i = 0; i < Directions.Count; i++)
            {
                result += "[";
                for (int j = 0; j < Directions[i].Length; j++)
                {
                    result += Directions[i][j].ToString();
                    if (j != Directions[i].Length - 1)
                    {
                        result += ",";
                    }
                }
                result += "] ";
            }
            result += "\n";
            return base.GetObjectInfo() + result;
        }
        public override string GetObjectName()
        {
            return "Bow Obstacle";
        }

        public override void Reset()
        {
            base.Reset();
        }
        public override void Update(MyGameTime game_time)
        {
            Attack = false;
            base.Update(game_time);
            UpdateBody(game_time);
        }
        void UpdateBody(MyGameTime game_time)
        {
            if (Speed2 != 0)
            {
                // Elapsed time keeps accumulating while the rotation delay is in effect.
                ElapsedRotationDelayTime += game_time.ElapsedTimeMilliseconds;

                if (ElapsedRotationDelayTime >= ShotDelayTimeLimit)
                {

                    float ms = (float)game_time.ElapsedTimeMilliseconds;
                    // step is angle
                    float step = this.MoveDirection.X * Speed2 * ms * this.SpeedMultiplayer * ((float)Math.PI) / 180 / 10;
                    // The model is turned by the negated total, while shot angles in UpdateAttack
                    // add the positive total.
                    this.TotalOrientation += step;
                    (Geometry3D[0] as Graphic3D.CubeBackground).Rotate(-TotalOrientation);

                }
            }
        }

        public List<BaseMessage> UpdateAttack(BaseObject[] towers_sorted_by_energy)
        {
            List<BaseMessage> result = new List<BaseMessage>();
            if (Attack)
            {
                for (int i = 0; i < Directions[OrderInd].Length; i++)
                {
                    Direction dir = Directions[OrderInd][i];
                    float or = 0;
                    // Direction values other than these four leave the base angle at 0, which is
                    // the same as Right.
                    if (dir == Direction.Left)
                    {
                        or = (float)Math.PI; // 180
                    }
                    else if (dir == Direction.Right)
                    {
                        or = 0; // 0
                    }
                    else if (dir == Direction.Top)
                    {
                        or = -(float)Math.PI / 2; //-90
                    }
                    else if (dir == Direction.Bottom)
                    {
                        or = (float)Math.PI / 2; // 90
                    }

                    // The angle is sent as radians times 10000. With TotalOrientation 0.5 and Top:
                    // (0.5 - 1.5708) * 10000 gives -10708.
                    int finalOrin = (int)((TotalOrientation + or) * 10000);
                    result.Add(new BaseMessage(MsgType.ProjectileStraight,
                        GridPosition, Team, new int[] { (int)Speed,
                               Acceleration, Energy, finalOrin, 0, 0, (int)(Scale/10*2.5f)},0,0));
                    ElapsedRotationDelayTime = 0;
                }

                // Moves to the next group, wrapping around and skipping empty groups. At least one
                // non-empty group is needed for this loop to end.
                do
                {
                    OrderInd = (OrderInd + 1) % Directions.Count;
                }
                while (Directions[OrderInd].Length == 0);
            }
            return result;
        }
        protected override void ChangeState()
        {
            Attack = true;
        }
        public override BaseObject Clone()
        {
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100/ Scale);

            // The clone shares this Directions list instance and gets the rounded percentage sizes
            // back.
            return new ObstacleBow(GridPosition, sizeX, sizeY, sizeZ, TeamAll, ActivityTimer, StartDelayTimer, Directions, (int)Speed, Acceleration, Energy, (int)Speed2);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100 / Scale);

            return new ObstacleBow(GridPosition + pos_offset,
                sizeX, sizeY, sizeZ, TeamAll, ActivityTimer, StartDelayTimer, Directions, (int)Speed, Acceleration, Energy, (int)Speed2);
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            // Same-team projectiles pass through; others are killed. AttackProjectile then records
            // the collision type.
            if (projectile.Team != Team)
            {
                projectile.Die();
            }
        }
        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100 / Scale);

            writer.WriteAttributeString("SizeX", sizeX.ToString());
            writer.WriteAttributeString("SizeY", sizeY.ToString());
            writer.WriteAttributeString("SizeZ", sizeZ.ToString());
            writer.WriteAttributeString("damage", Energy.ToString());

            writer.WriteAttributeString("acceleration", Acceleration.ToString());
            writer.WriteAttributeString("speed", ((int)Speed).ToString());
            writer.WriteAttributeString("RotationSpeed", ((int)Speed2).ToString());
            // Produces the format the XML constructor parses. A comma follows every count and
            // length, and every value except the very last one, so [0] and [1,3] give
            // "2,1,0,2,1,3".
            string directions = Directions.Count.ToString() + ",";
            for (int i = 0; i < Directions.Count; i++)
            {
                directions += Directions[i].Length.ToString() + ",";
                for (int j = 0; j < Directions[i].Length; j++)
                {
                    directions += ((int)Directions[i][j]).ToString();
                    if (i != Directions.Count - 1 || j != Directions[i].Length - 1)
                    {
                        directions += ",";
                    }
                }
            }
            writer.WriteAttributeString("directions", directions);
        }
    }
}

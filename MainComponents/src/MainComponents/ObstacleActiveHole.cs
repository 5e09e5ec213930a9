/*
 * Implements a ground-level active hole that emits a ring of straight projectiles and destroys
 * other-team projectiles that touch it. Both constructors store its size as a percentage of the
 * world scale and then load speed, acceleration and projectile count. Update clears the attack
 * flag and ChangeState sets it, so UpdateAttack emits a ring only after ChangeState has run since
 * the last Update. Clone and SaveObjectParams convert the size back to percentages, and the save
 * uses the same attribute names that the XML constructor reads.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Managers;
using System.Xml;
using System.Linq;

namespace MainComponents
{
    class ObstacleActiveHole : ObstacleActive, IAttack
    {
        public int Acceleration;
        /// <summary>
        /// The default of 50 is replaced by both constructors.
        /// </summary>
        int ProjectilesNb = 50;
        int OrderInd;
        bool Attack = false;
        /// <summary>
        /// Stays 0 here and is reset by Initialize; the ring angles in UpdateAttack do not use it.
        /// </summary>
        float TotalOrientation;

        public ObstacleActiveHole(Cell cell, int size_x, int size_y, int size_z, int[] teams_all, int activity_timer,
            int start_pause_timer, int speed, int acceleration, int projectiles_nb) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.ActiveHole;
            // Sizes are percentages of Scale, computed in integer arithmetic. With Scale 40, 100
            // becomes 40 and 33 becomes 1320/100 = 13, because the fraction is truncated.
            size_x = size_x * Scale / 100;
            size_y = size_y * Scale / 100;
            size_z = size_z * Scale / 100;
            Size = new Vector3(
                size_x,
                size_y,
                size_z);
            Speed = speed;
            Acceleration = acceleration;
            Energy = 1;
            ProjectilesNb = projectiles_nb;
            ElapsedTime = activity_timer;
            TotalOrientation = 0;
            MoveDirection = new Vector3(1);
        }
        public ObstacleActiveHole(XmlReader reader) : base(reader)
        {
            Type = ObjectType.ActiveHole;
            int sizeX = int.Parse(reader["SizeX"]);
            int sizeY = int.Parse(reader["SizeY"]);
            int sizeZ = int.Parse(reader["SizeZ"]);

            // On the XML path the percentage is applied in floats, so 33 with a WorldScale of 40
            // gives 13.2 rather than 13.
            Size = new Vector3(
                sizeX,
                sizeY,
                sizeZ) / 100 * Settings.WorldScale;

            Energy = 1;

            Acceleration = int.Parse(reader["acceleration"]);
            Speed = int.Parse(reader["speed"]);
            ProjectilesNb = int.Parse(reader["projectiles"]);
            ElapsedTime = ActivityTimer;
            TotalOrientation = 0;
            MoveDirection = new Vector3(1);
        }
        /// <summary>
        /// Returns true for any intersecting projectile, including same-team ones that AttackAction
        /// leaves alive. CollisionObject is set only when the projectile actually died.
        /// </summary>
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
            OrderInd = 0;

            Color = Color.LightBlue;
            TotalOrientation = 0;

            // Lowers the center to -Scale on Y so the hole sits at ground level, which matches
            // IsGround returning true.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }
        public override void InitializeGeometry()
        {
            Color = Color.White;
            Geometry3D = new List<MainComponents.Graphic3D.BaseObject3D>();
            // The drawn cube uses Scale on every axis, independent of Size, and blends the hole
            // texture with the first ground texture.
            Geometry3D.Add(new MainComponents.Graphic3D.CubeBackground(Center, Color, new Vector3(Scale),
                 GraphicManager.ActiveHole, Color.White, GraphicManager.GroundTexture[0], Color.White));
            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;

            // The offset and size lists are appended in step with Geometry3D so that index 0 of
            // each describes this single cube.
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(new Vector3(Scale));

            Geometry3D.Last().IsStatic = true;
        }
        protected override void ChangeTeam()
        {
            base.ChangeTeam();
            // Recoloring happens only when there are several teams. Geometry3D.Last() needs
            // InitializeGeometry to have run first.
            if (TeamAll.Length > 1)
            {
                Color = Properties.TeamColors[Team];
                Geometry3D.Last().Color = Color;
            }
        }

        public override bool IsGround()
        {
            return true;
        }
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }
        public override bool IsIntersect2(BaseObject obj)
        {
            return base.IsIntersect2(obj);
        }
        public override string GetObjectInfo()
        {
            string result = "";
            result = result + "Projectiles number:" + ProjectilesNb.ToString() + "\n";
            return base.GetObjectInfo() + result;
        }
        public override string GetObjectName()
        {
            return "Active hole Obstacle";
        }

        public override void Reset()
        {
            base.Reset();
        }
        public override void Update(MyGameTime game_time)
        {
            // Cleared every frame, so the flag set by ChangeState lasts only until the next
            // Update. UpdateAttack must run after the Update in which the state changed.
            Attack = false;
            base.Update(game_time);
        }
        public List<BaseMessage> UpdateAttack(BaseObject[] towers_sorted_by_energy)
        {
            List<BaseMessage> result = new List<BaseMessage>();
            if (Attack)
            {
                int or;
                // The full circle is split into equal angles. With 4 projectiles the step is about
                // 1.5708 and the orientations are 0, 15707, 31415 and 47123 (radians times 10000,
                // truncated to int). A count of 0 skips the loop and returns an empty list.
                float step = 2 * (float)Math.PI / (float)ProjectilesNb;
                for (int i = 0; i < ProjectilesNb; i++)
                {
                    or = (int)(step * i * 10000);
                    result.Add(new BaseMessage(MsgType.ProjectileStraight, GridPosition, Team, new int[] 
                    { (int)Speed, Acceleration, Energy, or, 1, 1000, (int)Size.X}, 0, 0));
                }
            }
            return result;
        }
        protected override void ChangeState()
        {
            Attack = true;
        }
        public override BaseObject Clone()
        {
            // Turns Size back into the percentage the constructor expects. For example, Size.X 40
            // with Scale 40 gives 100.
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100 / Scale);

            // GridPosition is passed as the cell, so the clone gets the same parameters at the
            // same place; the overload below shifts it by pos_offset.
            return new ObstacleActiveHole(GridPosition, sizeX, sizeY, sizeZ, TeamAll, ActivityTimer, StartDelayTimer, (int)Speed, Acceleration, ProjectilesNb);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100 / Scale);

            return new ObstacleActiveHole(GridPosition + pos_offset,
                  sizeX, sizeY, sizeZ, TeamAll, ActivityTimer, StartDelayTimer, (int)Speed, Acceleration, ProjectilesNb);
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            // Only projectiles of another team are killed; same-team shots pass through.
            if (projectile.Team != Team)
            {
                projectile.Die();
            }
        }
        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            // Sizes are saved as rounded percentages so that the XML constructor can rebuild Size
            // by dividing by 100 and multiplying by WorldScale.
            int sizeX = (int)Math.Round(Size.X * 100 / Scale);
            int sizeY = (int)Math.Round(Size.Y * 100 / Scale);
            int sizeZ = (int)Math.Round(Size.Z * 100 / Scale);

            writer.WriteAttributeString("SizeX", sizeX.ToString());
            writer.WriteAttributeString("SizeY", sizeY.ToString());
            writer.WriteAttributeString("SizeZ", sizeZ.ToString());

            writer.WriteAttributeString("projectiles", ProjectilesNb.ToString());
            writer.WriteAttributeString("acceleration", Acceleration.ToString());
            // Speed is truncated to an int because the XML constructor parses it with int.Parse.
            writer.WriteAttributeString("speed", ((int)Speed).ToString());
        }
    }
}

/*
 * Slows foreign-team projectiles that cross a ground cell sunk below the floor, and predicts how
 * many cell steps such a crossing will take. Ownership rotates through TeamAll on the
 * ActivityTimer inherited from ObstacleActive. AttackAction applies SpeedMultiplayer only when the
 * projectile's team differs from the current owner. GetStepsToPass replays that future rotation to
 * estimate the delay before the projectile arrives. Clones copy grid position, team list and
 * timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.Graphic3D;
using System.Runtime;
using MainComponents.Managers;

namespace MainComponents
{
    public class ObstacleGravityField : ObstacleActive
    {
        public ObstacleGravityField(Cell cell) : base(cell)
        {
            
        }
        public ObstacleGravityField(Cell cell, int[] teams_all, int activity_timer, int start_pause_timer) : base(cell, teams_all, activity_timer, start_pause_timer)
        {

        }
        public ObstacleGravityField(XmlReader reader) : base(reader)
        {

        }

        protected override void Initialize()
        {
            base.Initialize();
            Type = ObjectType.GravityField;
            // A value of 0.2 means a foreign projectile moves at a fifth of its speed here, and
            // GetStepsToPass uses the same factor for its estimate.
            SpeedMultiplayer = 0.2f;
            AnimationInitDirection = -1;        //Вниз
            Color = Color.White;
            // Places the centre at minus one Scale on Y, and the vertical overlap test in
            // AttackAction is measured from this height.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();                      //Определяем геометрию Геометрию неявно задает размеры препядствие
            Geometry3D.Add(new CubeBackground(Center, Color, Size, GraphicManager.SendTexture[0], Color.White, true));
            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;
            Geometry3D.Last().IsStatic = true;
            // The offset and size lists are kept parallel to Geometry3D, with one entry per mesh
            // piece.
            Geometry3DPosOffset.Add(new Vector3(0, 0, 0));
            Geometry3DSize.Add(Size);
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }
        /// <summary>
        /// This override is empty and does not call the base, so a state change does nothing for
        /// this obstacle.
        /// </summary>
        protected override void ChangeState()
        {

        }
        public override float GetStepsToPass(float in_steps, int team)
        {
            // With no timer or a single team, ownership never changes, so the answer is fixed: 5
            // steps for a foreign team, 1 for the owner.
            if(ActivityTimer == 0 || TeamAll.Length < 2)
            {
                if(Team != team)
                {
                    return (float)Math.Ceiling(1 / SpeedMultiplayer);
                }
                else
                {
                    return 1;
                }
            }
            // in_time is when the projectile arrives. ElapsedTime is treated as time already spent
            // in the current ownership period, so period_num counts the period boundaries passed
            // by arrival. time_reminder is what is left of the period running at that moment.
            float in_time = in_steps * ProjectileBase.TimeBetweenCells;
            int period_num = (int)Math.Floor((in_time + ElapsedTime) / ActivityTimer);
            float time_reminder = period_num * ActivityTimer - ElapsedTime + ActivityTimer - in_time;
            // This is the owner at the moment of arrival, counted forward from the current
            // TeamIndex and wrapping around TeamAll.
            int next_team_index = (TeamIndex + period_num) % TeamAll.Length;
            int next_team = TeamAll[next_team_index];
            float slow_coef = 1;
            if (next_team != team)
            {
                slow_coef = SpeedMultiplayer;
            }
            // time_pass measures progress in full-speed milliseconds, while time_pass_total
            // measures real milliseconds. A slowed period adds only SpeedMultiplayer of its length
            // to progress.
            float time_pass = time_reminder * slow_coef;
            float time_pass_total = time_reminder;
            float dt = ActivityTimer;
            // Adds whole periods, moving to the next owner each time, until one cell's worth of
            // progress is reached. SpeedMultiplayer must be above zero for this loop to end.
            while (time_pass < ProjectileBase.TimeBetweenCells)
            {
                next_team_index = (next_team_index + 1) % TeamAll.Length;
                next_team = TeamAll[next_team_index];
                slow_coef = 1;
                if (next_team != team)
                {
                    slow_coef = SpeedMultiplayer;
                }
                time_pass += dt * slow_coef;
                time_pass_total += dt;
            }
            // Removes the overshoot in the last period, turned back into real time by dividing by
            // that period's factor. Example: TimeBetweenCells 100, ActivityTimer 300, ElapsedTime
            // 50, in_steps 2, TeamAll {A,B}, TeamIndex 0, team A. Then in_time is 200, period_num
            // 0 and time_reminder 50 at full speed. The loop adds B's slowed period, giving
            // progress 110 and total 350. Subtracting 10/0.2 = 50 leaves 300, which is 3 steps.
            time_pass_total -= (time_pass - ProjectileBase.TimeBetweenCells) / slow_coef;
            return (float)Math.Ceiling(time_pass_total/ProjectileBase.TimeBetweenCells);
        }

        public override bool IsGround()
        {
            return true;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }

        protected override void AttackAction(ProjectileBase projectile)
        {
            // Acts only on foreign projectiles whose centre lies within the summed Size2 Y extents
            // of this field's centre, that is, ones overlapping it vertically.
            if(Team != projectile.Team && Math.Abs(Center.Y - projectile.Center.Y) <= Size2.Y + projectile.Size2.Y)
            {
                projectile.SetSpeedMultiplayer(SpeedMultiplayer);
            }
        }

        public override string GetObjectName()
        {
            return "Gravity Field Obstacle";
        }
        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }

        public override BaseObject Clone()
        {
            return new ObstacleGravityField(GridPosition, TeamAll, ActivityTimer, StartDelayTimer);
        }
        /// <summary>
        /// Clone(pos_offset) shifts only the grid position and keeps the same team list and timers.
        /// </summary>
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleGravityField(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer);
        }
    }
}

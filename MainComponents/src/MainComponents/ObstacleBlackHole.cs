/*
 * Implements a ground black hole whose GetDamageEnergy predicts the damage that a unit of a given
 * team takes on entering it after a number of cell steps. With no timer or a single team,
 * ownership is fixed and the unit is damaged only if its team differs. Otherwise the code projects
 * which team owns the hole when the unit arrives, advancing past ownership periods too short to
 * cover one cell crossing.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml;

namespace MainComponents
{
    public class ObstacleBlackHole : ObstacleActive
    {
        public ObstacleBlackHole(Cell cell) : base(cell)
        {
            Type = ObjectType.BlackHole;
        }
        public ObstacleBlackHole(Cell cell, int[] teams_all, int activity_timer,
            int start_pause_timer) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
            Type = ObjectType.BlackHole;
        }
        protected override void Initialize()
        {
            base.Initialize();
            // Sinks the hole to -Scale on Y so it sits in the ground plane.
            Center = new Vector3(Center.X, -1 * Scale, Center.Z);
            _color = Color.Magenta;
        }
        public ObstacleBlackHole(XmlReader reader) : base(reader)
        {
            Type = ObjectType.BlackHole;
        }

        public override float GetDamageEnergy(float in_steps, int team)
        {


            // This is the per-cell damage in frames. For example, TimeBetweenCells 500,
            // AttackEachFrame 1 and MilisecondsPerFrame 33.3 give about 15.0, which is rounded up
            // to 15 below.
            float delay_ms = ProjectileBase.TimeBetweenCells / this.AttackEachFrame / Settings.MilisecondsPerFrame;

            // Static case: no timer or a single team, so ownership never changes.
            if (ActivityTimer == 0 || this.TeamAll.Length < 2)
            { // static
                
                if (Team != team)
                { // is not BH team, so he will get damage each time
                    return (float)(Math.Ceiling(delay_ms)); // because of inteiger
                }
                else
                {
                    return 0;
                }
            }
            else
            { // dinamic

                float step_time = in_steps * ProjectileBase.TimeBetweenCells;

                // Counts how many whole team rotations pass before the character arrives after
                // in_steps cells, from the start of the current rotation.
                int num_times = (int)Math.Floor((step_time + ElapsedTime) / ActivityTimer);

                // Gives the time left between arrival and the next team switch. With ActivityTimer
                // 1000, ElapsedTime 300, TimeBetweenCells 500 and in_steps 2: step_time is 1000
                // and num_times is 1, so 1000 - 300 + 1000 - 1000 = 700.
                float time_to_change = (float)(num_times * ActivityTimer - ElapsedTime) + (float)(ActivityTimer) - (float)step_time;

                // The team index moves forward once per whole rotation and wraps around TeamAll.
                int team_move_id = (TeamIndex + num_times) % TeamAll.Length;
                int current_team = TeamAll[team_move_id];


                float ms_left = time_to_change;
                float added_ms_time = ActivityTimer;

                // If less than one cell crossing remains before the switch, the next team is taken
                // instead and one more ActivityTimer period is added. ActivityTimer is nonzero in
                // this branch, so ms_left keeps growing.
                while (ms_left < ProjectileBase.TimeBetweenCells)
                {

                    team_move_id = (team_move_id + 1) % TeamAll.Length;
                    current_team = TeamAll[team_move_id];

                    ms_left = ms_left + added_ms_time;

                }

                if (current_team == team)
                { // is BH team on arrival, so no damage
                    return 0;
                }

                // After this step ms_left equals TimeBetweenCells, so the result below covers one
                // full crossing.
                ms_left = ms_left - (ms_left - ProjectileBase.TimeBetweenCells);

                // Converts milliseconds to frames at 30 per second, then divides by
                // AttackEachFrame. For example, 500 ms gives 15 frames.
                return ms_left / (1000f / 30f) / this.AttackEachFrame;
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
        public override string GetObjectName()
        {
            return "Black Hole Obstacle";
        }
        public override BaseObject Clone()
        {
            return new ObstacleBlackHole(GridPosition, TeamAll, ActivityTimer, StartDelayTimer);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleBlackHole(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer);
        }
    }
}

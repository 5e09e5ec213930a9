/*
 * Ground tile that collapses after being touched. In State 0 it is intact; the first projectile at
 * an overlapping height moves it to 1. In State 1 Update fades the colour from brown to red over
 * ActivityTimer milliseconds and then switches to State 2. From then on it kills any projectile
 * lying well inside its footprint at that height. Reset returns it to the intact brown state, and
 * Clone builds a fresh copy from position, teams and timers.
 */
using System.Xml;
using Microsoft.Xna.Framework;
using MainComponents.GameObjects;

namespace MainComponents.GameObjects
{
    public class ObstacleWeakGround : ObstacleActive
    {
        /// <summary>
        /// 0 is intact, 1 is collapsing, 2 is collapsed; only AttackAction, Update and Reset change
        /// it.
        /// </summary>
        int State = 0;
        public ObstacleWeakGround(Cell cell) : base(cell)
        {
        }

        public ObstacleWeakGround(Cell cell, int[] teams_all, int activity_timer, int start_pause_timer) : base(cell, teams_all, activity_timer, start_pause_timer)
        {
        }

        public ObstacleWeakGround(XmlReader reader) : base(reader)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
			this.Type = ObjectType.WeakGround;
            DrawGround = false;
			this.Color = Color.Brown;
			// Lowered to Y = -1 * Scale, and with DrawGround off.
			Center = new Vector3(Center.X, -1 * Scale, Center.Z);
        }

		public override bool IsGround()
        {
            return true;
        }

        public override AreaStatus CellStatus()
        {
            return AreaStatus.Free;
        }
        protected override void ChangeState()
        {
        }

        public override string GetObjectName()
        {
            return "Weak Ground Obstacle";
        }
        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }
        

        protected override void AttackAction(ProjectileBase projectile)
        {
            if (State == 0)
            {
                // The first projectile at an overlapping height starts the collapse; the
                // projectile itself is not harmed.
                if (System.Math.Abs(Center.Y - projectile.Center.Y) <= this.Size2.Y + projectile.Size2.Y)
                {
                    State = 1;
                }
            }
            else if (State == 2)
            {
                float dx, dz;
                IntersectionSurface(projectile, out dx, out dz);
                // The X and Z overlap reported by IntersectionSurface must exceed the projectile's
                // Size2 on each axis, so a projectile only grazing the edge survives.
                if (dx > projectile.Size2.X && dz > projectile.Size2.Z &&
                    System.Math.Abs(Center.Y - projectile.Center.Y) <= this.Size2.Y + projectile.Size2.Y)
                {
                    projectile.Die();
                }
            }
        }

        public override void Reset()
        {
            // Geometry3D[0] must already exist, so Reset works only after the geometry is
            // initialised.
            this.State = 0;
            ElapsedTime = 0;
            this.Color = Color.Brown;
            this.Geometry3D[0].Color = this.Color;
        }

        public override void Update(MyGameTime game_time)
        {
            // Replaces Update fully; nothing happens here in states 0 and 2.
            if (State == 1)
            {
                ElapsedTime += game_time.ElapsedTimeMilliseconds;
                // For example, with ActivityTimer 2000, after 500 ms the colour is a quarter of
                // the way from brown to red.
                Color = Color.Lerp(Color.Brown, Color.Red, ElapsedTime / (float)ActivityTimer);
                this.Geometry3D[0].Color = Color;
                // With ActivityTimer 0 or less, the tile stays in state 1 and never reaches the
                // projectile-killing state.
                if (ActivityTimer > 0 && ElapsedTime > ActivityTimer)
                {
                    State = 2;
                    Color = Color.Red;
					this.Geometry3D[0].Color = Color;
				}
            }
        }

        public override BaseObject Clone()
        {
            return new ObstacleWeakGround(this.GridPosition, this.TeamAll, this.ActivityTimer, this.StartDelayTimer);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleWeakGround(GridPosition + pos_offset, TeamAll, ActivityTimer, StartDelayTimer);
        }

		public override void Draw(Microsoft.Xna.Framework.Graphics.Effect effect)
		{
			
			base.Draw(effect);
		}
	}
}

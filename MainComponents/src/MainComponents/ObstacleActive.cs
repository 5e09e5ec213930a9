using GameEngine.DesktopGL.Utils;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents.Graphic3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace MainComponents
{
	/// <summary>
	/// Obstacle that switches between its teams and between active and inactive on a timer. Update
	/// waits out StartDelayTimer, then every ActivityTimer milliseconds it rotates TeamIndex
	/// through TeamAll and flips IsActive. While active, UpdateActiveState allows attacks only
	/// every AttackEachFrame-th update, and AttackProjectile damages overlapping enemy projectiles
	/// only in those frames. Teams and timers are saved as attributes that LoadObjectParams reads
	/// back.
	/// </summary>
	public abstract class ObstacleActive : ObstacleBase
	{
		protected int[] TeamAll;
		protected int TeamIndex;

		public int ActivityTimer;
		public int StartDelayTimer;
		protected int UpdateCounter;

		protected int AttackEachFrame;
		protected int DamageEnergy;
		protected bool IsAttackActive;



		protected float SpeedMultiplayer;
		public float Speed;
		public float Speed2;
		public int InitPathIndex;

		public bool IsActive { get; protected set; }


		protected Texture2D Texture;
		protected Texture2D TextureBloom;


		protected Vector3 MoveDirection;

		protected bool Blinking;
		protected int BlinkIndex;
		protected float BlinkCounter; // counter for blinking


		/// <summary>
		/// Initialize appends to this list, so each Initialize call adds another Black entry.
		/// </summary>
		protected List<Color> BlinkColors = new List<Color>();

		/// <summary>
		/// Length in world units of the final back-light segment used after a mover reaches its
		/// end.
		/// </summary>
		protected float BackLightSegmentLength = 0.5f;            // length of segment move which is used for "back light" after reaching the end; required for "sliders" (speed boosters)

		protected Color AmbientColor;


		public ObstacleActive(Cell cell) : this(cell, new int[1], 0, 0) { }
		public ObstacleActive(Cell cell, int team) : this(cell, new int[] { team }, 0, 0) { }
		public ObstacleActive(Cell cell, int[] team_all, int activity_timer, int start_delay_timer) : base(cell)
		{
			// Initialize runs first because it resets TeamAll, Team and both timers; the arguments
			// are assigned after so they are not overwritten.
			Initialize();
			TeamAll = team_all;
			Team = TeamAll[TeamIndex];

			ActivityTimer = activity_timer;
			StartDelayTimer = start_delay_timer;
		}

		/// <summary>
		/// The base constructor runs before Initialize, so values the base reads are replaced by
		/// Initialize defaults and then by the XML attributes.
		/// </summary>
		public ObstacleActive(XmlReader reader) : base(reader) 
		{
			Initialize();
			LoadObjectParams(reader);
		}


		protected virtual void LoadObjectParams(XmlReader reader)
		{
			LoadActivityTime(reader);
			LoadStartDelay(reader);
			LoadTeams(reader);
		}

		protected virtual void Initialize()
		{
			IsActive = true;
			IsAttackActive = true;




			Team = 0;
			TeamAll = new int[1];
			TeamIndex = 0;


			UpdateCounter = 0;

			ActivityTimer = 0;
			StartDelayTimer = 0;

			AttackEachFrame = 4;
			DamageEnergy = 1;

			SpeedMultiplayer = 0.1f;
			Speed = 0;
			InitPathIndex = 0;

			MoveDirection = Vector3.Zero;


			BlinkColors.Add(Color.Black);
		}

		public override void InitializeGeometry()
		{
			Geometry3D = new List<Graphic3D.BaseObject3D>();
			Geometry3D.Add(new CubeBackground(Center, Color, Size, null, Color.White, true));

			Geometry3DPosOffset.Add(Vector3.Zero);
			Geometry3DSize.Add(Size);
		}

		/// <summary>
		/// Called once per frame while Blinking: every fifth call swaps each piece between its
		/// texture and no texture; after 20 calls the texture and lighting are restored and
		/// blinking stops.
		/// </summary>
		protected void BlinkColor()
		{
			if (Blinking)
			{
				BlinkCounter += 1;
				if (BlinkCounter > 20)
				{
					BlinkCounter = 0;
					Blinking = false;
					foreach (Graphic3D.BaseObject3D go in Geometry3D)
					{
						go.Texture = this.Texture;
						go.DirectionalLight = true;
					}

					return;
				}

				if (BlinkCounter % 5 == 0)
				{
					foreach (Graphic3D.BaseObject3D go in Geometry3D)
					{
						if (go.Texture != null)
						{
							go.DirectionalLight = false;
							go.Texture = null;
						}
						else
						{
							go.DirectionalLight = true;
							go.Texture = this.Texture;
						}

					}
				}

			}
		}

		public override string GetObjectInfo()
		{
			string res = "";

			res += "Teams: ";
			foreach (int t in TeamAll) { res += t.ToString() + " "; }
			res += "\n";

			res += "Initial pause: " + StartDelayTimer.ToString() + "\n";
			res += "Activity time: " + ActivityTimer.ToString() + "\n";

			return res;
		}

		/// <summary>
		/// Attacks only in enabled frames, ignores projectiles of its own team and tests overlap on
		/// the X/Z plane only. When the hit kills the projectile, the obstacle type is recorded as
		/// what it collided with.
		/// </summary>
		public virtual bool AttackProjectile(ProjectileBase projectile)
		{
			if (!IsAttackActive)
			{
				return false;
			}

			if (projectile.Team == this.Team)
			{
				return false;
			}

			if (IsIntersect2(projectile))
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

		public virtual bool AttackProjectile2(ProjectileBase projectile)
		{
			return false;

		}


		protected virtual void AttackAction2(ProjectileBase projectile)
		{
		}

		protected virtual void AttackAction(ProjectileBase projectile)
		{
			projectile.Damage(DamageEnergy);
		}




		public override void Update(MyGameTime game_time)
		{
			// Uses milliseconds rather than the UpdateCounter used by the base UpdateTimers;
			// ElapsedTimeTotal gates the start delay and ElapsedTime measures activity periods.
			ElapsedTimeTotal += game_time.ElapsedTimeMilliseconds;
			if (ElapsedTimeTotal < StartDelayTimer)
			{
				return;
			}

			ElapsedTime += game_time.ElapsedTimeMilliseconds;

			// An ActivityTimer of 0 or less disables switching, so the obstacle keeps its first
			// team and stays active.
			if (ActivityTimer > 0)
			{

				if (ElapsedTime > ActivityTimer)
				{
					// Carries the remainder: with a 2000 ms timer, 2016 ms elapsed leaves 16 ms
					// toward the next switch.
					ElapsedTime -= ActivityTimer;
					ChangeTeam();
					ChangeState();
				}
			}

			UpdateAttackState(game_time);

		}

		protected virtual void ChangeTeam()
		{
			if (TeamAll.Length > 1)
			{
				// Wraps around: with three teams the index goes 0, 1, 2, 0.
				TeamIndex = (TeamIndex + 1) % TeamAll.Length;
				Team = TeamAll[TeamIndex];
			}
		}

		protected virtual void ChangeState()
		{
			IsActive = !IsActive;
		}



		protected virtual void UpdateAttackState(MyGameTime game_time)
		{

			if (!IsActive)
			{
				IsAttackActive = false;
				return;
			}

			UpdateCounter++;

			UpdateActiveState(game_time);
		}

		protected virtual void UpdateActiveState(MyGameTime game_time)
		{
			// With AttackEachFrame 4, attacks are enabled on one update in four, when
			// UpdateCounter is 4, 8, 12 and so on.
			if (UpdateCounter % AttackEachFrame == 0)
			{
				IsAttackActive = true;
			}
			else
			{
				IsAttackActive = false;
			}
		}



		public override void DrawText(SpriteBatch sprite_batch, Camera camera)
		{
			// Shows the start delay and activity time in seconds, so 1500 and 2000 ms display as
			// "1.5-2".
			float start_delay_val = (float)StartDelayTimer / 1000f;
			float activity_time_val = (float)ActivityTimer / 1000f;


			string message = start_delay_val.ToString() + "-" + activity_time_val.ToString();

			DrawStringIn3D(sprite_batch, GraphicManager.FontGameObjects, camera, new Vector3(this.GridPosition.X, -0.5f, this.GridPosition.Y), message, Color.Black, 0.8f);
		}





		// for moving obstacle
		protected virtual Vector3 AmountToMove(float dt)
		{
			// Speed is in world units per second before SpeedMultiplayer: direction (1,0,0), Speed
			// 10, dt 16 ms and WorldScale 1 give 10 * 0.1 * 16 / 1000 = 0.016.
			return MoveDirection * Speed * SpeedMultiplayer * dt * Settings.WorldScale / 1000;
		}


		

		protected void LoadTeams(XmlReader reader)
		{
			// TeamsNumber must not be above Settings.MaxTeamsNumber, the size of this buffer.
			TeamAll = new int[Settings.MaxTeamsNumber];
			int i = 0;
			int teams_num = Int32.Parse(reader["TeamsNumber"]);
			for (i = 0; i < teams_num; i++)
			{
				int t = Int32.Parse(reader["Team" + i]);
				TeamAll[i] = t;
			}

			// Take trims the buffer to the teams actually read; with none, a single team 0 is used
			// so Team always has a value.
			if (i != 0)
			{
				TeamAll = TeamAll.Take(i).ToArray();
			}
			else
			{
				TeamAll = new int[1];
			}

			Team = TeamAll[0];
		}

		protected void LoadActivityTime(XmlReader reader)
		{
			ActivityTimer = Int32.Parse(reader["ActivityTime"]);
		}
		protected void LoadStartDelay(XmlReader reader)
		{
			StartDelayTimer = Int32.Parse(reader["StartDelay"]);
		}



		public override void SaveObjectParams(XmlWriter writer)
		{
			base.SaveObjectParams(writer);

			// Teams are written as TeamsNumber followed by Team0, Team1 and so on, the attribute
			// names LoadTeams reads.
			if (TeamAll.Length != 0)
			{
				SaveTeams(writer);
			}
			SaveActivityTime(writer);
			SaveStartDelay(writer);
		}

		protected void SaveActivityTime(XmlWriter writer)
		{
			writer.WriteAttributeString("ActivityTime", ActivityTimer.ToString());
		}

		protected void SaveStartDelay(XmlWriter writer)
		{
			writer.WriteAttributeString("StartDelay", StartDelayTimer.ToString());
		}

		protected void SaveTeams(XmlWriter writer)
		{
			writer.WriteAttributeString("TeamsNumber", TeamAll.Length.ToString());
			for (int i = 0; i < TeamAll.Length; i++)
			{
				writer.WriteAttributeString("Team" + i, TeamAll[i].ToString());
			}
		}
	}
}

/*
 * Shared behaviour for every tower: energy generation, upgrades, team capture, projectile
 * bookkeeping, syncing and XML saving. Each tower runs a small state machine, Idle, Upgrading or
 * TeamChange, and Update dispatches to the handler for the current state. Level drives the energy
 * limit and the generation period through SetLevel, and subclasses change a tower by overriding
 * the calc methods and GetTexture. Enemy projectiles drain energy, and a tower driven below zero
 * switches to the attacker's team. Freeze and toxic timers gate generation while the tower is
 * idle.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MainComponents.Graphic3D;

namespace MainComponents
{

    public abstract class TowerBase : BaseObject, ISavable, IClonable, SyncDataInterface, IDrawObjectData, MainComponents.GameObjects.IAsteroidDamageable, IDamageable
    {
        /// <summary>
        /// CanLevelUp keeps Level below this value, so 4 is the highest level a tower can reach
        /// through upgrades.
        /// </summary>
        public static int LevelMax = 4;
        /// <summary>
        /// Static counter shared by all towers; each constructed tower takes the next number as its
        /// ID until ResetIdCounter sets it back to 0.
        /// </summary>
        private static int _id = 0;

        public int EnergyLimit { get; protected set; }
        public int ID { get; protected set; }
        public bool IsSelected { get;  set; }

        public int LevelUpCost { get { return LevelUpgradeCost(); } }

        /// <summary>
        /// Both flags are fixed to true, so DrawText always shows the energy and the ID.
        /// </summary>
        public bool DrawEnergy { get { return true; } }
        public bool DrawID { get { return true; } }

        public virtual int ProjectileSpeed
        {
            get { return 10; }
        }

        //Energy renewal params
        protected int EnergyStep;
        public float EnergyPerStep { get; protected set; }
        //time between energy tiks
        public float EnergyPerTimeTick { get; protected set; }
        //time betwen tiks after level up
        public float LevelUpEnergyPerTimeTick { get; protected set; }
        protected int LevelUpTime;
        public int EnergyUpdateTimeLimit { get; protected set; }

        //time befor team change
        protected int TeamChangeTime;
        //shows time from last damage
        //used then damaged by netron buble
        //projectiles stops here
        protected int FreezeTimer;
        //used then damaged by toxic cloud
        //energy decrease every step
        protected int ToxicTimer;

        //for drawing
        private Color ColorTemp;
        /// <summary>
        /// Set to ElapsedTimeTotal each time idle generation adds energy.
        /// </summary>
        private int LastEnergyIncreasTime;

        protected TowerState State;

        /// <summary>
        /// Holds projectiles that are prepared but not yet fired; their expected energy is counted
        /// as reserved by GetReservedEnergyByUnactiveProjectiles.
        /// </summary>
        protected List<ProjectileBase> ProjectileOutgoingQueue;

        //UI
        public event EventHandler<BaseObjectArgs> OnLevelUpEnd;
        public event EventHandler<BaseObjectArgs> OnTeamChangeEnd;


        /// <summary>
        /// Runs before every other constructor and sets defaults: an energy step of 1, a
        /// team-change pause of 30 time units, the Idle state and cleared freeze and toxic timers.
        /// </summary>
        public TowerBase():base()
        {
            ProjectileOutgoingQueue = new List<ProjectileBase>();
            ID = _id++;
            Size = Vector3.One * Scale;
            Geometry3D = null;
            CanCollide = true;
            State = TowerState.Idle;
            FreezeTimer = 0;
            ToxicTimer = 0;
            EnergyStep = 1;
            TeamChangeTime = 30;
        }

        public TowerBase(Cell cell, int team, int level, int energy)
            : this()
        {
            SetPosition(cell);
            Team = team;
            // TeamOld records the starting team; Damage(int) compares against it to decide whether
            // neutralising the tower starts a team-change pause.
            TeamOld = team;
            Level = level;
            Energy = energy;
        }

        public TowerBase(XmlReader reader)
            : this()
        {
            // Fields are read in the order level, team, energy, position, while SaveObjectParams
            // writes type, team, level, energy, position.
            LoadLevel(reader);
            LoadTeam(reader);
            LoadEnergy(reader);
            LoadPos(reader);
            TeamOld = Team;
        }

        public override void InitializeGeometry()
        {
            // UpdateGeometryLevelChange and UpdateGeometryTeamChange assume the first geometry
            // entry is this CubeTower.
            Geometry3D.Add(new CubeTower(Center, Color, Size, GetTexture(),Color.White));
        }

        protected virtual Texture2D GetTexture()
        {
            // Level 1 uses index 0; a level of 0 or below is clamped to index 0 as well.
            return Managers.GraphicManager.TowerLevel[Math.Max(0,Level - 1)];
        }

        public static void ResetIdCounter()
        {
            _id = 0;
        }

        public override void Die()
        {
            base.Die();
        }

        protected override void SetTeam()
        {
            Color = Properties.TeamColors[Team];
            // ColorTemp keeps the plain team colour so the pulsing in the upgrade and team-change
            // states can restore it.
            ColorTemp = Properties.TeamColors[Team];
            IsSelected = false;
        }

        protected override void SetLevel()
        {
            // Energy cap grows by 60 per level: 60 at level 1, 120 at level 2, 240 at level 4.
            EnergyLimit = Level * 30 * 2;
            EnergyUpdateTimeLimit = EnergyGenerationSpeedCalc();

            // The result depends on how ProjectileBase.TimeBetweenCells compares with the
            // generation period.
            EnergyPerStep = ProjectileBase.TimeBetweenCells / EnergyUpdateTimeLimit;

            // With EnergyStep 1, each tick period equals the generation period, for example 250 at
            // level 2.
            EnergyPerTimeTick = (float)EnergyUpdateTimeLimit / (float)EnergyStep;

            // Gives the period the tower will have one level up, for example 125 when the current
            // level is 2.
            LevelUpEnergyPerTimeTick = (float)EnergyGenerationSpeedCalc(Level + 1) / EnergyStep;
        }

        protected void UpdateGeometryLevelChange()
        {
            (Geometry3D[0] as MainComponents.Graphic3D.CubeTower).Texture = GetTexture();
        }

        protected void UpdateGeometryTeamChange()
        {
            Geometry3D[0].Color = Color;
            (Geometry3D[0] as MainComponents.Graphic3D.CubeTower).Texture = GetTexture();
        }

        protected virtual int LevelUpgradeCost()
        {
            // Level 4 and above cost 1000000.
            if (Level == 1)
                return 5;
            else if (Level == 2)
                return 10;
            else if (Level == 3)
                return 20;
            else
                return 1000000;
        }

        /// <summary>
        /// A level of 0, the default, means the tower's current Level. Higher levels generate
        /// faster: 500 time units per energy step at level 1, down to 50 at level 4 and above.
        /// </summary>
        protected virtual int EnergyGenerationSpeedCalc(int level = 0)
        {
            if (level == 0) level = Level;

            if (level == 1)
                return 500;
            else if (level == 2)
                return 250;
            else if (level == 3)
                return 125;
            else
                return 50;
        }

        /// <summary>
        /// object attribute's info
        /// intended for testing
        /// </summary>
        /// <returns>list of attributes</returns>
        public override string ToString()
        {
            return string.Format("location:({0},{1}) team:{2} energy:{3} id:{4}", Center.X, Center.Y, Team, Energy, ID);
        }

        //SyncDataInterface

        public Input.SyncData GetSyncData()
        {
            // Layout is two zero slots, X and Z scaled by 10000 and truncated (1.23456 becomes
            // 12345), team, energy, a zero level slot, then the ID written twice.
            int[] data = new int[9];

            int i = 0;
            data[i++] = 0;
            data[i++] = 0;
            data[i++] = (int)(Center.X * 10000);
            data[i++] = (int)(Center.Z * 10000);
            data[i++] = Team;
            data[i++] = Energy;
            data[i++] = 0;//level not used
            data[i++] = ID;
            data[i++] = ID;

            SyncData sync_data = new SyncData(data);
            return sync_data;
        }

        public virtual void LevelUp(int latency)
        {
            if (CanLevelUp())
            {
                State = TowerState.Upgrading;
                Energy -= LevelUpCost;
                ElapsedTime = 0;
                // The cost is paid at once, but Level only rises when UpdateUpgradeState finishes.
                // Level 1 with latency 20 waits 1*50+150-20 = 180 time units.
                LevelUpTime = Level * 50 + 150 - latency;
            }
        }

        public bool CanLevelUp()
        {
            // All three must hold: enough energy for the cost, below LevelMax, and not already
            // upgrading or changing team.
            if (Energy >= LevelUpCost && Level < LevelMax && State == TowerState.Idle)
                return true;

            return false;
        }

        /// <summary>
        /// Repeated hits add up, so two freezes of 100 leave 200 to count down.
        /// </summary>
        public virtual void FreezeDamage(int time)
        {
            FreezeTimer += time;
        }

        public virtual void ToxicDamage(int time)
        {
            ToxicTimer += time;
        }

        //hit by projectile with normal energy
        //active projectile
        public virtual void FireDamage(int energy)
        {
            // Goes through Damage(int), so a hit that drops energy below zero neutralises the
            // tower instead of capturing it.
            Damage(energy);
        }

        
        public virtual void NeutronDamage()
        {

        }
        
        /// <summary>
        /// Removes the fraction from the tower's energy and returns the amount taken.
        /// </summary>
        public virtual int GetEnergy(ProjectilesAmount amount, int latency = 0)
        {
            int energy = GetProjectilesExpectedAttackEnergy(amount,latency);
            Energy -= energy;
            return energy;
        }

        /// <summary>
        /// Floors the fraction, so 7 energy at 75 percent gives 5 and 1 energy at 25 percent gives
        /// 0. Any other amount throws.
        /// </summary>
        public virtual int GetProjectilesExpectedAttackEnergy(ProjectilesAmount amount, int latency = 0)
        {
            int currEnergy = Energy;
            int energy = 0;
            if (amount == ProjectilesAmount._025)
            {
                energy = (int)Math.Floor(currEnergy * 0.25f);
            }
            else if (amount == ProjectilesAmount._050)
            {
                energy = (int)Math.Floor(currEnergy * 0.5f);
            }
            else if (amount == ProjectilesAmount._075)
            {
                energy = (int)Math.Floor(currEnergy * 0.75f);
            }
            else if (amount == ProjectilesAmount._100)
            {
                energy = currEnergy;
            }
            else throw new Exception("cant use custom projectile amount");

            return energy;
        }

        public virtual void Damage(ProjectileBase projectile)
        {
            //if projectile's team not mutch tower team
            //then energy of that projectile will decrease tower energy
            if (projectile.Team != Team)
            {
                // Surplus damage captures the tower: 10 energy hit by 15 gives -5, so the tower
                // joins the projectile's team with 5 energy and drops one level if above 1.
                Energy -= projectile.Energy ;
                if (Energy < 0)
                {
                    State = TowerState.TeamChange;
                    ElapsedTime = 0;
                    Team = projectile.Team;
                    Energy *= -1;
                    UpdateGeometryTeamChange();

                    if (Level > 1)
                    {
                        Level--;
                        UpdateGeometryLevelChange();
                    }
                }

            }
            else
            {
                // Friendly projectiles reinforce the tower; nothing here checks this against
                // EnergyLimit.
                Energy += projectile.Energy;
            }
            // Toxic effects apply whichever team fired the projectile.
            if (projectile.IsToxic)
                ToxicDamage(projectile.ToxicTimeLast);
        }

        public override void Damage(int energy)
        {
            Energy -= energy;
            if (Energy < 0)
            {
                // Going below zero this way makes the tower neutral (team 0) with no energy, and
                // clears both status timers.
                Team = 0;
                Energy = 0;
                ToxicTimer = 0;
                FreezeTimer = 0;
                // Team is already 0 here, so the team-change pause starts only if the tower did
                // not begin the game neutral.
                if (TeamOld != Team)
                {
                    State = TowerState.TeamChange;
                    ElapsedTime = 0;
                }
            }
        }

        private void AddEnergy(int energy)
        {
            Energy += energy;
        }

        //Projectile management

        public void AddPreparingProjectile(ProjectileBase projectile)
        {
            ProjectileOutgoingQueue.Add(projectile);
        }

        public bool RemovePreparingProjectile(ProjectileBase projectile)
        {
            return ProjectileOutgoingQueue.Remove(projectile);
        }

        /// <summary>
        /// Sums ExpectedEnergy over every queued projectile; it returns 0 when the queue is empty.
        /// </summary>
        public int GetReservedEnergyByUnactiveProjectiles()
        {
            int counter = 0;
            foreach (var item in ProjectileOutgoingQueue)
                counter += item.ExpectedEnergy();

            return counter;
        }

        public override void Update(MyGameTime game_time)
        {
            // Timers advance before the state handler runs, so the handler sees this frame's
            // elapsed time.
            UpdateTimers(game_time);

            if (State == TowerState.Idle)
            {
                UpdateIdleState(game_time);
            }
            else if (State == TowerState.Upgrading)
            {
                UpdateUpgradeState(game_time);
            } 
            else if (State == TowerState.TeamChange)
            {
                UpdateTeamChangeState(game_time);
            }
        }

        protected virtual void UpdateIdleState(MyGameTime game_time)
        {
            //zero the freez timer
            if (FreezeTimer > 0)
            {
                FreezeTimer -= game_time.UpdateCounter;
                if (FreezeTimer < 0)
                {
                    FreezeTimer = 0;
                }
            }

            // Toxic time only runs down once the freeze has expired, so a freeze also postpones
            // the toxic effect.
            if (FreezeTimer == 0 && ToxicTimer > 0)
            {
                ToxicTimer -= game_time.UpdateCounter;
                if (ToxicTimer < 0)
                {
                    ToxicTimer = 0;
                }
            }

            // Period check: subtracting the limit keeps any overshoot, so a run of frames does not
            // lose time.
            if (ElapsedTime > EnergyUpdateTimeLimit)//PERIOD
            {
                ElapsedTime -= EnergyUpdateTimeLimit;
                // While frozen, the period passes with no gain and no loss.
                if (FreezeTimer == 0)
                {
                    if (ToxicTimer > 0)
                    {
                        // Toxic drains one step per period instead of generating; enough drain
                        // neutralises the tower through Damage(int).
                        Damage(EnergyStep);
                    }
                    else if (Team != 0 && Energy < EnergyLimit)
                    {
                        // Neutral towers never generate, and generation stops at EnergyLimit,
                        // though projectiles can still push energy above it.
                        AddEnergy(EnergyStep);
                        LastEnergyIncreasTime = ElapsedTimeTotal;
                    }
                }
            }
        }

        private void UpdateUpgradeState(MyGameTime game_time)
        {
            // The sine term maps to a brightness factor between 0.7 and 1.0, giving a pulse around
            // the stored team colour.
            Color = ColorTemp * (0.7f + (((float)Math.Sin(game_time.ElapsedTimeTotalSeconds / 100.0f) + 1) / 2.0f) * 0.3f);

            if (ElapsedTime > LevelUpTime)//PERIOD
            {
                ElapsedTime = 0;
                // The level rises only here, after the wait set by LevelUp; raising the event
                // after the state reset lets listeners see an idle tower.
                Level++;
                Color = ColorTemp;
                State = TowerState.Idle;

                //UI
                if (OnLevelUpEnd != null)
                    OnLevelUpEnd(this, new BaseObjectArgs(this));
            }
        }

        private void UpdateTeamChangeState(MyGameTime game_time)
        {
            Color = ColorTemp * (0.7f + (((float)Math.Sin(game_time.ElapsedTimeTotalSeconds / 100.0f) + 1) / 2.0f) * 0.3f);

            // The tower pauses for TeamChangeTime (30) before returning to Idle, where it can
            // generate and upgrade again.
            if (ElapsedTime > TeamChangeTime)//PERIOD
            {
                ElapsedTime = 0;
                Color = ColorTemp;
                State = TowerState.Idle;

                //UI
                if (OnTeamChangeEnd != null)
                    OnTeamChangeEnd(this, new BaseObjectArgs(this));
            }
        }

        public override bool UpdateInitAnimation(float t)
        {
            return base.UpdateInitAnimation(t);
        }

        public override bool UpdateFinalAnimation(float t)
        {
            return base.UpdateFinalAnimation(t);
        }

        public override void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            string text = "";

            if (DrawEnergy)
                text += Energy.ToString();

            if (DrawID)
                text += "-" + ID.ToString();

            // Text sits above the top of the tower by a tenth of the world scale and reads like
            // "12-3" for energy 12 and ID 3.
            Vector3 text_pos = new Vector3(Center.X, Center.Y + Size.Y + Settings.WorldScale / 10, Center.Z);
            DrawStringIn3D(sprite_batch, Managers.GraphicManager.FontGameObjects, camera, text_pos, text, Color, Settings.WorldScale / 100);
        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        //Saving

        public void Save(XmlWriter writer)
        {
            // Start element, parameters and end element must come in this order to keep the XML
            // well formed.
            SaveObjectClass(writer);
            SaveObjectParams(writer);
            SaveObjectClassEnd(writer);
        }

        protected override void SaveObjectClass(XmlWriter writer)
        {
            writer.WriteStartElement("Tower", "");
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            SaveType(writer);
            SaveTeam(writer);
            SaveLevel(writer);
            SaveEnergy(writer);
            SavePos(writer);
        }
        //Use Cell pos compined with offset pos
        public abstract BaseObject Clone();
        /// <summary>
        /// The clone's grid position is the current one plus pos_offset.
        /// </summary>
        public abstract BaseObject Clone(Cell pos_offset);
    }
}

/*
 * Implements a ground checkpoint that records, for each character index, whether an active
 * free-moving projectile has crossed it, and raises OnCheckEvent each time an index becomes
 * checked. Check and Uncheck set ChangeDir. Update then moves CheckStateChangeTime between 0 and
 * CheckStateTime, using the ratio to blend the ground textures and fade the small spinning marker
 * cube. The marker color shows whether the checkpoint's difficulty level is above the user's
 * difficulty setting.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;
using System.Xml;

namespace MainComponents
{
    public class ObstacleCheckPoint : ObstacleActive
    {
        int UserDifficulty;

        public event EventHandler<EventArgs> OnCheckEvent;

        private Color[] ColorList = new Color[1];

        int _dif_level;
        public int DifficultyLevel
        {
            get
            {
                return _dif_level;
            }
            set
            {
                _dif_level = value;
                // Recomputed on each assignment, but it uses whatever UserDifficulty holds at that
                // moment.
                SaveSpawnLocation = DifficultyLevel > UserDifficulty;

                SetColor();
            }
        }
        public bool SaveSpawnLocation;
        private Color[] StateColors;
        private float ColorStep = 0.01f;
        /// <summary>
        /// Starts equal to CheckStateTime, so the factor in Update begins at 1 (unchecked, marker
        /// visible).
        /// </summary>
        protected float CheckStateChangeTime = 1000;
        protected float CheckStateTime = 1000;
        bool[] _is_checked;
        int ColorInd = 0;
        float ColorTotalStep = 0;
        bool UpdateColor;
        float TotalOrientation;
        protected int ChangeDir = 0;

        public ObstacleCheckPoint(Cell cell, int difficulty_level) : base(cell)
        {
            DifficultyLevel = difficulty_level;
            UserDifficulty = Settings.UserSettings.Difficulty;
            // Recomputed here because the DifficultyLevel setter ran before UserDifficulty was
            // read from the settings.
            SaveSpawnLocation = DifficultyLevel > UserDifficulty;
            Type = ObjectType.Checkpoint;
            // Check loops over _is_checked, so that array must already be allocated when this
            // runs.
            Check(false);
        }
        public ObstacleCheckPoint(XmlReader reader)
            : base(reader)
        {
            UserDifficulty = Settings.UserSettings.Difficulty;
            // Recomputes the flag with the user difficulty that has just been read.
            SaveSpawnLocation = DifficultyLevel > UserDifficulty;
            Type = ObjectType.Checkpoint;
            Check(false);
        }

        void SetColor()
        {
            if (SaveSpawnLocation)
            {
                ColorList[0] = new Color(103, 128, 88);
            }
            else
            {
                ColorList[0] = new Color(0, 223, 218);
            }
        }

        protected override void Initialize()
        {
             
            base.Initialize();

            Speed = 1;
            SpeedMultiplayer = 0.05f;
            AnimationInitDirection = -1;

            Center = new Vector3(Center.X, -1 * Scale, Center.Z);

            StateColors = new Color[] { Color.White, Color.Red};

            // There is one flag per possible character index; the team values passed to Check are
            // used as indices into this array.
            _is_checked = new bool[Settings.MaxCharactersNumber]; 
            _color = StateColors[0];

            SetColor();
        }
        public override void InitializeGeometry()
        {

            SetColor();

            Geometry3D = new System.Collections.Generic.List<MainComponents.Graphic3D.BaseObject3D>();
            
            Geometry3D.Add(new MainComponents.Graphic3D.CubeBackground(Center, Color, Size
                , Managers.GraphicManager.SpawnTexture[0], Color.White, Managers.GraphicManager.GroundTexture[0], Color.White));

            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;

            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);

            Geometry3D.Last().IsStatic = true;

            Geometry3D[0].PhysicsMover = null;

            
            // Places the marker cube, which is one fifth of Size, above the sunken base. The
            // offset is stored so that index 1 of the offset list matches it.
            Vector3 offset = -new Vector3(0,  -Scale,0) - (new Vector3(0, Scale, 0) - new Vector3(0, Size.Y / 5, 0)) / 2 + new Vector3(0, Size.Y / 10, 0);
            offset.Y += 0;

            Geometry3D.Add(new MainComponents.Graphic3D.CubeTower(Center + offset, ColorList[0],
             new Vector3(Size.X / 5, Size.Y / 5, Size.Z / 5),null, Color.White));

            Geometry3D.Last().Bloom = true;

            Geometry3DPosOffset.Add(offset);
            Geometry3DSize.Add(Size /5);
        }
        public override void Reset()
        {
            Uncheck();
        }
        public void Uncheck()
        {
            Check(false);
        }
        void Check(bool is_checked)
        {
            for (int i = 0; i < _is_checked.Length; i++)
            {
                Check(is_checked, i);
            }
            // Energy is reset to 10 whenever every flag is set at once.
            Energy = 10;
        }
        public void Check(bool is_checked, int team)
        {
            // ChangeDir -1 is set only on a real transition from unchecked to checked, so repeated
            // checks do not restart the animation.
            if (is_checked && !_is_checked[team])
            {
                ChangeDir = -1;
            }
            if (!is_checked && _is_checked[team])
            {
                ChangeDir = 1;
            }
            _is_checked[team] = is_checked;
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
            return "Checkpoint Obstacle";
        }
        public bool IsChecked(int team)
        {
            // Out-of-range team indices are reported as unchecked instead of throwing.
            if (team >= _is_checked.Length) return false;
            return _is_checked[team];
        }
        public override BaseObject Clone()
        {
            return new ObstacleCheckPoint(GridPosition, DifficultyLevel);
        }
        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleCheckPoint(GridPosition + pos_offset, DifficultyLevel);
        }
        protected override void ChangeState()
        {
        }
        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }
        protected override void AttackAction(ProjectileBase projectile)
        {
            // The bounds test comes second, and IsChecked already returns false for out-of-range
            // teams, so such projectiles reach this return through the second test.
            if (IsChecked(projectile.Team) || projectile.Team >= _is_checked.Length)
            {
                return;
            }
            if (!projectile.IsActive || !(projectile is ProjectileFreeMove))
            {
                return;
            }

            // A check needs nearly full overlap: the shared surface must be at least the
            // projectile's surface minus its X size.
            if (IntersectionSurface(projectile) >= projectile.Surface() - projectile.Size.X)
            {
                Check(true, projectile.Team);
                if (OnCheckEvent != null)
                {
                    // The event fires once per newly checked team, because already checked teams
                    // return early above.
                    OnCheckEvent.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public override void SetPosition(Cell cell)
        {
            base.SetPosition(cell);
        }

        public override void Update(MyGameTime game_time)
        {
            SetColor();

            if (ChangeDir != 0)
            {
                // Moves toward 0 while checking and toward CheckStateTime while unchecking. For
                // example, a 16 ms frame with ChangeDir -1 takes 1000 to 984, a factor of 0.984.
                CheckStateChangeTime = CheckStateChangeTime + ChangeDir * game_time.ElapsedTimeMilliseconds;
                if (CheckStateChangeTime > CheckStateTime)
                {
                    CheckStateChangeTime = CheckStateTime;
                    ChangeDir = 0;
                }
                else if (CheckStateChangeTime < 0)
                {
                    // Clamping to exactly 0 or CheckStateTime makes the factor hit exactly 0 or 1,
                    // which the visibility tests below rely on.
                    CheckStateChangeTime = 0;
                    ChangeDir = 0;
                }
            }

            float factor = CheckStateChangeTime / CheckStateTime;

            Geometry3D[0].Texture12Blending = factor;

            Geometry3D[1].Color = ColorList[0]*factor;

            // Between 0 and 1 the marker keeps its previous visibility, so it becomes visible
            // again only once a fade back to 1 has finished.
            if (factor == 0)
            {
                Geometry3D[1].IsVisible = false;
            }
            else if (factor == 1)
            {
                Geometry3D[1].IsVisible = true;
            }

            float ms = (float)game_time.ElapsedTimeMilliseconds;
            // step is angle
            float step = Speed * ms * SpeedMultiplayer * ((float)Math.PI) / 180;
            TotalOrientation += step;
            (Geometry3D[1] as Graphic3D.CubeTower).Rotate(TotalOrientation);
        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.Effect effect)
        {
            base.Draw(effect);
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
            writer.WriteAttributeString("DifficultyLevel", DifficultyLevel.ToString());
        }
        protected override void LoadObjectParams(XmlReader reader)
        {
            base.LoadObjectParams(reader);
            // Older data without the attribute falls back to difficulty 0. The setter also
            // refreshes SaveSpawnLocation and the marker color.
            if (reader["DifficultyLevel"] != null)
            {
                DifficultyLevel = int.Parse(reader["DifficultyLevel"]);
            }
            else
            {
                DifficultyLevel = 0;
            }
        }
    }
}

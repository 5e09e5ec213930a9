/*
 * Moves a player-steered projectile across the XZ plane, easing in and out. Deplace stores a
 * steering input. The next moving-state update passes that input to MoveCharcter and then clears
 * it, so input must be sent again every frame or the body coasts to a stop. MoveCharcter ramps or
 * decays SpeedK and shifts Center. It then recomputes the grid cell, raises OnCellPositonChanged
 * when the cell changes, and repositions the eight textured cubes built by InitializeGeometry.
 * Before it can move, the object passes through an appearing phase that lowers it to rest height
 * and turns on collision.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using MainComponents.Graphic3D;
using Microsoft.Xna.Framework.Input;
using MainComponents.Managers;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    public class ProjectileFreeMove : ProjectileBase
    {

        /// <summary>
        /// Steering vector for the current frame. X and Z carry the input divided by 100, Y is
        /// never set here, and Die zeroes it.
        /// </summary>
        private Vector3 ShiftVal;
        /// <summary>
        /// Captured at the start of UpdateMovingState, so MoveCharcter scales by the same elapsed
        /// time and multiplier as that frame.
        /// </summary>
        private float SpeedMultiplayerLast;
        private float ElapsedMillisconds;
        private bool UpdateColor;
        private int ColorInd;
        private float ColorTotalStep;
        private List<Color> ColorList = new List<Color>();
        private float ColorStep = 0.01f;
        private float Inertia = 0.5f;  // rozpieta? od 0 do 1; 0-bardzo duza, 1-bardzo mala
        private float Acceleration = 0.5f; // rozpieta? od 0 do 1; 0-bardzo duze, 1-bardzo male
        /// <summary>
        /// Ramp factor in [0, 1] that multiplies each move. Acceleration raises it on frames with
        /// input and Inertia lowers it on frames without.
        /// </summary>
        private float SpeedK;   
        /// <summary>
        /// Move from the previous frame, replayed and scaled by SpeedK when no input arrives.
        /// </summary>
        private Vector3 MovePrev;
        /// <summary>
        /// Pending input from Deplace, consumed and reset to zero in UpdateMovingState.
        /// </summary>
        private float ShiftX;
        private float ShiftY;

        public ProjectileFreeMove()
        {
            // Increments UID and takes the new value as this object's ID.
            UID++;
            ID = UID;
        }

        public void Init(Cell pos, int team, int energy)
        {
            ColorTotalStep = 0;
            ColorInd = 0;
            // Both step sizes are 0.1, so SpeedK needs about ten frames to climb from 0 to 1 and
            // about ten to fall back.
            Inertia = 0.1f;
            Acceleration = 0.1f;
            SpeedK = 0;
            MovePrev = Vector3.Zero;
            Speed = 2.2f;
            AppearingTime = 1000;
            Size = new Vector3(Scale / 4, Scale / 4, Scale / 4);
            Color = Color.White;


            Energy = energy;
            Team = team;
            Steps = 0;
            Scale2 = Scale / 2 ;

            GridPositionPrevious = new Cell(pos);
            GridPosition = new Cell(pos);
            CurrentGridPos = new Cell(pos);
            // Starts one Scale below the cell's world position. UpdateApperingState moves it from
            // there to rest height.
            Center = (pos.V3 * Settings.WorldScale);
            Center.Y -= Scale;
            CenterPrev = Center;

            IsActive = true;
            CanCollide = false;
            State = ActiveObjectState.Appearing;

            Geometry3D = new List<BaseObject3D>();
            InitializeGeometry();
        }



        public override void InitializeGeometry()
        {         
            float y_off =  Settings.GeometgryYOffset;
            // Eight cubes of size_all sit at the corners ±p. Because p is half a cube, they meet
            // at Center and form a 2×2×2 block. With Team 1 the added term is zero, so each cube
            // is Size/2 and the block spans Size.
            Vector3 size_all = (Size + new Vector3(Team - 1)) / 2;
            Vector3 p = size_all / 2;

            Geometry3D = new List<BaseObject3D>();
            Geometry3DPosOffset = new List<Vector3>();
            Vector3 pp = new Vector3(-p.X, -p.Y+ y_off, -p.Z);
            Geometry3D.Add(new CubeActive(Center+ pp, Color, size_all));
            // Textures are chosen per team from HeroTexture[Team-1], so Team must be at least 1.
            // The second index picks the variant for each corner.
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][1];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);
                     
            pp = new Vector3(-p.X, -p.Y + y_off, p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][0];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(p.X, -p.Y + y_off, -p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][0];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(p.X, -p.Y + y_off, p.Z);
            Geometry3D.Add(new CubeActive2(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][2];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(-p.X, p.Y+ y_off, -p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][0];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(-p.X, p.Y+ y_off, p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][2];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(p.X, p.Y+ y_off, -p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][1];
            Geometry3DPosOffset.Add(pp);
            Geometry3DSize.Add(size_all);

            pp = new Vector3(p.X, p.Y+ y_off, p.Z);
            Geometry3D.Add(new CubeActive(Center + pp, Color, size_all));
            Geometry3D.Last().Texture = GraphicManager.HeroTexture[Team-1][3];
            Geometry3DPosOffset.Add(pp);

            foreach(var g in Geometry3D)
            {
                g.Bloom = true;
                g.DirectionalLight = true;
            }
        }



        public override void RemakeMove(float new_move_x, float new_move_y)
        {
            base.RemakeMove(new_move_x, new_move_y);
        }


        protected override int UpdateApperingState(MyGameTime game_time)
        {
            ElapsedTime += game_time.ElapsedTimeMilliseconds;
            if (ElapsedTime > AppearingTime)
            {
                State = ActiveObjectState.Moving;
                CanCollide = true;
                OnAppeared();
                OnCanCollideOn();
                

                // Snaps to the exact rest height so the last frame's overshoot is not kept.
                Center.Y = -(Settings.WorldScale - Size.Y) / 2;
            }
            else
            {
                // Linear descent. With AppearingTime 1000 and 500 ms elapsed, q is 0.5 and
                // Center.Y lies halfway between -Scale and the rest height.
                float q = ElapsedTime / AppearingTime;
                Center.Y = -Scale * (1 - q)   + q * (-(Settings.WorldScale - Size.Y) / 2);
                
            }

            return 0;
        }

        public override void ToxicDamage(int time)
        { 
            // Any freeze is cancelled. A toxic timer that is already running is not restarted, so
            // repeated hits do not extend it.
            FreezeTime = 0;
            if (ToxicTime == 0)
            {
                ToxicTime = time;
                ToxicTimeLast = time;
            }

        }

        protected override void UpdateMovingState(MyGameTime game_time)
        {

            SpeedMultiplayerLast = SpeedMultiplayer;
            ElapsedMillisconds = game_time.ElapsedTimeMilliseconds;

            if (UpdateColor)
            {
                Color c1 = ColorList[ColorInd];
                Color c2 = ColorList[(ColorInd + 1) % ColorList.Count];
                Color = Color.Lerp(c1, c2, ColorTotalStep);
                UpdateGeometryColor();

                ColorTotalStep += ColorStep;
                if (ColorTotalStep > 1)
                {
                    ColorTotalStep = 0;
                    ColorInd = (ColorInd + 1) % ColorList.Count;
                }

            }

            if (ToxicTime > 0)
            {
                // Counts toxic time down in milliseconds and kills the object when it runs out.
                ToxicTime -= game_time.ElapsedTimeMilliseconds;
                if (ToxicTime <= 0) Die();
            }

            // Pending input is applied once and then cleared. Without a new Deplace call, the next
            // frame takes the coasting branch.
            MoveCharcter(ShiftX, ShiftY);
            ShiftX = 0;
            ShiftY = 0;

        }

        public override void Die()
        {
            // For projectile collisions, CenterPrev is placed 500 units below Center before
            // base.Die runs.
            if (CollisionObject == ObjectType.Projectile)
            {
                CenterPrev = Center;
                CenterPrev.Y -= 500;
            }
            base.Die();

            ShiftVal.X = 0;
            ShiftVal.Y = 0;
            ShiftVal.Z = 0;
        }

        protected override void SetIsActive()
        {
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }


        public void Deplace(float shift_x, float shift_y)
        {
            ShiftX = shift_x;
            ShiftY = shift_y;
        }


        public void MoveCharcter(float shift_x, float shift_y)
        {
            // Outside the Moving state, calls have no effect.
            if (State != ActiveObjectState.Moving) return;

            CenterPrev = Center;
            if (shift_x != 0 || shift_y != 0)
            {
                SpeedK = Math.Min(SpeedK + Acceleration, 1);

                ShiftVal.X = shift_x;
                ShiftVal.Z = shift_y;
                ShiftVal /= 100;
                // Example: shift_x 100, 16 ms and multiplier 1 give Move.X = 1 × 2.2 × 16 ×
                // WorldScale / 1000 ≈ 0.035 × WorldScale, which is then scaled by SpeedK.
                Move = ShiftVal  * Speed * ElapsedMillisconds * SpeedMultiplayerLast * Settings.WorldScale / 1000;
                Move *= SpeedK;
            }
            else
            {
                // Coasting decays geometrically. From SpeedK 1, the moves are 0.9, 0.72 and 0.504
                // of the last driven move, and so on until SpeedK clamps at 0.
                SpeedK = Math.Max(SpeedK - Inertia, 0);
                Move = MovePrev * SpeedK;

            }

            Center.X += Move.X;
            Center.Z += Move.Z;

            // Adding half a cell before Floor rounds to the nearest cell centre. With Scale 10, X
            // 14.9 maps to cell 1 and X 15 to cell 2. World Z is stored in the cell's Y.
            CurrentGridPos.X = (int)Math.Floor((Center.X + Scale2) / Scale);
            CurrentGridPos.Y = (int)Math.Floor((Center.Z + Scale2) / Scale);

            if (GridPosition != CurrentGridPos)
            {
                // The old cell is recorded before GridPosition is overwritten, so
                // OnCellPositonChanged can see both.
                GridPositionPrevious.X = GridPosition.X;
                GridPositionPrevious.Y = GridPosition.Y;

                GridPosition.X = CurrentGridPos.X;
                GridPosition.Y = CurrentGridPos.Y;

                OnCellPositonChanged();
            }

            MovePrev = Move;
            UpdateGeometry();
            Steps++;
 

        }

        public override void UpdateGeometry()
        {
            int i = 0;
            foreach (var g in Geometry3D)
            {
                // Offsets are paired with cubes by list order, so Geometry3DPosOffset must stay
                // aligned with Geometry3D.
                g.Position = Center + Geometry3DPosOffset[i];
                i++;
            }
        }

        private void UpdateGeometryColor()
        {
            foreach (var g in Geometry3D)
            {
                g.Color = Color;
            }

           
        }

        public override void DrawText(SpriteBatch sprite_batch, Camera camera)
        {

            float ratio = 1;
            string s = "";
            Color c = Color.White;
            if (IsColided) c = Color.Orange;

            // Draws an empty label at Center, white normally or orange after a collision, scaled
            // by WorldScale/100.
            DrawStringIn3D(sprite_batch, GraphicManager.FontDebugSmall, camera, Center, s, c * ratio, Settings.WorldScale/100);

        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }
    }

}

/*
 * Fires a projectile that travels along a fixed direction in the XZ plane while its model spins.
 * Either Init overload sets speed, direction, position and colour, then builds one model: a
 * rotated cube for FormType 0 or a textured icosphere otherwise. The appearing phase fades the
 * model's alpha in before collision turns on. The moving phase steps Center by AmountToMove,
 * tracks the grid cell, raises speed by the acceleration and advances DirectionAngle, which
 * UpdateGeometry applies as rotation. RemakeMove ends the projectile instead of turning it.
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
    public class ProjectileStraight : ProjectileBase
    {

        private bool UpdateColor;
        private int ColorInd;
        private float ColorTotalStep;
        private List<Color> ColorList = new List<Color>();
        private float ColorStep = 0.01f;
        /// <summary>
        /// 0 selects a cube model and any other value an icosphere. Init builds the geometry, so
        /// set this before calling it.
        /// </summary>
        public int FormType = 1;

        public ProjectileStraight()
        {
        }


        /// <summary>
        /// initialize projectile moving along the given direction vector
        /// </summary>
        /// <param name="pos">position</param>
        /// <param name="team">team </param>
        /// <param name="energy">energy</param>
        /// <param name="speed">speed</param>
        /// <param name="acceleration">acceleration</param>
        /// <param name="direction">direction vector</param>
        public void Init(Cell pos, int team, int energy, int speed, int acceleration, Vector3 direction )
        {
            Speed = speed;
            Acceleration = acceleration;
            Direction = direction;

            // Baseline multiplier is 0.1. RestoreSpeedMultiplier returns it to this value rather
            // than the base default.
            SpeedMultiplayer = 0.1f;
  
            Energy = energy;
            Team = team;
            Scale2 = Scale /2;
            Size = new Vector3(1) * Scale / 4;

            GridPositionPrevious = new Cell(pos);
            GridPosition = new Cell(pos);
            CurrentGridPos = new Cell(pos);
            // The start position is the cell times Scale, with no vertical offset.
            Center = (pos.V3 * Scale );
            CenterPrev = Center;

            IsActive = true;
            CanCollide = false;

            ColorList.Add(Color.Red);
            ColorList.Add(Color.Yellow);
            ColorList.Add(Color.Green);
            ColorList.Add(Color.Blue);
            ColorList.Add(Color.Violet);

            Color = ColorList[0];
            Color = Color.LightBlue;
            Color = Color.White;

            State = ActiveObjectState.Appearing;
            InitializeGeometry();
        }


        /// <summary>
        /// initialize projectile moving along the given direction angle
        /// </summary>
        /// <param name="pos">position</param>
        /// <param name="team">team </param>
        /// <param name="energy">energy</param>
        /// <param name="speed">speed</param>
        /// <param name="acceleration">acceleration</param>
        /// <param name="ang">direction angle</param>
        /// <param name="size">size</param>
        public void Init(Cell pos, int team, int energy, int speed, int acceleration, float ang, Vector3 size)
        {
            Speed = speed;
            Acceleration = acceleration;
            DirectionAngle = ang;
            float x = 1;
            float z = 0;

            // Rotates the unit X vector by ang in the XZ plane, giving (cos ang, 0, sin ang). For
            // ang = π/2 the projectile heads along +Z.
            float x_ang = (float)(x * Math.Cos(ang) - z * Math.Sin(ang));
            float z_ang = (float)(x * Math.Sin(ang) + z * Math.Cos(ang));

            Direction = new Vector3(x_ang,0, z_ang);

            SpeedMultiplayer = 0.1f;

            Energy = energy;
            Team = team;
            Scale2 = Scale / 2;
            Size = size;

            GridPositionPrevious = new Cell(pos);
            GridPosition = new Cell(pos);
            CurrentGridPos = new Cell(pos);
            Center = (pos.V3 * Scale);
            CenterPrev = Center;

            IsActive = true;
            CanCollide = false;

            ColorList.Add(Color.Red);
            ColorList.Add(Color.Yellow);
            ColorList.Add(Color.Green);
            ColorList.Add(Color.Blue);
            ColorList.Add(Color.Violet);

            Color = ColorList[0];
            Color = Color.LightBlue;
            Color = Color.White;
            // Colour ends as white with alpha 220, the value the fade-in targets.
            Color = new Color(255, 255, 255, 220);

            State = ActiveObjectState.Appearing;
            InitializeGeometry();
        }

        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();
            Geometry3DPosOffset = new List<Vector3>();
            if (FormType == 0)
            {
                Geometry3D.Add(new CubeTower(Center, Color, Size, GraphicManager.GetRandomTexure(GraphicManager.BulletTexture),  Color.White));
                (Geometry3D[0] as CubeTower).Rotate(-DirectionAngle);
                Geometry3D.Last().Bloom = true;
                Geometry3D.Last().DirectionalLight = true;
                Geometry3DPosOffset.Add(new Vector3());
            }
            else 
            {
                // Lowers the sphere so its centre sits Size.Y/2 above the bottom of the cell. With
                // Scale 10 and Size.Y 2.5, the offset is -3.75.
                Vector3 p = new Vector3(0, -(Scale / 2 - Size.Y / 2), 0);
                Color c1 = Color;
                // The colour starts fully transparent, so the sphere stays invisible until the
                // appearing phase raises its alpha.
                c1.A = 0;
                Geometry3D.Add(new Icosphere(Center+ p, c1 , Size/2, GraphicManager.SphereTexture, Color));
                Geometry3D.Last().DirectionalLight = true;
                Geometry3D.Last().Bloom = true;
                Geometry3DPosOffset.Add(p);
            }
            Geometry3DSize.Add(Size);

        }


        public override void RemakeMove(float new_move_x, float new_move_y)
        {
            // Any request to change course kills the projectile.
            Die();
        }

        protected override int UpdateApperingState(MyGameTime game_time)
        {
            ElapsedTime += game_time.ElapsedTimeMilliseconds;
            if (ElapsedTime > AppearingTime)
            {
                State = ActiveObjectState.Moving;
                CanCollide = true;
                Geometry3D[0].Color = Color;
                OnAppeared();
                OnCanCollideOn();
            } else
            {
                Color c = Color;
                // Alpha grows linearly: about 127 halfway through AppearingTime. At the end the
                // full Color, including its own alpha, is applied.
                c.A = (byte)(ElapsedTime / AppearingTime * 255f);
                Geometry3D[0].Color = c;
            }

            return 0;
        }

        protected override void RestoreSpeedMultiplier()
        {
            base.RestoreSpeedMultiplier();
            SpeedMultiplayer = 0.1f;
        }

        protected override void UpdateMovingState(MyGameTime game_time)
        {
            CenterPrev = Center;

            // Move comes from AmountToMove in the base class. Only X and Z are applied, so height
            // stays fixed.
            Move = AmountToMove(game_time.ElapsedTimeMilliseconds);

            Center.X += Move.X;
            Center.Z += Move.Z;

            CurrentGridPos.X = (int)Math.Floor((Center.X + Scale2) / Scale);
            CurrentGridPos.Y = (int)Math.Floor((Center.Z + Scale2) / Scale);

            if (GridPosition != CurrentGridPos)
            {
                GridPositionPrevious.X = GridPosition.X;
                GridPositionPrevious.Y = GridPosition.Y;

                GridPosition.X = CurrentGridPos.X;
                GridPosition.Y = CurrentGridPos.Y;

                OnCellPositonChanged();
            }

            if (UpdateColor)
            {
                Color c1 = ColorList[ColorInd];
                Color c2 = ColorList[(ColorInd + 1) % ColorList.Count];
                Color = Color.Lerp(c1, c2, ColorTotalStep);
                Geometry3D[0].Color = Color;
                ColorTotalStep += ColorStep;
                if (ColorTotalStep > 1)
                {
                    ColorTotalStep = 0;
                    ColorInd = (ColorInd + 1) % ColorList.Count;
                }

            }

            // Speed grows every frame, so the spin quickens. Example: Speed 2, 16 ms and
            // multiplier 0.1 add 3.2 degrees, about 0.056 radians, to DirectionAngle.
            Speed += Acceleration / 10;
            DirectionAngle += 1f * Speed * game_time.ElapsedTimeMilliseconds * SpeedMultiplayer  * (float)Math.PI /180;
        }

        public override void UpdateGeometry()
        {
            int i = 0;
            foreach (var g in Geometry3D)
            {
                g.Position = Center + Geometry3DPosOffset[i];
                // Only FormType 1 is turned each frame, by -DirectionAngle.
                if (FormType == 1)
                {
                    (g as Icosphere).Rotate(-DirectionAngle);
                }
                i++;
            }
        }

        public override void Die()
        {
            base.Die();
        }

        protected override void SetIsActive()
        {
        }

        public override void Update(MyGameTime game_time)
        {
            base.Update(game_time);
        }

        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        public override void DrawText(SpriteBatch sprite_batch, Camera camera)
        {

            float ratio = 1;
            string s = "";
            Color c = Color.White;
            if (IsColided) c = Color.Orange;
            // Draws an empty label at Center, orange once collided.
            DrawStringIn3D(sprite_batch, GraphicManager.FontDebugSmall, camera, Center, s, c * ratio, Settings.WorldScale / 100);

        }
    }
}

/*
 * Defines a checkpoint variant that marks a respawn spot on the grid. It is built either from a
 * cell and difficulty level or from XML. Update moves a timer, CheckStateChangeTime, toward
 * CheckStateTime or toward zero according to ChangeDir. It turns that timer into a fraction from 0
 * to 1 that sets the blend between the cube's two textures, so the look fades between states
 * instead of switching at once. Reset clears the checked state, and Clone rebuilds the object at
 * the same or an offset cell with the same difficulty level.
 */
namespace MainComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Graphic3D;
    using Managers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Text.Json;
    using System.Xml;

    /// <summary>
    /// Checkpoint obstacle where the player respawns.
    /// </summary>
    public class ObstacleRespawnLocation : ObstacleCheckPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObstacleRespawnLocation"/> class.
        /// </summary>
        /// <param name="cell"> Cell object. </param>
        /// <param name="difficulty_level"> Difficulty level. </param>
        public ObstacleRespawnLocation(Cell cell, int difficulty_level)
            : base(cell, difficulty_level)
        {
            DifficultyLevel = difficulty_level;
            // This runs after the base constructor, so it replaces any type tag the checkpoint
            // base assigned.
            Type = ObjectType.RespawnLocation;
        }

        public ObstacleRespawnLocation(XmlReader reader)
            : base(reader)
        {
            Type = ObjectType.RespawnLocation;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Initialize 3d geometry.
        /// </summary>
        public override void InitializeGeometry()
        {
            Geometry3D = new List<BaseObject3D>();
            // A single cube with the checkpoint texture first and the spawn texture second; Update
            // relies on it being element 0 when it sets Texture12Blending.
            Geometry3D.Add(new CubeBackground(Center, Color, Size, GraphicManager.CheckpointTexture[0], Color.White, GraphicManager.SpawnTexture[0], Color.White));
            Geometry3D.Last().AmbientColor = new Color(50, 50, 50);
            Geometry3D.Last().DirectionalLight = true;
            // The offset and size lists are kept parallel to Geometry3D, with one entry per added
            // piece.
            Geometry3DPosOffset.Add(Vector3.Zero);
            Geometry3DSize.Add(Size);
            Geometry3D.Last().IsStatic = true;
        }

        public override void Reset()
        {
            // Reset only clears the checked state; position and geometry are left as they are.
            Uncheck();
        }

        public override bool IsGround()
        {
            return true;
        }

        public override string GetObjectName()
        {
            return "Obstacle Respawn Loaction:" + DifficultyLevel.ToString();
        }

        public override BaseObject Clone()
        {
            // The clone is built from the grid cell and difficulty level alone, so no other state
            // is passed to it.
            return new ObstacleRespawnLocation(GridPosition, DifficultyLevel);
        }

        public override BaseObject Clone(Cell pos_offset)
        {
            return new ObstacleRespawnLocation(GridPosition + pos_offset, DifficultyLevel);
        }

        protected override void ChangeState()
        {
        }

        protected override void UpdateAttackState(MyGameTime game_time)
        {
        }

        public override void Update(MyGameTime game_time)
        {
            if (ChangeDir != 0)
            {
                // ChangeDir is a signed direction: a positive value advances the timer toward
                // CheckStateTime, a negative value rewinds it toward zero, and zero leaves it
                // alone.
                CheckStateChangeTime += ChangeDir * game_time.ElapsedTimeMilliseconds;
                // Clamping at either end also sets ChangeDir to zero, so the transition stops once
                // it is complete. Example: with CheckStateTime 500, a timer at 480, ChangeDir 1
                // and 40 ms elapsed, the timer reaches 520 and is clamped to 500.
                if (CheckStateChangeTime > CheckStateTime)
                {
                    CheckStateChangeTime = CheckStateTime;
                    ChangeDir = 0;
                }
                else if (CheckStateChangeTime < 0)
                {
                    CheckStateChangeTime = 0;
                    ChangeDir = 0;
                }
            }
            // k runs from 0 to 1; with CheckStateTime 500, a timer of 250 gives k = 0.5, an even
            // mix of the two textures.
            float k = CheckStateChangeTime / CheckStateTime;
            Color geometryColor = Color.Lerp(Color.Red, Color.Green, k);
            Geometry3D[0].Texture12Blending = k;
        }

        /// <summary>
        /// Draws object model using current effect.
        /// </summary>
        /// <param name="effect">Current effect.</param>
        public override void Draw(Effect effect)
        {
            base.Draw(effect);
        }

        public override void SaveObjectParams(XmlWriter writer)
        {
            base.SaveObjectParams(writer);
        }

        protected override void LoadObjectParams(XmlReader reader)
        {
            base.LoadObjectParams(reader);
            if (reader["DifficultyLevel"] != null)
            {
                // A missing DifficultyLevel attribute falls back to 0, while a present but
                // non-numeric value makes int.Parse throw.
                DifficultyLevel = int.Parse(reader["DifficultyLevel"]);
            }
            else
            {
                DifficultyLevel = 0;
            }
        }
    }
}

/*
 * Turns keyboard state into movement messages for one team and draws markers and attack arrows for
 * that team's selected towers. The constructor takes the world's background grid boxes, tower
 * boxes and towers, and builds one team-colored marker plane and one arrow per tower, indexed like
 * the tower array. Each Update adds elapsed milliseconds to a click timer, handles the debug and
 * restart keys, and returns a list holding at most one Move message. Private picking helpers turn
 * a screen point into a world ray and find the nearest background cell or tower it hits, or snap a
 * cell to a nearby tower. Draw depends on StartCell for markers and on StartCell plus EndCell for
 * arrows.
 */
using GameStateManagement;
using GUI.Controls;
using MainComponents;
using MainComponents.Graphic3D;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Screens;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Input
{
    public class HandleMouseInput : HandleInput, IPlayerInput
    {
        private int ClickResponseTime = 250;
        private int ElapsedTimeAfterClick = 0;
        /// <summary>
        /// Marker height. The constructor overwrites this default with a value derived from the
        /// world scale.
        /// </summary>
        private readonly float Z = 0.002f;
        /// <summary>
        /// Grid distance within which FindNearestTower snaps a cell to a tower.
        /// </summary>
        private readonly float TowerActiveRadius = 2.5f;
        private int Team;
        protected World GameWorld;
        private ProjectilesAmount Projectiles;
        private BoundingBox[][] BackgroundBoundingBox;
        private BoundingBox[] TowersBoundingBox;
        BaseObject[] Towers;
        private int SpellIndex;
        private List<Button> SpellButoons;
        private Cell StartCell;
        private Cell EndCell;        
        private PlaneActive StartTowerPlane;
        private PlaneStretchable AttackArrow;
        private PlaneActive[] StartTowerPlaneAll;
        private PlaneStretchable[] AttackArrowAll;
        private GameCampaignScreen GameScreen;
        public HandleMouseInput(GameCampaignScreen game_screen,World game_world, Camera camera, int team)
        {
            GameScreen = game_screen;
            Z = 2 * Settings.WorldScale / 100;
            GameWorld = game_world;
            this.MyCamera = camera;
            Team = team;
            BackgroundBoundingBox = GameWorld.BackgroudBoundingBox;
            TowersBoundingBox = GameWorld.TowerBoundingBox;
            Towers = GameWorld.Towers;
            StartTowerPlane = new PlaneActive(Vector3.Zero, Properties.TeamColors[Team], new Vector3(1.5f, 1f, 1.5f) * Settings.WorldScale, GraphicManager.ActiveTower);
            AttackArrow = new PlaneStretchable(new Vector3(0.004f), Properties.TeamColors[Team], Vector3.One * Settings.WorldScale, GraphicManager.Arrow);
            AttackArrow.ReduceLenght = 0.75f;
            // Both per-tower arrays share the tower array's indexing, so Draw can use the same i
            // for a tower and its marker and arrow.
            StartTowerPlaneAll = new PlaneActive[GameWorld.Towers.Length];
            AttackArrowAll = new PlaneStretchable[GameWorld.Towers.Length];
            for (int i = 0; i < GameWorld.Towers.Length; i++)
            {
                StartTowerPlaneAll[i] = new PlaneActive(Vector3.Zero, Properties.TeamColors[Team], new Vector3(1.5f, 1f, 1.5f) * Settings.WorldScale, GraphicManager.ActiveTower);
                AttackArrowAll[i] = new PlaneStretchable(new Vector3(0.004f), Properties.TeamColors[Team], Vector3.One * Settings.WorldScale, GraphicManager.Arrow);
                AttackArrowAll[i].ReduceLenght = 0.75f;
            }
            SpellIndex = -1;
        }
        public void SetSpellButtons(List<Button> spell_buttons)
        {
            SpellButoons = spell_buttons;
        }
        public void SetProjectilesAmount(ProjectilesAmount proj_amount)
        {
            Projectiles = proj_amount;
        }
        public void SetSpellMode(int spell_index)
        {
            SpellIndex = spell_index;
        }
        /// <summary>
        /// Builds a picking ray by unprojecting the mouse point at viewport depth 0 (near plane)
        /// and depth 1 (far plane). The ray starts at the near point and points toward the far
        /// point, with its direction normalized.
        /// </summary>
        private Ray GetMouseRay(Vector2 mouse_pos)
        {
            Vector3 near_source = new Vector3(mouse_pos.X, mouse_pos.Y, 0f);
            Vector3 far_source = new Vector3(mouse_pos.X, mouse_pos.Y, 1f);
            Matrix world = Matrix.CreateTranslation(0, 0, 0);
            Vector3 near_point = GraphicManager.Device.Viewport.Unproject(near_source, MyCamera.Projection, MyCamera.View, world);
            Vector3 far_point = GraphicManager.Device.Viewport.Unproject(far_source, MyCamera.Projection, MyCamera.View, world);
            Vector3 direction = far_point - near_point;
            direction.Normalize();
            Ray pick_ray = new Ray(near_point, direction);
            return pick_ray;
        }
        /// <summary>
        /// Tests every background box in row-major order and keeps the closest hit along the ray.
        /// Because the comparison is strict, a tie keeps the earlier cell. It returns null when no
        /// box is hit.
        /// </summary>
        private Cell FindActiveBackground(Ray pick_ray)
        {
            float val = float.MaxValue;
            int active_x = -1;
            int active_y = -1;

            for (int y = 0; y < GameWorld.Rows; y++)
                for (int x = 0; x < GameWorld.Cols; x++)
                {
                    BoundingBox box = BackgroundBoundingBox[y][x];
                    float? intersect = pick_ray.Intersects(box);

                    // Intersects gives null for a miss; otherwise it gives the distance along the
                    // ray, so a smaller value is nearer the camera.
                    if (intersect != null && intersect < val)
                    {
                        val = (float)intersect;
                        active_x = x;
                        active_y = y;
                    }
                }
            if (active_x != -1)
                return new Cell(active_x, active_y);
            return null;
        }
        /// <summary>
        /// Works like FindActiveBackground over the tower boxes. It returns the hit tower's grid
        /// cell and its index, or null with index -1 on a miss.
        /// </summary>
        private Cell FindActiveTower(Ray pick_ray, out int index)
        {
            float val = float.MaxValue;
            index = -1;
            for (int i = 0; i < GameWorld.TowerBoundingBox.Count(); i++)
            {
                BoundingBox box = GameWorld.TowerBoundingBox[i];
                float? intersect = pick_ray.Intersects(box);

                if (intersect != null && intersect < val)
                {
                    val = (float)intersect;
                    index = i;
                }
            }
            if (index != -1)
                return Towers[index].GridPosition;
            return null;
        }
        /// <summary>
        /// Returns the grid cell of the closest tower strictly within TowerActiveRadius, with ties
        /// going to the lower index. If no tower qualifies, it returns the input cell unchanged.
        /// For example, a tower at distance 2.4 wins, while one at 2.5 is ignored.
        /// </summary>
        private Cell FindNearestTower(Cell cell)
        {
            float dist_2D;
            float min_val = float.MaxValue;
            int tower_num = -1;
            for (int i = 0; i < Towers.Count(); i++)
            {
                dist_2D = Cell.Distance(cell, Towers[i].GridPosition);
                if (dist_2D < TowerActiveRadius && dist_2D < min_val)
                {
                    min_val = dist_2D;
                    tower_num = i;
                }
            }
            if (tower_num != -1)
                return Towers[tower_num].GridPosition;
            return cell;
        }
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            ElapsedTimeAfterClick += game_time.ElapsedTimeMilliseconds;
            List<BaseMessage> msg_list = new List<BaseMessage>();



            // V only triggers the checkpoint call in debug mode. R restarts in any mode, and the
            // rest of the frame's input is still processed after a restart.
            if (Settings.DebugModeIsOn)
                if (input.IsKeyPressed(Keys.V))
                {
                    GameWorld.CheckAllCheckpoint(Team);
                }
            if (input.IsKeyPressed(Keys.R))
                GameScreen.Restart();

            float characterSpeed = Settings.CharacterSpeed;
            float dx = 0;
            float dy = 0;
            // The else-if chains give Right/D priority over Left/A and Up/W priority over Down/S,
            // so opposite keys never cancel. Screen-up maps to a negative dy.
            if (input.IsKeyPressed(Keys.Right) || input.IsKeyPressed(Keys.D))
                dx += characterSpeed;
            else if (input.IsKeyPressed(Keys.Left) || input.IsKeyPressed(Keys.A))
                dx += -characterSpeed;
            if (input.IsKeyPressed(Keys.Up) || input.IsKeyPressed(Keys.W))
                dy += -characterSpeed;
            else if (input.IsKeyPressed(Keys.Down) || input.IsKeyPressed(Keys.S))
                dy += characterSpeed;


            if (dx != 0 || dy != 0)
            {
                float rotation = 0;
                // When the gamepad-rotated setting is on, the direction is rotated by -45 degrees.
                // For example, Right+Up gives (s, -s), which rotates to roughly (0, -1.41s), then
                // normalizes to (0, -s).
                if (Settings.UserSettings.GamepadRotated)
                    rotation = MathHelper.ToRadians(-45f);
                // Normalizing keeps diagonal movement at the same speed as straight movement. With
                // speed 5, Right+Up without rotation gives (3.54, -3.54), which the int casts
                // below truncate to Cell(3, -3).
                Vector2 direction = Vector2.Normalize(new Vector2((float)(dx * Math.Cos(rotation) - dy * Math.Sin(rotation)), (float)(dx * Math.Sin(rotation) + dy * Math.Cos(rotation)))) * (float)Settings.CharacterSpeed;
                // The direction travels as an integer Cell, so any component whose magnitude is
                // below 1 is truncated to 0.
                msg_list.Add(new BaseMessage(MsgType.Move,new Cell((int)direction.X, (int)direction.Y), Team,-1,-1,0,0));
            }

            return msg_list;
        }
        public override void Draw(Effect effect)
        {
            // A marker is drawn only for towers that are selected and owned by this input's team.
            // Each marker is placed at the tower center at height Z.
            if (StartCell != null)
            {
                for (int i = 0; i < GameWorld.Towers.Length; i++)
                {
                    if ((GameWorld.Towers[i] as TowerBase).IsSelected)
                    {
                        if (GameWorld.Towers[i].Team == this.Team)
                        {
                            this.StartTowerPlaneAll[i].Position = new Vector3(GameWorld.Towers[i].Center.X, Z, GameWorld.Towers[i].Center.Z);
                            this.StartTowerPlaneAll[i].Draw(effect);
                        }
                    }
                }
            }
            // An arrow from each selected own-team tower to EndCell is drawn only when both cells
            // are set. EndCell is scaled into world units, and the arrow's height comes from the
            // tower center's Y.
            if (StartCell != null && EndCell != null)
            {
                for (int i = 0; i < GameWorld.Towers.Length; i++)
                {
                    if ((GameWorld.Towers[i] as TowerBase).IsSelected)
                    {
                        if (GameWorld.Towers[i].Team == this.Team)
                        {
                            this.AttackArrowAll[i].SetPosition(GameWorld.Towers[i].Center, EndCell.V3 * Settings.WorldScale, GameWorld.Towers[i].Center.Y);
                            this.AttackArrowAll[i].Draw(effect);
                        }
                    }
                }
            }
        }
    }
}

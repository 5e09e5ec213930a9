/*
 * Turns touch input into movement messages for the player's team and draws the matching on-screen
 * control: a floating thumb stick or an eight-way d-pad. Update handles only the first touch each
 * frame. A press sets the drag origin, and a move measures the offset from that origin. In d-pad
 * mode the offset is snapped to a sector; in thumb mode it gets a dead zone and is clamped to the
 * pad radius. The result is optionally rotated and emitted as a Move message carrying a Cell.
 * HandleOffset and DpadIndex are shared state that Draw reads to place the handle or highlight a
 * sector.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MainComponents;
using Managers;
using GameStateManagement;

namespace Input
{
    public class HandleTouchInput : HandleInput, IPlayerInput
    {
        int ElapsedTimeAfterClick = 0;
        /// <summary>
        /// 0 selects the floating thumb stick and 1 the eight-way d-pad; the constructor sets it
        /// from the TouchThumb setting, and both Update and Draw branch on it.
        /// </summary>
        public int ControlerType = 1;
        int ClickResponseTime = 250;

        /// <summary>
        /// Queue filled by MoveBtPressed and drained by Update. MoveBtPressed replaces the list on
        /// each call, so only the last press before an update is kept.
        /// </summary>
        List<BaseMessage> Messages = new List<BaseMessage>();
        int Team;
        ProjectilesAmount Projectiles;
        int SpellIndex;
        Cell StartCell;
        Cell EndCell;

        protected World GameWorld;
        BoundingBox[][] BackgroundBoundingBox;
        BoundingBox[] TowersBoundingBox;
        BaseObject[] Towers;
        readonly float Z = 0.002f;
        readonly float TowerActiveRadius = 2.5f;

        Rectangle BkgPose;
        Rectangle BkgPose2;
        Color BkgColor = Color.White;
        Color HandleColor = Color.White;
        Color DpadColorTouched = Color.Gray;
        Color HandleColorTouched = Color.White;
        Vector2 BkgCenter;
        Vector2 HandlePose;
        Vector2 HandleCenter;
        /// <summary>
        /// The point the drag offset is measured from: the first contact in thumb mode, the pad
        /// centre in d-pad mode, and zero after release.
        /// </summary>
        Vector2 TouchCenter = new Vector2(0);
        Vector2 TouchCenterInit;
        Vector2 BkgOffset;
        /// <summary>
        /// Displacement of the stick from its origin, shared by Update and Draw; zero means no
        /// direction is held.
        /// </summary>
        Vector2 HandleOffset = new Vector2(0);
        Texture2D BkgTexture;
        Texture2D HandleTexture;
        float HandleScale = 1;
        int BkgWidth;
        int BkgHeight;
        int HandleWidth;
        int HandleHeight;
        float MaxRadius;
        /// <summary>
        /// Highlighted d-pad sector set by Update, or -1 when none is held; Draw picks the sector
        /// texture with it.
        /// </summary>
        int DpadIndex = -1;

        public HandleTouchInput(World game_world, Camera camera, int team)
        {
            BkgOffset = new Vector2(10, 10);
            // The depth offset scales with the world scale: 20 at a scale of 1000.
            Z = 2 * Settings.WorldScale / 100;
            GameWorld = game_world;
            MyCamera = camera;
            Team = team;
            BackgroundBoundingBox = GameWorld.BackgroudBoundingBox;
            TowersBoundingBox = GameWorld.TowerBoundingBox;
            Towers = GameWorld.Towers;
            BkgTexture = GraphicManager.JoystickBkg;
            HandleTexture = GraphicManager.JoystickHandle;
            float WindowFactor = 1.5f;
            HandleScale = 1;// joystick scale
            // The pad is drawn at 1.5 times its texture size and placed 10 pixels in from the left
            // and bottom screen edges. For example, a 100x100 texture gives a 150x150 pad.
            BkgWidth = (int)(BkgTexture.Width * WindowFactor);
            BkgHeight = (int)(BkgTexture.Height * WindowFactor);
            HandleWidth = (int)(HandleTexture.Width * HandleScale);
            HandleHeight = (int)(HandleTexture.Height * HandleScale);
            BkgPose = new Rectangle((int)BkgOffset.X, GraphicManager.Height - (int)BkgOffset.Y - BkgHeight, BkgWidth, BkgHeight);
            // BkgCenter and HandleCenter are half-sizes within each texture, not screen positions.
            BkgCenter = new Vector2(BkgWidth / 2, BkgHeight / 2);
            HandleCenter = new Vector2(HandleWidth / 2, HandleHeight / 2);
            HandlePose = new Vector2(BkgPose.X + BkgPose.Width / 2, BkgPose.Y + BkgPose.Height / 2);
            TouchCenterInit = new Vector2(BkgPose.X + BkgPose.Width / 2, BkgPose.Y + BkgPose.Height / 2);
            // Distance between the two half-size points. With a 150x150 pad and a 50x50 handle,
            // that is the distance from (25,25) to (75,75), about 70.7 pixels.
            MaxRadius = Vector2.Distance(HandleCenter, BkgCenter);

            if (Settings.UserSettings.TouchThumb)
            {
                ControlerType = 0;
            }
            else
            {
                ControlerType = 1;
            }
            InitButtons();
        }
        void InitButtons()
        {
            int width = BkgTexture.Width / 3;
            int height = GraphicManager.Height;
        }
        /// <summary>
        /// Turns a named direction control into one Move message for the next Update. Each name
        /// sets x and y to plus or minus the speed, and normalizing keeps diagonals as fast as
        /// straight moves.
        /// </summary>
        private void MoveBtPressed(MyGUI.Control sender)
        {
            Messages = new List<BaseMessage>();
            float speed = Settings.CharacterSpeed;
            float x = 0;
            float y = 0;
            if (sender.Name == "left")
            {
                x = -speed;
            }
            else if (sender.Name == "right")
            {
                x = speed;
            }
            else if (sender.Name == "up")
            {
                y = -speed;
            }
            else if (sender.Name == "down")
            {
                y = speed;
            }
            else if (sender.Name == "left-up")
            {
                x = -speed;
                y = -speed;
            }
            else if (sender.Name == "left-down")
            {
                x = -speed;
                y = speed;
            }
            else if (sender.Name == "right-up")
            {
                x = speed;
                y = -speed;
            }
            else if (sender.Name == "right-down")
            {
                x = speed;
                y = speed;
            }
            // With a rotated pad every direction turns by -45 degrees. For right-up, (s,-s)
            // rotates to (0,-1.414s), which normalizes to (0,-1), so the move goes straight up at
            // CharacterSpeed.
            float angle = 0;
            if (Settings.UserSettings.GamepadRotated)
            {
                angle = -(float)Math.PI / 4;
            }
            Vector2 offset = Vector2.Normalize(new Vector2(
                (float)(x * Math.Cos(angle) - y * Math.Sin(angle)),
                (float)(x * Math.Sin(angle) + y * Math.Cos(angle))))
                * Settings.CharacterSpeed;
            // Components are truncated toward zero in the Cell, so a diagonal with CharacterSpeed
            // 10 sends (7,7) in magnitude.
            Messages.Add(new BaseMessage(MsgType.Move, new Cell((int)offset.X, (int)offset.Y), Team));
        }

        /// <summary>
        /// Every branch of the loop ends in break, so only the first entry of the touch collection
        /// is ever handled.
        /// </summary>
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            if (IsActive==false) return new List<BaseMessage>();
            List<BaseMessage> Messages = new List<BaseMessage>();

            foreach (var touch in input.CurrentTouchState)
            {
                // The d-pad replaces the contact point with the fixed pad centre, so direction is
                // always measured from the middle of the pad.
                if (touch.State == TouchLocationState.Pressed)
                {
                    TouchCenter = touch.Position;
                    if (ControlerType != 1) break;
                    TouchCenter = TouchCenterInit;
                    break;
                }
                if (touch.State == TouchLocationState.Moved)
                {
                    HandleOffset = touch.Position - TouchCenter;
                    float HandleOffsetLength = HandleOffset.Length();
                    Vector2 normal = Vector2.Normalize(HandleOffset);
                    if (ControlerType == 1)
                    {
                        // Snaps the drag to one of eight 45-degree sectors. The angle is brought
                        // into [0, 2π) and shifted back half a sector before dividing. A drag at
                        // π/4 becomes π/8 and lands in sector 0, while a drag straight right (0)
                        // wraps to 15π/8 and lands in sector 7.
                        int index_size = 8;
                        float ang = (float)Math.Atan2(normal.Y, normal.X);
                        if (ang < 0) ang = 2 * (float)Math.PI + ang;
                        ang = ang - (float)Math.PI / index_size;
                        if (ang < 0) ang = 2 * (float)Math.PI + ang;
                        DpadIndex = (int)(ang / (2 * Math.PI / index_size));
                        Console.WriteLine("ang:" + ang.ToString() + " " + "ind:" + DpadIndex.ToString());

                        // Rebuilds the sector's centre angle as (index+1)·π/4, so sector 0 points
                        // at π/4 and sector 7 at 2π, straight right.
                        ang = (float)DpadIndex * (float)Math.PI * 2 / index_size;
                        ang = ang + 2 * (float)Math.PI / index_size;
                        if (ang > 2 * Math.PI) ang -= 2 * (float)Math.PI;

                        // Any touch inside the pad radius gives full deflection; a drag beyond it
                        // drops the input and clears the highlight.
                        if (HandleOffsetLength > MaxRadius)
                        {
                            HandleOffset.X = 0;
                            HandleOffset.Y = 0;
                            DpadIndex = -1;
                            HandleOffsetLength = 0;
                        }
                        else
                        {
                            HandleOffsetLength = MaxRadius;
                        }
                        HandleOffset = new Vector2(
                            (float) (1 * Math.Cos(ang) - 0 * Math.Sin(ang)),
                            (float)(1 * Math.Sin(ang) + 0 * Math.Cos(ang))) * HandleOffsetLength;
                    }
                    // Thumb dead zone: offsets under 25 pixels send no movement.
                    if (HandleOffsetLength < 25)
                    {
                        HandleOffset.X = 0;
                        HandleOffset.Y = 0;
                    }
                    // Longer drags are clamped to the pad radius so the handle stays on the pad.
                    if (HandleOffsetLength > MaxRadius)
                    {
                        HandleOffset.Normalize();
                        HandleOffset *= MaxRadius;
                    }
                    if (HandleOffset.X == 0 && HandleOffset.Y == 0) break;
                    
                    // Only the direction is kept, so every move has magnitude CharacterSpeed
                    // however far the stick is pushed. The optional -45 degree rotation is the
                    // same one MoveBtPressed uses.
                    Vector2 offset = Vector2.Normalize(HandleOffset / MaxRadius) * Settings.CharacterSpeed;
                    float angle = 0;
                    if (Settings.UserSettings.GamepadRotated)
                    {
                        angle = -(float)Math.PI / 4;
                    }
                    offset = new Vector2(
                        (float)(offset.X * Math.Cos(angle) - offset.Y * Math.Sin(angle)),
                        (float)(offset.X * Math.Sin(angle) + offset.Y * Math.Cos(angle)));
                    Messages.Add(new BaseMessage(MsgType.Move, new Cell((int)offset.X, (int)offset.Y), Team));
                    break;
                }
                // Any state other than Released ends handling here. A release resets the origin,
                // offset and highlight so the stick recentres.
                if (touch.State != TouchLocationState.Released) break;
                TouchCenter.X = 0;
                TouchCenter.Y = 0;
                HandleOffset.X = 0;
                HandleOffset.Y = 0;
                DpadIndex = -1;
                break;
            }

            // Button moves queued by MoveBtPressed follow the touch move, and the queue is then
            // emptied so each one is sent once.
            foreach (var msg in this.Messages)
            {
                Messages.Add(msg);
            }
            this.Messages.Clear();
            return Messages;
        }
        /// <summary>
        /// Draws only while active and while DrawInput is set. Every colour is scaled by
        /// TransitionAlpha so the control fades with the screen.
        /// </summary>
        public override void Draw(Effect effect)
        {
            if (IsActive==false) return;
            if(DrawInput == false)
            {
                return;
            }
            GraphicManager.SpriteBatch.Begin();
            if (ControlerType == 0)
            {
                //thumb control
                Color touch_color = HandleColorTouched;
                if (HandleOffset.X == 0 && HandleOffset.Y == 0)
                {
                    touch_color = HandleColor;
                }
                GraphicManager.SpriteBatch.Draw(GraphicManager.JoystickBkg, BkgPose, null, BkgColor * TransitionAlpha);
                // The handle sits at the pad centre plus the current offset. Its origin is the
                // texture centre because HandleCenter, built from the scaled size, is divided back
                // by the scale.
                GraphicManager.SpriteBatch.Draw(GraphicManager.JoystickHandle, HandlePose + HandleOffset, null,
                    touch_color * TransitionAlpha, 0, HandleCenter / HandleScale, HandleScale, SpriteEffects.None, 0);
            }
            else
            {
                GraphicManager.SpriteBatch.Draw(GraphicManager.DpadBackground, BkgPose, null, BkgColor * TransitionAlpha);
                // While a direction is held, the highlighted sector's texture is laid over the
                // whole pad area.
                if (DpadIndex > -1)
                {
                    GraphicManager.SpriteBatch.Draw(GraphicManager.DpadKeys[DpadIndex], BkgPose, null, DpadColorTouched * TransitionAlpha);
                }
            }
            
            GraphicManager.SpriteBatch.End();
        }


        public void SetProjectilesAmount(ProjectilesAmount proj_amount)
        {

        }

        public void SetSpellMode(int spell_index)
        {
        }
    }
}

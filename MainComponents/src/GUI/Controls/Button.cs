using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using Managers;

namespace GUI.Controls
{
    /// <summary>
    /// A clickable control with a centred caption. Selecting it plays a short colour flash.
    /// </summary>
    public class Button : GUIControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Button"/>.
        /// </summary>
        public Button() : this("") { }

        #region Fields
        /// <summary>
        /// This is an internal SpriteFont so each gui control can have 
        /// different one and also can be initialize outside the constructor.
        /// </summary>
        protected SpriteFont Font;
        public float TextRotation;
        /// <summary>
        /// Milliseconds into the current flash.
        /// </summary>
        private int ElapsedAnimationTime;

         bool ShowAnimation = false;
         protected Color ColorAnimation1;
        protected Color ColorAnimation2;

        public string Text = "";
        public Color FillColor = new Color(100, 100, 100) * 0.75f;
        public Color TextColor = Color.White;
        public int ArrayIndex = -1;
        /// <summary>
        /// Flash length in milliseconds.
        /// </summary>
        private int AnimationTimeLimit = 300;

        #endregion


        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Button"/>.
        /// </summary>
        /// <param name="text">The text to as the button caption</param>
        public Button(string text)
        {
            Text = text;
            Font = GraphicManager.FontMenu;
            DrawBorder = true;
            // The flash swings between the colour at construction time and red.
            ColorAnimation1 = CurrentColor;
            ColorAnimation2 = Color.Red;

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Button"/>.
        /// </summary>
        /// <param name="text">The text to as the button caption</param>
        /// <param name="size">The size of the button</param>
        /// <param name="position">The position of the button on the game screen</param>
        public Button(string text, Vector2 size, Vector2 position)
        {
            Text = text;
            Size = size;
            Position = position;
            Font = GraphicManager.FontMenu;
            DrawBorder = true;
            ColorAnimation1 = CurrentColor;
            ColorAnimation2 = Color.Red;

        }


        /// <summary>
        /// Handles a tap on the client display relative to this button.
        /// </summary>
        /// <param name="tap">The location of the tap on the screen</param>
        public override bool HandleTap(Vector2 tap)
        {
            bool is_tapped = base.HandleTap(tap);
            // Only a tap that hits the button starts the flash.
            if (is_tapped)
                HandleSelect();
            return is_tapped;
        }

        public void HandleSelect()
        {
            ShowAnimation = true;
        }

        public override void Update(GameTime game_time)
        {
            if (ShowAnimation)
            {
                ElapsedAnimationTime += game_time.ElapsedGameTime.Milliseconds;
                // Once past the limit, the counter resets to 0. The colour below is still computed
                // this frame, so it ends exactly on ColorAnimation1.
                if (ElapsedAnimationTime > AnimationTimeLimit)
                {
                    ShowAnimation = false;
                    ElapsedAnimationTime = 0;
                }

                // |sin(t/50)| runs from 0 to 1 and back every ~157 ms. At t=78 it is about 1,
                // fully ColorAnimation2, so 300 ms gives about two pulses.
                float value = (float)Math.Abs(Math.Sin(ElapsedAnimationTime / 50.0));

                CurrentColor = Color.Lerp(ColorAnimation1, ColorAnimation2, value);
            }
        }

        public override bool HandleInput(GameStateManagement.InputState input)
        {
            // Only a new left mouse click triggers a tap here.
            if (input.IsLeftButtonClicked())
                return HandleTap(input.MousePosition);
            return false;
        }

        #endregion

        protected virtual void SetFont(GameScreen screen)
        {
            Font = screen.ScreenManager.FontMenu;
        }
        #region Draw
        /// <summary>
        /// Draws the button control on the screen.
        /// </summary>
        public virtual void Draw(GameScreen screen)
        {
            SpriteBatch sprite_batch = screen.ScreenManager.SpriteBatch;
            // The font is fetched again on every draw, which overrides the one set in the
            // constructor. Subclasses override SetFont to choose another.
            SetFont(screen);
            Texture2D blank_texture = screen.ScreenManager.BlankTexture;

            if (DrawBorder)
                DrawControlBorder(sprite_batch, blank_texture);

            Vector2 text_size = Font.MeasureString(Text);
            Vector2 textPosition = new Vector2(
                Border.Center.X,
                Border.Center.Y) - text_size / 2;

            // Truncated to whole pixels, so the text is never placed at a fractional position.
            textPosition.X = (int)textPosition.X;
            textPosition.Y = (int)textPosition.Y;
            // The rotated path uses origin (0.5,0.5), so it turns about the text's top-left
            // corner, not its centre.
            if(TextRotation == 0f)
                sprite_batch.DrawString(Font, Text, textPosition, CurrentColor * Alpha);
            else
                sprite_batch.DrawString(Font, Text, textPosition, CurrentColor * Alpha, TextRotation, new Vector2(.5f), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// The GUIManager path: the caller supplies the batch and font. It draws with
        /// GraphicManager.Pixel and does not rotate the text.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            Texture2D blank_texture = GraphicManager.Pixel;

            if (DrawBorder)
                DrawControlBorder(spriteBatch, blank_texture);

            Vector2 text_size = font.MeasureString(Text);
            Vector2 textPosition = new Vector2(
                Border.Center.X,
                Border.Center.Y) - text_size / 2;

            textPosition.X = (int)textPosition.X;
            textPosition.Y = (int)textPosition.Y;

            spriteBatch.DrawString(font, Text, textPosition, CurrentColor * Alpha);

        }

        #endregion

    }
}

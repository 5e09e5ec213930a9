/*
 * Base for rectangular 2D controls. Setting Position or Size stores the value and then calls a
 * virtual hook that by default rebuilds Border, so subclasses can react to moves and resizes.
 * HandleTap tests the point against the current bounds and raises Tapped on a hit. Input and
 * update do nothing by default, and drawing is left to subclasses. DrawControlBorder outlines
 * Border with a plain texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI.Controls
{
    public abstract class GUIControl : IMovable
    {
        #region Fields
        protected Color CurrentColor = new Color(255, 255, 255);
        
        /// <summary>
        /// Starts at 0, so colours multiplied by it stay fully transparent until SetAlpha is
        /// called.
        /// </summary>
        protected float Alpha;

        public int BorderThickness = 2;
        public bool DrawBorder;

        protected Vector2 _position;

        Vector2 _size;
        #endregion
        #region Properties

        public virtual Vector2 Position
        {
            get => _position;
            set
            {
                _position = value;
                PositionSetter();
            }
        }
        #endregion
        #region Methods
        #region Abstract Methods
        public abstract void Draw(SpriteBatch sprite_batch, SpriteFont font);
        #endregion
        #endregion

        public Rectangle Border { get; protected set; }

        protected virtual void ComputeBorder()
        {
            // Truncates to whole pixels, so a position of 10.7 becomes 10.
            Border = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
        }

        public Vector2 Size
        {
            get => _size;
            set
            {
                _size = value;
                SizeSetter();
            }
        }

        #region Events

        public event EventHandler<EventArgs> Tapped;
        protected virtual void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Methods
        public virtual bool HandleTap(Vector2 tap)
        {
            if (IsInside(tap))
            {
                OnTapped();
                return true;
            }
            return false;
        }
        /// <summary>
        /// A subclass that overrides this hook must call ComputeBorder itself, or Border stops
        /// following moves.
        /// </summary>
        protected virtual void PositionSetter()
        {
            ComputeBorder();
        }

        protected virtual void SizeSetter()
        {
            ComputeBorder();
        }
        public bool IsInside(Vector2 touch)
        {
            // Edges count as inside. With position (10,20) and size (100,50), the point (110,70)
            // hits and (110.5,70) misses.
            if (touch.X >= Position.X && touch.Y >= Position.Y && touch.X <= Position.X + Size.X && touch.Y <= Position.Y + Size.Y)
                return true;
            return false;
        }

        public virtual void SetAlpha(float alpha)
        {
            Alpha = alpha;
        }

        public virtual bool HandleInput(GameStateManagement.InputState input)
        {
            return false;
        }

        public virtual void Update(GameTime game_time)
        {

        }
        #endregion

        /// <summary>
        /// Draws four strips of BorderThickness along the inner edges of Border, and they overlap
        /// at the corners. Border must be current, so set Position and Size before drawing.
        /// </summary>
        protected void DrawControlBorder(SpriteBatch spriteBatch, Texture2D blank)
        {
            // draw top border
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Top, Border.Width, BorderThickness), CurrentColor * Alpha);
            // draw left border
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Top, BorderThickness, Border.Height), CurrentColor * Alpha);
            // draw right border
            spriteBatch.Draw(blank, new Rectangle(Border.Right - BorderThickness, Border.Top, BorderThickness, Border.Height), CurrentColor * Alpha);
            // draw bottom border
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Bottom - BorderThickness, Border.Width, BorderThickness), CurrentColor * Alpha);

        }
    }
}

using Microsoft.Xna.Framework;

namespace GUI.Controls
{
    /// <summary>
    /// A button with an on/off flag. The flag picks the text colour and which way the flash runs.
    /// </summary>
    public class RadioButton : Button, IRadioControl
    {
        protected bool _is_active;
        protected bool _is_deactivatable;
        #region IRadioControl implementation
        
        /// <summary>
        /// This value can be overridden by controls that implement IRadioControl
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get
            {
                return _is_active;
            }
            set
            {
                _is_active = value;
                // The flash always ends on ColorAnimation1, which here is red when active and
                // white when inactive. These match the default ActiveColor and UnActiveColor.
                if (_is_active)
                {
                    CurrentColor = ActiveColor;
                    SetColorSet(true);
                }
                else
                {
                    CurrentColor = UnActiveColor;
                    SetColorSet(false);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is deactivatable. A radio button should not 
        /// be deactivated after being selected if other radio buttons belonging to the same
        /// radio buttons list should exactly have 1 active instance at any given moment.
        /// </summary>
        /// <value>
        /// if <c>true</c> this button can be deactivated if status change is reuested from other buttons; 
        /// otherwise, <c>false</c>.
        /// </value>
        public bool IsDeactivatable
        {
            get { return _is_deactivatable; }
            set { _is_deactivatable = value; }
        }
        #endregion

        //Active Radio Button text style.
        public Color ActiveColor = new Color(255, 0, 0);
        //UnActive Radio Button text style.
        public Color UnActiveColor = new Color(255, 255, 255);

        public RadioButton()
        {
            // Applies the active flash colours without setting IsActive, so a new button starts
            // inactive with its colour unchanged.
            SetColorSet(true);
            _is_deactivatable = false;
        }

        public RadioButton(string text) : base(text)
        {
            SetColorSet(true);
            _is_deactivatable = false;

        }

        public RadioButton(string text, Vector2 size, Vector2 position) : base(text, size, position)
        {
            SetColorSet(true);
            _is_deactivatable = false;
        }

        private void SetColorSet(bool active_set)
        {
            if (active_set)
            {
                //Set animation colors
                ColorAnimation2 = Color.White;
                ColorAnimation1 = Color.Red;
            }
            else
            {
                //Set animation colors
                ColorAnimation1 = Color.White;
                ColorAnimation2 = Color.Red;
            }
        }

        public override bool HandleTap(Vector2 tap)
        {
            // A tap outside the button returns false and changes nothing.
            bool is_tapped = base.HandleTap(tap);
            if (is_tapped)
            {
                // A deactivatable button toggles. Any other button can only be turned on by a tap;
                // turning it off is left to code that sets IsActive.
                if (IsDeactivatable)
                {
                    IsActive = !IsActive;
                    return is_tapped;
                }
                else
                    IsActive = true;
            }
             
            return is_tapped;
        }
    }
}

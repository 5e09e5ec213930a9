/*
 * Button holding an on/off flag beside its option name and showing both as its caption, e.g.
 * "Sound: On".
 */
namespace GUI.Controls
{
    /// <summary>
    /// Represents a GUI Button that toggled on or off
    /// </summary>
    public class BooleanButton : Button
    {
        string option;
        bool value;
        public BooleanButton(string option, bool value) : base(option)
        {
            this.option = option;
            this.value = value;
            GenerateText();
        }

        protected override void OnTapped()
        {
            // Flip and rebuild the caption first, so it already reads the new state when
            // base.OnTapped runs.
            value = !value;
            GenerateText();
            base.OnTapped();
        }

        void GenerateText()
        {
            Text = string.Format("{0}: {1}", option, value ? "On" : "Off");
        }
    }
}

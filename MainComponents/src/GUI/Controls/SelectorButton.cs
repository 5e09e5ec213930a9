/*
 * Button cycling through a fixed list of option strings, showing the current one as its caption
 * and exposing its position through Index.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GUI.Controls
{
    public class SelectorButton : Button
    {
        string[] options;
        int index;
        public int Index { get { return index; } }

        public SelectorButton(string[] options, int index) : base(options[index])
        {
            this.options = options;
            this.index = index;
            GenerateText();
        }

        protected override void OnTapped()
        {
            // Wraps past the last entry: with three options, index 2 becomes 3, then 0.
            index++;
            if (index >= options.Length)
                index = 0;
            GenerateText();
            base.OnTapped();
        }

        void GenerateText()
        {
            Text = options[index];
        }
    }
}

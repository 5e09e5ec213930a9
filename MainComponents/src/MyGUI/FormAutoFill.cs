using System;
using Microsoft.Xna.Framework;

namespace MyGUI
{
    /// <summary>
    /// A form that places its controls itself, Gap pixels apart. In rows (the default) the first
    /// row's top is at y and each row is centred on x; a row ends before it would grow wider than
    /// MaxWidth. Otherwise the controls stand in one column, left edge at x, centred on y.
    /// </summary>
    public class FormAutoFill : Form
    {
        public int MaxWidth = int.MaxValue;

        readonly int CellWidth;
        readonly int CellHeight;
        readonly bool Rows;
        readonly int Margin;
        readonly int Gap;

        /// <param name="width">Width given to controls added with an empty Bounds.</param>
        /// <param name="height">Height given to controls added with an empty Bounds.</param>
        /// <param name="margin">Extra space above the first control.</param>
        public FormAutoFill(string name, int x, int y, int width, int height, bool rows = true, int margin = 0, int gap = 0)
            : base(true)
        {
            Name = name;
            Position = new Vector2(x, y);
            CellWidth = width;
            CellHeight = height;
            Rows = rows;
            Margin = margin;
            Gap = gap;
        }

        public override void AddControl(Control control)
        {
            if (control.Bounds.IsEmpty) control.Bounds = new Rectangle(0, 0, CellWidth, CellHeight);
            base.AddControl(control);
            UpdateUIGrpahics();
        }

        public override void UpdateUIGrpahics()
        {
            int limit = Rows ? MaxWidth : 0;
            int top = Margin;
            int first = 0;
            while (first < Controls.Count)
            {
                int last = first;
                int width = Controls[first].Bounds.Width;
                int height = Controls[first].Bounds.Height;
                while (last + 1 < Controls.Count && width + Gap + Controls[last + 1].Bounds.Width <= limit)
                {
                    last++;
                    width += Gap + Controls[last].Bounds.Width;
                    height = Math.Max(height, Controls[last].Bounds.Height);
                }

                int left = Rows ? -width / 2 : 0;
                for (int i = first; i <= last; i++)
                {
                    Controls[i].Bounds.X = left;
                    Controls[i].Bounds.Y = top;
                    left += Controls[i].Bounds.Width + Gap;
                }
                top += height + Gap;
                first = last + 1;
            }

            if (!Rows)
            {
                int shift = (top - Gap - Margin) / 2;
                foreach (Control c in Controls) c.Bounds.Y -= shift;
            }
        }
    }
}

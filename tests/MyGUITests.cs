using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MyGUI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MyGUI input routing and layout; nothing here draws, so no graphics device is needed.
    /// </summary>
    public class MyGUITests
    {
        static MouseState Mouse(int x, int y, ButtonState left)
        {
            return new MouseState(x, y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        static void Feed(Form form, MouseState mouse, KeyboardState keyboard, GestureSample gesture = default)
        {
            form.Update(mouse, keyboard, new GamePadState(), new TouchCollection(), gesture);
        }

        [Fact]
        public void ClickEnterAndTapRaiseTheRightHandlers()
        {
            // A form nested in a form, as the screens do it: the outer one at (0, 100).
            Form gui = new Form(true);
            gui.Position = new Vector2(0, 100);
            Form menu = new Form(true);
            Button a = new Button("a", "A", new Rectangle(0, 0, 50, 50));
            Button b = new Button("b", "B", new Rectangle(60, 0, 50, 50));
            CheckBox box = new CheckBox("box", "", new Rectangle(120, 0, 50, 50));
            menu.AddControl(a);
            menu.AddControl(b);
            menu.AddControl(box);
            gui.AddControl(menu);

            string log = "";
            a.onClick += c => log += "click " + c.Name + ";";
            b.onClick += c => log += "click " + c.Name + ";";
            b.onMouseEnter += c => log += "enter " + c.Name + ";";
            b.onMouseLeave += c => log += "leave " + c.Name + ";";
            box.onClick += c => log += "box " + (c as CheckBox).Checked + ";";
            KeyboardState none = new KeyboardState();

            // Mouse over b, press, release: one click, on b only.
            Feed(gui, Mouse(80, 120, ButtonState.Released), none);
            Assert.True(b.MouseOver);
            Assert.True(gui.MouseOverChild);
            Feed(gui, Mouse(80, 120, ButtonState.Pressed), none);
            Feed(gui, Mouse(80, 120, ButtonState.Released), none);
            Assert.Equal("enter b;click b;", log);

            // Enter pressed and released while a has focus; the pointer leaves b meanwhile.
            log = "";
            a.Focus = true;
            Feed(gui, Mouse(400, 400, ButtonState.Released), new KeyboardState(Keys.Enter));
            Feed(gui, Mouse(400, 400, ButtonState.Released), none);
            Assert.Equal("leave b;click a;", log);
            Assert.False(gui.MouseOverChild);

            // Two taps on the check box flip Checked on, then off; a mouse click is ignored with the
            // mouse switched off.
            log = "";
            GestureSample tap = new GestureSample(GestureType.Tap, default, new Vector2(140, 110), Vector2.Zero, Vector2.Zero, Vector2.Zero);
            Feed(gui, Mouse(0, 0, ButtonState.Released), none, tap);
            Feed(gui, Mouse(0, 0, ButtonState.Released), none, tap);
            gui.EnabledMouse = false;
            Feed(gui, Mouse(140, 110, ButtonState.Pressed), none);
            Feed(gui, Mouse(140, 110, ButtonState.Released), none);
            Assert.Equal("box True;box False;", log);
            Assert.False(box.Checked);
        }

        [Fact]
        public void FormAutoFillWrapsRowsAtMaxWidth()
        {
            // Cells of 40x40, 10 apart, centred on x = 200, top at y = 300.
            FormAutoFill form = new FormAutoFill("grid", 200, 300, 40, 40, true, 0, 10);
            form.MaxWidth = 100;
            for (int i = 0; i < 3; i++) form.AddControl(new Button("b" + i, i.ToString()));

            Assert.Equal(new Rectangle(-45, 0, 40, 40), form.Controls[0].Bounds);
            Assert.Equal(new Rectangle(5, 0, 40, 40), form.Controls[1].Bounds);
            Assert.Equal(new Rectangle(-20, 50, 40, 40), form.Controls[2].Bounds);
            Assert.Equal(new Vector2(200, 300), form.Position);
        }
    }
}

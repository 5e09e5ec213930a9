/*
 * Level editor toolbar: a row of tower radio buttons in a form near the bottom centre of the
 * screen. Activate sets the shared radio-button skin before the row is built. Clicking the "TB"
 * button replaces any open LevelEditorScreen with one for the current level, then advances the
 * level number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyGUI;




namespace Screens
{
    public class LevelEditorGUIScreen : MenuScreen
    {
        public LevelEditorScreen GameScreen;

        /// <summary>
        /// Level to open on the next click; it is incremented after each click.
        /// </summary>
        int CurrentLevel; 

        public LevelEditorGUIScreen(int level = 1)
            : base("")
        {
            this.CurrentLevel = level;
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            LoadDefaultGuiSkin();
            this.AddGameObjectsTab();
        }

        private void AddGameObjectsTab()
        {
            FormAutoFill ft = new FormAutoFill("", (int)ScreenSize.X / 2, (int)ScreenSize.Y - 50, 50, 50, true, 0, 1);
            ft.Visible = true;

            RadioButton towerB = new RadioButton("tower_basic", "TB");
            towerB.onClick += ObjectSelection_Click;
            ft.AddControl(towerB);
            ft.AddControl(new RadioButton("rb_tower_fast", "TF"));
            ft.AddControl(new RadioButton("rb_tower_magic", "TM"));
            ft.AddControl(new RadioButton("tower_defence", "TD"));
            ft.AddControl(new RadioButton("tower_attack", "TA"));

            GUIManager.AddControl(ft);
        }

        private void ObjectSelection_Click(Control sender)
        {
            if(this.GameScreen != null)
            {
                this.GameScreen.ExitScreen();
            }

            // For example, starting at level 1, the first click opens level 1, and the second
            // exits it and opens level 2.
            this.GameScreen = new LevelEditorScreen(this.CurrentLevel);
            this.ScreenManager.AddScreen(this.GameScreen, this.ControllingPlayer, false, true, 0);
            this.CurrentLevel += 1;
        }

        /// <summary>
        /// These are static defaults, so they are shared by every RadioButton that reads them, not
        /// only this screen's buttons.
        /// </summary>
        private void LoadDefaultGuiSkin()
        {
            RadioButton.TextureDefault = this.ScreenManager.BlankTexture;
            RadioButton.FontDefault = this.ScreenManager.FontMenuSmall;
        }
    }
}

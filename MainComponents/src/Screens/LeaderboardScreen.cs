/*
 * Shows an online leaderboard over a translucent band that grows and fades in with the screen
 * transition. Setting the public request flag makes the next Update start an async POST through a
 * shared NetManager. When the reply arrives, a completion flag lets Update parse the JSON into
 * rows, row colours and header icons, or flag a connection error. Draw renders the band and error
 * icon, then the GUI and the table, centring the table from the size measured on the previous
 * pass. When the opening transition finishes, a LeaderboardInputScreen is pushed once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Managers;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using MyGUI;
using GameStateManagement;


namespace Screens
{
    public class LeaderboardScreen : MenuScreen
    {
        /// <summary>
        /// Band behind the board; UpdateTitle recomputes its Y and Height on every call so it opens
        /// out from the screen centre.
        /// </summary>
        private Rectangle BkgArea;
        private Color BkgColor;
        private Color BkgColorInit;
        /// <summary>
        /// Full band height once the transition completes; Activate replaces this default with a
        /// value based on the screen size.
        /// </summary>
        private int BkgHeight = 100;

        private string LeaderboardData;

        /// <summary>
        /// The next Update starts one fetch and clears this flag, so setting it again starts
        /// another fetch.
        /// </summary>
        public bool RequestLeaderbaord = false;

        private bool CantLoadLeaderboard = false;

        /// <summary>
        /// Set by GetLeaderboard once its request finishes, whether or not it failed; Update
        /// consumes it and clears it.
        /// </summary>
        private bool GotLeaderboard = false;

        public bool ShowLeaderboard = false;

        /// <summary>
        /// Makes the transition-done handler push the input screen only the first time the screen
        /// finishes opening.
        /// </summary>
        private bool InputWasActivated = false;

        /// <summary>
        /// LeaderboardRows and LeaderboardRowColors are parallel lists, one entry per drawn row
        /// with the legend at index 0. TopIcons is indexed by the legend's column and holds null
        /// where no icon is drawn.
        /// </summary>
        private List<string> LeaderboardRows = new List<string>();
        private List<Color> LeaderboardRowColors = new List<Color>();
        private List<Texture2D> TopIcons = new List<Texture2D>();

        private Rectangle ConnectionErrorPos;

        /// <summary>
        /// Table size measured during DrawLeaderBoard; its width only grows, so it keeps the widest
        /// row seen.
        /// </summary>
        private Vector2 ld_size;
        /// <summary>
        /// Top-left of the table, computed at the end of each DrawLeaderBoard pass and used on the
        /// next one. While its X is 0, rows are measured but not drawn.
        /// </summary>
        private Vector2 leaderbaordPos;

        private GameScreen ParentScreen;
        private bool ShowInputButton;
        private bool ShowInput = false;

        /// <summary>
        /// The constructor gives parent_screen a one-second on-delay, and OnCancel asks it to
        /// transition back on.
        /// </summary>
        public LeaderboardScreen(GameScreen parent_screen, bool show_input_button=true)
            :base(" ")
        {
            this.ParentScreen = parent_screen;
            this.ShowInputButton = show_input_button;
            this.TransitionOnTimeDelay = TimeSpan.FromSeconds(1);
            this.TransitionOnTime = TimeSpan.FromSeconds(1);
            this.TransitionOffTime = TimeSpan.FromSeconds(1);
            ParentScreen.TransitionOnTimeDelay = TimeSpan.FromSeconds(1);
            this.OnTransitionOnDone += this.LeaderboardScreen_OnTransitionOnDone;
            this.DrawWhenHidden = true;
            this.TransitionWhenCovered = false;

            // 128x128 error icon centred on the screen; for example, 1920x1080 places it at (896,
            // 476).
            this.ConnectionErrorPos = new Rectangle(GraphicManager.Width / 2 - 64, GraphicManager.Height / 2 - 64, 128, 128);

            this.Title = " ";
        }

        private void LeaderboardScreen_OnTransitionOnDone(object? sender, EventArgs e)
        {
            // Guard so later transition-done events do not push another input screen.
            if (!InputWasActivated)
            {
                this.ShowInput = true;
                this.InputWasActivated = true;
            }
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);
            this.TitlePositionOrigin = new Vector2(200.0f, 100.0f);
   
            this.BkgColorInit = new Color(128, 128, 128, 192);

            this.TitleColorInit = Color.White;

            // The band is 60% of the screen height with a floor of 650, lowered to 500 below 1280
            // pixels wide. For example, a 1920x1080 screen gives max(648, 650) = 650.
            BkgHeight = (int)Math.Max(this.ScreenSize.Y * 0.6f, 650);
            if (this.ScreenSize.X < 1280)
            {
                BkgHeight = (int)Math.Max(this.ScreenSize.Y * 0.6f, 500);
            }

            BkgArea = new Rectangle(0, (int)(this.ScreenSize.Y-BkgHeight)/2, (int)this.ScreenSize.X, BkgHeight);

        }

        /// <summary>
        /// Static, so one NetManager is shared by every LeaderboardScreen instance.
        /// </summary>
        private static GameEngine.Utils.NetManager NetConnection = new GameEngine.Utils.NetManager();
        /// <summary>
        /// Because this is async void, the caller does not wait, and completion is reported only
        /// through GotLeaderboard, which Update polls. Any exception while building or sending the
        /// request is caught and turned into CantLoadLeaderboard.
        /// </summary>
        private async void GetLeaderboard()
        {
            try
            {
                string post_data = MainComponents.Settings.UserSettings.GetLeaderboadData();
                LeaderboardData = await NetConnection.PostMessage(post_data);
            }
            catch
            {
                this.CantLoadLeaderboard = true;
            }

            // Set after the await, so Update handles the result on a later frame. If the call
            // failed, LeaderboardData keeps its previous value, which is null on the first
            // request.
            GotLeaderboard = true;
        }

        protected override void CreateMenu()
        {
            // The form is centred as if it were a quarter of the screen wide, and placed 75 pixels
            // below three-quarters of the screen height.
            int lb_width = GraphicManager.Width/4;
            int lb_height = 75;
            MainControls = new FormAutoFill("leaderboard", (GraphicManager.Width - lb_width) / 2, (int)(GraphicManager.Height * 0.75f) + lb_height, GraphicManager.Width, 100, false, 0, 10);
            GUIManager.AddControl(MainControls);

            int gui_gap = MainComponents.Settings.GUIButtonGap;
            int button_size = 50;
            // Back-button size depends on the device: 100 on phones, 75 on other iOS or Android
            // devices, and 50 elsewhere.
            if (MainComponents.Settings.Platform == "IOS" || MainComponents.Settings.Platform=="ANDROID")
            {
                if (MainComponents.Settings.Device == "Phone")
                {
                    button_size = 100;
                }
                else
                {
                    button_size = 75;
                }
            }

            // The back button appears only on iOS and on non-TV Android; on phones it is placed
            // 100 pixels in from the left.
            if (MainComponents.Settings.Platform == "IOS" || (MainComponents.Settings.Platform == "ANDROID" && MainComponents.Settings.Device!="TV"))
            {
                int butt_back_pos_x = gui_gap;
                int butt_back_pos_y = gui_gap;
               
                if (MainComponents.Settings.Device == "Phone")
                {
                    butt_back_pos_x = 100;
                }

                Button exit_button = new Button("back", "",
                new Rectangle(butt_back_pos_x, butt_back_pos_y, button_size, button_size), GraphicManager.GUIButtonBackTransperent2);

                exit_button.onClick += ExitButtonTapped;
                exit_button.onClick += PlaySelectSound;
                exit_button.onMouseEnter += OnActivation;
                GUIManager.AddControl(exit_button);
            }

            // Mouse mode of the new controls follows the current mouse state.
            if (IsMouseOn())
            {
                SetMouseOn();
            }
            else
            {
                SetMouseOff();
            }
        }

        private void sfxButton_Tapped(Control sender)
        {
            this.ShowInput = true;
        }

        protected void ExitButtonTapped(Control sender)
        {
            this.ExitButtonPressed = true;
            SetMouseOff();
            OnCancel();
        }

        /// <summary>
        /// Restarts the parent's on-transition, which the constructor delayed by one second, and
        /// saves user settings before this screen exits.
        /// </summary>
        protected override void OnCancel()
        {
            this.ParentScreen.SetScreenStateTransitionOn();
            MainComponents.Settings.UserSettings.Save();
            this.ExitScreen();
        }

        protected override void UpdateTitle(SpriteFont font)
        {
            // Cubing the position eases the title scale: 1 at position 0, 1 + 10 * 0.125 = 2.25 at
            // 0.5, and 11 at 1.
            float x = (float)Math.Pow(this.TransitionPosition, 3);

            this.TitleScale = 1.0f + x * 10.0f;

            this.TitleColor = this.TitleColorInit * this.TransitionAlpha;
            this.BkgColor = this.BkgColorInit * this.TransitionAlpha;

            // Band height scales with TransitionAlpha and stays centred. For example, BkgHeight
            // 650 at alpha 0.5 gives Height 325 and Y = (1080 - 325) / 2 = 377 on a 1080-high
            // screen.
            this.BkgArea.Y = (int)((this.ScreenSize.Y - BkgHeight * TransitionAlpha) / 2);
            this.BkgArea.Height = (int)(BkgHeight * TransitionAlpha);

            this.TitlePosition =
            new Vector2(this.BkgArea.Center.X, this.BkgArea.Center.Y);

            // Origin at the text centre, so the title scales about the band centre.
            this.TitleOrigin = font.MeasureString(this.Title) / 2;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // A new request is handled first; a pending result waits until the following Update.
            if (this.RequestLeaderbaord)
            {
                GetLeaderboard();
                this.RequestLeaderbaord = false;
            }
            else if(this.GotLeaderboard)
            {

                // A null payload means no reply was stored, which includes a failed first request.
                if (LeaderboardData == null)
                {
                    this.CantLoadLeaderboard = true;
                }
                else
                {
                    ParseLeaderBoard(LeaderboardData);
                    // CantLoadLeaderboard may have been set by a failed fetch or by
                    // ParseLeaderBoard, so the table is shown only when neither flagged an error.
                    this.ShowLeaderboard = !this.CantLoadLeaderboard;
                }

                this.GotLeaderboard = false;
            }

            // show input
            if (this.ShowInput)
            {
                // Pushed with this screen as parent; ShowInput is cleared right after, so only one
                // instance is added.
                ScreenManager.AddScreen(new LeaderboardInputScreen(this, true), this.ControllingPlayer, false, true, 0);
                this.ShowInput = false;
            }
        }

        private void ParseLeaderBoard(string leaderboard_data)
        {
            // top row legend
            this.LeaderboardRows.Add("# name score level death");
            this.LeaderboardRowColors.Add(new Color(59, 58, 56));
            this.TopIcons.Add(null);
            this.TopIcons.Add(null);
            this.TopIcons.Add(GraphicManager.ScoreIcon);
            this.TopIcons.Add(GraphicManager.LevelIcon);
            this.TopIcons.Add(GraphicManager.DeathIcon);

            // parse leaderbaord
            List<MainComponents.LeaderboadData> leaderboard_list = null;
            try
            {
                // A JsonException leaves the list null, which is handled the same way as a null
                // result.
                leaderboard_list = System.Text.Json.JsonSerializer.Deserialize<List<MainComponents.LeaderboadData>>(leaderboard_data);
            }
            catch (System.Text.Json.JsonException)
            {
            }
            if (leaderboard_list == null)
            {
                this.CantLoadLeaderboard = true;
                return;
            }
            this.Title = "";
            // The limit counts the legend row, so at most nine ranked entries are listed before
            // only the player's own row can still be added.
            int num_rows = 10;
            bool player_row = false;

            for (int i=0; i<leaderboard_list.Count; ++i)
            {
                // The row is split on spaces when drawn, so a name's spaces are drawn as '_' and
                // the name stays one column.
                string l_row = String.Format("{0}. {1} {2} {3} {4}", i + 1, leaderboard_list[i].name.Replace(' ', '_'), leaderboard_list[i].scoretime, leaderboard_list[i].maxlevel, leaderboard_list[i].score);

                bool insert_row = false;

                if(this.LeaderboardRows.Count<num_rows)
                {
                    insert_row = true;
                }
                else if (leaderboard_list[i].userid == MainComponents.Settings.UserSettings.UserID)
                {
                    insert_row = true;
                }

                if(insert_row)
                {
                    this.Title = this.Title + l_row + "\n";
                    this.LeaderboardRows.Add(l_row);

                    if (leaderboard_list[i].userid == MainComponents.Settings.UserSettings.UserID)
                    {
                        this.LeaderboardRowColors.Add(new Color(182, 78, 67));
                        player_row = true;
                    }
                    else
                    {
                        this.LeaderboardRowColors.Add(new Color(255, 237, 197));
                    }
                }

                // The loop stops once the table is full and contains the player's row. For
                // example, with the player 25th, ranks 1 to 9 fill the table, ranks 10 to 24 are
                // skipped, rank 25 is added and the loop ends.
                if(this.LeaderboardRows.Count>=num_rows & player_row)
                {
                    break;
                }

            }

            // If the player was not in the reply, a row built from the local leaderboard data is
            // appended with a fixed rank, in the player colour.
            if (!player_row)
            {
                var ld = MainComponents.Settings.UserSettings.GetLeaderboadDataRaw();
                string l_row = String.Format("{0}. {1} {2} {3} {4}", 1000, ld.name.Replace(' ', '_'), ld.scoretime, ld.maxlevel, ld.score);
                this.Title = this.Title + l_row + "\n";
                this.LeaderboardRows.Add(l_row);
                this.LeaderboardRowColors.Add(new Color(182, 78, 67));
            }

            this.Title = " ";
        }

        public override void Draw(GameTime gameTime)
        {
            
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // The band and error icon use their own batch, ended before base.Draw. The table uses
            // another batch after base.Draw, so it is layered above what base.Draw renders.
            spriteBatch.Draw(GraphicManager.Pixel, BkgArea, BkgColor);

            if (CantLoadLeaderboard)
            {
                spriteBatch.Draw(GraphicManager.ConnectionErrorIcon, ConnectionErrorPos, TitleColor);
            }

            spriteBatch.End();

            base.Draw(gameTime);

            if (this.ShowLeaderboard)
            {
                DrawLeaderBoard();
            }

        }

        private void DrawLeaderBoard()
        {
            // Nothing is drawn while the screen's delay is still running.
            if (this.DelayPostion>0)
            {
                return;
            }

            SpriteBatch sb = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontMenu;

            sb.Begin();

            // GUI alpha follows the transition; for example, position 0.25 gives (byte)(255 *
            // 0.75) = 191.
            this.GUIManager.Alpha = (byte)(255.0f * (1.0f-this.TransitionPosition));
            this.GUIManager.Draw(sb);
            Vector2 row_pos = this.leaderbaordPos;

            Vector2 row_gap = new Vector2(0.0f, 10);
            float[] column_gap = new float[] { 150, 600, 200, 100, 10 };
            // Screens narrower than 1280 use the small font and tighter column spacing.
            if(ScreenSize.X<1280)
            {
                font = ScreenManager.FontMenuSmall;
                column_gap = new float[] { 100, 450, 200, 100, 10 };
            }

            Vector2 row_size = new Vector2();
            for (int i = 0; i < LeaderboardRows.Count; ++i)
            {
                float row_width = 0;
                Vector2 fsize = font.MeasureString(LeaderboardRows[i]);

                string[] cols = LeaderboardRows[i].Split(' ');
                Vector2 col_pos = row_pos;
                // The legend row draws icons instead of text. Every row advances each column by
                // the fixed gap for that column.
                if (i == 0)
                {
                    for (int j = 0; j < cols.Length; ++j)
                    {
                        // Skipped on the first pass, while position X is still 0, and for columns
                        // without an icon. Icons are 48x48 and tinted with the legend colour faded
                        // by alpha.
                        if (this.leaderbaordPos.X != 0 & this.TopIcons[j]!= null)
                        {
                            sb.Draw(this.TopIcons[j], new Rectangle((int)col_pos.X, (int)col_pos.Y, 48, 48), null, this.LeaderboardRowColors[i]*this.TransitionAlpha);
                        }

                        row_size = font.MeasureString(cols[j]);
                        col_pos.X += column_gap[j];
                        row_width += column_gap[j];
                    }
                }
                else
                {
                    for (int j = 0; j < cols.Length; ++j)
                    {
                        if (this.leaderbaordPos.X != 0)
                        {
                            sb.DrawString(font, cols[j], col_pos, this.LeaderboardRowColors[i]*this.TransitionAlpha);
                        }
                        row_size = font.MeasureString(cols[j]);
                        col_pos.X += column_gap[j];
                        row_width += column_gap[j];
                    }

                }

                // Row width is the sum of the column gaps plus the width of the last column's
                // text; with the wide gaps, a five-column row is 1060 plus that text.
                row_width += row_size.X;

                if (row_width >= this.ld_size.X)
                {
                    this.ld_size.X = row_width;
                }

                // The next row starts 10 pixels lower, plus 48 for the legend's icons or the row's
                // text height otherwise.
                row_pos += row_gap;
                if (i == 0)
                {
                    row_pos.Y += 48;
                }
                else
                {
                    row_pos.Y += fsize.Y;
                }
            }

            // The height estimate uses the last measured column text height for every row, plus
            // the gaps between rows.
            this.ld_size.Y = LeaderboardRows.Count * row_size.Y + (LeaderboardRows.Count - 1) * row_gap.Y;

            // Centres the table from this pass's measurements. The result takes effect on the next
            // call, which also enables drawing once X is non-zero.
            this.leaderbaordPos.X = (GraphicManager.Width - this.ld_size.X) / 2;
            this.leaderbaordPos.Y = (GraphicManager.Height - this.ld_size.Y) / 2;

            sb.End();
        }
    }
}

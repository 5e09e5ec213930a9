/*
 * Shows an on-screen letter keyboard for typing a leaderboard user name of up to 20 characters. It
 * responds to clicks, to arrow keys, and to a gamepad's D-pad and left stick. Navigation wraps
 * through the 30 keys by index, one step sideways and ten up or down, and always skips index 0,
 * the name label. Pressing enter filters the name against a word list, stores it, and closes the
 * screen so that the parent leaderboard screen requests its data. The exit key, B, Back or the
 * back button instead close both this screen and the parent without that request.
 */
using GameStateManagement;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyGUI;
using MainComponents;
using System;

namespace Screens
{
    public class LeaderboardInputScreen : MenuScreen
    {
        /// <summary>
        /// Key labels in display order, 30 entries. Each becomes a button named by its label, so
        /// ButtonTapped tells '&lt;' (delete) and 'E' (enter, drawn as an image) apart by name and
        /// appends the Text of any other key.
        /// </summary>
        string[] letters = {
            "a","b","c","d","e","f","g","h","i","j","k",
            "l","m","n","o","p","q","r","s","t","u","v","w",
            "x","y","z","-"," ","<","E"
        };

        /// <summary>
        /// The lowercased name is searched for these words, each lowercased too.
        /// </summary>
        string[] badwords = {
            "@$$", "AssMonkey", "Assface", "Biatch", "BlowJob", "CarpetMuncher", "Clit", "Cock", "CockSucker", "Ekrem",
            "Ekto", "Felcher", "Flikker", "Fotze", "Fu", "FudgePacker", "Fukah", "Fuken", "Fukin", "Fukk",
            "Fukkah", "Fukken", "Fukker", "Fukkin", "Goddamned", "Huevon", "Kurac", "Lesbian", "Lezzian", "Lipshits",
            "Lipshitz", "MothaFucker", "MothaFuker", "MothaFukkah", "MothaFukker", "MotherFucker", "MotherFukah", "MotherFuker", "MotherFukkah", "MotherFukker",
            "MuthaFucker", "MuthaFukah", "MuthaFuker", "MuthaFukkah", "MuthaFukker", "Phuc", "Phuck", "Phuk", "Phuker", "Phukker",
            "Poonani", "Shitty", "Shity", "Sht", "Shyt", "Shyte", "Shytty", "Skanky", "Slutty", "ahole",
            "amcik", "andskota", "anus", "arschloch", "arse", "ash0le", "ash0les", "asholes", "ass", "assh0le",
            "assh0lez", "asshole", "assholes", "assholz", "assrammer", "asswipe", "ayir", "azzhole", "b00bs", "b17ch",
            "b1tch", "bassterds", "bastard", "bastards", "bastardz", "basterds", "basterdz", "bch", "bi7ch", "bich",
            "bitch", "bitches", "blowjob", "boffing", "boiolas", "bollock", "boobs", "breasts", "btch", "buceta",
            "bullshit", "butthole", "buttpirate", "buttwipe", "c0ck", "c0cks", "c0k", "cabron", "cawk", "cawks",
            "cazzo", "chink", "chraa", "chuj", "cipa", "clit", "clits", "cnts", "cntz", "cock",
            "cockhead", "cocks", "cocksucker", "crap", "cum", "cunt", "cunts", "cuntz", "d4mn", "damn",
            "daygo", "dego", "dick", "dike", "dild0", "dild0s", "dildo", "dildos", "dilld0", "dilld0s",
            "dirsa", "dominatricks", "dominatrics", "dominatrix", "dupa", "dyke", "dziwka", "ejackulate", "ejakulate", "enculer",
            "enema", "faen", "fag", "fag1t", "faget", "fagg1t", "faggit", "faggot", "fagit", "fags",
            "fagz", "faig", "faigs", "fanculo", "fanny", "fart", "fatass", "fcuk", "feces", "feg",
            "ficken", "fitt", "flipping", "foreskin", "fuchah", "fuck", "fucka", "fucker", "fuckin", "fucking",
            "fucks", "fuk", "fukah", "fuker", "fukka", "fukkah", "fukker", "futkretzn", "fux0r", "g00k",
            "gay", "gaybor", "gayboy", "gaygirl", "gays", "gayz", "gook", "guiena", "h00r", "h0ar",
            "h0r", "h0re", "h4x0r", "hell", "hells", "helvete", "hoar", "hoer", "honkey", "hoor",
            "hoore", "hore", "hui", "injun", "jackoff", "jap", "japs", "jerkoff", "jisim", "jism",
            "jiss", "jizm", "jizz", "kanker", "kawk", "kike", "klootzak", "knob", "knobs", "knobz",
            "knulle", "kraut", "kuk", "kuksuger", "kunt", "kunts", "kuntz", "kurwa", "kusi", "kyrpa",
            "l3i+ch", "l3itch", "lesbian", "lesbo", "mamhoon", "masochist", "masokist", "massterbait", "masstrbait", "masstrbate",
            "masterbaiter", "masterbat", "masterbat3", "masterbate", "masterbates", "masturbat", "masturbate", "merd", "mibun", "mofo",
            "monkleigh", "motha", "motherfucker", "mouliewop", "muie", "mulkku", "muschi", "mutha", "n1gr", "nastt",
            "nasty", "nazi", "nazis", "nepesaurio", "nigga", "niggas", "nigger", "nigur", "niiger", "niigr",
            "nutsack", "orafis", "orgasim", "orgasm", "orgasum", "oriface", "orifice", "orifiss", "orospu", "p0rn",
            "packi", "packie", "packy", "paki", "pakie", "paky", "paska", "pecker", "peeenus", "peeenusss",
            "peenus", "peinus", "pen1s", "penas", "penis", "penisbreath", "penus", "penuus", "perse", "phuck",
            "picka", "pierdol", "pillu", "pimmel", "pimpis", "piss", "pizda", "polac", "polack", "polak",
            "poontsee", "poop", "porn", "pr0n", "pr1c", "pr1ck", "pr1k", "preteen", "pula", "pule",
            "pusse", "pussee", "pussy", "puta", "puto", "puuke", "puuker", "qahbeh", "queef", "queer",
            "queers", "queerz", "qweers", "qweerz", "qweir", "rautenberg", "recktum", "rectum", "retard", "s.o.b.",
            "sadist", "scank", "schaffer", "scheiss", "schlampe", "schlong", "schmuck", "screw", "screwing", "scrotum",
            "semen", "sex", "sexx", "sexxx", "sexy", "sh1t", "sh1ter", "sh1ts", "sh1tter", "sh1tz",
            "sharmuta", "sharmute", "shemale", "shi+", "shipal", "shit", "shits", "shitt", "shitter", "shitz",
            "shiz", "skanck", "skank", "skankee", "skankey", "skanks", "skrib", "slut", "sluts", "slutz",
            "smut", "sonofabitch", "sx", "teets", "teez", "testical", "testicle", "tit", "tits", "titt",
            "turd", "va1jina", "vag1na", "vagiina", "vagina", "vaj1na", "vajina", "vullva", "vulva", "w00se",
            "w0p", "wank", "wh00r", "wh0re", "whoar", "whore", "xrated", "xxx"
        };

        /// <summary>
        /// The exit paths and OnCancel cast this with 'as' and dereference the result, so it must
        /// be a LeaderboardScreen or those calls throw.
        /// </summary>
        private GameScreen ParentScreen;
        private bool ShowInputButton;
        /// <summary>
        /// The name label: the typed text lives in its Text, which starts from the stored user
        /// name.
        /// </summary>
        private Control TextInput;

        /// <summary>
        /// Holds 30, the number of keys. It is the modulus for every navigation step and the index
        /// of the last key.
        /// </summary>
        int KeysNb;
        int ActiveKeyIndexOffset;

        //For gamepad hanlding
        private Vector2 ThumbStickDown = new Vector2(0f, -0.5f);
        /// <summary>
        /// Only the Y of the up and down vectors and the X of the left and right vectors are
        /// compared. A stick pushed at least half way along that axis counts as pressed.
        /// </summary>
        private Vector2 ThumbStickUp = new Vector2(0f, 0.5f);
        private Vector2 ThumbStickLeft = new Vector2(-0.5f, 0f);
        private Vector2 ThumbStickRight = new Vector2(0.5f, 0f);
        /// <summary>
        /// The current D-pad is compared with == against the whole state, so a diagonal with two
        /// directions pressed matches none of these fields.
        /// </summary>
        GamePadDPad DpadDown;
        GamePadDPad DpadUp;
        GamePadDPad DpadLeft;
        GamePadDPad DpadRight;


        public LeaderboardInputScreen(GameScreen parent_screen, bool show_input_button = true)
            : base(" ")
        {
            ParentScreen = parent_screen;
            ShowInputButton = show_input_button;
            // All transition times are zero, so the keyboard appears and leaves at once.
            TransitionOnTimeDelay = TimeSpan.FromSeconds(0);
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);

            // GamePadDPad takes up, down, left and right in that order, so each field has exactly
            // one direction pressed.
            DpadDown = new GamePadDPad(ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
            DpadUp = new GamePadDPad(ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            DpadRight = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            DpadLeft = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released);
        }
        public override void Activate(Boolean instancePreserved)
        {
            base.Activate(instancePreserved);

            TitlePositionOrigin = new Vector2(200.0F, 100);
        }

        protected override void CreateMenu()
        {
            Vector2 gap = new Vector2(Settings.GUIButtonGap, -Settings.GUIButtonGap);
            int border_shift = Settings.GUIButtonGap;

            // Key size is 75 unless the device is an iOS or Android phone, where it is 100.
            int button_dim = 75;
            if (Settings.Platform == "IOS" || Settings.Platform == "ANDROID")
            {
                if (Settings.Device == "Phone")
                {
                    button_dim = 100;
                }
                else
                {
                    button_dim = 75;
                }
            }

            // w, eleven key widths, caps the form's row width through MaxWidth. h, three key
            // heights, is only used to place the form's top at Height / 2 - h / 2.
            int w = button_dim * 11;
            int h = button_dim * 3;

            MainControls = new FormAutoFill("levels_form", GraphicManager.Width / 2, GraphicManager.Height / 2 - h / 2, button_dim, button_dim, true, 0, border_shift);
            (MainControls as FormAutoFill).MaxWidth = w;


            //-----------------------------------------------
            TextInput = new Label("user name",
                Settings.UserSettings.UserName,
                new Vector2(0, 0), w, button_dim);
            TextInput.TextColor = new Color(255, 237, 197);
            // The label is added first, so it sits at index 0 and the letter keys take indices 1
            // to 30.
            MainControls.AddControl(TextInput);
            
            for (int i = 0; i < letters.Length; i++)
            {
                // The enter key has no text and shows the enter image instead.
                if (letters[i] == "E")
                {
                    MainControls.AddControl(new Button(letters[i], "", new Rectangle(), GraphicManager.GUIButtonEnter));
                }
                else
                {
                    MainControls.AddControl(new Button(letters[i], letters[i]));
                }
                MainControls.LastControl.TextColor = new Color(255, 237, 197);
                MainControls.LastControl.InactiveColor = Color.White;
                // ButtonTapped runs before PlaySelectSound because handlers run in the order they
                // were added.
                MainControls.LastControl.onClick += ButtonTapped;
                MainControls.LastControl.onClick += PlaySelectSound; ;
                MainControls.LastControl.onMouseEnter += OnActivation;
            }
                KeysNb = letters.Length;
                ActiveKeyIndexOffset = 1;
            //-----------------------------------------------
            GUIManager.AddControl(MainControls);

            // The back button is shown on iOS and on Android except TV; on phones it moves to x =
            // 100.
            if (Settings.Platform == "IOS" || (Settings.Platform == "ANDROID" && Settings.Device != "TV"))
            {
                int x = border_shift;
                int y = border_shift;
                if (Settings.Device == "Phone")
                {
                    x = 100;
                }

                Button bt = new Button("back", "", new Rectangle(x, y, button_dim, button_dim), GraphicManager.GUIButtonBackTransperent2);
                // ExitButtonTapped closes the parent as well and skips the leaderboard request.
                bt.onClick += ExitButtonTapped;
                bt.onClick += PlaySelectSound; ;
                bt.onMouseEnter += OnActivation;

                GUIManager.AddControl(bt);
            }
            
            // Focus starts on index 30, the last key, 'E'.
            ActiveControlIndex = KeysNb;
            MainControls.Controls[ActiveControlIndex].Focus = true;

            if (IsMouseOn())
            {
                SetMouseOn();
            }
            else
            {
                SetMouseOff();
            }
        }

        public override void KeyboardHadling(InputState input)
        {
            int current_control_index = ActiveControlIndex;

            // Exit and Backspace act on release: the key is up this frame but was down the frame
            // before, so each press acts once.
            if (input.CurrentKeyboardStates.IsKeyUp(ExitKey) && input.PreviousKeyboardStates.IsKeyDown(ExitKey))
            {
                ExitToMianMenu();
            }
            else if (input.CurrentKeyboardStates.IsKeyUp(Keys.Back))
            {
                if (input.PreviousKeyboardStates.IsKeyDown(Keys.Back))
                {
                    if (TextInput.Text.Length > 0)
                    {
                        TextInput.Text = TextInput.Text.Substring(0, TextInput.Text.Length - 1);
                    }
                }
            }

            // Arrow keys act while held. A step is taken only when bf exceeds
            // ButtonsPressElapsedTime, and bf is reset to zero after each step, which paces a held
            // key. Because of the else-if chain, at most one direction moves per frame.
            if (input.CurrentKeyboardStates.IsKeyDown(Keys.Down) && (bf > ButtonsPressElapsedTime))
            {
                bf = 0;
                SetMouseOff();
                // Indices wrap modulo KeysNb. Down from 25 gives 35 % 30 = 5, and Down from 30
                // ('E') gives 40 % 30 = 10.
                UpdateActiveIndex((ActiveControlIndex + 10) % (KeysNb));
            }
            else if (input.CurrentKeyboardStates.IsKeyDown(Keys.Up) && (bf > ButtonsPressElapsedTime))
            {
                bf = 0;
                SetMouseOff();
                // Adding KeysNb keeps the operand non-negative: Up from 5 gives (5 - 10 + 30) % 30
                // = 25.
                UpdateActiveIndex((ActiveControlIndex - 10 + (KeysNb)) % (KeysNb));
            }
            else if (input.CurrentKeyboardStates.IsKeyDown(Keys.Left) && (bf > ButtonsPressElapsedTime))
            {
                bf = 0;
                SetMouseOff();
                // Left from 1 ('a') gives 0, which UpdateActiveIndex turns into 30 ('E'), so the
                // cursor wraps past the label.
                UpdateActiveIndex((ActiveControlIndex - 1 + (KeysNb)) % (KeysNb));
            }
            else if (input.CurrentKeyboardStates.IsKeyDown(Keys.Right) && (bf > ButtonsPressElapsedTime))
            {
                bf = 0;
                SetMouseOff();
                // Right from 30 gives 31 % 30 = 1, the 'a' key.
                UpdateActiveIndex((ActiveControlIndex + 1) % ((KeysNb)));
            }
            // ActiveIndexChanged runs only when a step actually changed the index.
            if (current_control_index != ActiveControlIndex)
            {
                ActiveIndexChanged();
            }
        }

        /// <summary>
        /// ExitButtonPressed is set before OnCancel, so OnCancel does not ask the parent to request
        /// its leaderboard. The parent is told not to show the leaderboard and is exited as well.
        /// </summary>
        protected void ExitButtonTapped(Control sender)
        {
            ExitButtonPressed = true;
            (ParentScreen as LeaderboardScreen).ShowLeaderboard = false;
            ParentScreen.ExitScreen();

            SetMouseOff();
            OnCancel();
        }

        public override void GamePadHadling(InputState input)
        {
            int current_control_index = ActiveControlIndex;
            // Without a controlling player there is no pad to read, so nothing is handled.
            if (!ControllingPlayer.HasValue) return;

            int player = (int)ControllingPlayer.Value;

            // B or Back act on release, the same way the keyboard exit key does.
            if (input.CurrentGamePadStates[player].Buttons.B == ButtonState.Released && input.PreviousGamePadStates[player].Buttons.B == ButtonState.Pressed
                || input.CurrentGamePadStates[player].Buttons.Back == ButtonState.Released && input.PreviousGamePadStates[player].Buttons.Back == ButtonState.Pressed)
            {
                ExitToMianMenu();
            }

            // The navigation below needs controls to move between.
            if (MainControls == null || MainControls.Controls.Count == 0)
            {
                return;
            }

            // These are separate if blocks, so a diagonal stick can pass two direction checks in
            // one frame. The first step resets bf to zero, so with a non-negative
            // ButtonsPressElapsedTime the later checks fail and only one step is taken.
            if (input.CurrentGamePadStates[player].DPad == DpadDown || input.CurrentGamePadStates[player].ThumbSticks.Left.Y <= ThumbStickDown.Y)
            {
                if (bf > ButtonsPressElapsedTime)
                {
                    bf = 0;
                    SetMouseOff();
                    UpdateActiveIndex((ActiveControlIndex + 10) % (KeysNb));
                }
            }

            if (input.CurrentGamePadStates[player].DPad == DpadUp || input.CurrentGamePadStates[player].ThumbSticks.Left.Y >= ThumbStickUp.Y)
            {
                if (bf > ButtonsPressElapsedTime)
                {
                    bf = 0;
                    SetMouseOff();
                    UpdateActiveIndex((ActiveControlIndex - 10 + (KeysNb)) % (KeysNb));
                }
            }

            if (input.CurrentGamePadStates[player].DPad == DpadLeft || input.CurrentGamePadStates[player].ThumbSticks.Left.X <= ThumbStickLeft.X)
            {
                if (bf > ButtonsPressElapsedTime)
                {
                    bf = 0;
                    SetMouseOff();
                    UpdateActiveIndex((ActiveControlIndex - 1 + (KeysNb)) % (KeysNb));
                }
            }

            if (input.CurrentGamePadStates[player].DPad == DpadRight || input.CurrentGamePadStates[player].ThumbSticks.Left.X >= ThumbStickRight.X)
            {
                if (bf > ButtonsPressElapsedTime)
                {
                    bf = 0;
                    SetMouseOff();
                    UpdateActiveIndex((ActiveControlIndex + 1) % ((KeysNb)));
                }
            }
            if (current_control_index != ActiveControlIndex)
            {
                ActiveIndexChanged();
            }
        }

        /// <summary>
        /// Index 0 is the name label and is never made active; a request for 0 becomes KeysNb (30,
        /// 'E'). This mapping is the only way to reach 30, since modulo KeysNb gives 0 to 29.
        /// </summary>
        protected override void UpdateActiveIndex(int new_active_index)
        {
            if (new_active_index == 0)
            {
                new_active_index = KeysNb;
            }
            base.UpdateActiveIndex(new_active_index);
        }

        /// <summary>
        /// Returns true only on the frame a held key is released; it returns false while the key is
        /// held or untouched.
        /// </summary>
        public virtual bool IsKeyWasPressed(InputState input, Keys key)
        {
            if (input.CurrentKeyboardStates.IsKeyUp(key))
            {
                if (input.PreviousKeyboardStates.IsKeyDown(key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the same steps as ExitButtonTapped. It is used by the keyboard exit key, the
        /// gamepad B or Back buttons and the two debug codes.
        /// </summary>
        private void ExitToMianMenu()
        {
            ExitButtonPressed = true;
            (ParentScreen as LeaderboardScreen).ShowLeaderboard = false;
            ParentScreen.ExitScreen();

            SetMouseOff();
            OnCancel();
        }

        protected virtual void ButtonTapped(Control sender)
        {
            // '<' deletes the last character; empty text is left unchanged.
            if (sender.Name == "<")
            {
                if (TextInput.Text.Length > 0)
                {
                    TextInput.Text = TextInput.Text.Substring(0, TextInput.Text.Length - 1);
                }
            }
            else if (sender.Name == "E")
            {
                // 'E' on empty text does nothing. The two debug codes switch
                // Settings.DebugModeIsOn and leave the way the exit key does, so the code is
                // neither stored as the user name nor followed by a leaderboard request.
                if (TextInput.Text.Length > 0)
                {
                    if (TextInput.Text == "debugmodeon")
                    {
                        Settings.DebugModeIsOn = true;
                        ExitToMianMenu();
                    }
                    else if (TextInput.Text == "debugmodeoff")
                    {
                        Settings.DebugModeIsOn = false;
                        ExitToMianMenu();
                    }
                    else
                    {
                        // Any other name is filtered, shown filtered in the label and stored as
                        // the user name. OnCancel then saves the settings and, unless
                        // ExitButtonPressed is set, asks the parent to request the leaderboard.
                        TextInput.Text = CorrectName(TextInput.Text);
                        Settings.UserSettings.UserName = TextInput.Text;
                        SetMouseOff();
                        OnCancel();
                    }
                    
                }
            }
            else
            {
                // Other keys append their Text. Appending is refused once the text reaches 20
                // characters, so these keys build names of at most 20.
                if (TextInput.Text.Length < 20)
                {
                    TextInput.Text += sender.Text;
                }
            }
        }

        /// <summary>
        /// Matching is done on a lowercased copy, but Replace runs on the original case-sensitive
        /// text. An entry is masked only where its lowercase spelling appears exactly as typed.
        /// Each match becomes asterisks of the same length, for example "crap" becomes "****".
        /// </summary>
        private string CorrectName(string name)
        {
            // Text typed with this screen's keys is lowercase, so for it the lowercased copy and
            // the original agree; only a stored user name carried in with capitals can differ.
            string new_name = name;
            name = name.ToLower();
            foreach (string word in badwords)
            {
                if (name.IndexOf(word.ToLower()) > -1)
                {
                    string repl = new string('*', word.Length);
                    // Replace swaps every occurrence of the word, not just the first.
                    new_name = new_name.Replace(word.ToLower(), repl);
                }
            }
            return new_name;
        }

        private void BackButtonTapped(Control sender)
        {
            OnCancel();
        }

        private void sfxButton_Tapped(Control sender)
        {
            Settings.UserSettings.SoundOn = (sender as CheckBox).Checked;
        }

        private void musicButton_Tapped(Control sender)
        {
            Settings.UserSettings.MusicOn = (sender as CheckBox).Checked;
            PlayMusic();
        }

        /// <summary>
        /// Confirming a name reaches here with ExitButtonPressed unset, so the parent is flagged to
        /// request the leaderboard. Both exit paths set the flag first and skip that request.
        /// </summary>
        protected override void OnCancel()
        {
            if (!ExitButtonPressed)
            {
                (ParentScreen as LeaderboardScreen).RequestLeaderbaord = true;
            }

            // The settings are saved on every way out, whether by confirm or by exit.
            Settings.UserSettings.Save();
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}

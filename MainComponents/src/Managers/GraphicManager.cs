/*
 * Loads every graphics asset of the game once, from one ContentManager, into static properties,
 * and wraps the device state changes that the screens make while drawing. LoadContent must run
 * before anything else here, because it sets Device, SpriteBatch, Width and Height, and every
 * helper, CreateRenderTarget included, reads them. The render targets are created inside
 * LoadContent at the back-buffer size of that moment; only LoadContent sets Width and Height.
 * StoreStateBeforeSprites and RestoreStateAfterSprites share the four stored-state fields, so a
 * restore has to follow a store.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Managers
{
    /// <summary>
    /// Holds the graphics device, sprite batch, fonts, textures, models and render targets of the
    /// game, and the device state helpers the screens draw with. Only static members: the class is
    /// not static so that MainComponents.Managers.GraphicManager can reach the same members.
    /// </summary>
    public class GraphicManager
    {
        /// <summary>
        /// The only random source here, used by GetRandomTexure; it is shared by every caller, so
        /// all picks come from one sequence.
        /// </summary>
        private static readonly Random Rand = new Random();
        /// <summary>
        /// These four fields are written by StoreStateBeforeSprites and read by
        /// RestoreStateAfterSprites; until the first store they hold null.
        /// </summary>
        private static BlendState StoredBlendState;
        private static DepthStencilState StoredDepthStencilState;
        private static RasterizerState StoredRasterizerState;
        private static SamplerState StoredSamplerState;

        #region Device

        public static GraphicsDevice Device { get; private set; }
        public static SpriteBatch SpriteBatch { get; private set; }
        /// <summary>
        /// Width and Height are read from the back buffer in LoadContent and sized all four render
        /// targets there; nothing else in this class changes them.
        /// </summary>
        public static int Width { get; private set; }
        public static int Height { get; private set; }
        /// <summary>
        /// Width divided by Height as floats, for example 1280 / 720 = 1.777…; integer division
        /// would give 1.
        /// </summary>
        public static float AspectRatio { get; private set; }

        #endregion

        #region Fonts

        public static SpriteFont FontMenu { get; private set; }
        public static SpriteFont FontMenuSmall { get; private set; }
        public static SpriteFont FontMenuTitle { get; private set; }
        public static SpriteFont FontButtonLevelInfo { get; private set; }
        public static SpriteFont FontGameObjects { get; private set; }
        public static SpriteFont FontDebugSmall { get; private set; }

        #endregion

        #region GUI textures

        public static Texture2D Pixel { get; private set; }
        public static Texture2D Logo01 { get; private set; }
        public static Texture2D ScoreIcon { get; private set; }
        public static Texture2D DeathIcon { get; private set; }
        public static Texture2D LevelIcon { get; private set; }
        public static Texture2D TimerIcon { get; private set; }
        public static Texture2D SkullIcon { get; private set; }
        public static Texture2D ConnectionErrorIcon { get; private set; }
        public static Texture2D GamepadIcon { get; private set; }
        public static Texture2D Arrow { get; private set; }
        public static Texture2D GUIButtonPlay { get; private set; }
        public static Texture2D GUIButtonLeaderboard { get; private set; }
        public static Texture2D GUIButtonSettings { get; private set; }
        public static Texture2D GUIButtonInfo { get; private set; }
        public static Texture2D GUIButtonExit { get; private set; }
        public static Texture2D GUIButtonBack { get; private set; }
        public static Texture2D GUIButtonBackTransperent2 { get; private set; }
        public static Texture2D GUIButtonReset { get; private set; }
        public static Texture2D GUIButtonPause { get; private set; }
        public static Texture2D GUIButtonGray { get; private set; }
        public static Texture2D GUIButtonLocked { get; private set; }
        public static Texture2D GUIButtonEnter { get; private set; }
        public static Texture2D GUIButtonTransperent { get; private set; }
        public static Texture2D GUIButtonGamepadRotation { get; private set; }
        public static Texture2D GUIButtonDpadThumb { get; private set; }
        public static Texture2D GUIRadioButtonSound { get; private set; }
        public static Texture2D GUIRadioButtonMusic { get; private set; }
        public static Texture2D GUIRadioButtonFullscreen { get; private set; }
        public static Texture2D JoystickBkg { get; private set; }
        public static Texture2D JoystickHandle { get; private set; }
        public static Texture2D DpadBackground { get; private set; }
        /// <summary>One highlighted key per d-pad direction, indices 0 to 7.</summary>
        public static Texture2D[] DpadKeys { get; private set; }

        #endregion

        #region Backgrounds and stories

        /// <summary>Indexed by the Settings.BackgroundsInd* values, 0 to 11.</summary>
        public static Texture2D[] Backgrounds { get; private set; }
        public static Texture2D Bkg2 { get; private set; }
        public static Texture2D[] StoryIntro { get; private set; }
        public static Texture2D[] StoryFinal { get; private set; }

        #endregion

        #region Game object textures

        public static Texture2D ActiveHole { get; private set; }
        public static Texture2D ActiveTower { get; private set; }
        public static Texture2D CannonTexture { get; private set; }
        public static Texture2D DefenceZone { get; private set; }
        public static Texture2D KillerTexture { get; private set; }
        public static Texture2D LaserH { get; private set; }
        public static Texture2D MillTexture { get; private set; }
        public static Texture2D MillBloomTexture { get; private set; }
        public static Texture2D ProjectileTrace { get; private set; }
        public static Texture2D SphereTexture { get; private set; }
        /// <summary>At least five: GroundManager picks a tile unlike its four neighbours.</summary>
        public static Texture2D[] GroundTexture { get; private set; }
        public static Texture2D[] SpawnTexture { get; private set; }
        public static Texture2D[] BulletTexture { get; private set; }
        public static Texture2D[] CheckpointTexture { get; private set; }
        public static Texture2D[] IceTexture { get; private set; }
        public static Texture2D[] SendTexture { get; private set; }
        public static Texture2D[] WallTexture { get; private set; }
        /// <summary>Texture sets of the moving platforms; ObstacleMover uses set 1.</summary>
        public static Texture2D[][] PlatformTexture { get; private set; }
        /// <summary>Per team (Team - 1, teams 1 to 4) the four faces of a hero.</summary>
        public static Texture2D[][] HeroTexture { get; private set; }
        /// <summary>Per tower level (Level - 1, levels 1 to TowerBase.LevelMax).</summary>
        public static Texture2D[] TowerLevel { get; private set; }
        public static Texture2D[] TowerMagicLevel { get; private set; }
        public static Texture2D[] TowerFastLevel { get; private set; }
        public static Texture2D[] TowerDefenceLevel { get; private set; }

        #endregion

        #region Models

        public static Model SimpleCube { get; private set; }
        public static Model GroundCube { get; private set; }
        public static Model Icosphere { get; private set; }
        public static Model MillShere { get; private set; }
        public static Model Cylinder { get; private set; }
        public static Model Cloud { get; private set; }

        #endregion

        #region Render targets

        public static RenderTarget2D SceneRenderTarget { get; private set; }
        public static RenderTarget2D SceneRenderTarget2 { get; private set; }
        public static RenderTarget2D BloomRenderTarget { get; private set; }
        public static RenderTarget2D ShadowDepthRenderTarget { get; private set; }

        #endregion

        #region Loading

        /// <summary>
        /// Takes the device from the content manager's services, loads every asset and creates the
        /// render targets at the back-buffer size.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            // GetService returns object, hence the cast. The provider must hold an
            // IGraphicsDeviceService (the GraphicsDeviceManager registers itself as one); without
            // it GetService returns null and reading GraphicsDevice throws.
            Device = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            SpriteBatch = new SpriteBatch(Device);
            Width = Device.PresentationParameters.BackBufferWidth;
            Height = Device.PresentationParameters.BackBufferHeight;
            // The float cast comes first so the division keeps its fraction.
            AspectRatio = (float)Width / Height;

            FontMenu = content.Load<SpriteFont>("Font/FontMenu");
            FontMenuSmall = content.Load<SpriteFont>("Font/FontMenuSmall");
            FontMenuTitle = content.Load<SpriteFont>("Font/FontMenuTitle");
            FontButtonLevelInfo = content.Load<SpriteFont>("Font/FontButtonLevelInfo");
            FontGameObjects = content.Load<SpriteFont>("Font/FontGameObjects");
            FontDebugSmall = content.Load<SpriteFont>("Font/FontDebugSmall");

            // A 1x1 white texture that callers stretch to any rectangle and tint with the draw
            // colour; Button draws its plain box with it.
            Pixel = new Texture2D(Device, 1, 1);
            Pixel.SetData(new[] { Color.White });

            // Shortens the GUI loads below: gui("Arrow") loads "Texture/GUI/Arrow".
            Func<string, Texture2D> gui = name => content.Load<Texture2D>("Texture/GUI/" + name);
            Logo01 = gui("Logo01");
            ScoreIcon = gui("ScoreIcon");
            DeathIcon = gui("DeathIcon");
            LevelIcon = gui("LevelIcon");
            TimerIcon = gui("TimerIcon");
            SkullIcon = gui("SkullIcon");
            ConnectionErrorIcon = gui("ConnectionErrorIcon");
            GamepadIcon = gui("GamepadIcon");
            Arrow = gui("Arrow");
            GUIButtonPlay = gui("ButtonPlay");
            GUIButtonLeaderboard = gui("ButtonLeaderboard");
            GUIButtonSettings = gui("ButtonSettings");
            GUIButtonInfo = gui("ButtonInfo");
            GUIButtonExit = gui("ButtonExit");
            GUIButtonBack = gui("ButtonBack");
            GUIButtonBackTransperent2 = gui("ButtonBackTransperent2");
            GUIButtonReset = gui("ButtonReset");
            GUIButtonPause = gui("ButtonPause");
            GUIButtonGray = gui("ButtonGray");
            GUIButtonLocked = gui("ButtonLocked");
            GUIButtonEnter = gui("ButtonEnter");
            GUIButtonTransperent = gui("ButtonTransperent");
            GUIButtonGamepadRotation = gui("ButtonGamepadRotation");
            GUIButtonDpadThumb = gui("ButtonDpadThumb");
            GUIRadioButtonSound = gui("RadioButtonSound");
            GUIRadioButtonMusic = gui("RadioButtonMusic");
            GUIRadioButtonFullscreen = gui("RadioButtonFullscreen");
            JoystickBkg = gui("JoystickBkg");
            JoystickHandle = gui("JoystickHandle");
            DpadBackground = gui("DpadBackground");
            // Loads DpadKey0 to DpadKey7; LoadArray appends the index to the name.
            DpadKeys = LoadArray(content, "Texture/GUI/DpadKey", 8);

            // Background0 to Background11, so the array index is the number in the asset name.
            Backgrounds = LoadArray(content, "Texture/Background/Background", 12);
            Bkg2 = content.Load<Texture2D>("Texture/Background/Bkg2");
            StoryIntro = LoadArray(content, "Texture/Story/Intro", 3);
            StoryFinal = LoadArray(content, "Texture/Story/Final", 3);

            // Same shortcut for the game-object folder "Texture/Game/".
            Func<string, Texture2D> game = name => content.Load<Texture2D>("Texture/Game/" + name);
            ActiveHole = game("ActiveHole");
            ActiveTower = game("ActiveTower");
            CannonTexture = game("Cannon");
            DefenceZone = game("DefenceZone");
            KillerTexture = game("Killer");
            LaserH = game("LaserH");
            MillTexture = game("Mill");
            MillBloomTexture = game("MillBloom");
            ProjectileTrace = game("ProjectileTrace");
            SphereTexture = game("Sphere");
            GroundTexture = LoadArray(content, "Texture/Game/Ground", 5);
            // These six arrays hold one texture each (Spawn0, Bullet0 and so on), so
            // GetRandomTexure on them always returns element 0.
            SpawnTexture = LoadArray(content, "Texture/Game/Spawn", 1);
            BulletTexture = LoadArray(content, "Texture/Game/Bullet", 1);
            CheckpointTexture = LoadArray(content, "Texture/Game/Checkpoint", 1);
            IceTexture = LoadArray(content, "Texture/Game/Ice", 1);
            SendTexture = LoadArray(content, "Texture/Game/Send", 1);
            WallTexture = LoadArray(content, "Texture/Game/Wall", 1);
            // Two sets of one texture each: for i = 1 the name is "Texture/Game/Platform1_" + "0",
            // so PlatformTexture[1][0] is Platform1_0.
            PlatformTexture = Enumerable.Range(0, 2).Select(i => LoadArray(content, "Texture/Game/Platform" + i + "_", 1)).ToArray();
            // Hero0_0 to Hero3_3: the outer index is Team - 1, the inner one picks one of the four
            // faces.
            HeroTexture = Enumerable.Range(0, 4).Select(i => LoadArray(content, "Texture/Game/Hero" + i + "_", 4)).ToArray();
            // Tower0 to Tower3, so level 1 is Tower0; the magic, fast and defence towers follow
            // the same pattern.
            TowerLevel = LoadArray(content, "Texture/Game/Tower", 4);
            TowerMagicLevel = LoadArray(content, "Texture/Game/TowerMagic", 4);
            TowerFastLevel = LoadArray(content, "Texture/Game/TowerFast", 4);
            TowerDefenceLevel = LoadArray(content, "Texture/Game/TowerDefence", 4);

            SimpleCube = content.Load<Model>("Model/SimpleCube");
            GroundCube = content.Load<Model>("Model/GroundCube");
            Icosphere = content.Load<Model>("Model/Icosphere");
            MillShere = content.Load<Model>("Model/MillShere");
            Cylinder = content.Load<Model>("Model/Cylinder");
            Cloud = content.Load<Model>("Model/Cloud");

            // These come last: CreateRenderTarget reads Device, Width and Height, which are set at
            // the top of this method.
            SceneRenderTarget = CreateRenderTarget();
            SceneRenderTarget2 = CreateRenderTarget();
            BloomRenderTarget = CreateRenderTarget();
            ShadowDepthRenderTarget = CreateRenderTarget();
        }

        /// <summary>
        /// Loads name + 0 up to name + (count - 1) in that order; a count of 0 gives an empty
        /// array, and a missing asset makes content.Load throw.
        /// </summary>
        private static Texture2D[] LoadArray(ContentManager content, string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => content.Load<Texture2D>(name + i)).ToArray();
        }

        /// <summary>
        /// No mipmaps, 32-bit colour, a 24-bit depth buffer and no multisampling. PreserveContents
        /// keeps a target's pixels when another target is bound and this one is bound again later,
        /// instead of letting them be discarded.
        /// </summary>
        private static RenderTarget2D CreateRenderTarget()
        {
            return new RenderTarget2D(Device, Width, Height, false, SurfaceFormat.Color, DepthFormat.Depth24,
                0, RenderTargetUsage.PreserveContents);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Rand.Next(n) returns 0 to n - 1, so every element can be picked; an empty array makes
        /// Next(0) return 0 and the index throw IndexOutOfRangeException.
        /// </summary>
        public static Texture2D GetRandomTexure(Texture2D[] textures)
        {
            return textures[Rand.Next(textures.Length)];
        }

        /// <summary>
        /// Writes the target, scaled to width x height, as the PNG file path + ".png".
        /// </summary>
        public static void SaveRTToFile(string path, RenderTarget2D target, int width, int height)
        {
            // The scaled copy exists only for the save; the using block disposes it afterwards.
            using (RenderTarget2D scaled = new RenderTarget2D(Device, width, height))
            {
                // The copy is drawn by SpriteBatch, which stretches the whole target into width x
                // height; Begin also resets the blend, depth, rasterizer and sampler states.
                Device.SetRenderTarget(scaled);
                SpriteBatch.Begin();
                SpriteBatch.Draw(target, new Rectangle(0, 0, width, height), Color.White);
                SpriteBatch.End();
                // After the save the back buffer is bound, not whatever target was bound before
                // the call, so a caller in the middle of a pass has to bind its target again.
                Device.SetRenderTarget(null);

                string file = path + ".png";
                // Builds any missing folders of the file's path: for the path "shots/level1" the
                // file is "shots/level1.png" and the folder "shots" is created; an existing folder
                // is left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                // File.Create overwrites a file of the same name.
                using (FileStream stream = File.Create(file))
                    scaled.SaveAsPng(stream, width, height);
            }
        }

        #endregion

        #region Device state

        public static void Clear(Color color)
        {
            Device.Clear(color);
        }

        public static void SetBlendStateAdditive()
        {
            Device.BlendState = BlendState.Additive;
        }

        public static void SetBlendStateAlphaBlend()
        {
            Device.BlendState = BlendState.AlphaBlend;
        }

        public static void SetDepthStencilStateDefault()
        {
            Device.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Binding null sends drawing to the back buffer, that is, the screen.
        /// </summary>
        public static void SetScreenRenderTarget()
        {
            Device.SetRenderTarget(null);
        }

        public static void SetSceneRenderTarget2()
        {
            Device.SetRenderTarget(SceneRenderTarget2);
        }

        public static void SetShadowDepthRenderTarget()
        {
            Device.SetRenderTarget(ShadowDepthRenderTarget);
        }

        /// <summary>
        /// Binds the bloom target alone and clears it, for the separate bloom pass of mobile platforms.
        /// </summary>
        public static void SetBloomRenderTarget()
        {
            Device.SetRenderTarget(BloomRenderTarget);
            Device.Clear(Color.Black);
        }

        /// <summary>
        /// Binds the scene target and, where the bloom is not drawn in a pass of its own (not on
        /// mobile platforms), the bloom target as the second output, and clears them.
        /// </summary>
        public static void SetSceneBloomRenderTarget()
        {
            string platform = MainComponents.Settings.Platform;
            // The platform string is compared exactly; any other value, desktop platforms
            // included, takes the two-target branch.
            if (platform == "ANDROID" || platform == "IOS" || platform == "TVOS")
                Device.SetRenderTarget(SceneRenderTarget);
            else
                Device.SetRenderTargets(SceneRenderTarget, BloomRenderTarget);
            // Device.Clear clears every bound target, so both the scene and, where bound, the
            // bloom target start black; without it, PreserveContents would keep the previous
            // frame.
            Device.Clear(Color.Black);
        }

        /// <summary>
        /// Keeps the 3D states that SpriteBatch.Begin changes.
        /// </summary>
        public static void StoreStateBeforeSprites()
        {
            StoredBlendState = Device.BlendState;
            StoredDepthStencilState = Device.DepthStencilState;
            StoredRasterizerState = Device.RasterizerState;
            // Only sampler slot 0 is kept, the slot SpriteBatch draws its textures with; other
            // slots are not stored.
            StoredSamplerState = Device.SamplerStates[0];
        }

        /// <summary>
        /// Must follow StoreStateBeforeSprites, after SpriteBatch.End, so the following 3D drawing
        /// gets its own states back; called before any store, it would assign the null fields.
        /// </summary>
        public static void RestoreStateAfterSprites()
        {
            Device.BlendState = StoredBlendState;
            Device.DepthStencilState = StoredDepthStencilState;
            Device.RasterizerState = StoredRasterizerState;
            Device.SamplerStates[0] = StoredSamplerState;
        }

        #endregion
    }
}

namespace MainComponents.Managers
{
    /// <summary>The same GraphicManager as seen from inside namespace MainComponents.</summary>
    public class GraphicManager : global::Managers.GraphicManager { }
}

/*
 * Animates a 3D game backdrop made of four parts: a background billboard fitted to the camera that
 * cross-fades between textures, a flash overlay billboard that shares its transform, a field of
 * drifting translucent particles, and an optional spinning loading object. The constructor only
 * stores the camera and picks the particle count. Activate must run before Update or Draw, because
 * it builds every object and the per-particle lists that Update reads by the same index. SetNewBkg
 * and the StartFlash methods only set state, and the next Update acts on it. Update advances
 * particles, background blending and flash fade at most once per game-time tick, and Draw renders
 * everything in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace GameBackground;

public class BackgroundAnimation
{
    /// <summary>
    /// Particles, one per index; after Activate, entry i matches entry i of Alpha, Speed,
    /// AlphaSpeed, Direction and AlphaUpdateDirection.
    /// </summary>
    public List<MainComponents.Graphic3D.BaseObject3D> Objects3D = null;
    /// <summary>
    /// Background billboard whose Texture is the current background and Texture2 the one being
    /// blended in.
    /// </summary>
    public MainComponents.Graphic3D.BaseObject3D Bkg = null;
    public MainComponents.Graphic3D.BaseObject3D Bkg2 = null;
    /// <summary>
    /// Overlay billboard created with alpha 0, so it shows nothing until StartFlash; CalcBkgPose
    /// gives it the same World matrix as Bkg.
    /// </summary>
    public MainComponents.Graphic3D.BaseObject3D Flash = null;
    public MainComponents.Camera MyCamera;
    public MainComponents.Camera MyCameraMax = null;
    /// <summary>
    /// Grid size copied from the camera at construction; Update compares these with the camera's
    /// current values to decide whether to recompute the screen corners and background pose.
    /// </summary>
    private readonly float Rows;
    private readonly float Cols;
    private bool IsInitialized = false;

    /// <summary>
    /// Per-particle value that pulsing mode feeds to a sine, so it acts as a phase rather than a
    /// direct alpha; it starts between 0.1 and 0.25.
    /// </summary>
    private List<float> Alpha = null;
    private List<float> AlphaSpeed = null;
    /// <summary>
    /// Per-particle fade mode: 0 means sine pulsing, -1 means fading out after StartFlashDeath, and
    /// +1 means fading back in.
    /// </summary>
    private List<float> AlphaUpdateDirection = null;
    /// <summary>
    /// Distance per update that each particle moves along its Direction, before SpeedMultiplier is
    /// applied.
    /// </summary>
    private List<float> Speed = null;
    private List<Microsoft.Xna.Framework.Vector3> Direction = null;

    public bool ShowLoadingObj = false;
    public Microsoft.Xna.Framework.Color LoadingColor = new(255, 0, 0);
    public float LoadingAlpha = 1f;
    private MainComponents.Graphic3D.BaseObject3D LoadingObj = null;

    /// <summary>
    /// 80 particles by default and 30 on Android or iOS; the count also shifts the Y of the spawn
    /// plane and of each particle.
    /// </summary>
    private readonly int ParticlesNb = 80;

    private int FlashType = 0;
    /// <summary>
    /// Set to 1 while the Flash alpha is fading toward 0.
    /// </summary>
    private int FlashBkg = 0;
    /// <summary>
    /// Index into GraphicManager.Backgrounds of the background currently shown as Texture; BkgInd2
    /// holds the cross-fade target.
    /// </summary>
    private int BkgInd1 = 1;
    private int BkgInd2 = 1;
    /// <summary>
    /// Pending background request from SetNewBkg, where -1 means no request.
    /// </summary>
    private int BkgIndTemp = -1;
    /// <summary>
    /// Milliseconds elapsed in the current cross-fade; it runs from 0 up to BkgChangeTimeLimit.
    /// </summary>
    private float BkgChangeTime = 0;
    /// <summary>
    /// 1 while a cross-fade is running and 0 when idle.
    /// </summary>
    private int BkgChangeDir = 0;
    private float BkgChangeTimeLimit = 3000;
    /// <summary>
    /// Height divided by width of the Bkg2 texture, which CalcBkgPose uses to fit the background.
    /// </summary>
    private float TextureRatio;
    private System.Random Rnd;
    private Microsoft.Xna.Framework.BoundingFrustum Frustum;
    /// <summary>
    /// Corners of the horizontal quad, computed in CalcScreenLimist, where particles are placed and
    /// respawned.
    /// </summary>
    private Microsoft.Xna.Framework.Vector3 ScreenLT;
    private Microsoft.Xna.Framework.Vector3 ScreenRT;
    private Microsoft.Xna.Framework.Vector3 ScreenRB;
    private Microsoft.Xna.Framework.Vector3 ScreenLB;
    private double counter;
    /// <summary>
    /// Total game-time ticks at the last processed Update, which keeps each tick from being handled
    /// twice.
    /// </summary>
    private long ElapsedTicksTotal;

    /// <summary>
    /// Public boost on particle speed that Update decays back toward 1.
    /// </summary>
    public float SpeedMultiplier = 1f;
    /// <summary>
    /// Multiplier on the fade step in death mode; StartFlashDeath sets it to 4 and
    /// RestoreFlashDeath sets it to 8.
    /// </summary>
    private float AlphaStepSpeedDeath = 4f;

    /// <summary>
    /// Running rotation of the loading object, lowered by 0.05 each Update while it is shown.
    /// </summary>
    private float angle = 0;

    /// <summary>
    /// Copies the camera's Rows and Cols for later change detection; no scene objects exist until
    /// Activate runs.
    /// </summary>
    public BackgroundAnimation(MainComponents.Camera camera)
    {
        this.MyCamera = camera;
        this.Rows = this.MyCamera.Rows;
        this.Cols = this.MyCamera.Cols;
        if (MainComponents.Settings.Platform == "ANDROID")
        {
            this.ParticlesNb = 30;
        }
        else if (MainComponents.Settings.Platform == "IOS")
        {
            this.ParticlesNb = 30;
        }

    }

    /// <summary>
    /// Only queues the request. A second call before Update picks it up overwrites the first, and
    /// Update waits until any running cross-fade has finished.
    /// </summary>
    public void SetNewBkg(int bkg_id)
    {
        this.BkgIndTemp = bkg_id;
    }

    /// <summary>
    /// utilizará size.x para la comparación, porque el fondo es "cuadrado"
    /// </summary>
    private int CompareDistToCam(MainComponents.Graphic3D.BaseObject3D x,
        MainComponents.Graphic3D.BaseObject3D y)
    {
        // Orders by Size.X in descending order, so larger particles come first and null entries
        // sort before everything else.
        if (x == null)
        {
            if (y == null) return 0; else return -1;
        }
        else
        {
            if (y == null) return 1; else
            {
                if (x.Size.X > y.Size.X) return -1;
                else if (x.Size.X < y.Size.X) return 1;
                else return 0;
            }
        }
    }

    /// <summary>
    /// Returns the point where the ray meets the plane, or the zero vector when the ray misses or
    /// the hit distance is not positive.
    /// </summary>
    private Microsoft.Xna.Framework.Vector3 CalcRayPlaneIntersect(Microsoft.Xna.Framework.Vector3 ray_orig, Microsoft.Xna.Framework.Vector3 ray_dir,
        Microsoft.Xna.Framework.Plane plane)
    {
        Microsoft.Xna.Framework.Ray ray = new(ray_orig, ray_dir);
        float? dist = ray.Intersects(plane);
        Microsoft.Xna.Framework.Vector3 point = new(0, 0, 0);
        if (dist.HasValue && dist > 0f)
        {
            point = ray_orig + ray_dir * (float)dist;
        }
        return point;
    }

    /// <summary>
    /// Builds four corners on the horizontal plane at Y = -WorldScale - ParticlesNb. All ray
    /// directions have Y 0, so every point stays on that plane. Diagonal rays from the origin reach
    /// the left and right frustum planes, and rays from those hits reach the top and bottom planes.
    /// </summary>
    private void CalcScreenLimist()
    {
        Microsoft.Xna.Framework.Vector3 orig = new(0, -MainComponents.Settings.WorldScale * 1 - this.ParticlesNb, 0);
        Microsoft.Xna.Framework.Vector3 LeftTop = CalcRayPlaneIntersect(orig, new Microsoft.Xna.Framework.Vector3(-1, 0, 1), this.Frustum.Left);
        Microsoft.Xna.Framework.Vector3 RightTop = CalcRayPlaneIntersect(orig, new Microsoft.Xna.Framework.Vector3(1, 0, -1), this.Frustum.Right);

        Microsoft.Xna.Framework.Vector3 LeftTop2 = CalcRayPlaneIntersect(LeftTop, new Microsoft.Xna.Framework.Vector3(-1, 0, -1), this.Frustum.Top);
        Microsoft.Xna.Framework.Vector3 LeftBottom = CalcRayPlaneIntersect(LeftTop, new Microsoft.Xna.Framework.Vector3(1, 0, 1), this.Frustum.Bottom);

        Microsoft.Xna.Framework.Vector3 RightTop2 = CalcRayPlaneIntersect(RightTop, new Microsoft.Xna.Framework.Vector3(-1, 0, -1), this.Frustum.Top);
        Microsoft.Xna.Framework.Vector3 RightBottom = CalcRayPlaneIntersect(RightTop, new Microsoft.Xna.Framework.Vector3(1, 0, 1), this.Frustum.Bottom);


        this.ScreenLT = LeftTop2;
        this.ScreenRT = RightTop2;
        this.ScreenRB = RightBottom;
        this.ScreenLB = LeftBottom;
    }

    /// <summary>
    /// Crea los objetos de la escena, fondo y planos de las estrellas
    /// </summary>
    public void Activate()
    {
        // Repeated calls do nothing, so objects and lists are built only once.
        if (this.IsInitialized == true)
        {
            return;
        }
        this.Objects3D = new List<MainComponents.Graphic3D.BaseObject3D>();

        this.Alpha = new List<float>();
        this.AlphaSpeed = new List<float>();
        this.AlphaUpdateDirection = new List<float>();
        this.Speed = new List<float>();
        this.Direction = new List<Microsoft.Xna.Framework.Vector3>();

        // Seeds the generator from a new GUID's hash, so each activation places particles
        // differently.
        this.Rnd = new System.Random(System.Guid.NewGuid().GetHashCode());



        // Reads the Bkg2 texture size here because CalcBkgPose, called below, needs the ratio.
        this.TextureRatio = (float)Managers.GraphicManager.Bkg2.Height / Managers.GraphicManager.Bkg2.Width;
        Microsoft.Xna.Framework.Color Color = new(75, 174, 177);

        Color = new Microsoft.Xna.Framework.Color(255, 255, 255);
        // Both textures start at BkgInd1 = BkgInd2 = 1, so the initial blend shows a single image.
        this.Bkg = new MainComponents.Graphic3D.Billboard(new Microsoft.Xna.Framework.Vector3(0, 0, 0) * (float)MainComponents.Settings.WorldScale,
            Color, new Microsoft.Xna.Framework.Vector3(1, 1, 1) * (float)MainComponents.Settings.WorldScale,
            Managers.GraphicManager.Backgrounds[this.BkgInd1]);
        this.Bkg.Texture2 = Managers.GraphicManager.Backgrounds[this.BkgInd2];
        this.Bkg.AmbientColor = Microsoft.Xna.Framework.Color.White; this.Bkg.DirectionalLight = false;
        this.Bkg.Bloom = false;

        // The Flash copy starts fully transparent; StartFlash later raises its alpha to 255.
        Color.A = (byte)0;
        this.Flash = new MainComponents.Graphic3D.Billboard(new Microsoft.Xna.Framework.Vector3(0, 0, 0) * (float)MainComponents.Settings.WorldScale, Color,
            new Microsoft.Xna.Framework.Vector3(1, 1, 1) * (float)MainComponents.Settings.WorldScale, Managers.GraphicManager.Bkg2);
        this.Flash.AmbientColor = Microsoft.Xna.Framework.Color.White; this.Flash.DirectionalLight = true;
        ((MainComponents.Graphic3D.Billboard)this.Flash).AlphaTexture = true;


        // The frustum is read once here; the screen corners and visibility tests in Update use
        // this stored value.
        this.Frustum = this.MyCamera.GetFrustum;
        this.CalcScreenLimist();
        this.CalcBkgPose();

        // Per-update rates are scaled by 30 / Fps, so motion per second stays the same at any
        // frame rate; at 60 fps the factor is 0.5, which halves each step.
        float elapse_adj = 30f / MainComponents.Settings.Fps;
        for (int i = 0; i < this.ParticlesNb; i++)
        {
            float px = Rnd.NextFloat(0, 1);
            float pz = Rnd.NextFloat(0, 1);

            float a = Rnd.NextFloat(0.1f, 0.25f);
            float size = (Rnd.NextFloat(0.25f, 1.25f) + 0) * MainComponents.Settings.WorldScale;
            // Speed grows with size to give parallax; a size factor of 1.0 at 30 fps gives 1.0 *
            // 25 * 0.8 = 20 units per update.
            float speed = size / MainComponents.Settings.WorldScale * 25f * .8f * elapse_adj;
            float alpha_speed = Rnd.NextFloat(0.005f, 0.01f) * elapse_adj;

            this.Alpha.Add(a);
            this.Speed.Add(speed);
            this.AlphaSpeed.Add(alpha_speed);

            this.Direction.Add(new Microsoft.Xna.Framework.Vector3(0, 0, 1));
            this.AlphaUpdateDirection.Add(0);


            Microsoft.Xna.Framework.Color Color2 = new(255, 255, 255, (int)(a * 255));
            // Bilinear interpolation inside the corner quad: px moves from left to right along the
            // top and bottom edges, and pz blends between those two points.
            Microsoft.Xna.Framework.Vector3 Pointx1 = (1 - px) * this.ScreenLT + (px) * this.ScreenRT;
            Microsoft.Xna.Framework.Vector3 Pointx2 = (1 - px) * this.ScreenLB + (px) * this.ScreenRB;
            Microsoft.Xna.Framework.Vector3 Pointxz = (1 - pz) * Pointx1 + (pz) * Pointx2;
            // The two offsets add up to (-0.5, 0, -1.3) * size, which shifts the particle away
            // from the spawn point by an amount that grows with its size.
            Pointxz += new Microsoft.Xna.Framework.Vector3(-1, 0, -1) * size * 0.9f;
            Pointxz += new Microsoft.Xna.Framework.Vector3(1, 0, -1) * size * 0.4f;

            // Even indices become flat planes and odd indices become cubes, and each sits on its
            // own Y level, one unit lower for each index.
            if (i % 2 == 0)
            {
                Pointxz.Y = -MainComponents.Settings.WorldScale * 1.5f - this.ParticlesNb - i;
                this.Objects3D.Add(new MainComponents.Graphic3D.PlaneFree(Pointxz, Color2,
                    new Microsoft.Xna.Framework.Vector3(1, 1, 1) * size * 1f, Managers.GraphicManager.Pixel, false));
                this.Objects3D.Last().IsVisible = true;
            }
            else
            {
                Pointxz.Y = -MainComponents.Settings.WorldScale * 2f - this.ParticlesNb - i;
                this.Objects3D.Add(new MainComponents.Graphic3D.CubeBackground(Pointxz, Color2,
                    new Microsoft.Xna.Framework.Vector3(1, 1, 1) * size * 1f, false));
                this.Objects3D.Last().Texture = Managers.GraphicManager.Pixel;
                this.Objects3D.Last().IsVisible = true;
            }
        }

        // This sort runs once here. Update never reorders the list. The Alpha, Speed and AlphaSpeed
        // lists are reordered with it, and the direction and alpha state lists start equal for every
        // particle, so all stay matched by index.
        List<int> order = Enumerable.Range(0, this.Objects3D.Count).ToList();
        order.Sort((x, y) => this.CompareDistToCam(this.Objects3D[x], this.Objects3D[y]));
        this.Objects3D = order.Select(j => this.Objects3D[j]).ToList();
        this.Alpha = order.Select(j => this.Alpha[j]).ToList();
        this.Speed = order.Select(j => this.Speed[j]).ToList();
        this.AlphaSpeed = order.Select(j => this.AlphaSpeed[j]).ToList();

        // Places the loading cube at the grid centre, (Cols/2, 0, Rows/2) scaled by WorldScale.
        this.LoadingObj = new MainComponents.Graphic3D.CubeTower(new Microsoft.Xna.Framework.Vector3(this.MyCamera.Cols / 2f * 1,
            0 * 1, this.MyCamera.Rows / 2f * 1) * (float)MainComponents.Settings.WorldScale, new Microsoft.Xna.Framework.Color(255, 0, 0, 255),
            new Microsoft.Xna.Framework.Vector3(1, 1, 1) * (float)MainComponents.Settings.WorldScale);
        this.LoadingObj.IsVisible = true;

        this.IsInitialized = true;

    }

    /// <summary>
    /// actualiza los objetos, posición y visibilidad en pantalla de los mismos
    /// si no son vislbes y para cada uno pone una posición y velocidad
    /// aleatoria, en una zona alejada de pantalla (Wolrd scale)
    /// </summary>
    public void Update(Microsoft.Xna.Framework.GameTime game_time)
    {
        // A repeated or earlier total time returns at once, so two calls in the same tick move
        // nothing twice.
        if (game_time.TotalGameTime.Ticks <= this.ElapsedTicksTotal)
        {
            return;
        }
        this.ElapsedTicksTotal = game_time.TotalGameTime.Ticks;

        // When the camera's grid size differs from the values captured at construction, the spawn
        // corners and background pose are rebuilt.
        if(this.Rows != this.MyCamera.Rows || this.Cols != this.MyCamera.Cols)
        {
            this.CalcScreenLimist();
            this.CalcBkgPose();
        }

        for (int i = 0; i < this.Objects3D.Count; i++)
        {
            // Nine sample points cover the particle's footprint in X and Z: corners, edge
            // midpoints and origin; for cubes, some of these points are raised by Size.Y below.
            Microsoft.Xna.Framework.Vector3 p1 = this.Objects3D[i].Position;
            Microsoft.Xna.Framework.Vector3 p2 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 1, 0, this.Objects3D[i].Size.Z / 2 * 0);
            Microsoft.Xna.Framework.Vector3 p3 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 0, 0, this.Objects3D[i].Size.Z / 2 * 1);
            Microsoft.Xna.Framework.Vector3 p4 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, 0, this.Objects3D[i].Size.Z / 2 * 1);
            Microsoft.Xna.Framework.Vector3 p5 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 1, 0, this.Objects3D[i].Size.Z * 1);
            Microsoft.Xna.Framework.Vector3 p6 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 0, 0, this.Objects3D[i].Size.Z * 0);
            Microsoft.Xna.Framework.Vector3 p7 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 0, 0, this.Objects3D[i].Size.Z * 1);
            Microsoft.Xna.Framework.Vector3 p8 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, 0, this.Objects3D[i].Size.Z * 0);
            Microsoft.Xna.Framework.Vector3 p9 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, 0, this.Objects3D[i].Size.Z * 1);
            if (this.Objects3D[i] is MainComponents.Graphic3D.CubeBackground)
            {
                p2 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 1, this.Objects3D[i].Size.Y * 1, this.Objects3D[i].Size.Z / 2 * 0);
                p3 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 0, this.Objects3D[i].Size.Y * 1, this.Objects3D[i].Size.Z / 2 * 1);
                p4 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, this.Objects3D[i].Size.Y * 0, this.Objects3D[i].Size.Z / 2 * 1);
                p5 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X / 2 * 1, this.Objects3D[i].Size.Y * 0, this.Objects3D[i].Size.Z * 1);
                p6 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 0, this.Objects3D[i].Size.Y * 1, this.Objects3D[i].Size.Z * 0);
                p7 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 0, 0, this.Objects3D[i].Size.Z * 1);
                p8 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, 0, this.Objects3D[i].Size.Z * 0);
                p9 = this.Objects3D[i].Position + new Microsoft.Xna.Framework.Vector3(this.Objects3D[i].Size.X * 1, 0, this.Objects3D[i].Size.Z * 1);
            }

            bool vis = false;
            // The flag is set only when all nine points are inside or touching the stored frustum.
            if (this.Frustum.Contains(p1) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p2) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p3) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p4) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p5) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p6) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p7) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p8) != Microsoft.Xna.Framework.ContainmentType.Disjoint
            && this.Frustum.Contains(p9) != Microsoft.Xna.Framework.ContainmentType.Disjoint)
            {
                vis = true;
            }
            // When the flag is set, the particle is moved to a new start point instead of moving
            // forward this update.
            if (vis == true)
            {
                Random rnd = new Random(System.Guid.NewGuid().GetHashCode());
                // A value in [0, 2) chooses a spot along the top edge (LT to RT) for values up to
                // 1, or along the right edge (RT to RB) for higher values; for example, 1.3 gives
                // px = 1 and pz = 0.3.
                float px = rnd.NextFloat(0, 2);
                float pz = 0;
                if (px > 1)
                {
                    pz = px - 1; px = 1;
                }
                Microsoft.Xna.Framework.Vector3 Pointx1 = (1 - px) * this.ScreenLT + (px) * this.ScreenRT;
                Microsoft.Xna.Framework.Vector3 Pointx2 = (1 - px) * this.ScreenLB + (px) * this.ScreenRB;
                Microsoft.Xna.Framework.Vector3 Pointxz = (1 - pz) * Pointx1 + (pz) * Pointx2;
                // Keeps the particle's own Y level so the depth layering set up in Activate is
                // preserved.
                Pointxz.Y = this.Objects3D[i].Position.Y;
                Pointxz += new Microsoft.Xna.Framework.Vector3(-1, 0, -1) * this.Objects3D[i].Size.X * 0.9f;
                Pointxz += new Microsoft.Xna.Framework.Vector3(1, 0, -1) * this.Objects3D[i].Size.X * 0.4f;
                // Restarts the sine phase at a random value between 0 and 0.25 and writes the
                // matching alpha at once.
                this.Alpha[i] = rnd.NextFloat(0, 0.25f);
                this.Objects3D[i].Position = Pointxz;
                Microsoft.Xna.Framework.Color color_ = this.Objects3D[i].Color;
                color_.A = (byte)(this.Alpha[i] * 255);
                this.Objects3D[i].Color = color_;
                // Restores the plain texture on planes, which undoes the skull texture set by
                // StartFlashDeath.
                if (this.Objects3D[i] is MainComponents.Graphic3D.PlaneFree)
                {
                    this.Objects3D[i].Texture = Managers.GraphicManager.Pixel;
                }
            }
            else
            {
                // Peak alpha factor of 0.8, so pulsing alpha ranges from 0 up to about 204.
                double A = 1 * .8f;
                if (this.AlphaUpdateDirection[i] == 0f)
                {
                    this.Alpha[i] += this.AlphaSpeed[i];
                    // Maps the phase through (sin + 1) / 2; a phase of 0 gives 0.5 * 0.8 * 255 =
                    // 102.
                    double final_a = ((Math.Sin(this.Alpha[i]) + 1) / 2) * A * 255;
                    Microsoft.Xna.Framework.Color color_ = this.Objects3D[i].Color;
                    color_.A = (byte)final_a;
                    this.Objects3D[i].Color = color_;
                }
                else
                {
                    Microsoft.Xna.Framework.Color color_ = this.Objects3D[i].Color;
                    // Fade step in death mode; with AlphaSpeed 0.01 and a multiplier of 4, it is
                    // (byte)10.2 = 10 per update.
                    byte factor_speed = (byte)(this.AlphaSpeed[i] * 255 * this.AlphaStepSpeedDeath);
                    // When fading out and the alpha is below one step, the alpha is set to 0, the
                    // mode flips to fading in and the normal texture comes back.
                    if (color_.A < factor_speed && this.AlphaUpdateDirection[i] == -1f)
                    {
                        color_.A = 0;
                        this.AlphaUpdateDirection[i] = 1f;
                        this.Objects3D[i].Texture = Managers.GraphicManager.Pixel;
                    }
                    else if (color_.A >= (byte)(((Math.Sin(this.Alpha[i]) + 1) / 2) * A * 255) && this.AlphaUpdateDirection[i] == 1f)
                    {
                        double final_a = ((Math.Sin(this.Alpha[i]) + 1) / 2) * A;
                        color_.A = (byte)(final_a * 255);
                        this.AlphaUpdateDirection[i] = 0;
                    }

                    // Applies one step upward in fade-in mode, or one step downward otherwise.
                    if (this.AlphaUpdateDirection[i] > 0f)
                    {
                        color_.A += factor_speed;
                    }
                    else
                    {
                        color_.A -= factor_speed;
                    }
                    this.Objects3D[i].Color = color_;
                }
                // Moves the particle along +Z, the direction set for every particle in Activate,
                // scaled by the shared boost.
                this.Objects3D[i].Position += this.Direction[i] * this.Speed[i] * this.SpeedMultiplier * 1f;
            }

            // This runs once per particle, so with 80 particles the boost drops by 0.08 each
            // update and never below 1.
            this.SpeedMultiplier = Math.Max(this.SpeedMultiplier - 0.001f, 1);
        }

        // A queued request is taken only when no cross-fade is running; it becomes Texture2 and
        // the blend starts.
        if (this.BkgIndTemp != -1 && this.BkgChangeDir == 0)
        {
            this.BkgInd2 = this.BkgIndTemp;
            this.BkgIndTemp = -1;
            this.BkgChangeDir = 1;
            this.Bkg.Texture2 = Managers.GraphicManager.Backgrounds[this.BkgInd2];
        }

        if (this.BkgChangeDir != 0)
        {
            // Adds the millisecond part of the frame's elapsed time.
            this.BkgChangeTime += this.BkgChangeDir * game_time.ElapsedGameTime.Milliseconds;
            // Once past 3000 ms, the target becomes the current background in both texture slots
            // and the timer resets to 0. The blend factor then jumps back to 1, but both slots
            // hold the same image, so nothing visibly changes.
            if (this.BkgChangeTime > this.BkgChangeTimeLimit)
            {
                this.BkgChangeTime = this.BkgChangeTimeLimit;
                this.BkgChangeDir = 0;
                this.BkgInd1 = this.BkgInd2;
                this.Bkg.Texture = Managers.GraphicManager.Backgrounds[this.BkgInd1];
                this.Bkg.Texture2 = Managers.GraphicManager.Backgrounds[this.BkgInd2];
                this.BkgChangeTime = 0f;
            }
        }
        // The factor falls from 1 to 0 during a cross-fade; at 1500 ms it is 0.5.
        float tex_factor = 1f - this.BkgChangeTime / this.BkgChangeTimeLimit;
        this.Bkg.Texture12Blending = tex_factor;


        // Lowers the flash alpha by 10 per update, so a full 255 flash ends after 26 updates: 25
        // steps reach 5, and the next one sets 0.
        if (this.FlashBkg == 1)
        {
            if (this.Flash.Color.A > 0)
            {
                byte rate = 10;
                Microsoft.Xna.Framework.Color color_ = this.Flash.Color;
                if (color_.A > rate)
                {
                    color_.A -= rate;
                }
                else
                {
                    color_.A = 0;
                    this.FlashBkg = 0;
                }
                this.Flash.Color = color_;
            }
        }

        Microsoft.Xna.Framework.Input.KeyboardState kb = Microsoft.Xna.Framework.Input.Keyboard.GetState();

        // The loading color and alpha are read each update, so callers can change them while the
        // object is shown.
        if (this.ShowLoadingObj)
        {
            this.LoadingObj.Color = new Microsoft.Xna.Framework.Color(this.LoadingColor, this.LoadingAlpha);
            ((MainComponents.Graphic3D.CubeTower)this.LoadingObj).Rotate(this.angle -= 0.05f);
        }
    }

    /// <summary>
    /// Makes the overlay fully opaque and starts the fade that Update carries out.
    /// </summary>
    public void StartFlash()
    {
        Microsoft.Xna.Framework.Color colr = this.Flash.Color;
        colr.A = 255;
        this.Flash.Color = colr;
        this.FlashBkg = 1;
    }

    /// <summary>
    /// Gives every plane particle the skull texture and puts it in fade-out mode; Update fades it
    /// to 0, restores the normal texture and fades it back in at a speed scaled by
    /// AlphaStepSpeedDeath.
    /// </summary>
    public void StartFlashDeath()
    {
        this.AlphaStepSpeedDeath = 4;
        for (int i = 0; i < this.Objects3D.Count; i++)
        {
            if (this.Objects3D[i] is MainComponents.Graphic3D.PlaneFree)
            {
                this.Objects3D[i].Texture = Managers.GraphicManager.SkullIcon;
                this.AlphaUpdateDirection[i] = -1f;
            }
        }
    }

    /// <summary>
    /// Only doubles the death-mode fade step for particles still fading; their textures and modes
    /// are left as they are.
    /// </summary>
    public void RestoreFlashDeath()
    {
        this.AlphaStepSpeedDeath = 8;
    }

    /// <summary>
    /// Reuses the same flash as StartFlash.
    /// </summary>
    public void StartFlashCheckpoint()
    {
        this.StartFlash();
    }

    /// <summary>
    /// calcula la transformación que debe establecerse sobre las texturas del fondo
    /// para que sean escaladas inicialmente y se acomoden a la vista de cámara
    /// </summary>
    private void CalcBkgPose()
    {
        // Builds an orthonormal basis from the camera. Backward points from the target toward the
        // camera, right is up crossed with backward, and up is recomputed so all three axes are
        // perpendicular.
        Microsoft.Xna.Framework.Matrix mx = Microsoft.Xna.Framework.Matrix.Identity;
        Microsoft.Xna.Framework.Vector3 up;
        Microsoft.Xna.Framework.Vector3 WholeCameraDir = this.MyCamera.CameraPosition - this.MyCamera.CameraTarget;
        WholeCameraDir.Normalize();
        up = this.MyCamera.Up;
        up.Normalize();
        Microsoft.Xna.Framework.Vector3 right = Microsoft.Xna.Framework.Vector3.Cross(up, WholeCameraDir);
        right.Normalize();
        up = Microsoft.Xna.Framework.Vector3.Cross(WholeCameraDir, right);
        up.Normalize();
        mx.Right = right;
        mx.Up = up;
        mx.Backward = WholeCameraDir;
        if (this.MyCamera.TopView)
        {
            mx.Translation = this.MyCamera.WorldCenter + new Microsoft.Xna.Framework.Vector3(0, (float)(-MainComponents.Settings.WorldScale * 9), 0);
        }
        else
        {
            mx.Translation = this.MyCamera.CameraPosition + WholeCameraDir * (float)MainComponents.Settings.WorldScale * -999 * .1f;
        }
        // This final assignment places the background 99.9 * WorldScale in front of the camera,
        // along the viewing direction.
        mx.Translation = this.MyCamera.CameraPosition + WholeCameraDir * (float)MainComponents.Settings.WorldScale * -999 * .1f;
        Microsoft.Xna.Framework.Vector3[] frustum_coors = new Microsoft.Xna.Framework.Vector3[8];
        // GetCorners lists the near plane first, so corners 0 to 1 give the near width and 0 to 3
        // the near height.
        MyCamera.GetFrustum.GetCorners(frustum_coors);
        float rx = Microsoft.Xna.Framework.Vector3.Distance(frustum_coors[1], frustum_coors[0]);
        float ry = Microsoft.Xna.Framework.Vector3.Distance(frustum_coors[3], frustum_coors[0]);

        // Scales to cover the view while keeping the texture's aspect; for example, a width of 16,
        // height of 9 and ratio of 0.5 give a height of 8, which is too short, so the scale
        // becomes 18 by 9.
        float scale_x = rx;
        float scale_y = rx * this.TextureRatio;

        if (scale_y < ry)
        {
            scale_x = ry / this.TextureRatio;
            scale_y = ry;
        }

        Microsoft.Xna.Framework.Matrix scale = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(
            scale_x, scale_y, 1000));
        // Bkg and Flash share one transform, so the flash always covers the background exactly.
        this.Bkg.World = scale * mx;
        this.Flash.World = scale * mx;
    }

    /// <summary>
    /// dibuja todos los objetos de la escena
    /// </summary>
    public void Draw(Microsoft.Xna.Framework.Graphics.Effect effect)
    {
        // Draws in a fixed order: background, flash, particles in list order (largest first after
        // the sort in Activate), then the loading object when shown.
        this.Bkg.Draw(effect);
        this.Flash.Draw(effect);
        for (int i = 0; i < this.Objects3D.Count; i++)
        {
            this.Objects3D[i].Draw(effect);
        }
        if (this.ShowLoadingObj)
        {
            this.LoadingObj.Draw(effect);
        }
    }
}

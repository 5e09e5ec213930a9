/*
 * Builds and manages a Rows by Cols floor of textured CubeBackground tiles, stored as
 * Cubes[row][column] with a matching array of bounding boxes. Activate must run first: it
 * allocates both arrays, gives each tile a random ground texture, then rerolls some tiles that
 * share a texture with a neighbour. The per-cell methods read or change one tile, with Cell.X as
 * the column and Cell.Y as the row. The two animation methods share the random start heights in
 * Zinit: one raises tiles to rest height -1 and the other drops them back.
 */
using MainComponents;
using MainComponents.Graphic3D;
using Managers;

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameEngine.DesktopGL.Utils;


namespace GameBackground
{
    public class GroundManager
    {
        public CubeBackground[][] Cubes { get; protected set; }
        public bool AnimationInit { get; protected set; }
        // rows * cols of vertex count of the grid
        private readonly int Rows;
        private readonly int Cols;

        /// <summary>
        /// Checkerboard palette, indexed by (column + row) % Colors.Length in SetDefaultColor;
        /// Activate passes White instead.
        /// </summary>
        Color[] Colors = new Color[] { new Color(128, 128, 128), new Color(256, 256, 256) };
        private readonly Vector3 CubeSize;
        private readonly float Scale;
        public int[] TilesId;

        /// <summary>
        /// Holds the last t given to UpdateFinalAnimation, not a running sum.
        /// </summary>
        private float ElapsedTime;
        /// <summary>
        /// Filled once in Activate from each cube's world bounds at creation; the animations and
        /// ReplaceCube do not recompute them.
        /// </summary>
        BoundingBox[][] CubesBoundingBox;
        public BoundingBox[][] BoundingBox
        {
            get
            {
                return CubesBoundingBox;
            }
        }

        /// <summary>
        /// Per-cell start height, null until the first animation call, which fills it; the other
        /// animation then reuses the same heights.
        /// </summary>
        float[,] Zinit;

        public GroundManager(int rows, int cols)
        {
            Rows = rows;
            Cols = cols;
            Scale = Settings.WorldScale;
            // Edge length equals the grid spacing (both are Scale), so neighbouring tiles meet
            // edge to edge.
            CubeSize = new Vector3(1.0f, 1.0f, 1.0f) * this.Scale;
        }

        public void Activate()
        {
            Cubes = new CubeBackground[Rows][];
            CubesBoundingBox = new BoundingBox[Rows][];

            var rand = new Random();

            var colorIndex = 0;
            var index = 0;
            // Keeps each cell's texture index so the second pass can compare neighbours.
            int[,] textureChecker = new int[Rows, Cols];
            bool visibility = true;
            for (var j = 0; j < Rows; j++)
            {
                colorIndex++;
                Cubes[j] = new CubeBackground[Cols];
                CubesBoundingBox[j] = new BoundingBox[Cols];

                for (var i = 0; i < Cols; i++)
                {
                    colorIndex = i + j;

                    Color color = Colors[colorIndex % Colors.Length];
                    int text_index = rand.Next(0, GraphicManager.GroundTexture.Length);
                    textureChecker[j, i] = text_index;
                    var texture = GraphicManager.GroundTexture[text_index % GraphicManager.GroundTexture.Length];
                    color = Color.White;

                    // Column i maps to world X and row j to world Z at height -1; e.g. row 2,
                    // column 3 with Scale 2 gives (6, -2, 4).
                    Cubes[j][i] =
                        new CubeBackground(new Vector3(i, -1, j) * this.Scale, color, CubeSize, texture, Color.White, visibility);
                    Cubes[j][i].AmbientColor = new Color(50, 50, 50);
                    Cubes[j][i].DirectionalLight = true;
                    CubesBoundingBox[j][i] = new BoundingBox(Cubes[j][i].BoundingBoxMinWorld, Cubes[j][i].BoundingBoxMaxWorld);

                    index++;
                }
            }

            int[] oldTiles = new int[4];
            int[] ids = new int[GraphicManager.GroundTexture.Length];
            ////Random some square but not to repetead with neiboards
            for (var j = 1; j < Rows - 1; j += 2)
            {
                // Only interior cells with both indices odd are checked; a 5x5 grid checks (1,1),
                // (1,3), (3,1) and (3,3). Their four neighbours each have one even index, so they
                // are never rerolled, and textureChecker can keep the first-pass values.
                for (var i = 1; i < Cols - 1; i += 2)
                {
                    if (textureChecker[j, i] == textureChecker[j, i - 1]
                        || textureChecker[j, i] == textureChecker[j, i + 1]
                        || textureChecker[j, i] == textureChecker[j - 1, i]
                        || textureChecker[j, i] == textureChecker[j + 1, i])
                    {
                        //Random from index that not used in neiboard blocks
                        for (int k = 0; k < ids.Length; k++)//init array only for this iteration
                        {
                            // Resets the exclusion marks so that marks left by the previous
                            // checked cell don't carry over.
                            ids[k] = k;
                        }
                        ids[textureChecker[j, i - 1]] = -1;
                        ids[textureChecker[j, i + 1]] = -1;
                        ids[textureChecker[j - 1, i]] = -1;
                        ids[textureChecker[j + 1, i]] = -1;
                        int text_text_index = rand.Next(0, GraphicManager.GroundTexture.Length);
                        // Draws again until the index is one that none of the four neighbours
                        // uses.
                        while (ids[text_text_index] == -1)
                        {
                            text_text_index = rand.Next(0, GraphicManager.GroundTexture.Length);
                        }

                        Cubes[j][i].Texture = GraphicManager.GroundTexture[text_text_index];
                    }

                }
            }
            AnimationInit = true;
        }

        public CubeBackground GetCube(Cell cell)
        {
            // Returns null before Activate has allocated Cubes or when the cell is outside the
            // grid.
            if (Cubes != null && cell.X > -1 && cell.X < Cols && cell.Y > -1 && cell.Y < Rows)
            {
                return Cubes[cell.Y][cell.X];
            }
            return null;
        }

        public void ReplaceCube(Cell cell, CubeBackground cube)
        {
            // Replaces only an existing non-null in-range tile; the matching bounding box stays as
            // it was.
            if (this.GetCube(cell) != null)
            {
                Cubes[cell.Y][cell.X] = cube;
            }
        }

        public bool AddCube(Cell cell)
        {
            // Needs Activate to have run; this only shows an existing tile and reports whether the
            // cell held one.
            if (cell.X > -1 && cell.X < Cols && cell.Y > -1 && cell.Y < Rows && Cubes[cell.Y][cell.X] != null)
            {
                Cubes[cell.Y][cell.X].IsVisible = true;
                return true;
            }

            return false;
        }

        public bool IsCubeVisible(Cell cell)
        {
            // Expects Activate to have run and a non-null cube at the cell.
            if (cell.X > -1 && cell.X < Cols && cell.Y > -1 && cell.Y < Rows)
            {
                return Cubes[cell.Y][cell.X].IsVisible;
            }
            return false;
        }

        public bool CubeVisibility(Cell cell, bool show_cube)
        {
            if (cell.X > -1 && cell.X < Cols && cell.Y > -1 && cell.Y < Rows && Cubes[cell.Y][cell.X] != null)
            {
                Cubes[cell.Y][cell.X].IsVisible = show_cube;
                return true;
            }

            return false;
        }

        public bool SetDefaultColor(Cell cell)
        {
            if (cell.X > -1 && cell.X < Cols && cell.Y > -1 && cell.Y < Rows && Cubes[cell.Y][cell.X] != null)
            {
                // E.g. cell (3, 4): 7 % 2 = 1 picks Colors[1]; cells with an even sum get
                // Colors[0].
                Cubes[cell.Y][cell.X].Color = Colors[(cell.X + cell.Y) % Colors.Length];
                return true;
            }

            return false;
        }

        public void Update(MyGameTime game_time)
        {
        }

        public bool UpdateInitAnimation(float t)
        {
            float randInitZMin = 0;
            float randInitZMax = 25;
            //wave animation;

            if (Zinit == null)
            {
                var rand = new System.Random();
                Zinit = new float[Rows, Cols];

                for (var j = 0; j < Rows; j++)
                {
                    for (var i = 0; i < Cols; i++)
                    {
                        if (Cubes[j][i] != null)
                        {
                            // NextDouble lies in [0, 1), so the height lies in (-50, -25]; e.g.
                            // 0.4 gives -10 - 25 = -35.
                            Zinit[j, i] = -1 * ((float)rand.NextDouble() * (randInitZMax - randInitZMin) + randInitZMin) - 25.0f;
                        }
                    }
                }
            }
            for (var j = 0; j < Rows; j++)
            {
                for (var i = 0; i < Cols; i++)
                {
                    if (Cubes[j][i] != null)
                    {
                        float destiny = -1f;
                        // The height goes in the Y component; start Zinit and change (-1 - Zinit)
                        // end at -1, the rest height set in Activate.
                        Cubes[j][i].Position = new Vector3(i,
                                                           Easing.OutSine(t, Zinit[j, i], destiny - Zinit[j, i], 1.0f),
                                                           j) * this.Scale;
                    }
                }
            }
            // Returns false for every t, so the caller decides when the rise has finished.
            return false;
        }

        /// <summary>
        /// Drops each cube from -1 back to its start height. It only returns true when ElapsedTime,
        /// set from t on each call, reaches the duration.
        /// </summary>
        public bool UpdateFinalAnimation(float t)
        {
            float animDuration = 1.0f;
            float randInitZMin = 0;
            float randInitZMax = 25;
            //wave animation;

            if (Zinit == null)
            {
                var rand = new System.Random();
                Zinit = new float[Rows, Cols];

                for (var j = 0; j < Rows; j++)
                {
                    for (var i = 0; i < Cols; i++)
                    {
                        if (Cubes[j][i] != null)
                        {
                            Zinit[j, i] = -1 * ((float)rand.NextDouble() * (randInitZMax - randInitZMin) + randInitZMin) - 25.0f;
                        }
                    }
                }
            }
            for (var j = 0; j < Rows; j++)
            {
                for (var i = 0; i < Cols; i++)
                {
                    if (Cubes[j][i] != null)
                    {
                        float origin = -1f;
                        // Runs the rise in reverse: starts at -1 and moves by (Zinit - -1) to end
                        // at each tile's start height.
                        Cubes[j][i].Position = new Vector3(i,
                                                           Easing.InSine(t, origin, Zinit[j, i] - origin, animDuration),
                                                           j) * this.Scale;
                    }
                }
            }
            this.ElapsedTime = t;
            // True once the caller's t reaches 1.0, so t is expected to be time since the drop
            // began.
            if (this.ElapsedTime >= animDuration)
            {
                return true;
            }
            return false;
        }

        public void Draw(Effect effect)
        {
            for (var j = 0; j < Rows; j++)
            {
                for (var i = 0; i < Cols; i++)
                {
                    if (Cubes[j][i] != null)
                    {
                        // Skips null slots.
                        Cubes[j][i].Draw(effect);
                    }
                }
            }
        }
    }
}

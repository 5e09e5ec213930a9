/*
 * Shared helpers for the rest of the program: SpriteBatch drawing built on a one-pixel texture,
 * random-number and byte-array conversions, Gaussian blur weights and offsets, 2D segment
 * intersection tests, two once-per-second frame timers, and a sprite sheet read from a texture
 * plus an XML atlas. The types share no state beyond the static Random in MyMath and the pixel
 * texture from GraphicManager that DrawLine stretches. The timers need their calls paired every
 * frame, and SpriteSheet needs LoadData before any lookup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Managers;

namespace Utils
{
    static class Extensions
    {
        /// <summary>
        /// Stretches the pixel texture to the segment length along x and to the given thickness
        /// along y, then rotates it by the segment angle. An origin of (0, 0.5) centres the
        /// thickness on the line. For example, (0,0) to (3,4) gives a length of 5 and an angle of
        /// about 0.927 radians.
        /// </summary>
        public static void DrawLine(this SpriteBatch spriteBatch, Vector2 start, Vector2 end, Color color, float thickness = 2.0f)
        {
            var edge = end - start;
            var angle = (float)Math.Atan2(edge.Y, edge.X);
            spriteBatch.Draw(GraphicManager.Pixel,
                start,
                null,
                color,
                angle,
                new Vector2(0.0f, 0.5f),
                new Vector2(edge.Length(), thickness),
                SpriteEffects.None,
                0);
        }
        public static void DrawButtonBorder(SpriteBatch spriteBatch, Texture2D blank, Rectangle Border, int BorderThickness, Color CurrentColor, float Alpha)
        {
            // The border is drawn as four bands (top, left, right, bottom), each BorderThickness
            // wide; they overlap at the corners, and the colour is scaled by Alpha.
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Top, Border.Width, BorderThickness), CurrentColor * Alpha);
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Top, BorderThickness, Border.Height), CurrentColor * Alpha);
            spriteBatch.Draw(blank, new Rectangle(Border.Right - BorderThickness, Border.Top,
            BorderThickness, Border.Height), CurrentColor * Alpha);
            spriteBatch.Draw(blank, new Rectangle(Border.Left, Border.Bottom - BorderThickness,
            Border.Width, BorderThickness), CurrentColor * Alpha);


        }
        public static Point ToPoint(this Vector2 vector)
        {
            // The int casts truncate toward zero, so (-1.7, 2.9) becomes (-1, 2).
            return new Point((int)vector.X, (int)vector.Y);
        }
        public static float ToAngle(this Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }
        public static float NextFloat(this System.Random rand, float minValue, float maxValue)
        {
            // Returns a value in [minValue, maxValue) because NextDouble never reaches 1.
            return (float)rand.NextDouble() * (maxValue - minValue) + minValue;
        }
        public static Vector2 NextVector2(this System.Random rand, float minLength, float maxLength)
        {
            // A uniform angle combined with a length that is uniform in [minLength, maxLength)
            // gives a random direction; the points are not uniform over the ring's area.
            double theta = rand.NextDouble() * 2 * Math.PI;
            float length = rand.NextFloat(minLength, maxLength);
            return new Vector2(length * (float)Math.Cos(theta), length * (float)Math.Sin(theta));
        }
        public static double[] GetDoubles(byte[] bytes)
        {
            // Reads whole 8-byte groups in the machine's BitConverter byte order; any trailing
            // bytes are dropped, so 20 bytes yield 2 doubles.
            return Enumerable.Range(0, bytes.Length/8).Select(offset => BitConverter.ToDouble(bytes, offset * 8)).ToArray();
        }
        public static float[] GetFloat(this byte[] bytes)
        {
            // Like GetDoubles but with 4-byte floats; 10 bytes yield 2 floats.
            return Enumerable.Range(0, bytes.Length / 4).Select(offset => BitConverter.ToSingle(bytes, offset * 4)).ToArray();
        }
        public static byte[] GetBytes(double[] values)
        {
            // Inverse of GetDoubles: each value contributes 8 bytes in order.
            return values.SelectMany(value => BitConverter.GetBytes(value)).ToArray();
        }
        public static byte[] GetBytes(this float[] values)
        {
            return values.SelectMany(value => BitConverter.GetBytes(value)).ToArray();
        }
    }
    /// <summary>
    /// Precomputes a symmetric one-dimensional kernel for a horizontal pass and a vertical pass;
    /// slot 0 is the centre tap, and slots 2i+1 and 2i+2 are the mirrored pair at step i.
    /// </summary>
    class GaussianBlur
    {
        float[] WeightsH;
        float[] WeightsV;
        Vector2[] OffsetsH;
        Vector2[] OffsetsV;
        /// <summary>
        /// Used as the standard deviation in GaussianFn.
        /// </summary>
        public float BlurAmount { get; private set; }
        public int Size { get; private set; }

        public GaussianBlur(float blur_amount, int size, float width, float height)
        {
            BlurAmount = blur_amount;
            Size = size;

            // Passing 1/width or 1/height makes the offsets texture-coordinate fractions, with the
            // other axis set to zero.
            CalcSettings(1.0f / width, 0, out WeightsH, out OffsetsH);
            CalcSettings(0, 1.0f / height, out WeightsV, out OffsetsV);
        }

        /// <summary>
        /// These getters return the arrays themselves, so a caller that writes into them changes
        /// this blur's kernel.
        /// </summary>
        public float[] GetWeightsH() { return WeightsH; }
        public float[] GetWeightsV() { return WeightsV; }

        public Vector2[] GetOffsetsH() { return OffsetsH; }
        public Vector2[] GetOffsetsV() { return OffsetsV; }

        void CalcSettings(float width, float height, out float[] weights, out Vector2[] offsets)
        {
            // With Size 2 there are 5 taps, at offsets 0, ±1.5 and ±3.5 texels.
            weights = new float[Size * 2 + 1];
            offsets = new Vector2[Size * 2 + 1];

            weights[0] = GaussianFn(0);
            offsets[0] = new Vector2(0, 0);

            float W = weights[0];

            for (int i = 0; i < Size; i++)
            {
                float w = GaussianFn(i + 1);
                weights[i * 2 + 1] = w;
                weights[i * 2 + 2] = w;

                // W accumulates the centre weight plus both copies of every side weight, so
                // dividing by it below makes all taps sum to 1.
                W += w * 2;

                float o = (float)(2 * i + 1.5f);
                Vector2 v = new Vector2(width, height) * o;
                offsets[i * 2 + 1] = v;
                offsets[i * 2 + 2] = -v;
            }

            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] /= W;
            }
        }

        private float GaussianFn(float x)
        {
            // The normal density at x; its constant factor cancels during normalisation, so only
            // the exponent shapes the kernel.
            return (float)(1.0f / Math.Sqrt(2 * Math.PI * BlurAmount * BlurAmount) * Math.Exp(-(x * x) / (2 * BlurAmount * BlurAmount)));
        }
    }

    public class MyMath
    {
        /// <summary>
        /// A single static Random shared by all callers of these helpers.
        /// </summary>
        static Random Rnd = new Random();

        public static double NextDouble()
        {
            return Rnd.NextDouble();
        }
        public static int NextInt(int min_value, int max_value)
        {
            // Random.Next excludes max_value, so the result lies in [min_value, max_value).
            return Rnd.Next(min_value, max_value);
        }
        public static int NextInt(int max_value)
        {
            // Truncating NextDouble() * max_value gives 0 to max_value-1 for a positive max_value.
            return (int)(NextDouble() * max_value);
        }

        public static bool IsIntersect(Vector2 spoint1, Vector2 epoint1, 
                                       Vector2 spoint2, Vector2 epoint2)
        {
            // Segments that share an endpoint are reported as not intersecting before any
            // arithmetic runs.
            if (epoint2 == epoint1 || epoint2 == spoint1 || spoint2 == epoint1 || spoint2 == spoint1)
            {
                return false;
            }

            Vector2 b = epoint2 - spoint2;
            Vector2 d = epoint1 - spoint1;

            // (perp_1, perp_2) is d rotated by 90 degrees, and x_perp_proj_1 is the offset that
            // makes the dot product zero on the first line; the same is built for the second line
            // from b.
            float perp_1 = -d.Y;
            float perp_2 = d.X;
            float x_perp_proj_1 = -(perp_1 * spoint1.X + perp_2 * spoint1.Y);

            float perp_2_1 = -b.Y;
            float perp_2_2 = b.X;
            float x_perp_2_proj_2 = -(perp_2_1 * spoint2.X + perp_2_2 * spoint2.Y);

            // Values 1 and 2 give the signed side of the first segment's ends relative to the
            // second line; values 3 and 4 give the second segment's ends relative to the first
            // line.
            float perp_project_value_1 = perp_2_1 * spoint1.X + perp_2_2*spoint1.Y+x_perp_2_proj_2;
            float perp_project_value_2 = perp_2_1 * epoint1.X + perp_2_2 * epoint1.Y + x_perp_2_proj_2;

            float perp_project_value_3 = perp_1 * spoint2.X + perp_2 * spoint2.Y + x_perp_proj_1;
            float perp_project_value_4 = perp_1 * epoint2.X + perp_2 * epoint2.Y + x_perp_proj_1;

            // A zero product means an endpoint lies on the other line, and this counts as
            // touching. Collinear segments give zero on every side, so they are checked for
            // overlap along d first.
            if (perp_project_value_1 == 0 && perp_project_value_2 == 0 && perp_project_value_3 == 0 && perp_project_value_4 == 0)
            {
                float t_s = Vector2.Dot(spoint2 - spoint1, d);
                float t_e = Vector2.Dot(epoint2 - spoint1, d);
                // t_s and t_e project the second segment onto d in units where the first segment
                // spans 0 to |d|²; for (0,0)-(2,0) against (1,0)-(3,0), they are 2 and 6 against
                // 4, so the segments overlap.
                return Math.Max(t_s, t_e) >= 0 && Math.Min(t_s, t_e) <= d.LengthSquared();
            }
            if (perp_project_value_1 * perp_project_value_2 == 0 || perp_project_value_3 * perp_project_value_4 == 0)
            {
                return true;
            }
            // Reaching this point means no value is zero, so a positive product on either side
            // means both ends lie on the same side and the segments cannot cross.
            if ((perp_project_value_1 * perp_project_value_2 > 0 || perp_project_value_3 * perp_project_value_4 >= 0))
            {
                return false;
            }

            return true;
        }
        public static bool IsIntersect(Vector2 spoint1, Vector2 epoint1,
                                       Vector2 spoint2, Vector2 epoint2,
                                       out Vector2 intersection, out float u)
        {
            // Both out values start at zero, and the shared-endpoint and same-side returns leave
            // them that way.
            intersection = new Vector2();
            u = 0.0f;

            if (epoint2 == epoint1 || epoint2 == spoint1 || spoint2 == epoint1 || spoint2 == spoint1)
            {
                return false;
            }

            Vector2 b = epoint2 - spoint2;
            Vector2 d = epoint1 - spoint1;

            float perp_1 = -d.Y;
            float perp_2 = d.X;
            float x_perp_proj_1 = -(perp_1 * spoint1.X + perp_2 * spoint1.Y);

            float perp_2_1 = -b.Y;
            float perp_2_2 = b.X;
            float x_perp_2_proj_2 = -(perp_2_1 * spoint2.X + perp_2_2 * spoint2.Y);

            float perp_project_value_1 = perp_2_1 * spoint1.X + perp_2_2 * spoint1.Y + x_perp_2_proj_2;
            float perp_project_value_2 = perp_2_1 * epoint1.X + perp_2_2 * epoint1.Y + x_perp_2_proj_2;

            float perp_project_value_3 = perp_1 * spoint2.X + perp_2 * spoint2.Y + x_perp_proj_1;
            float perp_project_value_4 = perp_1 * epoint2.X + perp_2 * epoint2.Y + x_perp_proj_1;

            // Collinear segments give zero on every side; they meet where they overlap along d.
            if (perp_project_value_1 == 0 && perp_project_value_2 == 0 && perp_project_value_3 == 0 && perp_project_value_4 == 0)
            {
                float t_s = Vector2.Dot(spoint2 - spoint1, d);
                float t_e = Vector2.Dot(epoint2 - spoint1, d);
                // Uses the start of the overlap clamped to the first segment's start; for the
                // example above, 2/4 gives u = 0.5 and the point (1,0).
                u = Math.Max(0, Math.Min(t_s, t_e)) / d.LengthSquared();
                intersection = spoint1 + u * d;
                return Math.Max(t_s, t_e) >= 0 && Math.Min(t_s, t_e) <= d.LengthSquared();
            }
            if (perp_project_value_1 * perp_project_value_2 == 0 || perp_project_value_3 * perp_project_value_4 == 0)
            {
                // When the two side values are equal, u and the intersection keep their zero
                // defaults even though the method returns true.
                if (perp_project_value_1 != perp_project_value_2)
                {
                    u = perp_project_value_1 / (perp_project_value_1 - perp_project_value_2);
                    intersection = spoint1 + u * d;
                }
                return true;
            }
            if ((perp_project_value_1 * perp_project_value_2 > 0 || perp_project_value_3 * perp_project_value_4 >= 0))
            {
                return false;
            }

            // u is the fraction along the first segment where it crosses; for example side values
            // 2 and -6 give u = 2/8 = 0.25. The touching path above sets them the same way.
            u = perp_project_value_1 / (perp_project_value_1 - perp_project_value_2);
            // Worked example: (0,0)-(2,2) against (0,2)-(2,0) gives side values -4 and 4 on both
            // lines, so u = -4/(-8) = 0.5 and the point is (1,1).
            intersection = spoint1 + u * d;

            return true;
        }
    }
    public class SimpleFps
    {
        public double FrameRate;
        double FrameCounter;

        TimeSpan ElapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Update adds game time while Draw counts frames; each time more than a second has built
        /// up, the count becomes FrameRate. Subtracting one second instead of zeroing keeps the
        /// leftover time for the next window.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            ElapsedTime += gameTime.ElapsedGameTime;

            if (ElapsedTime > TimeSpan.FromSeconds(1))
            {
                ElapsedTime -= TimeSpan.FromSeconds(1);

                FrameRate = FrameCounter;
                FrameCounter = 0;
            }
        }

        public void Draw()
        {
            // Must be called once per drawn frame, or FrameRate undercounts.
            FrameCounter++;
        }
    }
    /// <summary>
    /// Measures the wall-clock cost of code placed between Start and Stop, and does not count
    /// frames per second.
    /// </summary>
    public class TimeFps
    {
        public double FrameRate;

        double FrameCounter;
        double TimeCounter;

        public double TimeCounterMax;

        TimeSpan ElapsedTime = TimeSpan.Zero;
        Stopwatch StopWatch = new Stopwatch();

        public TimeSpan update_time;

        public void Start()
        {
            StopWatch.Reset();
            StopWatch.Start();
        }
        
        public void Stop(GameTime gameTime)
        {
            // The Stopwatch keeps running, so Stop must follow a matching Start for this reading
            // to cover only the measured work.
            update_time = StopWatch.Elapsed;

            if (update_time.TotalMilliseconds > TimeCounterMax)
            {
                TimeCounterMax = update_time.TotalMilliseconds;
            }

            TimeCounter += update_time.TotalMilliseconds;
            FrameCounter++;

            ElapsedTime += gameTime.ElapsedGameTime;

            if (ElapsedTime > TimeSpan.FromSeconds(1))
            {
                ElapsedTime -= TimeSpan.FromSeconds(1);

                // FrameRate holds the average milliseconds per measured call over the last second,
                // not a frame count.
                FrameRate = TimeCounter / FrameCounter;
                TimeCounter = 0;
                FrameCounter = 0;
                // The running maximum is cleared at each rollover, so right after a rollover it
                // reads 0 until the next Stop.
                TimeCounterMax = 0;
            }
        }
    }

    /// <summary>
    /// Maps sprite names and indices to source rectangles inside one texture, filled by LoadData.
    /// </summary>
    public class SpriteSheet
    {
        string SpriteSheetName;

        private Texture2D _texture;

        private List<Rectangle> _sprite_rectangles;
        private Dictionary<string, int> _sprite_names;

        public Texture2D Texture
        {
            get { return _texture; }
        }
        public List<Rectangle> Rectangels
        {
            get { return _sprite_rectangles; }
        }
        public Dictionary<string, int> Names
        {
            get { return _sprite_names; }
        }


        /// <summary>
        /// Leaves the texture and lookup tables null, so LoadData must run before any lookup.
        /// </summary>
        public SpriteSheet(string ss_name)
        {
            SpriteSheetName = ss_name;
        }
        public SpriteSheet(Microsoft.Xna.Framework.Content.ContentManager content, string ss_name)
        {
            SpriteSheetName = ss_name;
            LoadData(content);
        }

        public Rectangle SourceRectangle(string sprite_name)
        {
            // Throws KeyNotFoundException through GetIndex when the name is unknown.
            int index = GetIndex(sprite_name);

            return _sprite_rectangles[index];
        }
        public Rectangle SourceRectangle(int spriteIndex)
        {
            if (spriteIndex < 0 || spriteIndex >= _sprite_rectangles.Count)
                throw new ArgumentOutOfRangeException("spriteIndex");

            return _sprite_rectangles[spriteIndex];
        }
        public int GetIndex(string spriteName)
        {
            int index;
            if (!_sprite_names.TryGetValue(spriteName, out index))
            {
                throw new KeyNotFoundException(string.Format("SpriteSheet does not contain a sprite named '{0}'.", spriteName));
            }

            return index;
        }

        public void LoadData(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            _sprite_rectangles = new List<Rectangle>();
            _sprite_names = new Dictionary<string, int>();

            // Read texture
            _texture = content.Load<Texture2D>("Texture/" + SpriteSheetName);

            // Read xml
            Stream stream = null;
            XmlReader reader = null;

            stream = TitleContainer.OpenStream("Content/Data/" + SpriteSheetName + ".xml");
            reader = XmlReader.Create(stream);

            int ind = 0;
            while (reader.Read())
            {
                if (reader.Name == "sprite")
                {
                    // The last four characters of the n attribute are cut off, so "ship.png" is
                    // stored as "ship"; a name shorter than four characters throws.
                    string name = reader["n"];
                    name = name.Substring(0, name.Length - 4);

                    Rectangle rect = new Rectangle();

                    rect.X = int.Parse(reader["x"]);
                    rect.Y = int.Parse(reader["y"]);
                    rect.Width = int.Parse(reader["w"]);
                    rect.Height = int.Parse(reader["h"]);

                    // The index is the sprite's order in the XML; a repeated name makes
                    // Dictionary.Add throw, and by then the rectangle has already been added to
                    // the list.
                    _sprite_rectangles.Add(rect);
                    _sprite_names.Add(name, ind);
                    ind++;
                }
            }

            // The reader is closed before its underlying stream.
            reader.Close();
            if (stream != null)
            {
                stream.Close();
            }
        }
    }
}

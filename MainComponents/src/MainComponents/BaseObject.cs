/*
 * Base for placeable game objects on a grid: it holds a position in world units, a size with a
 * cached half size, team, level, energy and a list of 3D geometry pieces each with its own offset.
 * SetPosition turns a grid cell into a world centre by multiplying by Scale. The overlap, distance
 * and segment tests read Center and Size or Size2. Update advances the timers, the rise and sink
 * animations place every geometry piece, and Draw renders them. Protected Load and Save helpers
 * read and write matching XML attributes, which subclasses combine.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Xml;

using MainComponents.Graphic3D;
using Managers;
using GameEngine.DesktopGL.Utils;
using Utils;
namespace MainComponents
{
    public abstract class BaseObject
    {
        /// <summary>
        /// Backing fields; the Team, Level and Size setters call the virtual hooks SetTeam,
        /// SetLevel and SetSize and keep _team_old and _size2 in step.
        /// </summary>
        private int _team;
        private int _team_old;
        private int _level;
        protected Color _color;
        private Vector3 _size;
        private Vector3 _size2;

        /// <summary>
        /// World-space centre, computed from the grid cell times Scale, so a cell at (3,0,2) with
        /// Scale 10 gives (30,0,20).
        /// </summary>
        public Vector3 Center;
        public Vector3 CenterPrev;

        public int AnimationDirection;
        public int AnimationInitDirection = 1;

        /// <summary>
        /// Parallel to Geometry3D: index i of these lists belongs to Geometry3D[i], and the
        /// animations read Geometry3DPosOffset[i] for every piece, so each added piece needs an
        /// offset.
        /// </summary>
        public List<Vector3> Geometry3DPosOffset;
        public List<Vector3> Geometry3DSize;
        /// <summary>
        /// Zinit is the start or end height of the rise and sink animations in unscaled units; 0
        /// means "not yet chosen" and triggers a random pick between ZinitMin and ZinitMax.
        /// </summary>
        protected float Zinit = 0;
        protected float ZinitMin = 0;
        protected float ZinitMax = 25;



        //*******************************************************************************************************
        public BaseObject()
        {
            // Size is assigned here, so a subclass override of SetSize runs while the base
            // constructor is still executing, before the subclass constructor body.
            ElapsedTime = 0;
            ElapsedTimeTotal = 0;
            Geometry3D = new List<Graphic3D.BaseObject3D>();
            Geometry3DPosOffset = new List<Vector3>();
            Geometry3DSize = new List<Vector3>();

            Scale = Settings.WorldScale;
            Size = new Vector3(1) * Scale;
        }

        public BaseObject(Cell cell) : this()
        {
            // Chains to the parameterless constructor first, so Scale and the lists exist before
            // SetPosition uses them.
            SetPosition(cell);
        }

        public abstract void InitializeGeometry();
        public abstract string GetObjectInfo();
        public abstract string GetObjectName();
        public abstract AreaStatus CellStatus();

        protected virtual void SetTeam()    { }     // update buildings on map, buildings size, geometry, ...
        protected virtual void SetLevel()   { }     // update buildings attack (limits, rate, damage), buildings size, geometry, ...
        protected virtual void SetSize()    { }     // update buildings/projectiles geometry

        public event EventHandler<EventArgs> OnTeamChange;


        /// <summary>
        /// Overrides may widen ActiveZone; this base version resets it to the single cell the
        /// object sits on.
        /// </summary>
        public virtual void SetPosition(Cell cell)
        {
            GridPosition = cell;
            Center = cell.V3 * Scale;
            ActiveZone = new List<Cell>();
            ActiveZone.Add(cell);
        }

        public virtual void Damage(int damage) { }

        public virtual void Reset() { }
        public virtual void Restart()
        {
            ElapsedTime = 0;
            ElapsedTimeTotal = 0;
        }

        /// <summary>
        /// Manhattan distance between centres: a difference of (3,0,-4) gives 7.
        /// </summary>
        public float DistanceTo(BaseObject obj)
        {
            Vector3 diff = this.Center - obj.Center;
            return ((float)Math.Abs(diff.X) + (float)Math.Abs(diff.Y) + (float)Math.Abs(diff.Z));
        }
        /// <summary>
        /// Straight-line distance; the same (3,0,-4) difference gives 5.
        /// </summary>
        public float DistanceEuclideanTo(BaseObject obj)
        {
            Vector3 diff = this.Center - obj.Center;
            return (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y + diff.Z * diff.Z);
        }

        /// <summary>
        /// Distance on the ground plane only, ignoring height Y.
        /// </summary>
        public float DistanceEuclidean2DTo(BaseObject obj)
        {
            Vector3 diff = this.Center - obj.Center;
            return (float)Math.Sqrt(diff.X * diff.X + diff.Z * diff.Z);
        }

       

        /// <summary>
        /// Sum of the three dimensions, not a geometric perimeter; Surface is the X by Z footprint.
        /// </summary>
        public float Perimeter() { return Size.X + Size.Y + Size.Z; }
        public float Surface() { return Size.X * Size.Z; }

        /// <summary>
        /// Axis-aligned overlap on the X/Z ground plane using half sizes; Y is ignored. The
        /// comparisons use &gt;= and &lt;=, so boxes that only touch at an edge count as separate.
        /// </summary>
        public virtual bool IsIntersect2(BaseObject obj)
        {
            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max


            // object1
            var p1XTop = Center.X + Size2.X;
            var p1XBottom = Center.X - Size2.X;

            var p1ZTop = Center.Z + Size2.Z;
            var p1ZBottom = Center.Z - Size2.Z;


            //object2
            var p2XTop = obj.Center.X + obj.Size2.X;
            var p2XBottom = obj.Center.X - obj.Size2.X;

            var p2ZTop = obj.Center.Z + obj.Size2.Z;
            var p2ZBottom = obj.Center.Z - obj.Size2.Z;





            if (p1XBottom >= p2XTop)
            {
                return false;
            }
            if (p1XTop <= p2XBottom)
            {
                return false;
            }
            if (p1ZBottom >= p2ZTop)
            {
                return false;
            }
            if (p1ZTop <= p2ZBottom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same X/Z test, but the first box is given by an explicit centre and half size instead of
        /// this object's own, for checking a position before moving there.
        /// </summary>
        public virtual bool IsIntersect2(Vector3 obj1_center, Vector3 obj1_size2, BaseObject obj2)
        {
            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max


            // object1
            var p1XTop = obj1_center.X + obj1_size2.X;
            var p1XBottom = obj1_center.X - obj1_size2.X;

            var p1ZTop = obj1_center.Z + obj1_size2.Z;
            var p1ZBottom = obj1_center.Z - obj1_size2.Z;


            //object2
            var p2XTop = obj2.Center.X + obj2.Size2.X;
            var p2XBottom = obj2.Center.X - obj2.Size2.X;

            var p2ZTop = obj2.Center.Z + obj2.Size2.Z;
            var p2ZBottom = obj2.Center.Z - obj2.Size2.Z;





            if (p1XBottom >= p2XTop)
            {
                return false;
            }
            if (p1XTop <= p2XBottom)
            {
                return false;
            }
            if (p1ZBottom >= p2ZTop)
            {
                return false;
            }
            if (p1ZTop <= p2ZBottom)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Full 3D box overlap including Y, using Size / 2, which equals Size2. As in IsIntersect2,
        /// shared faces do not count as overlap.
        /// </summary>
        public bool IsIntersect3(BaseObject obj)
        {
            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max


            // object1
            var p1XLeft = Center.X - Size.X / 2;
            var p1XRight = Center.X + Size.X / 2;

            var p1YTop = Center.Y + Size.Y / 2;
            var p1YDown = Center.Y - Size.Y / 2;

            var p1ZTop = Center.Z + Size.Z / 2;
            var p1ZBottom = Center.Z - Size.Z / 2;


            //object2
            var p2XTop = obj.Center.X + obj.Size.X / 2;
            var p2XBottom = obj.Center.X - obj.Size.X / 2;

            var p2YTop = obj.Center.Y + obj.Size.Y / 2;
            var p2YDown = obj.Center.Y - obj.Size.Y / 2;

            var p2ZTop = obj.Center.Z + obj.Size.Z / 2;
            var p2ZBottom = obj.Center.Z - obj.Size.Z / 2;


            

            if (p1XLeft >= p2XTop)
            {
                return false;
            }
            if (p2XBottom >= p1XRight)
            {
                return false;
            }
            if (p1ZBottom >= p2ZTop)
            {
                return false;
            }
            if (p2ZBottom >= p1ZTop)
            {
                return false;
            }
            if (p1YDown >= p2YTop)
            {
                return false;
            }
            if (p2YDown >= p1YTop)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns 0 when the X/Z footprints do not overlap; Y bounds are computed but not used.
        /// </summary>
        public float IntersectionSurface(BaseObject obj)
        {


            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max

            float result = 0;

            // object1
            var p1XLeft = Center.X - Size.X / 2;
            var p1XRight = Center.X + Size.X / 2;

            var p1YTop = Center.Y + Size.Y / 2;
            var p1YBottom = Center.Y - Size.Y / 2;

            var p1ZTop = Center.Z + Size.Z / 2;
            var p1ZBottom = Center.Z - Size.Z / 2;


            //object2
            var p2XLeft = obj.Center.X - obj.Size.X / 2;
            var p2XRight = obj.Center.X + obj.Size.X / 2;

            var p2YTop = obj.Center.Y + obj.Size.Y / 2;
            var p2YBottom = obj.Center.Y - obj.Size.Y / 2;

            var p2ZTop = obj.Center.Z + obj.Size.Z / 2;
            var p2ZBottom = obj.Center.Z - obj.Size.Z / 2;




            if (p1XLeft >= p2XRight) { return result; }
            if (p2XLeft >= p1XRight) { return result; }
            if (p1ZBottom >= p2ZTop) { return result; }
            if (p2ZBottom >= p1ZTop) { return result; }


            // When the boxes overlap, max(left) is below min(right), so both differences are
            // negative or zero and their product is the positive overlap area.
            float x_overlap = Math.Max(p1XLeft, p2XLeft) - Math.Min(p1XRight, p2XRight);
            float y_overlap = Math.Max(p1ZBottom, p2ZBottom) - Math.Min(p1ZTop, p2ZTop);

            result = y_overlap * x_overlap;






            return result;
        }

        /// <summary>
        /// Same as the plain overload, but it also returns the overlap extents; width and height
        /// stay 0 when there is no overlap.
        /// </summary>
        public float IntersectionSurface(BaseObject obj, out float width, out float height)
        {


            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max

            float result = 0;
            width = 0;
            height = 0;

            // object1
            var p1XLeft = Center.X - Size.X / 2;
            var p1XRight = Center.X + Size.X / 2;

            var p1YTop = Center.Y + Size.Y / 2;
            var p1YBottom = Center.Y - Size.Y / 2;

            var p1ZTop = Center.Z + Size.Z / 2;
            var p1ZBottom = Center.Z - Size.Z / 2;


            //object2
            var p2XLeft = obj.Center.X - obj.Size.X / 2;
            var p2XRight = obj.Center.X + obj.Size.X / 2;

            var p2YTop = obj.Center.Y + obj.Size.Y / 2;
            var p2YBottom = obj.Center.Y - obj.Size.Y / 2;

            var p2ZTop = obj.Center.Z + obj.Size.Z / 2;
            var p2ZBottom = obj.Center.Z - obj.Size.Z / 2;




            if (p1XLeft >= p2XRight) { return result; }
            if (p2XLeft >= p1XRight) { return result; }
            if (p1ZBottom >= p2ZTop) { return result; }
            if (p2ZBottom >= p1ZTop) { return result; }


            // Abs turns the negative difference into a length: [-1,1] against [0.5,2.5] gives max
            // 0.5, min 1, width 0.5.
            width = Math.Abs(Math.Max(p1XLeft, p2XLeft) - Math.Min(p1XRight, p2XRight));//x_overlap;
            height = Math.Abs(Math.Max(p1ZBottom, p2ZBottom) - Math.Min(p1ZTop, p2ZTop));//y_overlap;


            result = height * width;

            return result;
        }

        /// <summary>
        /// The first box comes from obj2_center and the half size obj2_size2, so no /2 is applied;
        /// the second is obj with its full Size halved.
        /// </summary>
        public float IntersectionSurface(BaseObject obj, Vector3 obj2_center, Vector3 obj2_size2, out float width, out float height)
        {


            // a_min - point1.min
            // a_max - point1.max
            // b_min - point2.min
            // b_max - point2.max

            float result = 0;
            width = 0;
            height = 0;

            // object1
            var p1XLeft = obj2_center.X - obj2_size2.X;
            var p1XRight = obj2_center.X + obj2_size2.X;

            var p1ZTop = obj2_center.Z + obj2_size2.Z;
            var p1ZBottom = obj2_center.Z - obj2_size2.Z;


            //object2
            var p2XLeft = obj.Center.X - obj.Size.X / 2;
            var p2XRight = obj.Center.X + obj.Size.X / 2;

            var p2YTop = obj.Center.Y + obj.Size.Y / 2;
            var p2YBottom = obj.Center.Y - obj.Size.Y / 2;

            var p2ZTop = obj.Center.Z + obj.Size.Z / 2;
            var p2ZBottom = obj.Center.Z - obj.Size.Z / 2;




            if (p1XLeft >= p2XRight) { return result; }
            if (p2XLeft >= p1XRight) { return result; }
            if (p1ZBottom >= p2ZTop) { return result; }
            if (p2ZBottom >= p1ZTop) { return result; }


            width = Math.Abs(Math.Max(p1XLeft, p2XLeft) - Math.Min(p1XRight, p2XRight));//x_overlap;
            height = Math.Abs(Math.Max(p1ZBottom, p2ZBottom) - Math.Min(p1ZTop, p2ZTop));//y_overlap;


            result = height * width;

            return result;
        }

        /// <summary>
        /// Takes the largest absolute axis distance between centres and returns true if it is below
        /// the combined half sizes on at least one axis.
        /// </summary>
        public bool IsIntersect(BaseObject obj)
        {
            var p = Center - obj.Center;
            float max_axis = Math.Max(Math.Abs(p.X), Math.Abs(p.Y));
            max_axis = Math.Max(max_axis, Math.Abs(p.Z));

            if (max_axis < Size2.X + obj.Size2.X) { return true; }
            if (max_axis < Size2.Y + obj.Size2.Y) { return true; }
            if (max_axis < Size2.Z + obj.Size2.Z) { return true; }

            return false;
        }



        public virtual void Die() { }

        public virtual void Update(MyGameTime game_time)
        {
            // The base update only advances timers; ObstacleActive replaces this whole method with
            // its own timing.
            UpdateTimers(game_time);
        }

        protected virtual void UpdateTimers(MyGameTime game_time)
        {
            // Both counters grow by the frame's UpdateCounter; Restart clears them and the
            // subclasses decide when ElapsedTime is reset.
            ElapsedTime += game_time.UpdateCounter;
            ElapsedTimeTotal += game_time.UpdateCounter;
        }

        /// <summary>
        /// Rises every geometry piece from Zinit to rest height Center.Y / Scale, with t as the
        /// eased progress over a duration of 1; it always returns false, so the caller must decide
        /// when the animation ends.
        /// </summary>
        public virtual bool UpdateInitAnimation(float t)
        {

            if (Zinit == 0)
            {
                Random rnd = new Random();
                // With the defaults Zinit lands between -25 and -50: NextDouble 0.4 gives -(0.4 *
                // 25 + 0) = -10, then -35.
                Zinit = -((float)rnd.NextDouble() * (ZinitMax - ZinitMin) + ZinitMin);
                Zinit -= 25;


            }

            for (int i = 0; i < Geometry3D.Count; i++)
            {
                // The easing works in unscaled units with start Zinit and change (rest - Zinit);
                // the result is multiplied by Scale to get world height.
                float y = Easing.OutSine(t, Zinit, (Center.Y / Scale) - Zinit, 1);
                Geometry3D[i].Position = new Vector3(Center.X, y * Scale, Center.Z);

                Geometry3D[i].Position += Geometry3DPosOffset[i];

            }


            return false;
        }

        /// <summary>
        /// Mirror of the rise animation: sinks each piece from rest height toward Zinit. X/Z are
        /// taken from Center plus the piece's offset, as in the rise animation.
        /// </summary>
        public virtual bool UpdateFinalAnimation(float t)
        {
            if (Zinit == 0)
            {
                Random rnd = new Random();
                Zinit = -((float)rnd.NextDouble() * (ZinitMax - ZinitMin) + ZinitMin);
                Zinit -= 25;


            }
            for (int i = 0; i < Geometry3D.Count; i++)
            {
                // Start is the rest height and change is (Zinit - rest), so the piece ends at
                // Zinit; the same random Zinit is used if none is set yet.
                float y = Easing.InSine(t, (Center.Y / Scale), Zinit - (Center.Y / Scale), 1);
                Geometry3D[i].Position = new Vector3(Center.X, y * Scale, Center.Z);
                Geometry3D[i].Position += Geometry3DPosOffset[i];

            }
            return false;
        }


        /// <summary>
        /// Each geometry piece draws itself with the shared effect.
        /// </summary>
        public virtual void Draw(Effect effect) 
        {
            for (int i = 0; i < Geometry3D.Count; i++)
            {
                Geometry3D[i].Draw(effect);
            }
        }


        public virtual void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            // The label is placed from grid coordinates, not from the world Center, with a fixed
            // depth of 1.
            DrawStringIn3D(sprite_batch, GraphicManager.FontGameObjects, camera, new Vector3(this.GridPosition.X, this.GridPosition.Y, 1), Energy.ToString(), Color, 1f);            
        }

        /// <summary>
        /// Projects text_pos with the camera view and flips Y so the result fits sprite screen
        /// space. The text is centred on that point through the half-size origin, and the projected
        /// Z is passed as the sprite layer depth.
        /// </summary>
        protected void DrawStringIn3D(SpriteBatch sprite_batch, SpriteFont font, Camera camera, Vector3 text_pos, string message, Color color, float scale = 1f)
        {
            Matrix flipY = Matrix.CreateScale(1, -1, 1);
            Vector3 screenPos = Vector3.Transform(text_pos, camera.View * flipY);
            var origin = font.MeasureString(message) / 2;
            // Scale 1 gives 100/60, about 1.67 times the font size; 0.8 gives about 1.33.
            float FontSize = (1.0f / 60.0f) * scale * 100;
            sprite_batch.DrawString(font, message, new Vector2(screenPos.X, screenPos.Y), color, 0, origin, FontSize, SpriteEffects.None, screenPos.Z);
            
        }
        /// <summary>
        /// Displacement since CenterPrev; while CenterPrev is still the zero vector, the result
        /// equals Center.
        /// </summary>
        public Vector3 MoveDelta()
        {
            return this.Center - CenterPrev;
        }

        /// <summary>
        /// Footprint corners in world units, in X/Z order bottom-left, bottom-right, top-right,
        /// top-left, so consecutive entries form the four edges.
        /// </summary>
        public Vector2[] GetBoundsScaled()
        {
            Vector2[] bounds = new Vector2[4];

            bounds[0] = new Vector2(Center.X - Size.X / 2, Center.Z - Size.Z / 2);
            bounds[1] = new Vector2(Center.X + Size.X / 2, Center.Z - Size.Z / 2);
            bounds[2] = new Vector2(Center.X + Size.X / 2, Center.Z + Size.Z / 2);
            bounds[3] = new Vector2(Center.X - Size.X / 2, Center.Z + Size.Z / 2);

            return bounds;
        }
        /// <summary>
        /// Grid-space square of half width 0.9 around the cell, slightly smaller than a unit-spaced
        /// neighbour distance, so adjacent cells do not share edges.
        /// </summary>
        public Vector2[] GetBoundsOnGrid()
        {
            Vector2[] bounds = new Vector2[4];

            var p = GridPosition.V2;

            var scale = 0.9f;

            bounds[0] = new Vector2(p.X - scale, p.Y - scale);
            bounds[1] = new Vector2(p.X + scale, p.Y - scale);
            bounds[2] = new Vector2(p.X + scale, p.Y + scale);
            bounds[3] = new Vector2(p.X - scale, p.Y + scale);

            return bounds;
        }

        /// <summary>
        /// Tests a segment against each of the four edges of the grid square; the modulo wraps
        /// index 3 back to 0 to close the square.
        /// </summary>
        public bool IsIntersect(Vector2 p1, Vector2 p2)
        {
            var bounds = GetBoundsOnGrid();
            for (int i = 0; i < bounds.Length; i++)
            {
                var cur_a = bounds[i];
                var cur_b = bounds[(i + 1) % bounds.Length];

                if (MyMath.IsIntersect(p1, p2, cur_a, cur_b))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// World-space version of the edge test that stops at the first edge hit in corner order
        /// and returns that hit point and parameter u; both keep their zero defaults when nothing
        /// is hit.
        /// </summary>
        public bool IsIntersectScaled(Vector2 p1, Vector2 p2, out Vector2 intersection, out float u)
        {
            intersection = new Vector2();
            u = 0;

            var bounds = GetBoundsScaled();
            for (int i = 0; i < bounds.Length; i++)
            {
                var cur_a = bounds[i];
                var cur_b = bounds[(i + 1) % bounds.Length];

                if (MyMath.IsIntersect(p1, p2, cur_a, cur_b, out intersection, out u))
                {
                    return true;
                }
            }

            return false;
        }






        /// <summary>
        /// Int32.Parse throws if the attribute is missing or not an integer, so the X and Y
        /// attributes must be present.
        /// </summary>
        protected void LoadPos(XmlReader reader)
        {
            Cell pos = new Cell();
            pos.X = Int32.Parse(reader["X"]);
            pos.Y = Int32.Parse(reader["Y"]);

            SetPosition(pos);
        }

        protected void LoadLevel(XmlReader reader)
        {
            Level = Int32.Parse(reader["Level"]);
        }
        protected void LoadTeam(XmlReader reader)
        {
            Team = Int32.Parse(reader["Team"]);
        }

        protected void LoadEnergy(XmlReader reader)
        {
            // Energy is stored under the attribute name "Health", matching SaveEnergy.
            Energy = Int32.Parse(reader["Health"]);
        }




        protected void SaveType(XmlWriter writer)
        {
            // Written attribute names match the Load helpers, so a saved object can be read back
            // by them.
            writer.WriteAttributeString("Type", Type.ToString());
        }

        protected void SaveTeam(XmlWriter writer)
        {
            writer.WriteAttributeString("Team", Team.ToString());
        }
        
        protected void SaveLevel(XmlWriter writer)
        {
            writer.WriteAttributeString("Level", Level.ToString());
        }

        protected void SaveEnergy(XmlWriter writer)
        {
            writer.WriteAttributeString("Health", Energy.ToString());
        }

        protected void SavePos(XmlWriter writer)
        {
            writer.WriteAttributeString("X", GridPosition.X.ToString());
            writer.WriteAttributeString("Y", GridPosition.Y.ToString());
        }

        /// <summary>
        /// An override opens the object's XML element, SaveObjectParams writes its attributes, and
        /// SaveObjectClassEnd closes the element, so the three must be called in that order.
        /// </summary>
        protected virtual void SaveObjectClass(XmlWriter writer) { }

        public virtual void SaveObjectParams(XmlWriter writer) { }

        protected virtual void SaveObjectClassEnd(XmlWriter writer)
        {
            writer.WriteEndElement();
        }



        //*************************************************************
        public int Scale {get; protected set;}
        public int TeamOld { get { return _team_old; } protected set { _team_old = value; } }
        /// <summary>
        /// Setting Team saves the previous value in TeamOld, runs the SetTeam hook and then raises
        /// OnTeamChange, so listeners see the hook's changes.
        /// </summary>
        public int Team { get { return _team; } protected set { _team_old = _team; _team = value; SetTeam(); if (OnTeamChange != null) { OnTeamChange(this, new EventArgs()); } } }
        public int Level { get { return _level; } protected set { _level = value; SetLevel(); } }
        public Color Color { get { return _color; } protected set { _color = value; } }
        /// <summary>
        /// Size2 is only updated here, so Size must always be set as a whole vector for Size2 to
        /// stay half of it.
        /// </summary>
        public Vector3 Size { get { return _size; } set { _size = value; _size2 = _size / 2; SetSize(); } }
        public Vector3 Size2 { get { return _size2; } }
        public int Energy { get; set; }
        public Cell GridPosition {get; protected set;}
        public List<Cell> ActiveZone {get; protected set;}
        public bool CanCollide {get; protected set;}
        public int ElapsedTime {get; protected set;}
        public int ElapsedTimeTotal { get; protected set; }

        public ObjectType Type { get; protected set; }
        public List<Graphic3D.BaseObject3D> Geometry3D { get; set; }

        /// <summary>
        /// Both bounding box properties read the first geometry piece, so they need
        /// InitializeGeometry to have added at least one.
        /// </summary>
        public Vector3 BoundingBoxMin { get { return Geometry3D[0].BoundingBoxMinWorld; } }
        public Vector3 BoundingBoxMax { get { return Geometry3D[0].BoundingBoxMaxWorld; } }
    }
}

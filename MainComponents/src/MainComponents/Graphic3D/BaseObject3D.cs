/*
 * Base for drawable 3D objects that keep a World matrix, cached colour vectors and an optional
 * BEPU physics box in step with Position and Size. The constructor sets colour, size and position
 * through the property setters, then calls BuildGeometry, BuildPhysics and ComputeBoudingBox in
 * that order. Each Position or Size assignment rebuilds World through the virtual SetPosition,
 * moves the physics mover's target and recomputes world-space bounds. Draw writes effect
 * parameters in SetEffectParams and then issues the draw in DrawGeometry, and subclasses override
 * these steps to change matrix layout, shader state or geometry source.
 */
using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Paths.PathFollowing;
using MainComponents.Managers;
using MainComponents.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MainComponents.Graphic3D
{
    public abstract class BaseObject3D
    {
        private Vector3 _position;
        private Color _color;
        private Color _ambient_color;
        protected int PrimitiveStartIndex;
        protected int PrimitivesNum;
        /// <summary>
        /// Local-space corners of the geometry, filled by BuildGeometry in subclasses; they stay
        /// zero until then, and ComputeBoudingBox maps them into BoundingBoxMinWorld and
        /// BoundingBoxMaxWorld.
        /// </summary>
        public Vector3 BoundingBoxMin;
        public Vector3 BoundingBoxMax;
        public Matrix World;
        protected Vector3 ColorV3;
        protected Vector4 ColorV4;
        protected Vector3 AmbientColorV3;
        protected Vector4 AmbientColorV4;
        public GeometryShape Shape;
        public Texture2D Texture;
        public Texture2D TextureBloom;
        public bool IsStatic;
        public float TextureBlending;
        public Texture2D Texture2;
        protected VertexBuffer VertexBuffer;
        protected IndexBuffer IndexBuffer;
        protected List<VertexPositionNormalTextureBinormalTangent> Vertices;
        public bool PhysicsInitialized;
        public Entity PhysicsBox;
        public EntityMover PhysicsMover;
        /// <summary>
        /// Draw does nothing while this is false, and nothing in this class sets it, so subclasses
        /// or callers must switch it on.
        /// </summary>
        public bool IsVisible;

        protected bool CreatePhysicalObject = true;
        protected Vector3 _size;
        public bool AlphaTexture = true;
        public float Texture12Blending = 1;

        public Vector3 Size
        {
            get => _size;
            // The order matters: World is rebuilt first so ComputeBoudingBox uses the new matrix.
            // During construction PhysicsBox is still null, so SetPositionPhysics returns early.
            set
            {
                _size = value;
                SetPosition();
                SetPositionPhysics();
                ComputeBoudingBox();
            }
        }

        public Vector3 Position
        {
            get => _position;
            set
            {
                _position = value;
                SetPosition();
                SetPositionPhysics();
                ComputeBoudingBox();
            }
        }

        public Vector3 BoundingBoxMinWorld { get; protected set; }
        public Vector3 BoundingBoxMaxWorld { get; protected set; }

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                ColorV3 = _color.ToVector3();
                ColorV4 = _color.ToVector4();
                SetColor();
            }
        }

        public Color AmbientColor
        {
            get => _ambient_color;
            set
            {
                _ambient_color = value;
                AmbientColorV3 = _ambient_color.ToVector3();
                AmbientColorV4 = _ambient_color.ToVector4();
                SetAmbientColor();
            }
        }

        public bool Bloom { get; set; }

        public bool DirectionalLight { get; set; }

        public bool Fog { get; set; }

        public BaseObject3D(Vector3 position, Color color)
          : this(position, color, Vector3.One)
        {
        }

        public BaseObject3D(Vector3 position, Color color, Vector3 size)
          : this(position, color, size, true)
        {
        }

        public BaseObject3D(Vector3 position, Color color, Vector3 size, bool create_physical_object)
        {
            // Starts World as the identity (a translation by zero), which the base SetPosition
            // depends on because it only overwrites the translation row.
            this.World = Matrix.CreateTranslation(new Vector3(0.0f));
            // These setters call the virtual SetPosition before the subclass constructor body has
            // run, so overrides see only fields set by initializers or earlier here. Size is
            // applied while Position is still zero, then Position is applied.
            this.Color = color;
            this.Size = size;
            this.Bloom = false;
            this.Fog = true;
            this.DirectionalLight = true;
            this.Position = position;
            this.CreatePhysicalObject = create_physical_object;
            // BuildGeometry fills the local corners, so the bounds are recomputed after it;
            // BuildPhysics reads the final Position and Size.
            this.BuildGeometry();
            this.BuildPhysics();
            this.ComputeBoudingBox();
        }

        protected abstract void BuildGeometry();

        protected virtual void BuildPhysics()
        {
            if (!this.CreatePhysicalObject)
                return;
            // Box entity centred on Position with edge lengths equal to Size, e.g. Size (2,1,1)
            // gives a 2 by 1 by 1 box.
            this.PhysicsBox = (Entity)new Box(new BEPUutilities.Vector3((float)this.Position.X, (float)this.Position.Y, (float)this.Position.Z), (float)this.Size.X, (float)this.Size.Y, (float)this.Size.Z);
            this.PhysicsMover = new EntityMover(this.PhysicsBox);
        }

        /// <summary>
        /// Writes only the translation row (M41 to M43), keeping any scale or rotation already in
        /// World.
        /// </summary>
        protected virtual void SetPosition()
        {
            this.World.M41 = this.Position.X;
            this.World.M42 = this.Position.Y;
            this.World.M43 = this.Position.Z;
        }

        /// <summary>
        /// Replaces the whole matrix without touching Position, the physics target or the world
        /// bounds.
        /// </summary>
        public void SetWord(Matrix world)
        {
            this.World = world;
        }

        /// <summary>
        /// Copies only the translation row of world; _position, physics and bounds are not updated.
        /// </summary>
        public void SetPosition(Matrix world)
        {
            this.World.M41 = world.M41;
            this.World.M42 = world.M42;
            this.World.M43 = world.M43;
        }

        /// <summary>
        /// Offsets the stored position in place; unlike the Position setter it does not recompute
        /// world bounds.
        /// </summary>
        private void AddToPostion(Vector3 move)
        {
            this._position.X += move.X;
            this._position.Y += move.Y;
            this._position.Z += move.Z;
            this.SetPosition();
            this.SetPositionPhysics();
        }

        protected virtual void SetPositionPhysics()
        {
            if (this.PhysicsBox == null || this.PhysicsMover == null)
                return;
            this.PhysicsMover.TargetPosition = new BEPUutilities.Vector3((float)this.Position.X, (float)this.Position.Y, (float)this.Position.Z);
        }

        protected virtual void SetColor()
        {
        }

        protected virtual void SetAmbientColor()
        {
        }

        protected void ComputeBoudingBox()
        {
            // Transforms just the two local corners by World, e.g. corners (-0.5,-0.5,-0.5) and
            // (0.5,0.5,0.5) under a translation by (10,0,0) become (9.5,-0.5,-0.5) and
            // (10.5,0.5,0.5).
            this.BoundingBoxMinWorld = Vector3.Transform(this.BoundingBoxMin, this.World);
            this.BoundingBoxMaxWorld = Vector3.Transform(this.BoundingBoxMax, this.World);
        }

        public virtual void Draw(Effect effect)
        {
            if (!this.IsVisible)
                return;
            this.SetEffectParams(effect);
            this.DrawGeometry(effect);
        }

        public virtual void SetEffectParams(Effect effect)
        {
            if (effect is BasicEffect)
            {
                ((effect as BasicEffect)).TextureEnabled = false;
                ((effect as BasicEffect)).DiffuseColor = this.ColorV3;
                ((effect as BasicEffect)).World = this.World;
            }
            else
            {
                // Only an effect named exactly Effect/Lighting gets lighting parameters; values
                // persist on the Effect between draws, so each texture flag is reset to false
                // before the checks below turn them on for this object.
                if (string.Compare(effect.Name, "Effect/Lighting") == 0)
                {
                    effect.Parameters["DiffuseColor"].SetValue(this.ColorV4);
                    effect.Parameters["AmbientColor"].SetValue(this.AmbientColorV3);
                    effect.Parameters["BloomEnabled"].SetValue(this.Bloom);
                    effect.Parameters["DirectionalLightEnabled"].SetValue(this.DirectionalLight);
                    effect.Parameters["UseTextureAlpha"].SetValue(false);
                    effect.Parameters["TextureEnabled"].SetValue(false);
                    effect.Parameters["Texture2Enabled"].SetValue(false);
                    effect.Parameters["Texture3Enabled"].SetValue(false);
                    Texture texture = this.Texture;
                    if (texture != null)
                    {
                        effect.Parameters["TextureEnabled"].SetValue(true);
                        effect.Parameters["UseTextureAlpha"].SetValue(true);
                        effect.Parameters["TextureColor"].SetValue(this.ColorV4);
                        effect.Parameters["Texture"].SetValue(texture);
                    }
                    texture = this.Texture2;
                    if (texture != null)
                    {
                        effect.Parameters["Texture2Enabled"].SetValue(true);
                        effect.Parameters["Texture2Color"].SetValue(this.ColorV4);
                        effect.Parameters["Texture2"].SetValue(texture);
                    }
                }
                effect.Parameters["World"].SetValue(this.World);
            }
        }

        public virtual void DrawGeometry(Effect effect)
        {
            // Draws PrimitivesNum triangles from PrimitiveStartIndex per pass as a non-indexed
            // list, from whatever vertex buffer is bound on the device; no buffer is bound here.
            foreach (var currentTechniquePass in effect.CurrentTechnique.Passes)
            {
                currentTechniquePass.Apply();
                GraphicManager.Device.DrawPrimitives(PrimitiveType.TriangleList, this.PrimitiveStartIndex, this.PrimitivesNum);
            }
        }
    }
}

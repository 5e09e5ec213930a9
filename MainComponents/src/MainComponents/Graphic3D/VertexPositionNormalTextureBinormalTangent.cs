/*
 * Custom vertex format carrying position, normal, texture coordinate, binormal and tangent. The
 * static VertexDeclaration describes the byte layout to the graphics device, and the IVertexType
 * implementation hands it out so that vertex buffers of this struct can be created. Conversions to
 * and from VertexPositionNormalTexture move the three shared fields. Binormal and tangent can be
 * set only through the first constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents.Graphic3D
{
    public struct VertexPositionNormalTextureBinormalTangent : IVertexType
    {
        /// <summary>
        /// Field order must match the declaration offsets. C# structs are laid out in order by
        /// default, so position takes bytes 0-11, normal 12-23, texture coordinate 24-31, binormal
        /// 32-43 and tangent 44-55, a 56-byte stride.
        /// </summary>
        private Vector3 VertexPosition;
        private Vector3 VertexNormal;
        private Vector2 VertexTextureCoordinate;
        
        private Vector3 VertexBinormal;
        private Vector3 VertexTangent;

        /// <summary>
        /// Offsets step by 12 for each Vector3 and by 8 for the Vector2; reordering the fields or
        /// the elements without updating both breaks the layout.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3,VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0),
            new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0)
        );

        // Constructor
        public VertexPositionNormalTextureBinormalTangent(Vector3 pos, Vector3 normal, Vector2 textureCoordinate
            , Vector3 binormal, Vector3 tangent)
        {
            this.VertexPosition = pos;
            this.VertexNormal = normal;
            this.VertexTextureCoordinate = textureCoordinate;

            this.VertexBinormal = binormal;
            this.VertexTangent = tangent;
        }

        // Constructor
        public VertexPositionNormalTextureBinormalTangent(VertexPositionNormalTexture vert)
        {
            this.VertexPosition = vert.Position;
            this.VertexNormal = vert.Normal;
            this.VertexTextureCoordinate = vert.TextureCoordinate;

            // Binormal and tangent stay zero after this conversion.
            this.VertexBinormal = Vector3.Zero;
            this.VertexTangent = Vector3.Zero;
        }

        /// <summary>
        /// Returns a VertexPositionNormalTexture built from the three shared fields; binormal and
        /// tangent are dropped.
        /// </summary>
        public VertexPositionNormalTexture ToVertexPositionNormalTextureBinormalTangent()
        {
            return new VertexPositionNormalTexture(this.Position, this.Normal, this.TextureCoordinate);
        }

        // Public properties
        public Vector3 Position
        {
            get { return this.VertexPosition; }
            set { this.VertexPosition = value; }
        }

        public Vector3 Normal
        {
            get { return this.VertexNormal; }
            set { this.VertexNormal = value; }
        }

        public Vector2 TextureCoordinate
        {
            get { return this.VertexTextureCoordinate; }
            set { this.VertexTextureCoordinate = value; }
        }
        /// <summary>
        /// The explicit implementation returns the same static declaration for every vertex.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}

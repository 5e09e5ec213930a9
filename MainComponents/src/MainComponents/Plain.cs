/*
 * Builds one flat quad as a six-vertex triangle list in a GPU vertex buffer and draws it with a
 * caller-supplied BasicEffect. The vertices are stored in world coordinates with the colour baked
 * into each one. Moving or recolouring the quad edits the kept vertex list in place and uploads it
 * to the same buffer again. The constructors must set Color before the buffer exists, because the
 * Color setter tries to rebuild vertices and only skips that while the buffer is null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Managers;

namespace MainComponents
{
    public class Plain
    {
        private Vector3 _position;
        private Color _color;
        private Vector3 Size;

        /// <summary>
        /// Center and World are recomputed on every move but are not passed to Draw; the vertex
        /// positions alone place the quad.
        /// </summary>
        private Matrix Center;
        private Matrix World;

        private VertexBuffer CubeVertexBuffer;

        public Vector3 Position { get { return _position; } private set { _position = value; } }
        /// <summary>
        /// Setting the colour rewrites every vertex with a zero offset, so only the colour changes.
        /// </summary>
        public Color Color { get { return _color; } set { _color = value; RebuildVertices(Vector3.Zero); } }

        /// <summary>
        /// Kept after upload so later moves and colour changes can rewrite the buffer from it.
        /// </summary>
        private List<VertexPositionColor> Vertices = new List<VertexPositionColor>();

        public Plain(Vector3 position, Color color)
        {
            Position = position;
            // The buffer is still null here, so RebuildVertices returns at once; BuildVertex later
            // picks up this colour.
            Color = color;
            Size = new Vector3(1, 1, 1);
            UpdatePosition();

            // Corners span X and Y at the quad's own Z, so the default quad is a 1 by 1 square
            // with its lower-left corner at Position.
            BuildFace(Position + new Vector3(0, 0, 0), Position + new Vector3(Size.X, Size.Y, 0));

            CubeVertexBuffer = new VertexBuffer(GraphicManager.Device, VertexPositionColor.VertexDeclaration, Vertices.Count, BufferUsage.WriteOnly);
            CubeVertexBuffer.SetData(Vertices.ToArray());
        }

        public Plain(Vector3 position, Color color, Vector3 size)
        {
            Position = position;
            Color = color;
            Size = size;
            UpdatePosition();

            // Corners here run from (Size.X, 0) to (0, Size.Y), so the diagonal, and with it the
            // triangle winding, is the mirror of the other constructor's.
            BuildFace(Position + new Vector3(Size.X, 0, 0), Position + new Vector3(0, Size.Y, 0));
            
            CubeVertexBuffer = new VertexBuffer(GraphicManager.Device, VertexPositionColor.VertexDeclaration, Vertices.Count, BufferUsage.WriteOnly);
            CubeVertexBuffer.SetData(Vertices.ToArray());
        }

        private void UpdatePosition()
        {
            // With Position (1,1,0) and Size (1,1,1), Center translates by (0.5,0.5,-0.5) and
            // World by (1.5,1.5,-0.5).
            Center = Matrix.CreateTranslation(Position + -Size / 2);
            Matrix Translation = Matrix.CreateTranslation(Position);

            this.World = Center * Translation;
        }

        /// <summary>
        /// Takes two opposite corners and emits triangles (p1, corner below, p2) and (p2, corner
        /// beside, p1), so six vertices make one quad.
        /// </summary>
        private void BuildFace(Vector3 p1, Vector3 p2)
        {
            Vertices.Add(BuildVertex(p1.X, p1.Y, p1.Z));//Top Left//0
            Vertices.Add(BuildVertex(p1.X, p2.Y, p1.Z));//Bottom Left//1
            Vertices.Add(BuildVertex(p2.X, p2.Y, p2.Z));//Bottom Right//2
            Vertices.Add(BuildVertex(p2.X, p2.Y, p2.Z));//Bottom Right
            Vertices.Add(BuildVertex(p2.X, p1.Y, p2.Z));//Top Right//4
            Vertices.Add(BuildVertex(p1.X, p1.Y, p1.Z));//Top Left
        }

        /// <summary>
        /// When p1 and p2 share Y, the four corners lie in the XZ plane and the triangles are
        /// (0,1,2) and (0,2,3).
        /// </summary>
        private void BuildFaceHorizontal(Vector3 p1, Vector3 p2)
        {
            Vertices.Add(BuildVertex(p1.X, p1.Y, p1.Z));//0
            Vertices.Add(BuildVertex(p2.X, p1.Y, p1.Z));//1
            Vertices.Add(BuildVertex(p2.X, p2.Y, p2.Z));//2
            Vertices.Add(BuildVertex(p1.X, p1.Y, p1.Z));//0
            Vertices.Add(BuildVertex(p2.X, p2.Y, p2.Z));//2
            Vertices.Add(BuildVertex(p1.X, p1.Y, p2.Z));//3
        }

        private VertexPositionColor BuildVertex(float x, float y, float z)
        {
            return new VertexPositionColor(new Vector3(x, y, z), Color);
        }

        public void SetTrasnaltion(Vector3 translation)
        {
            // The offset is taken against the old Position before it is overwritten. Moving from
            // (0,0,0) to (2,0,0) shifts every vertex by (2,0,0).
            Vector3 offset = translation - Position;
            Position = translation;
            UpdatePosition();
            RebuildVertices(offset);
        }

        private void RebuildVertices(Vector3 offset)
        {
            if (CubeVertexBuffer == null) return;
            for (int i = 0; i < Vertices.Count; i++)
                Vertices[i] = new VertexPositionColor(Vertices[i].Position + offset, Color);
            CubeVertexBuffer.SetData(Vertices.ToArray());
        }

        public void Draw(BasicEffect effect)
        {
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                GraphicManager.Device.SetVertexBuffer(CubeVertexBuffer);
                // Six vertices divided by three gives the two triangles of the quad.
                GraphicManager.Device.DrawPrimitives(PrimitiveType.TriangleList, 0,
                    CubeVertexBuffer.VertexCount / 3);
            }

        }
    }
}

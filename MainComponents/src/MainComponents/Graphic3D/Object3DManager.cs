/*
 * Builds unit-sized cubes, planes and model-derived meshes as triangle lists, appends their
 * vertices to one shared static list, and uploads that whole list as a single vertex buffer bound
 * to the graphics device. Each public Create method returns where its mesh lies in that list, as a
 * first vertex and a triangle count, plus an axis-aligned bounding box computed from those
 * vertices. Every Create method except CreateCustomCube builds its shape once and caches the
 * range, so repeated calls cost only the bounding-box scan. After any build the vertex buffer is
 * recreated from the full list. Ranges handed out earlier stay valid because the list only grows.
 * Callers bind the buffer (SetVB rebinds it) and draw primitives_number triangles starting at
 * start_index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Managers;
using System;
using System.Collections.Generic;

namespace MainComponents.Graphic3D
{
    /// <summary>
    /// Holds no per-instance data: the vertex list, the range caches and the device buffer are
    /// shared by every caller, and vertices are never removed, so the list and buffer grow with
    /// each new shape built.
    /// </summary>
    public static class Object3DManager
    {
        #region Generation Structure
        #region Cube simple
        /// <summary>
        /// Every vertex of every shape, in triangle-list order, three per triangle. Builders append
        /// at the end and take the count before appending as the shape's start, so a shape's
        /// vertices keep fixed positions.
        /// </summary>
        private static System.Collections.Generic.List<VertexPositionNormalTextureBinormalTangent> Vertices = new System.Collections.Generic.List<VertexPositionNormalTextureBinormalTangent>();

        /// <summary>
        /// Cache for the unit textured cube. It is null until first built; then [0] is the first
        /// vertex index in Vertices and [1] the number of triangles. Both
        /// CreateUnityCubeTexturedOneFace overloads use it.
        /// </summary>
        private static int[] VertexIndexUnityCubeTextured = null;
        /// <summary>
        /// Same two-slot layout, for the cube whose front face uses transposed texture coordinates.
        /// </summary>
        private static int[] VertexIndexUnityCubeTextured2 = null;
        /// <summary>
        /// Same two-slot layout, for the horizontal textured plane built at (0, -1, 0).
        /// </summary>
        private static int[] VertexIndexUnityPlaneTextured = null;
        /// <summary>
        /// Same two-slot layout, shared by CreateUnityPlaneTexturedForBillboard and
        /// CreateUnityPlaneForBillboard: whichever of the two runs first fills it, and the other
        /// then returns that same range.
        /// </summary>
        private static int[] VertexIndexUnityPlaneTexturedBillboards = null;
        /// <summary>
        /// One cached range per requested position, keyed by exact Vector3 equality, so positions
        /// that differ in any component get separate planes.
        /// </summary>
        private static Dictionary<Vector3, int[]> VertexIndexUnityPlaneBillboardTextured = new Dictionary<Vector3, int[]>();

        /// <summary>
        /// Range cache for the cube read from GraphicManager.SimpleCube.
        /// </summary>
        private static int[] VertexIndexTowerCubeTextured = null;
        /// <summary>
        /// Range cache for the mesh read from GraphicManager.Icosphere.
        /// </summary>
        private static int[] VertexIndexTowerIcosphereTextured = null;

        /// <summary>
        /// Not cached: every call appends a new untextured cube of 36 vertices (12 triangles)
        /// centred on position and recreates the whole vertex buffer. Example: position (2, 0, 0)
        /// gives min (1.5, -0.5, -0.5) and max (2.5, 0.5, 0.5).
        /// </summary>
        public static void CreateCustomCube(Vector3 position, out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            BuildCube(position, out start_index, out primitives_number);
            GetBoundingBox(start_index, primitives_number, out min, out max);
            // Comes last because the buffer is rebuilt from the whole list, which must already
            // hold the new cube; the box is read from the CPU list, so it can be computed before
            // this upload.
            UpdateVertexBuffer();
        }

        public static void CreateUnityCubeTexturedOneFace(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            // A null cache means the cube has not been built yet. Only then are vertices appended
            // and the buffer rebuilt, so later calls add nothing to the list.
            if (VertexIndexUnityCubeTextured == null)
            {
                VertexIndexUnityCubeTextured = new int[2];

                // Built at the origin, so the cube spans -0.5 to 0.5 on every axis. Six faces of
                // six vertices give 36 vertices, and primitives_number is 36 / 3 = 12.
                BuildCubeTextured(new Vector3(0f, 0f, 0f), out start_index, out primitives_number);

                VertexIndexUnityCubeTextured[0] = start_index;
                VertexIndexUnityCubeTextured[1] = primitives_number;

                // The new vertices exist only in the CPU list until this upload; without it the
                // bound buffer would not contain the range handed out.
                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityCubeTextured[0];
            primitives_number = VertexIndexUnityCubeTextured[1];

            // Recomputed on every call rather than cached; for this cube it always comes out as
            // (-0.5, -0.5, -0.5) to (0.5, 0.5, 0.5).
            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Same cache-then-return flow as CreateUnityCubeTexturedOneFace, but with its own cache
        /// and BuildCubeTextured2, so both cubes can sit side by side in the list with different
        /// front-face texture mapping.
        /// </summary>
        public static void CreateUnityCubeTexturedOneFace2(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexUnityCubeTextured2 == null)
            {
                VertexIndexUnityCubeTextured2 = new int[2];

                BuildCubeTextured2(new Vector3(0f, 0f, 0f), out start_index, out primitives_number);

                VertexIndexUnityCubeTextured2[0] = start_index;
                VertexIndexUnityCubeTextured2[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityCubeTextured2[0];
            primitives_number = VertexIndexUnityCubeTextured2[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Shares VertexIndexUnityCubeTextured with the parameterless overload, so whichever runs
        /// first builds the cube and both then return the same range and box.
        /// </summary>
        public static void CreateUnityCubeTexturedOneFace(List<VertexPositionNormalTextureBinormalTangent> vertex, out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexUnityCubeTextured == null)
            {
                VertexIndexUnityCubeTextured = new int[2];

                BuildCubeTextured(new Vector3(0f, 0f, 0f), out start_index, out primitives_number);

                VertexIndexUnityCubeTextured[0] = start_index;
                VertexIndexUnityCubeTextured[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityCubeTextured[0];
            primitives_number = VertexIndexUnityCubeTextured[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Takes its triangles from GraphicManager.SimpleCube rather than from the hand-written
        /// faces, so the per-face texture mapping comes from the model's own coordinates. Its range
        /// and box depend on that model's contents.
        /// </summary>
        public static void CreateUnityCubeTexturedDifferentFaces(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexTowerCubeTextured == null)
            {
                VertexIndexTowerCubeTextured = new int[2];

                BuildCubeTexturedFromModel(out start_index, out primitives_number);

                VertexIndexTowerCubeTextured[0] = start_index;
                VertexIndexTowerCubeTextured[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexTowerCubeTextured[0];
            primitives_number = VertexIndexTowerCubeTextured[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Same flow as CreateUnityCubeTexturedDifferentFaces, reading GraphicManager.Icosphere.
        /// The triangle count is the model's total index count divided by three.
        /// </summary>
        public static void CreateIcosphereTextured(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexTowerIcosphereTextured == null)
            {
                VertexIndexTowerIcosphereTextured = new int[2];

                BuildIcosphereTexturedFromModel(out start_index, out primitives_number);

                VertexIndexTowerIcosphereTextured[0] = start_index;
                VertexIndexTowerIcosphereTextured[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexTowerIcosphereTextured[0];
            primitives_number = VertexIndexTowerIcosphereTextured[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// The GPU copy of Vertices. It is replaced by a new buffer sized to the full list after
        /// each build, so it holds every shape built so far.
        /// </summary>
        private static VertexBuffer VertexBuffer;

        /// <summary>
        /// Creates a buffer exactly Vertices.Count long with the custom vertex declaration, copies
        /// the whole list in and binds it. The full list is uploaded each time, not only the new
        /// part, so every build copies all earlier vertices again. WriteOnly marks the buffer as
        /// filled from the CPU and not read back.
        /// </summary>
        private static void UpdateVertexBuffer()
        {
            // GraphicManager.Device must already exist when a Create method first builds a shape,
            // because the buffer is created on it.
            VertexBuffer = new VertexBuffer(GraphicManager.Device, VertexPositionNormalTextureBinormalTangent.VertexDeclaration, Vertices.Count, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTextureBinormalTangent>(Vertices.ToArray());

            // Binding here makes the newest buffer current and replaces whatever vertex buffer the
            // caller had bound.
            GraphicManager.Device.SetVertexBuffer(VertexBuffer);
        }

        #region oblems
        private static void BuildCubeTexturedFromModel(out int start_index, out int primitives_number)
        {
            // Taken before appending, so it is the index of the model's first vertex in the shared
            // list.
            start_index = Vertices.Count;

            // The model's indexed geometry arrives already expanded into a flat triangle list.
            Vertices.AddRange(GetVerticesModel(GraphicManager.SimpleCube));

            // Integer division: if the total index count is not a multiple of three, the trailing
            // vertices fall outside the reported range.
            primitives_number = (Vertices.Count - start_index) / 3;
        }

        private static void BuildIcosphereTexturedFromModel(out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            Vertices.AddRange(GetVerticesModel(GraphicManager.Icosphere));

            primitives_number = (Vertices.Count - start_index) / 3;
        }

        /// <summary>
        /// Turns a loaded model into a plain vertex list by looking up every index in its part's
        /// vertex array, so shared corners are duplicated and no index buffer is needed. Example: a
        /// part with 4 vertices and indices 0,1,2,2,1,3 yields 6 vertices, two triangles. The parts
        /// of all meshes are concatenated in order. Vertex data is read back as
        /// VertexPositionNormalTextureBinormalTangent and indices as 16-bit values, so the model
        /// content must use that vertex layout and 16-bit indices.
        /// </summary>
        private static List<VertexPositionNormalTextureBinormalTangent> GetVerticesModel(Model model)
        {
            List<VertexPositionNormalTextureBinormalTangent> vertex = new List<VertexPositionNormalTextureBinormalTangent>();

            // on itère sur chaque objet/mesh de la scène
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Dans chaque objet, il y a plusieurs parties
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // on récupère les sommets de chaque partie de l'objet
                    VertexPositionNormalTextureBinormalTangent[] vertex_part = new VertexPositionNormalTextureBinormalTangent[part.VertexBuffer.VertexCount];
                    // Reads the part's whole vertex buffer from its start, so indices are resolved
                    // against element zero of that buffer.
                    part.VertexBuffer.GetData<VertexPositionNormalTextureBinormalTangent>(vertex_part);

                    // on récupère les indexs pour transformer le TriangleStrip en TriangleList
                    short[] index = new short[part.IndexBuffer.IndexCount];
                    // Each index must be below the part's vertex count, or the lookup below throws
                    // IndexOutOfRangeException.
                    part.IndexBuffer.GetData<short>(index);

                    // on ajoute dans la liste des vertex la suite des indexs
                    foreach (short i in index)
                        vertex.Add(vertex_part[i]);
                }
            }

            // Empty when the model has no meshes or parts; the callers then report zero triangles.
            return vertex;
        }
        #endregion

        /// <summary>
        /// Appends the six untextured faces of six vertices each, so every cube adds 36 vertices
        /// and reports 12 triangles. No texture coordinates are set on these vertices.
        /// </summary>
        private static void BuildCube(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            // on génère tous les objets composants le cube
            BuildFrontFace(position);
            BuildBackFace(position);
            BuildLeftFace(position);
            BuildRightFace(position);
            BuildTopFace(position);
            BuildBottomFace(position);

            // Same formula as every builder: vertices added divided by three, one triangle per
            // three list entries.
            primitives_number = (Vertices.Count - start_index) / 3;
        }

        #region Cube Textured
        /// <summary>
        /// Builds a single horizontal textured face once. Its box runs from (-0.5, -0.5, -0.5) to
        /// (0.5, -0.5, 0.5), so it is flat in y; it has six vertices and two triangles.
        /// </summary>
        public static void CreateUnityPlaneTextured(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexUnityPlaneTextured == null)
            {
                VertexIndexUnityPlaneTextured = new int[2];

                // The -1 offset moves the top face, normally 0.5 above its centre, down to y =
                // -0.5, the level of the unit cube's bottom.
                BuildPlaneTextured(new Vector3(0f, -1f, 0f), out start_index, out primitives_number);

                VertexIndexUnityPlaneTextured[0] = start_index;
                VertexIndexUnityPlaneTextured[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityPlaneTextured[0];
            primitives_number = VertexIndexUnityPlaneTextured[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// The plane is horizontal at pos.y + 0.5 because BuildPlaneTextured uses the top face.
        /// Example: pos (3, 0, 1) gives a box from (2.5, 0.5, 0.5) to (3.5, 0.5, 1.5). Each new
        /// position adds six vertices and re-uploads the whole buffer.
        /// </summary>
        public static void CreateUnityPlaneBillboardTextured(Vector3 pos, out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            // One plane is cached per position. The plane for pos is built only the first time
            // that position is requested; later calls with the same pos return the stored range.
            int[] indices;
            if (!VertexIndexUnityPlaneBillboardTextured.TryGetValue(pos, out indices))
            {
                indices = new int[2];

                BuildPlaneTextured(pos, out start_index, out primitives_number);

                indices[0] = start_index;
                indices[1] = primitives_number;
                // Stored only once the range is known, so any key in the dictionary maps to a
                // filled two-element array.
                VertexIndexUnityPlaneBillboardTextured[pos] = indices;

                UpdateVertexBuffer();
            }

            start_index = indices[0];
            primitives_number = indices[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// The offset (0, 0, -0.5) cancels the quad's own z of 0.5, so the quad lies in the plane z
        /// = 0 through the origin, spanning -0.5 to 0.5 in x and y, with normal +z.
        /// </summary>
        public static void CreateUnityPlaneTexturedForBillboard(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexUnityPlaneTexturedBillboards == null)
            {
                VertexIndexUnityPlaneTexturedBillboards = new int[2];

                BuildPlaneTexturedForBillboard(new Vector3(0f, 0f, -0.5f), out start_index, out primitives_number);

                VertexIndexUnityPlaneTexturedBillboards[0] = start_index;
                VertexIndexUnityPlaneTexturedBillboards[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityPlaneTexturedBillboards[0];
            primitives_number = VertexIndexUnityPlaneTexturedBillboards[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Same placement as CreateUnityPlaneTexturedForBillboard, but the quad comes from
        /// BuildFrontFace, which sets no texture coordinates.
        /// </summary>
        public static void CreateUnityPlaneForBillboard(out int start_index, out int primitives_number, out Vector3 min, out Vector3 max)
        {
            if (VertexIndexUnityPlaneTexturedBillboards == null)
            {
                VertexIndexUnityPlaneTexturedBillboards = new int[2];

                BuildPlaneForBillboard(new Vector3(0f, 0f, -0.5f), out start_index, out primitives_number);

                VertexIndexUnityPlaneTexturedBillboards[0] = start_index;
                VertexIndexUnityPlaneTexturedBillboards[1] = primitives_number;

                UpdateVertexBuffer();
            }

            start_index = VertexIndexUnityPlaneTexturedBillboards[0];
            primitives_number = VertexIndexUnityPlaneTexturedBillboards[1];

            GetBoundingBox(start_index, primitives_number, out min, out max);
        }

        /// <summary>
        /// Rebinds the shared buffer without rebuilding it, so drawing can resume after other code
        /// has bound a different vertex buffer.
        /// </summary>
        public static void SetVB()
        {
            GraphicManager.Device.SetVertexBuffer(VertexBuffer);
        }

        /// <summary>
        /// The face order fixes the layout inside the range: top, bottom, right, left, front, back,
        /// six vertices each. For example, the front face occupies start_index + 24 to start_index
        /// + 29.
        /// </summary>
        private static void BuildCubeTextured(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildTopFaceTextured(position);
            BuildBottomFaceTextured(position);

            BuildRightFaceTextured(position);
            BuildLeftFaceTextured(position);
            BuildFrontFaceTextured(position);
            BuildBackFaceTextured(position);

            primitives_number = (Vertices.Count - start_index) / 3;
        }

        private static void BuildCubeTextured(List<VertexPositionNormalTextureBinormalTangent> vertex, Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildTopFaceTextured(position);
            BuildBottomFaceTextured(position);

            BuildRightFaceTextured(position);
            BuildLeftFaceTextured(position);
            BuildFrontFaceTextured(position);
            BuildBackFaceTextured(position);

            primitives_number = vertex.Count;
        }

        // l'ordre de construction des faces joue sur les index, on inverse donc
        // certaines valeurs afin que le cube soit correct
        private static void BuildCubeTextured2(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildTopFaceTextured(position);
            BuildBottomFaceTextured(position);

            BuildRightFaceTextured(position);
            BuildLeftFaceTextured(position);
            // The only difference from BuildCubeTextured: this front face has u and v exchanged,
            // so its image is mirrored across the diagonal.
            BuildFrontFaceTextured2(position);
            BuildBackFaceTextured(position);

            primitives_number = (Vertices.Count - start_index) / 3;
        }

        /// <summary>
        /// A single top face of six vertices and two triangles. It serves both the cached unit
        /// plane and the per-position planes.
        /// </summary>
        private static void BuildPlaneTextured(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildTopFaceTextured(position);

            primitives_number = (Vertices.Count - start_index) / 3;
        }

        /// <summary>
        /// Appends the six-vertex front-facing quad whose texture is flipped vertically, so v = 0
        /// lies on its top edge.
        /// </summary>
        private static void BuildPlaneTexturedForBillboard(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildBillboardPlane(position);

            primitives_number = (Vertices.Count - start_index) / 3;
        }

        /// <summary>
        /// Untextured counterpart: the z = 0.5 face from the plain cube set.
        /// </summary>
        private static void BuildPlaneForBillboard(Vector3 position, out int start_index, out int primitives_number)
        {
            start_index = Vertices.Count;

            BuildFrontFace(position);

            primitives_number = (Vertices.Count - start_index) / 3;
        }
        #endregion

        /// <summary>
        /// Scans exactly primitives_number * 3 vertices from start_index and keeps the per-axis
        /// minimum and maximum. With zero triangles the loop never runs, so min stays at
        /// float.MaxValue and max at float.MinValue on each axis, an inverted box. A range reaching
        /// past the list end throws ArgumentOutOfRangeException from the List indexer.
        /// </summary>
        private static void GetBoundingBox(int start_index, int primitives_number, out Vector3 min, out Vector3 max)
        {
            // Starting values that the first vertex's coordinates always replace.
            min = new Vector3(float.MaxValue);
            max = new Vector3(float.MinValue);

            // on itère sur tous les vertices de l'objet
            for (int i = start_index; i < start_index + (primitives_number * 3); i++)
            {
                min.X = Math.Min(min.X, Vertices[i].Position.X);
                min.Y = Math.Min(min.Y, Vertices[i].Position.Y);
                min.Z = Math.Min(min.Z, Vertices[i].Position.Z);

                max.X = Math.Max(max.X, Vertices[i].Position.X);
                max.Y = Math.Max(max.Y, Vertices[i].Position.Y);
                max.Z = Math.Max(max.Z, Vertices[i].Position.Z);
            }
        }
        #endregion

        #region Cube Textured
        #region Creation both structure or textured
        /// <summary>
        /// Only position and normal are assigned; the remaining fields keep the type's defaults.
        /// Only the untextured faces use this overload.
        /// </summary>
        private static VertexPositionNormalTextureBinormalTangent CreateVertex(Vector3 position, Vector3 normal)
        {
            return new VertexPositionNormalTextureBinormalTangent()
            {
                Position = position,
                Normal = normal
            };
        }

        /// <summary>
        /// Binormal and tangent are not assigned here either, so every hand-built vertex leaves
        /// them at the type's defaults.
        /// </summary>
        private static VertexPositionNormalTextureBinormalTangent CreateVertex(Vector3 position, Vector3 normal, Vector2 texture_coord)
        {
            return new VertexPositionNormalTextureBinormalTangent()
            {
                Position = position,
                Normal = normal,
                TextureCoordinate = texture_coord
            };
        }
        #endregion

        #region BillBoards
        // c'est juste un plan ou l'on a fait une rotation  donc pensez a l affichage ne pas mettre le rectangle nues, ça cache une partie
        //FACES POUR LES BILLBOARDS
        private static void BuildBillboardPlane(Vector3 position)
        {
            // Same positions and triangle order as BuildFrontFace at z = 0.5, but v runs from 1 at
            // the bottom edge to 0 at the top, so a texture whose row 0 is its top edge appears
            // upright.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 0f)));
        }

        /// <summary>
        /// A quad in the plane z = position.z with v = 0 on the bottom edge. It splits along the
        /// other diagonal from BuildBillboardPlane, into triangles (-,-),(+,-),(-,+) and
        /// (+,-),(+,+),(-,+). Its normal is set to +y.
        /// </summary>
        private static void BuildBillboardFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
        }
        #endregion

        #region Cube texturé
        /// <summary>
        /// The face at y = 0.5 above position. u follows x, and v follows z from 0 at z = -0.5 to 1
        /// at z = 0.5. The two triangles share the (+x, -z) and (-x, +z) corners, which each appear
        /// twice.
        /// </summary>
        private static void BuildTopFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
        }

        /// <summary>
        /// Same six vertices as BuildTopFaceTextured, but appended to the caller's list, so the
        /// shared list, its cached ranges and the vertex buffer are untouched.
        /// </summary>
        private static void BuildTopFaceTextured(List<VertexPositionNormalTextureBinormalTangent> vertex, Vector3 position)
        {
            vertex.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 0f)));
            vertex.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            vertex.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
            vertex.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 0f)));
            vertex.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(1f, 1f)));
            vertex.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f), new Vector2(0f, 1f)));
        }
        /// <summary>
        /// The face at y = -0.5, with u mirrored against x (1 at x = -0.5, 0 at x = 0.5) and v
        /// following z. The trailing numbers label the four distinct corners; corners 2 and 3
        /// appear in both triangles.
        /// </summary>
        private static void BuildBottomFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(1f, 0f))); //4
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(1f, 1f))); // 3
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(0f, 0f))); //2
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(0f, 0f))); //2
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(1f, 1f))); //3
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f), new Vector2(0f, 1f))); //1
        }

        /// <summary>
        /// The face at x = -0.5 with normal -x. u runs from 1 at z = -0.5 to 0 at z = 0.5, and v
        /// follows y.
        /// </summary>
        private static void BuildLeftFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f), new Vector2(0f, 0f)));
        }

        /// <summary>
        /// The face at x = 0.5 with normal +x. Here u follows y and v follows z, a different
        /// orientation from the left face.
        /// </summary>
        private static void BuildRightFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f), new Vector2(1f, 1f)));
        }

        /// <summary>
        /// The face at z = 0.5, with u following x and v following y, so v = 1 is the top edge.
        /// </summary>
        private static void BuildFrontFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 1f)));
        }

        /// <summary>
        /// Same positions and triangle order as BuildFrontFaceTextured with u and v exchanged at
        /// every corner; for example, the corner (-0.5, 0.5) maps to (1, 0) instead of (0, 1).
        /// </summary>
        private static void BuildFrontFaceTextured2(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f), new Vector2(1f, 1f)));
        }

        /// <summary>
        /// The face at z = -0.5 with normal -z, u following x and v following y. Its triangle
        /// corner order is the reverse of the textured front face's.
        /// </summary>
        private static void BuildBackFaceTextured(Vector3 position)
        {
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(0f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(0f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(1f, 0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(1f, 1f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(0f, 1f)));
        }

        //FACES POUR LES CUBES
        private static void BuildFrontFace(Vector3 position)
        {
            // BuildCube and BuildPlaneForBillboard use these untextured faces, which set only
            // position and normal. This one lies at z = 0.5 with normal +z.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 0.0f, 1.0f)));
        }

        private static void BuildBackFace(Vector3 position)
        {
            // Same corner order as BuildFrontFace, moved to z = -0.5, with normal -z.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 0.0f, -1.0f)));
        }

        private static void BuildLeftFace(Vector3 position)
        {
            // Despite its name, this writes the face at x = +0.5 with normal +x, the side that
            // BuildRightFaceTextured covers in the textured set.
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(1.0f, 0.0f, 0.0f)));
        }

        private static void BuildRightFace(Vector3 position)
        {
            // Writes the face at x = -0.5 with normal -x, the side that BuildLeftFaceTextured
            // covers in the textured set.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(-1.0f, 0.0f, 0.0f)));
        }

        private static void BuildTopFace(Vector3 position)
        {
            // Same positions and triangle order as BuildTopFaceTextured, without texture
            // coordinates.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, -0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, 0.5f, 0.5f) + position, new Vector3(0.0f, 1.0f, 0.0f)));
        }

        private static void BuildBottomFace(Vector3 position)
        {
            // The face at y = -0.5 with normal -y: BuildTopFace's corner order moved down by one
            // unit.
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, -0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
            Vertices.Add(CreateVertex(new Vector3(-0.5f, -0.5f, 0.5f) + position, new Vector3(0.0f, -1.0f, 0.0f)));
        }
        #endregion
        #endregion
        #endregion
    }
}

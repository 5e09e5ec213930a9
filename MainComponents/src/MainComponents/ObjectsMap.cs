using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MainComponents
{
    /// <summary>
    /// Represents map with game objects.
    /// </summary>
    public class ObjectsMap
    {
        private BaseObject[][] GameObjects;
        // All game objects in one list for getting access to this items by Cell cast hook.
        // Using it will be useful for getting SortedPath over all game objects on the map
        private List<BaseObject> GameObjectsList;
        private int[,] PathMatrix;
        private int[] NonFreeCells;
        /// <summary>
        /// Delegate shortest path function.
        /// </summary>
        public ShortestPathDelegate ShortestPathFunc { get; protected set; }
        public PathObjectsDelegate PathObjectsFunc { get; protected set; }
        /// <summary>
        /// The number of rows.
        /// </summary>
        public int Rows { get; protected set; }
        /// <summary>
        /// The number of columns.
        /// </summary>
        public int Cols { get; protected set; }
        /// <summary>
        /// Create new objects map.
        /// </summary>
        /// <param name="rows">The number of rows.</param>
        /// <param name="cols">The number of columns.</param>
        public ObjectsMap(int rows, int cols)
        {
            Rows = rows;
            Cols = cols;
            int N = Rows * Cols;
            // The matrix is N x N over cell indexes y * Cols + x, so memory grows with the square
            // of the cell count: a 20 x 20 map gives 400 x 400 = 160,000 ints.
            PathMatrix = new int[N, N];
            NonFreeCells = new int[N];

            GameObjectsList = new List<BaseObject>();
            GameObjects = new BaseObject[Rows][];

            for (int i = 0; i < rows; i++)
            {
                GameObjects[i] = new BaseObject[Cols];
                for (int j = 0; j < Cols; j++)
                    GameObjects[i][j] = null;
            }
            // GetShortestPath2 is the default: a wave search for a step path followed by a
            // straight-line shortcut pass over that path.
            ShortestPathFunc = GetShortestPath2;
            PathObjectsFunc = GetPathObjects;
        }
        /// <summary>
        /// Add a game object to the map cell.
        /// </summary>
        /// <param name="game_object">Game object (may not be null).</param>
        /// <returns>True if succesfully adding, otherwise false.</returns>
        public bool AddObject(BaseObject game_object)
        {
            Cell position = game_object.GridPosition;
            if (IsCellExist(position) && !IsCellOccupied(position))
            {
                // The grid is indexed [row][column], that is [Y][X], everywhere in this class.
                GameObjects[position.Y][position.X] = game_object;
                // The flat list mirrors the grid so CalcDistance can test every object for line
                // intersection without scanning all cells.
                GameObjectsList.Add(game_object);
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// Remove object from cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        public bool RemoveObject(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X]!=null)
            {
                // Both the list and the grid must be cleared together; DeleteCellContent clears
                // only the grid, which leaves the object in GameObjectsList and still visible to
                // CalcDistance.
                GameObjectsList.Remove(GameObjects[cell.Y][cell.X]);
                GameObjects[cell.Y][cell.X] = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get tower type object from map by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Base tower object.</returns>
        public TowerBase GetTower(Cell cell)
        {
            if (IsCellExist(cell))
            {
                TowerBase tower = GameObjects[cell.Y][cell.X] as TowerBase;
                if (tower != null)
                    return tower;
            }
            return null;
        }
        /// <summary>
        /// Get gravity field object from map by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Obstacle gravity field object.</returns>
        public ObstacleGravityField GetGravityField(Cell cell)
        {
            if (IsCellExist(cell))
            {
                ObstacleGravityField gf = GameObjects[cell.Y][cell.X] as ObstacleGravityField;
                if (gf != null)
                    return gf;
            }
            return null;
        }
        /// <summary>
        /// Check gravity field by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>True if gravity field exist, othewise false.</returns>
        public bool IsGravityField(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleGravityField)
                return true;
            return false;
        }
        /// <summary>
        /// Get black hole object from map by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Obstacle black hole object.</returns>
        public ObstacleBlackHole GetBlackHole(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleBlackHole)
            {
                return GameObjects[cell.Y][cell.X] as ObstacleBlackHole;
            }
            return null;
        }
        /// <summary>
        /// Check black hole by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>True if black hole exist, othewise false.</returns>
        public bool IsBlackHole(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleBlackHole)
                return true;
            return false;
        }
        /// <summary>
        /// Check hole by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>True if hole exist, othewise false.</returns>
        public bool IsHole(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleHole)
                return true;
            return false;
        }
        /// <summary>
        /// Get hole object from map by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Obstacle hole object.</returns>
        public ObstacleHole GetHole(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleHole)
            {
                return GameObjects[cell.Y][cell.X] as ObstacleHole;
            }
            return null;
        }
        /// <summary>
        /// Get active wall object from map by cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Obstacle wall active object.</returns>
        public ObstacleWallActive GetActiveWall(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleWallActive)
                return (ObstacleWallActive)GameObjects[cell.Y][cell.X];
            return null;
        }
        public bool IsActiveWall(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] is ObstacleWallActive)
                return true;
            return false;
        }

        public bool DeleteCellContent(Cell cell)
        {
            if (IsCellExist(cell) && IsCellOccupied(cell))
            {
                GameObjectsList.Remove(GameObjects[cell.Y][cell.X]);
                GameObjects[cell.Y][cell.X] = null;
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// Get game object from cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>Game Object.</returns>
        public BaseObject GetCellContent(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X]!=null)
                 return GameObjects[cell.Y][cell.X];
            return null;
        }
        /// <summary>
        /// Checks for the presence of cell in the map.
        /// </summary>
        /// <param name="cell"></param>
        /// <returns>True if the cell exists, otherwise false.</returns>
        public bool IsCellExist(Cell cell)
        {
            if ((cell.X > -1) && (cell.Y > -1) && (cell.X < Cols) && (cell.Y < Rows))
                return true;
            return false;
        }
        /// <summary>
        /// Checks whether the specified map cell is empty.
        /// </summary>
        /// <param name="cell">Cell.</param>
        /// <returns>True if cell empty, otherwise false.</returns>
        public bool IsCellEmpty(Cell cell)
        {
            if (IsCellExist(cell))
            {
                // Empty cell-container is empty cell
                if (GameObjects[cell.Y][cell.X] == null)
                    return true;
                // Area status empty is empty cell
                if (GameObjects[cell.Y][cell.X].CellStatus() == AreaStatus.Free)
                    return true;
                return false;
            }
            return false;
        }
        /// <summary>
        /// Check that all cells are exist.
        /// </summary>
        /// <param name="cells">List of Cells.</param>
        /// <returns>True if cell exist, otherwise false.</returns>
        public bool IsCellsExist(List<Cell> cells)
        {
            foreach (Cell cell in cells)
                if (!IsCellExist(cell))
                    return false;
            return true;
        }
        /// <summary>
        /// Check that cell contains objects.
        /// </summary>
        /// <param name="cell">Cell.</param>
        public bool IsCellOccupied(Cell cell)
        {
            if (IsCellExist(cell) && GameObjects[cell.Y][cell.X] != null)
                return true;
            return false;
        }
        /// <summary>
        /// Check that list contains an occupated cell.
        /// </summary>
        /// <param name="cells">List of cells.</param>
        public bool IsCellsOccupied(List<Cell> cells)
        {
            foreach (Cell cell in cells)
                if (IsCellOccupied(cell))
                    return true;
            return false;
        }
        /// <summary>
        /// Get list of game objects by path list of cells.
        /// </summary>
        /// <param name="path">Path list of cells.</param>
        /// <returns>List of game objects.</returns>
        public List<BaseObject> GetPathObjects(List<Cell> path)
        {
            List<BaseObject> objs = new List<BaseObject>();
            for (int i = 0; i < path.Count(); i++)
            {
                // No bounds check: every cell in the path must exist, or the array access throws.
                objs.Add(GameObjects[path[i].Y][path[i].X]);

            }
            return objs;
        }
        /// <summary>
        /// Get list from tree shortest paths between two points.
        /// </summary>
        /// <param name="s">Start cell.</param>
        /// <param name="t">Target cell.</param>
        /// <returns>List of tree cells lists.</returns>
        public List<List<Cell>> GetShortestPathAll(Cell s, Cell t)
        {
            List<List<Cell>> list_of_list_paths = new List<List<Cell>>();
            // Rebuilds the whole matrix first, so any edits from an earlier call are discarded.
            ComputePathMatrix();
            int V = s.Y * Cols + s.X;
            List<Cell> c = GetCellNeighbours(s);
            foreach(Cell c1 in c)
            {
                if(IsCellEmpty(c1))
                {
                    int V1 = c1.Y * Cols + c1.X;
                    // Forces the start and target to connect to their free neighbours with weight
                    // 2 even when the start or target cell itself is occupied and was skipped by
                    // ComputePathMatrix.
                    PathMatrix[V, V1] = 2;
                    PathMatrix[V1, V] = 2; 
                }
            }
            // Первая соседняя точка от target, куда можно упасть
            V = t.Y * Cols + t.X;
            c= GetCellNeighbours(t);
            foreach (Cell c1 in c)
            {
                if (IsCellEmpty(c1))
                {
                    int V1 = c1.Y * Cols + c1.X;
                    PathMatrix[V, V1] = 2;
                    PathMatrix[V1, V] = 2;
                }
            }
            float min_distance = float.MaxValue;
            // Какая соседняя точка ближе к target
            int nt = -1;
            // Получить список соседних для start точек
            c = GetCellNeighbours(s);
            for (int k = 0; k < c.Count; k++)
            {
                if (IsCellEmpty(c[k]))
                {
                    float dist = Cell.Distance(t, c[k]);
                    // find nearest neighbour cell to the target
                    if (dist < min_distance)
                    {
                        min_distance = dist;
                        nt = k;
                    }
                }
            }
            if (nt > -1)
            {
                int r1 = s.Y * Cols + s.X;
                int c1 = c[nt].Y * Cols + c[nt].X;
                // The edge towards the neighbour nearest the target is made cheaper (1 instead of
                // 2) to steer the first path that way; it is restored to 2 right after the first
                // search.
                PathMatrix[r1, c1] = 1;
                PathMatrix[c1, r1] = 1;
            }
            int row = s.Y * Cols + s.X;
            int col = t.Y * Cols + t.X;
            // path
            List<Cell> p1 = GetPath(row, col);
            list_of_list_paths.Add(p1);
            if(nt >-1)
            {
                // Восстановить состояние матрицы переходов
                int r1 = s.Y * Cols + s.X;
                int c1 = c[nt].Y * Cols + c[nt].X;
                PathMatrix[r1, c1] = 2;
                PathMatrix[c1, r1] = 2;
            }

            // Для каждой точки пути
            for (int i = 1; i < p1.Count - 1; i++)
            {
                V = p1[i].Y * Cols + p1[i].X;
                c = GetCellNeighbours(p1[i]);
                // для каждой точки пути получить соседние точки
                foreach (Cell c1 in c)
                    // для каждой соседней точки
                    if (IsCellEmpty(c1))
                    {
                        int V1 = c1.Y * Cols + c1.X;
                        if (PathMatrix[V, V1] == 2)
                        {
                            // Every free edge touching an inner cell of the first path is raised
                            // from 2 to 7, so the next search prefers cells away from it. Only
                            // edges still at exactly 2 are raised, so weights never stack past 7.
                            PathMatrix[V, V1] += 5;
                            PathMatrix[V1, V] += 5;
                        }
                    }
            }
                    
            // косяком обхода является нечет/чет точек на путии
            // Поэтому в концах выравниванием чет
            // для пром точек выравниванием нечет
            V = p1[0].Y * Cols + p1[0].X;
            // Assumes the first path has at least two cells; a path of one cell would index past
            // its end.
            int W = p1[1].Y * Cols + p1[1].X;
            if (PathMatrix[V, W] == 2)
            {
                PathMatrix[V, W] += 5;
                PathMatrix[W, V] += 5;
            }
            V = p1[p1.Count - 2].Y * Cols + p1[p1.Count - 2].X;
            W = p1[p1.Count - 1].Y * Cols + p1[p1.Count - 1].X;
            if (PathMatrix[V, W] == 2)
            {
                PathMatrix[V, W] += 5;
                PathMatrix[W, V] += 5;
            }
            // path
            List<Cell> p2 = GetPath(row, col);
            list_of_list_paths.Add(p2);
            for (int i = 1; i < p2.Count - 1; i++)
            {
                V = p2[i].Y * Cols + p2[i].X;
                c = GetCellNeighbours(p2[i]);
                foreach (Cell c1 in c)
                    if (IsCellEmpty(c1))
                    {
                        int V2 = c1.Y * Cols + c1.X;
                        if (PathMatrix[V, V2] == 2)
                        {
                            PathMatrix[V, V2] += 5;
                            PathMatrix[V2, V] += 5;
                        }
                    }

            }
            V = p2[0].Y * Cols + p2[0].X;
            W = p2[1].Y * Cols + p2[1].X;
            if (PathMatrix[V, W] == 2)
            {
                PathMatrix[V, W] += 5;
                PathMatrix[W, V] += 5;
            }
            V = p2[p2.Count - 2].Y * Cols + p2[p2.Count - 2].X;
            W = p2[p2.Count - 1].Y * Cols + p2[p2.Count - 1].X;
            if (PathMatrix[V, W] == 2)
            {
                PathMatrix[V, W] += 5;
                PathMatrix[W, V] += 5;
            }
            // path
            List<Cell> p3 = GetPath(row, col);
            list_of_list_paths.Add(p3);
            return list_of_list_paths;
        }
        private void ComputePathMatrix()
        {
            // Reset with default value
            int N = Rows * Cols;
            for (int i = 0; i < N; i++)
                for (int j = 0; j < N; j++)
                {
                    if (i == j)
                        PathMatrix[i, j] = 0;
                    else
                        PathMatrix[i, j] = 536870911;
                }
            //Vertexes
            Cell cell = new Cell();
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    cell.X = j;
                    cell.Y = i;
                    int index = cell.Y * Cols + cell.X;
                    if (!IsCellEmpty(cell))
                    {
                        // Excludet from path
                        NonFreeCells[index] = 1;
                    }
                    else
                    {
                        NonFreeCells[index] = 0;
                        // Adges (default)
                        // By default, we have everywhere the transition to any cardinal point
                        // To the blocked point we define in the Shortest Path
                        foreach (Cell c in GetCellNeighbours(cell))
                        {
                            if (IsCellEmpty(c))
                            {
                                int index2 = c.Y * Cols + c.X;
                                PathMatrix[index, index2] = 2;
                                PathMatrix[index2, index] = 2;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Get path list with cells
        /// </summary>
        private List<Cell> GetPath(int vertex1, int vertex2)
        {
            int origin = vertex1;
            int N = Rows * Cols;
            // visited vertices
            int[] sptSet = new int[N];
            // save path
            int[] path = new int[N];
            // The output array. d[i] will hold the shortest
            // distance from src to i
            int[] dist = new int[N];

            // Build sptSet with non-reachable verteces
            for (int i = 0; i < N; i++)
            {
                // The start and target stay searchable even if they are marked non-free, so
                // occupied endpoints still work.
                if (i == vertex1 || i == vertex2)
                    sptSet[i] = 0;
                else if (NonFreeCells[i] == 1)
                    sptSet[i] = 1;
                else
                    sptSet[i] = 0;
            }

            // Every vertex starts with the origin as its previous vertex
            for (int i = 0; i < N; i++)
            {
                path[i] = origin;
            }
            // Initial distances are the edge weights from the origin
            for (int i = 0; i < N; i++)
            {
                dist[i] = PathMatrix[origin, i];
            }
            // Pick the minimum distance vertex from the set of vertices
            // not yet processed. u is always equal to origin in the
            // first iteration.
            int u = origin;
            // Mark the picked vertex as processed
            sptSet[u] = 1;
            path[u] = 0;
            dist[u] = 0;
            // The loop ends when every vertex is marked. Unreachable free vertices keep the
            // 2^29 - 1 distance, so none is picked; the loop then stops when no vertex is
            // selected.
            while (sptSet.Sum() != N)
            {
                int min = 536870911;
                u = -1;
                // Select min value between all of verteces
                {
                    min = 536870911;
                    for (int v = 0; v < N; v++)
                    {
                        if (sptSet[v] == 0 && dist[v] < min)
                        {
                            min = dist[v];
                            u = v;
                        }
                    }
                }
                if (u != -1)
                {
                    sptSet[u] = 1;
                    // Set min distance from verteces
                    for (int v = 0; v < N; v++)
                    {
                        int weight_edge = PathMatrix[u, v];
                        // Unconnected vertices carry the 2^29 - 1 sentinel weight, so dist[u] +
                        // weight stays within int and is never smaller than a real distance.
                        if (dist[v] > dist[u] + weight_edge)
                        {
                            dist[v] = dist[u] + weight_edge;
                            path[v] = u;
                        }
                    }
                }
                else
                    break;
            }
            int end = vertex2;
            List<int> index_path = new List<int>();
            index_path.Add(end);
            // Walks predecessors back from the target. If the target was never reached, path[]
            // still points to the origin, so the result is just origin then target.
            while (end != vertex1)
            {
                index_path.Insert(0, path[end]);
                end = path[end];
            }
            return PathIndexToCell(index_path);
        }
        /// <summary>
        /// Convert list of cell indexes to the cells
        /// </summary>
        /// <param name="path_index">List of int</param>
        /// <returns>List of cells</returns>
        private List<Cell> PathIndexToCell(List<int> path_index)
        {
            List<Cell> path = new List<Cell>();
            foreach (int p in path_index)
            {
                int x = p % Cols;
                // This inverts the index rule: index 23 with Cols = 10 gives x = 3, y = 2.
                int y = (int)(p / Cols);
                path.Add(new Cell(x, y));
            }
            return path;
        }
        //<summary>
        /// Get shortest straigth path from start to target.
        /// </summary>
        /// <param name="s">Start cell.</param>
        /// <param name="dir">Target Direction.</param>
        public List<Cell> GetStraightPath(Cell s, Direction dir)
        {
            List<Cell> path = new List<Cell>{new Cell(s)};
            bool end = false;
            // Cell is copied into the path with new Cell(cell) on each step so later increments do
            // not alter stored entries.
            Cell cell = s;
            while (!end)
            {
                if (dir == Direction.Right)
                    cell.X++;
                else if (dir == Direction.Left)
                    cell.X--;
                else if (dir == Direction.Top)
                    cell.Y++;
                else if (dir == Direction.Bottom)
                    cell.Y--;
                if (IsCellEmpty(cell))
                {
                    path.Add(new Cell(cell));
                }
                else
                    end = true;
            }
            return path;
        }
        /// <summary>
        /// Get shortest path from start to target and set it in a list of steps.
        /// New realizatiton, second func
        /// </summary>
        /// <param name="s">Start cell.</param>
        /// <param name="t">Target cell.</param>
        public List<Cell> GetShortestPath2(Cell s, Cell t)
        {
            List<Cell> s_path = GetShortestPath(s, t);
            // An empty result means the target is unreachable; the shortcut pass is skipped
            // because it needs at least one cell.
            if (s_path.Count == 0)
                return new List<Cell>();
            return DijkstraSortestPath(s_path);
        }

        private float CalcDistance(Cell c1, Cell c2, Cell end1, Cell end2)
        {
            Vector2 p1 = c1.V2;
            Vector2 p2 = c2.V2;
            float dist = float.MaxValue;
            // Не увеличиваем вес соседних для [0]-й и последней точек пути
            bool have_obstacle = false;
            foreach (BaseObject obj in GameObjectsList)
            {
                // The two path ends are ignored as obstacles, so objects sitting on the start or
                // target do not block every segment leaving them.
                if (obj.CellStatus() == AreaStatus.Occupied && 
                    !(obj.GridPosition == end1) && !(obj.GridPosition == end2))
                {
                    if (obj.IsIntersect(p1, p2))
                    {
                        have_obstacle = true;
                        break;
                    }
                }
                if (have_obstacle)
                    break;
            }
            // A blocked segment gets float.MaxValue, marking the pair as not directly connected.
            if(!have_obstacle)
            {
                Vector2 v = (p1 - p2);
                dist = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
            }

            return dist;
        }
        private List<Cell> DijkstraSortestPath(List<Cell> path)
        {
            // Алгоритм Дейкстры //
            // Задаем граф
            int V = path.Count;
            int S = 0; // start
            int T = V - 1; // target
            // Recompute weights witch depends on obstacles between points
            float[,] L = new float[V, V];
            for (int i = 0; i < V; i++)
            {
                for (int j = 0; j < V; j++)
                {
                    if (i == j)
                        L[i, j] = 0;
                    else
                    {
                        // For every pair of path cells, the weight is their straight-line
                        // distance, or MaxValue if an occupied object crosses the segment. Cost is
                        // V*V times the number of objects.
                        L[i, j] = CalcDistance(path[i], path[j], path[0], path[path.Count - 1]);
                    }
                }
            }
            // In this array we will put all the points covered
            int[] b = new int[V];
            // In this array we will put all the weights points
            float[] d = new float[V];
            // In the array, we put the previous node
            int[] h = new int[V];
            // Remain to RESET array covered by the points
            for (int i = 0; i < V; i++)
            {
                b[i] = 0;
            }
            for (int i = 0; i < V; i++)
            {
                h[i] = S;
            }
            // Put in a source string and weight (scale)
            for (int j = 0; j < V; j++)
            {
                float l = L[S, j];
                d[j] = l;
            }
            // Put in this matrix the starting peak that covered (mind point to which we put a tack :)))
            int p = S;
            // And after everything remains to actually use this thumbtack in the method D
            b[p] = 1;
            h[p] = 0;
            d[p] = 0;
            while (b.Sum() != V)
            {
                // Min value for selection node
                float min_value = float.MaxValue;
                // Index node
                int node = -1;
                min_value = float.MaxValue;
                // Выбираем id: следующей точки с минимальным весом
                // т.е. берем весь список точек до дстижение где-то конца пути (или выбора самой дальней точки)
                // выбираем среди всех непройденных точек ту, которая во всех направлениях имеет минимальные веса
                for (int j = 0; j < V; j++)
                {
                    // The next node is picked by the edge weight from the last node p, not by the
                    // accumulated distance d. That makes this a greedy walk rather than a full
                    // Dijkstra order.
                    float weight = L[p, j];
                    // min node and zero edge of parent node not visited                    
                    if (b[j] == 0 && weight < min_value)
                    {
                        min_value = weight;
                        node = j;
                    }
                }
                p = node;
                if (p == -1)
                {
                    // Если из-за ошибки не выбрана новая точка, которая бы продолжала путь, то выбираем любую оставшуюся
                    for (int j = 0; j < V; j++)
                    {
                        if (b[j] == 0)
                        {
                            // The fallback node is not marked visited here; it is relaxed, and it
                            // is taken again on a later round.
                            p = j;
                            break;
                        }
                    }
                }
                else
                {
                    if (p == -1)
                        continue;
                    b[p] = 1; // помечаем ее как использованную
                }
                // Для всей выбранной точки p (единственной) вычисляется вес всех путей из этой точки
                // что является мин для ее соседей (описанных далее)
                for (int j = 0; j < V; j++)
                {
                    // Получить вес из точки p в точку j
                    // и если в точке j она меньше чем минимальный вес из робера, то он заменяется на point[p] + weith_pj (матрица весов) в той же самой точке j
                    // это записывается в отдельную матрицу весов для точек
                    float weight = L[p, j];
                    // Adding a MaxValue weight overflows to infinity in float, so blocked segments
                    // never replace a predecessor.
                    if (d[j] > d[p] + weight) // new paranet 
                    {
                        d[j] = d[p] + weight;
                        // А эта матрица используется в конце для поиска пути
                        h[j] = p;
                    }
                }
            }
            List<Cell> p1 = new List<Cell>();
            int tmp = T;
            p1.Add(path[tmp]);
            // Assumes every h chain leads back to S; a cycle in h would loop forever.
            while (tmp != S)
            {
                p1.Add(path[h[tmp]]);
                tmp = h[tmp];
            }
            p1.Reverse();
            //Переворачиваем сонный путь
            return p1;
        }
        /// <summary>
        /// Get shortest path from start to target and set it in a list of steps.
        /// </summary>
        /// <param name="s">Start cell.</param>
        /// <param name="t">Target cell.</param>
        public List<Cell> GetShortestPath(Cell s, Cell t)
        {
            // Create empty map for path search.
            int[][] path_map = new int[Rows][];
            for (int i = 0; i < Rows; i++)
            {
                path_map[i] = new int[Cols];
                for (int j = 0; j < Cols; j++)
                {
                    path_map[i][j] = -1;
                }
            }
            // Minimilize hits. Exept of start cell for going away.
            BaseObject prev_s_content = GameObjects[s.Y][s.X];
            BaseObject prev_t_content = GameObjects[t.Y][t.X];
            // Delete
            GameObjects[s.Y][s.X] = null;
            GameObjects[t.Y][t.X] = null;
            // Process
            path_map[s.Y][s.X] = 0;
            int it = 0;
            List<Cell> wave_prev = new List<Cell>();
            List<Cell> wave = new List<Cell>();
            wave_prev.Add(s);
            int path_state;
            while (true)
            {
                wave = new List<Cell>();
                foreach (Cell cell in wave_prev)
                {
                    foreach (Cell c in GetCellNeighbours(cell))
                    {
                        // GetCellNeighbours returns only existing, empty cells, so each cell gets
                        // the wave number at which it was first reached.
                        if (path_map[c.Y][c.X] == -1)
                        {
                            path_map[c.Y][c.X] = it + 1;
                            wave.Add(c);

                        }
                    }
                }
                it += 1;
                if (wave.Contains(t))
                {
                    path_state = 1;
                    break;
                }
                // An empty wave means the reachable region is exhausted without touching t, so the
                // returned path stays empty.
                if (wave.Count == 0)
                {
                    path_state = 2;
                    break;
                }
                wave_prev = wave;
            }
            List<Cell> path = new List<Cell>();
            if (path_state == 1)
            {
                Cell cell = t;
                int count = 1;
                path.Add(t);
                while (cell != s)
                {
                    foreach (Cell c in this.GetCellNeighbours(cell))
                    {
                        // Stepping back, the code picks any neighbour whose wave number is one
                        // lower. Ties are settled by neighbour order: up, left, right, down.
                        if (path_map[c.Y][c.X] == it - count)
                        {
                            path.Add(c);
                            cell = c;
                            count += 1;
                            break;
                        }
                    }
                }
            }
            // Restores the cleared endpoints on both the found and the not-found branches.
            GameObjects[s.Y][s.X] = prev_s_content;
            GameObjects[t.Y][t.X] = prev_t_content;
            path.Reverse();
            return path;
        }
        private List<Cell> GetCellNeighbours(Cell cell)
        {
            List<Cell> n = new List<Cell>();
            Cell c = new Cell(cell.X, cell.Y - 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X - 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X + 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X, cell.Y + 1);
            if (IsCellEmpty(c))
                n.Add(c);
            return n;
        }
        private List<Cell> GetCell8Neighbours1(Cell cell)
        {
            List<Cell> n = new List<Cell>();
            Cell c = new Cell(cell.X, cell.Y - 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X - 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X + 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X, cell.Y + 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X - 1, cell.Y - 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X + 1, cell.Y - 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X - 1, cell.Y + 1);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X + 1, cell.Y + 1);
            if (IsCellEmpty(c))
                n.Add(c);
            return n;
        }
        private List<Cell> GetCellNeighboursIsometric(Cell cell)
        {
            List<Cell> n = new List<Cell>();
            Cell c;
            if (cell.Y % 2 == 0)
            {
                c = new Cell(cell.X - 1, cell.Y - 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X - 1, cell.Y + 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X, cell.Y - 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X, cell.Y + 1);
                if (IsCellEmpty(c))
                    n.Add(c);
            }
            else
            {
                c = new Cell(cell.X + 1, cell.Y - 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X, cell.Y + 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X, cell.Y - 1);
                if (IsCellEmpty(c))
                    n.Add(c);
                c = new Cell(cell.X + 1, cell.Y + 1);
                if (IsCellEmpty(c))
                    n.Add(c);
            }
            c = new Cell(cell.X - 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X + 1, cell.Y);
            if (IsCellEmpty(c))
                n.Add(c);
            // Rows two apart in the same column are also counted as neighbours in this staggered
            // layout.
            c = new Cell(cell.X, cell.Y - 2);
            if (IsCellEmpty(c))
                n.Add(c);
            c = new Cell(cell.X, cell.Y + 2);
            if (IsCellEmpty(c))
                n.Add(c);
            return n;
        }
    }
}

/*
 * Turns mouse input in the level editor into edits of the World grid. Each Update casts a ray from
 * the cursor through the camera and picks the nearest grid cell by bounding box. It then branches
 * on button transitions. A right click or right drag calls AddGround on cells. A left click either
 * selects the object under the cursor or places the kind chosen by SetActiveObject, using values
 * from the LevelEditorState. A left drag moves the selected object, paints more cells, or grows a
 * route for a moving obstacle, and the route is handed to that obstacle on release. Placement
 * reads EditorState, so a state must be set before the first click. Draw renders route markers and
 * a highlight from the DrugbleObject, SelectedObject, Path and IsDruging values that Update leaves
 * behind.
 */
using GameStateManagement;
using GUI.Controls;
using MainComponents;
using MainComponents.Graphic3D;
using MainComponents.GameObjects;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Screens;
using System.Collections.Generic;
using System.Linq;

namespace Input
{
    /// <summary>
    /// Editor input handler. It keeps the press, drag and release state across frames, so Update
    /// must be called once per frame with the current and previous mouse states for the edge checks
    /// to work.
    /// </summary>
    public class HandleMouseInputEditor : HandleInput
    {
        /// <summary>
        /// Cell under the cursor, recomputed at the start of every Update whatever the buttons are
        /// doing. It is null when the ray hits no background box.
        /// </summary>
        public Cell CurrentCell { get; protected set; }
        private int Team;
        private ProjectilesAmount Projectiles;
        /// <summary>
        /// Fixed height at which both selection highlights are drawn. Draw pairs it with the
        /// object's center X and Z.
        /// </summary>
        private readonly float Z = 1;
        /// <summary>
        /// Largest Cell.Distance at which FindNearestTower snaps a cell onto a tower. The check is
        /// strict, so a tower exactly 2.5 away is not chosen.
        /// </summary>
        private readonly float TowerActiveRadius = 2.5f;
        private int ClickResponseTime = 250;
        private int TeamBow = 1000;
        private int SpellIndex;
        private bool SpellIndexSync;
        /// <summary>
        /// Cell hit when a button was first pressed. It is cleared again before the press branch
        /// ends.
        /// </summary>
        private Cell StartCell;
        /// <summary>
        /// Cell under the cursor during a drag frame.
        /// </summary>
        private Cell EndCell;
        /// <summary>
        /// Cell handled in the previous frame of a press or drag. Drags compare against it so that
        /// painting and moving act only when the cursor enters a new cell, and the left-release
        /// branch sets it back to null.
        /// </summary>
        private Cell LastCell;
        /// <summary>
        /// Moving obstacle whose route is being drawn, or the active hole just placed. While it is
        /// non-null in a route mode, drags extend Path and Draw shows the markers.
        /// </summary>
        private BaseObject SelectedObject;
        /// <summary>
        /// Object at the clicked or dragged cell, which is what SetEditorState edits and what Draw
        /// highlights. A drag replaces it with its moved clone.
        /// </summary>
        public BaseObject DrugbleObject;
        /// <summary>
        /// Route under construction. Every route placement starts it with just the start cell, and
        /// a left release passes it to the obstacle.
        /// </summary>
        private List<Cell> Path;
        public World GameWorld;
        /// <summary>
        /// Indexed as [row][column] and read by FindActiveBackground over GameWorld.Rows by
        /// GameWorld.Cols.
        /// </summary>
        private BoundingBox[][] BackgroundBoundingBox;
        /// <summary>
        /// Boxes that line up index for index with Towers, so the box that is hit maps to
        /// Towers[index].GridPosition.
        /// </summary>
        private BoundingBox[] TowersBoundingBox;
        private BaseObject[] Towers;
        private List<Button> SpellButoons;
        private ActiveObject ActiveObj;
        /// <summary>
        /// Chooses between selecting and moving existing objects (true) and placing or removing
        /// objects (false).
        /// </summary>
        private bool SelectObject;
        /// <summary>
        /// Reset to false at the start of each Update and set to true only on frames where the left
        /// button stays held. Draw uses it to choose the red highlight over the blue one.
        /// </summary>
        private bool IsDruging;
        private LevelEditorState EditorState;
        private LevelEditorScreen EditorScreen;
        /// <summary>
        /// Name and info of DrugbleObject, separated by a newline, or an empty string when no
        /// object sits at the cell.
        /// </summary>
        public string DruginObjectInfo { get; protected set; }

        private PlaneActive[] StartTowerPlaneAll;
        /// <summary>
        /// Red highlight drawn under DrugbleObject while it is being dragged.
        /// </summary>
        private PlaneActive DrugableObjectSelection;
        /// <summary>
        /// Blue highlight drawn under DrugbleObject while in select mode and not dragging.
        /// </summary>
        private PlaneActive ObjectSelection;
        private PlaneStretchable AttackArrow;

        /// <summary>
        /// Caches the world's bounding boxes and tower array, then builds the drawing planes. The
        /// team must be a valid index into Properties.TeamColors. DrugbleObject is still null when
        /// this returns.
        /// </summary>
        public HandleMouseInputEditor(World game_world, Camera camera, LevelEditorScreen editor_screen, int team)
        {
            GameWorld = game_world;
            MyCamera = camera;
            EditorScreen = editor_screen;
            Team = team;
            SpellIndexSync = false;
            IsDruging = false;
            // These are the world's arrays as they are at construction, held by reference. If the
            // world later assigns new arrays to these members, the handler keeps reading the old
            // ones.
            BackgroundBoundingBox = GameWorld.BackgroudBoundingBox;
            TowersBoundingBox = GameWorld.TowerBoundingBox;
            Towers = GameWorld.Towers;
            // Both highlights are 1.5 by 1.5 grid units across, scaled by WorldScale. For example,
            // with WorldScale 2 each one is 3 by 3 world units.
            DrugableObjectSelection = new PlaneActive(new Vector3(0), Color.Red, new Vector3(1.5f, 1, 1.5f) * Settings.WorldScale, GraphicManager.ActiveTower);
            ObjectSelection = new PlaneActive(new Vector3(0), Color.Blue, new Vector3(1.5f, 1, 1.5f) * Settings.WorldScale, GraphicManager.ActiveTower);
            // Arrow tinted with the team color. ReduceLenght shortens it to a 0.75 factor.
            AttackArrow = new PlaneStretchable(new Vector3(4), Properties.TeamColors[team], Vector3.One, GraphicManager.Arrow);
            AttackArrow.ReduceLenght = 0.75f;
            // The pool holds 500 route markers, and Draw uses one per route cell, so only the
            // first 500 cells of a route get a marker.
            StartTowerPlaneAll = new PlaneActive[500];
            // Route markers are a third the width of the highlights, 0.5 by 0.5 grid units before
            // scaling.
            Vector3 Size = new Vector3(0.5f, 1, 0.5f) * Settings.WorldScale;
            for (int i = 0; i < StartTowerPlaneAll.Length; i++)
            {
                StartTowerPlaneAll[i] = new PlaneActive(new Vector3(), Color.Red, Size, GraphicManager.Pixel, false);
            }
            DruginObjectInfo = "";
            StartCell = null;
            EndCell = null;
            LastCell = null;
        }
        /// <summary>
        /// Runs the main constructor first. Because DrugbleObject is still null at that point,
        /// SetEditorState here only stores the state.
        /// </summary>
        public HandleMouseInputEditor(World game_world, Camera camera, LevelEditorScreen editor_screen, LevelEditorState state, int team) : this(game_world, camera, editor_screen, team)
        {
            SetEditorState(state);

        }
        /// <summary>
        /// Stores the editor state and, when an object is selected, copies the matching state
        /// values into it. Each handled type is removed from the world at its grid position,
        /// changed, then added again with AddObstcle. The checks are separate ifs, not else-ifs, so
        /// an object matching more than one type goes through this remove, change and add sequence
        /// once per match. Types with no branch, such as towers, are left untouched.
        /// </summary>
        public void SetEditorState(LevelEditorState state)
        {
            EditorState = state;
            // With nothing selected, changing the editor panel only updates EditorState, which
            // affects later placements.
            if (DrugbleObject != null)
            {
                if (DrugbleObject is ObstacleWall)
                    //Проверка нужна для того чтобы боунг бокс был актуален (чтобы он не содержал старых значений ин может работать некорректно)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    // State sizes are in hundredths of a grid unit. For example, ObstacleSizeX 150
                    // with WorldScale 2 gives 150 / 100 × 2 = 3 world units on X.
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    GameWorld.AddObstcle((ObstacleWall)DrugbleObject);
                }
                // Checkpoint and respawn objects only take a difficulty level, so their size stays
                // as it is.
                if (DrugbleObject is ObstacleCheckPoint)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    (DrugbleObject as ObstacleCheckPoint).DifficultyLevel = EditorState.CheckpointDifficultyLevel;
                    GameWorld.AddObstcle((ObstacleCheckPoint)DrugbleObject);
                }
                if (DrugbleObject is ObstacleRespawnLocation)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    (DrugbleObject as ObstacleRespawnLocation).DifficultyLevel = EditorState.RespawnDifficultyLevel;
                    GameWorld.AddObstcle((ObstacleRespawnLocation)DrugbleObject);
                }
                // Weak ground only takes the activity timer. Delay and speed from the state are
                // not copied.
                if (DrugbleObject is ObstacleWeakGround)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    GameWorld.AddObstcle((ObstacleWeakGround)DrugbleObject);
                }
                // Active walls take size, activity and delay timers, and speed, but no starting
                // route index.
                if (DrugbleObject is ObstacleWallActive)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    GameWorld.AddObstcle((ObstacleWallActive)DrugbleObject);
                }
                // Killer, pyramid and mover share the active-wall updates and add InitPathIndex,
                // the starting position on their route. Their route itself is not touched here.
                if (DrugbleObject is ObstacleKiller)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    (DrugbleObject as ObstacleActive).InitPathIndex = EditorState.ObstacleInitIndex;
                    GameWorld.AddObstcle((ObstacleKiller)DrugbleObject);
                }
                if (DrugbleObject is ObstaclePyramid)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    (DrugbleObject as ObstacleActive).InitPathIndex = EditorState.ObstacleInitIndex;
                    GameWorld.AddObstcle((ObstaclePyramid)DrugbleObject);
                }
                if (DrugbleObject is ObstacleMover)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    (DrugbleObject as ObstacleActive).InitPathIndex = EditorState.ObstacleInitIndex;
                    GameWorld.AddObstcle((ObstacleMover)DrugbleObject);
                }
                // A mill uses ObstacleSizeX for all three axes, so it is always a cube. For
                // example, ObstacleSizeX 80 with WorldScale 1 gives a size of 0.8 on every axis.
                if (DrugbleObject is ObstacleMill)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeX / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    (DrugbleObject as ObstacleActive).Speed2 = EditorState.ObstacleSpeed2;
                    (DrugbleObject as ObstacleMill).BladesNb = EditorState.MillBladesNb;
                    (DrugbleObject as ObstacleMill).ElementsPerBlade = EditorState.MillElemsPerBlade;
                    (DrugbleObject as ObstacleMill).BladeLength = EditorState.MillBladeLength;
                    (DrugbleObject as ObstacleMill).Orientation = EditorState.MillOrientation;
                    (DrugbleObject as ObstacleMill).RotationDir = EditorState.MillDirection;
                    (DrugbleObject as ObstacleMill).RotationAxisInd = EditorState.MillRotationAx;
                    (DrugbleObject as ObstacleMill).OrientationAxisInd = EditorState.MillOrientationAx;
                    (DrugbleObject as ObstacleMill).UseCenter = EditorState.MillUseCenter;
                    (DrugbleObject as ObstacleMill).SkipBlades = EditorState.MillSkipBlades;
                    GameWorld.AddObstcle((ObstacleMill)DrugbleObject);
                }
                // Bows also take the second speed, the energy, direction and acceleration, but no
                // route index.
                if (DrugbleObject is ObstacleBow)
                {
                    GameWorld.RemoveObject(DrugbleObject.GridPosition);
                    DrugbleObject.Size = new Vector3(EditorState.ObstacleSizeX / 100f * Settings.WorldScale, EditorState.ObstacleSizeY / 100f * Settings.WorldScale, EditorState.ObstacleSizeZ / 100f * Settings.WorldScale);
                    (DrugbleObject as ObstacleActive).ActivityTimer = EditorState.ObstacleActivityTimer;
                    (DrugbleObject as ObstacleActive).StartDelayTimer = EditorState.ObstacleDelayTimer;
                    (DrugbleObject as ObstacleActive).Speed = EditorState.ObstacleSpeed;
                    (DrugbleObject as ObstacleActive).Speed2 = EditorState.ObstacleSpeed2;
                    (DrugbleObject as ObstacleActive).Energy = EditorState.BowEnergy; 
                    (DrugbleObject as ObstacleBow).Directions = EditorState.BowDirection;
                    (DrugbleObject as ObstacleBow).Acceleration = EditorState.BowAcceleration;
                    GameWorld.AddObstcle((ObstacleBow)DrugbleObject);
                }
            }
        }
        /// <summary>
        /// Switches between select mode and place mode. It takes effect from the next press,
        /// because drags read the flag every frame.
        /// </summary>
        public void SetSelectObject(bool select_object)
        {
            SelectObject = select_object;
        }
        /// <summary>
        /// Kind of object that a left click places. It also decides which drags grow a route and
        /// which drags paint cells.
        /// </summary>
        public void SetActiveObject(ActiveObject act_obj)
        {
            ActiveObj = act_obj;
        }
        public void SetSpellButtons(List<Button> spell_buttons)
        {
            SpellButoons = spell_buttons;
        }
        public void SetProjectilesAmount(ProjectilesAmount proj_amount)
        {
            Projectiles = proj_amount;
        }
        /// <summary>
        /// SpellIndex is only stored and returned by these two methods.
        /// </summary>
        public void SetSpellMode(int spell_index)
        {
            SpellIndex = spell_index;
        }
        public int GetSpellMode()
        {
            return SpellIndex;
        }
        public bool GetSpellIndexSync()
        {
            return SpellIndexSync;
        }
        /// <summary>
        /// Builds a world-space ray under the cursor by unprojecting the screen point at depth 0
        /// (near plane) and depth 1 (far plane) with the camera's projection and view.
        /// </summary>
        private Ray GetMouseRay(Vector2 mouse_pos)
        {
            var nearSource = new Vector3(mouse_pos.X, mouse_pos.Y, 0);
            var farSource = new Vector3(mouse_pos.X, mouse_pos.Y, 1);
            // A translation by zero is the identity, so points are unprojected straight into world
            // space.
            var world = Matrix.CreateTranslation(0, 0, 0);
            var nearPoint = GraphicManager.Device.Viewport.Unproject(nearSource, MyCamera.Projection, MyCamera.View, world);
            var farPoint = GraphicManager.Device.Viewport.Unproject(farSource, MyCamera.Projection, MyCamera.View, world);
            // The ray starts on the near plane and points toward the matching far-plane point,
            // normalized so that hit distances are in world units.
            var direction = farPoint - nearPoint;
            direction.Normalize();
            return new Ray(nearPoint, direction);
        }
        /// <summary>
        /// Найти какую клетку (элемент карты) выбрал пользователь (ищем по BoundingBox)
        /// </summary>
        /// <param name="pick_ray"></param>
        /// <returns></returns>
        private Cell FindActiveBackground(Ray pick_ray)
        {
            // Scans every row and column and keeps the background box the ray hits first. The cost
            // grows with Rows × Cols on every call, and Update calls this at least once per frame.
            float old_distance = float.MaxValue;
            int x_index = -1;
            int y_index = -1;

            for (int i = 0; i < GameWorld.Rows; i++)
            {
                for (int j = 0; j < GameWorld.Cols; j++)
                {
                    // The outer index i is the row and becomes Cell.Y, and the inner index j is
                    // the column and becomes Cell.X. For example, a hit at [3][7] returns Cell(7,
                    // 3).
                    var bBox = BackgroundBoundingBox[i][j];
                    float? distance = pick_ray.Intersects(bBox);
                    // Comparing with strict less-than means that when two boxes are hit at the
                    // same distance, the one met earlier in row order is kept.
                    if (distance != null && distance < old_distance)
                    {
                        old_distance = (float)distance;
                        x_index = j;
                        y_index = i;
                    }
                }
            }
            // A new Cell is returned on each call, or null when the ray misses every box.
            if (x_index != -1) return new Cell(x_index, y_index);
            return null;
        }
        /// <summary>
        /// Найти в какую башню (элемент карты) выбрал пользователь (ищем по BoundingBox)
        /// </summary>
        /// <param name="pick_ray"></param>
        /// <returns></returns>
        private Cell FindActiveTower(Ray pick_ray, out int index)
        {
            // Same nearest-hit search over the tower boxes. The out index is the tower's position
            // in Towers, or -1 when nothing is hit, and in that case the method returns null.
            float old_distance = float.MaxValue;
            index = -1;
            for (int i = 0; i < TowersBoundingBox.Count(); i++)
            {
                var bBox = TowersBoundingBox[i];
                float? distance = pick_ray.Intersects(bBox);
                if (distance != null && distance < old_distance)
                {
                    old_distance = (float)distance;
                    index = i;
                }
            }
            
            // The returned cell is the tower's GridPosition itself, not a new Cell.
            if (index != -1) return Towers[index].GridPosition;
            return null;
        }
        /// <summary>
        /// Найти ближайшую башню
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private Cell FindNearestTower(Cell cell)
        {
            // Snaps a cell to the closest tower within TowerActiveRadius, measured with
            // Cell.Distance. If no tower is close enough, the input cell is returned unchanged.
            float min_distance = float.MaxValue;
            int min_index = -1;
            float distance;
            for (int i = 0; i < Towers.Count(); i++)
            {
                distance = Cell.Distance(cell, Towers[i].GridPosition);
                // With the radius at 2.5, a tower at distance 2 qualifies and one at distance 3
                // does not. When two towers are equally close, the first in Towers wins.
                if (distance < TowerActiveRadius && distance < min_distance)
                {
                    min_distance = distance;
                    min_index = i;
                }
            }
            if (min_index != -1) return Towers[min_index].GridPosition;
            return cell;
        }
        public void SpellIndexSyncSetFalse()
        {
            SpellIndexSync = false;
        }
        /// <summary>
        /// Handles one frame of mouse input. The branches are tested in a fixed order: a fresh
        /// right press, then any frame with the left button down, then a held right button, then a
        /// left release. So a held left button takes priority over a held right button. If any
        /// change marks reset_cell_color, the world's visual path is refreshed for DrugbleObject at
        /// the end.
        /// </summary>
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            // Nothing is added to this list, so every call returns a new empty list.
            List<BaseMessage> msgs = new List<BaseMessage>();
            // Cleared on every frame so that the red drag highlight disappears as soon as the left
            // button is released.
            IsDruging = false;
            Ray pick_ray = GetMouseRay(input.MousePosition);
            CurrentCell = FindActiveBackground(pick_ray);

            bool reset_cell_color = false;
            // A right click calls AddGround on the clicked cell and then re-reads the object
            // there, even outside select mode.
            if (input.CurrentMouseState.RightButton == ButtonState.Pressed && input.PreviousMouseState.RightButton == ButtonState.Released)
            {
                Ray ray = GetMouseRay(input.MousePosition);
                StartCell = FindActiveBackground(ray);
                if (StartCell != null)
                {
                    // DrugbleObject is read only after AddGround, so it reflects whatever that
                    // call leaves in the cell.
                    GameWorld.AddGround(StartCell);
                    DrugbleObject = GameWorld.GetObject(StartCell);
                    if(DrugbleObject != null)
                    {
                        DruginObjectInfo = DrugbleObject.GetObjectName() + "\n" + DrugbleObject.GetObjectInfo();
                    } else
                    {
                        DruginObjectInfo = "";
                    }
                    reset_cell_color = true;
                }
                // Keeping the clicked cell in LastCell lets the right-drag branch skip this same
                // cell on the next frames.
                LastCell = StartCell;
                StartCell = null;
            }
            else if (input.CurrentMouseState.LeftButton == ButtonState.Pressed)
            {
                // First frame of a left press. In select mode it picks the object at the cell. In
                // place mode it creates the ActiveObj kind at the cell.
                if (input.PreviousMouseState.LeftButton == ButtonState.Released)
                {
                    Ray ray = GetMouseRay(input.MousePosition);
                    StartCell = FindActiveBackground(ray);
                    // Selecting also opens the editor panel for the object, but only when the cell
                    // holds one.
                    if (SelectObject && StartCell != null)
                    {
                        DrugbleObject = GameWorld.GetObject(StartCell);
                        if(DrugbleObject != null)
                        {
                            DruginObjectInfo = DrugbleObject.GetObjectName() + "\n" + DrugbleObject.GetObjectInfo();
                            EditorScreen.SetEditorPanel(DrugbleObject);
                        } else
                        {
                            DruginObjectInfo = "";
                        }

                        reset_cell_color = true;
                    }

                    // Every object is built from EditorState, so a state must already be set.
                    // Kinds with no case, and the default case, leave the cell as it is.
                    if (!SelectObject && StartCell != null)
                    {
                        switch (ActiveObj)
                        {
                            case ActiveObject.TowerOrdinary:
                                GameWorld.AddTower(new TowerOrdinary(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            case ActiveObject.TowerFast:
                                GameWorld.AddTower(new TowerFast(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            case ActiveObject.TowerMagic:
                                GameWorld.AddTower(new TowerMagic(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            case ActiveObject.TowerDefence:
                                GameWorld.AddTower(new TowerDefence(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            case ActiveObject.TowerAttack:
                                GameWorld.AddTower(new TowerAttack(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            // Bosses are built with the same tower team, level and energy values
                            // but go through AddBoss.
                            case ActiveObject.Boss1:
                                GameWorld.AddBoss(new BossTargetTower(StartCell, EditorState.TowerTeam, EditorState.TowerLevel, EditorState.TowerEnergy));
                                break;
                            case ActiveObject.Wall:
                                GameWorld.AddObstcle(new ObstacleWall(StartCell, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ));
                                break;
                            case ActiveObject.Water:
                                GameWorld.AddObstcle(new ObstacleWater(StartCell));
                                break;
                            case ActiveObject.Hole:
                                GameWorld.AddObstcle(new ObstacleHole(StartCell));
                                break;
                            case ActiveObject.Checkpoint:
                                GameWorld.AddObstcle(new ObstacleCheckPoint(StartCell, EditorState.CheckpointDifficultyLevel));
                                break;
                            case ActiveObject.SpawnLocation:
                                GameWorld.AddObstcle(new ObstacleSpawnLocation(StartCell));
                                break;
                            case ActiveObject.RespawnLocation:
                                GameWorld.AddObstcle(new ObstacleRespawnLocation(StartCell, EditorState.RespawnDifficultyLevel));
                                break;
                            case ActiveObject.WeakGround:
                                GameWorld.AddObstcle(new ObstacleWeakGround(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;
                            case ActiveObject.WallActive:
                                GameWorld.AddObstcle(new ObstacleWallActive(StartCell, EditorState.ObstacleTeam.ToArray(),
                                    EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ,
                                    EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;
                            case ActiveObject.Killer:
                                // Route obstacles start with a one-cell route at the click.
                                // SelectedObject is kept so that the following drag frames can
                                // extend Path and the release can hand it over.
                                Path = new List<Cell> { StartCell };
                                SelectedObject = new ObstacleKiller(StartCell, EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, new List<Cell> { StartCell },
                                    EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer, EditorState.ObstacleInitIndex);
                                GameWorld.AddObstcle((ObstacleKiller)SelectedObject);
                                break;
                            case ActiveObject.Pyramid:
                                Path = new List<Cell> { StartCell };
                                SelectedObject = new ObstaclePyramid(StartCell, EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, new List<Cell> { StartCell },
                                    EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer, EditorState.ObstacleInitIndex); ;
                                GameWorld.AddObstcle((ObstaclePyramid)SelectedObject);
                                break;
                            case ActiveObject.Mover:
                                Path = new List<Cell> { StartCell };
                                SelectedObject = new ObstacleMover(StartCell, EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, new List<Cell> { StartCell }, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer);
                                GameWorld.AddObstcle((ObstacleMover)SelectedObject);
                                break;
                            case ActiveObject.Mill:
                                Path = new List<Cell> { StartCell };
                                SelectedObject = new ObstacleMill(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer, EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.MillBladesNb, EditorState.MillElemsPerBlade,
                                    EditorState.MillBladeLength, EditorState.MillOrientation, EditorState.MillDirection, EditorState.MillRotationAx, EditorState.MillOrientationAx, EditorState.MillUseCenter, EditorState.MillSkipBlades, null, EditorState.ObstacleSpeed2);
                                GameWorld.AddObstcle((ObstacleMill)SelectedObject);
                                break;
                            case ActiveObject.ActiveHole:
                                // Each active hole or bow raises MaxBowTeam and shifts its team
                                // indices by the new value. For example, with MaxBowTeam at 3 and
                                // teams {0, 1}, the counter becomes 4 and the object gets {4, 5}.
                                GameWorld.MaxBowTeam++;
                                int[] ao_actives = EditorState.ObstacleGetTeams();
                                for (int i = 0; i < ao_actives.Length; i++) ao_actives[i] += GameWorld.MaxBowTeam;
                                SelectedObject = new ObstacleActiveHole(StartCell, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, ao_actives, EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer, EditorState.ObstacleSpeed, EditorState.ObstacleSpeed2, EditorState.ObstacleInitIndex);
                                GameWorld.AddObstcle((ObstacleActiveHole)SelectedObject);
                                break;
                            case ActiveObject.Bow:
                                GameWorld.MaxBowTeam++;
                                int[] as_actives = EditorState.ObstacleGetTeams();
                                for (int i = 0; i < as_actives.Length; i++) as_actives[i] += GameWorld.MaxBowTeam;
                                GameWorld.AddObstcle(new ObstacleBow(StartCell, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, as_actives,
                                    EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer, EditorState.BowDirection, EditorState.ObstacleSpeed, EditorState.BowAcceleration, EditorState.BowEnergy, EditorState.ObstacleSpeed2));
                                break;
                            case ActiveObject.BlackHole:
                                GameWorld.AddObstcle(new ObstacleBlackHole(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;

                            case ActiveObject.GravityFiled:
                                GameWorld.AddObstcle(new ObstacleGravityField(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;
                            case ActiveObject.SpeedFiled:
                                GameWorld.AddObstcle(new ObstacleSpeedField(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;
                            case ActiveObject.ToxicFiled:
                                GameWorld.AddObstcle(new ObstacleToxicField(StartCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                                break;
                            case ActiveObject.Ground:
                                GameWorld.AddGround(StartCell);
                                break;
                            case ActiveObject.RemoveObject:
                                GameWorld.RemoveObject(StartCell);
                                break;
                            default:
                                break;
                        }
                        // After placing, DrugbleObject is whatever the world now holds at the
                        // cell, which can be null, for example after RemoveObject.
                        DrugbleObject = GameWorld.GetObject(StartCell);
                        if(DrugbleObject != null)
                        {
                            reset_cell_color = true;
                            DruginObjectInfo = DrugbleObject.GetObjectName() + "\n" + DrugbleObject.GetObjectInfo();
                        } else
                        {
                            DruginObjectInfo = "";
                        }
                    }
                    // The click cell becomes LastCell, so the first drag frame only acts once the
                    // cursor reaches a different cell.
                    LastCell = StartCell;
                    StartCell = null;
                    
                }
                else if (input.PreviousMouseState.LeftButton == ButtonState.Pressed)
                {
                    // Runs on each frame the left button stays held after the first frame. A null
                    // EndCell, meaning the cursor is off the grid, is stored in LastCell, so drag
                    // work resumes once the cursor is back on a cell.
                    IsDruging = true;
                    Ray ray = GetMouseRay(input.MousePosition);
                    EndCell = FindActiveBackground(ray);
                    if (SelectObject)
                    {
                        // A move needs a selected object and a change of cell since the last
                        // frame. The object follows the cursor cell by cell instead of jumping
                        // from the press point.
                        if (EndCell != null && LastCell != null && EndCell != LastCell && DrugbleObject != null)
                        {
                            // The offset is the step since the previous frame. For example,
                            // LastCell (2, 3) and EndCell (3, 3) give (1, 0), and the clone is
                            // shifted by one column.
                            Cell offset = new Cell(EndCell.X - LastCell.X, EndCell.Y - LastCell.Y);
                            BaseObject moved_object = (DrugbleObject as IClonable).Clone(offset);
                            // The old position is passed to AddGround before the clone is added,
                            // so the object is not in both cells.
                            GameWorld.AddGround(DrugbleObject.GridPosition);
                            // Bosses are kept out of the tower branch, so they are added through
                            // AddBoss even if they also derive from TowerBase.
                            if (DrugbleObject is TowerBase && !(DrugbleObject is BossBase))
                            {
                                GameWorld.AddTower(moved_object as TowerBase);
                            }
                            else if (DrugbleObject is BossBase)
                            {
                                GameWorld.AddBoss(moved_object as BossBase);
                            }
                            else if (DrugbleObject is ObstacleBase)
                            {
                                // A moved route obstacle has its shifted route filtered by
                                // RemoveUnavailableCells before it is set, so cells that this call
                                // rejects are dropped from the route.
                                if (moved_object is ObstacleKiller)
                                {
                                    List<Cell> moved_path = (moved_object as ObstacleKiller).Path;
                                    GameWorld.RemoveUnavailableCells(ref moved_path);
                                    (moved_object as ObstacleKiller).SetPath(moved_path);
                                }
                                else if (moved_object is ObstaclePyramid)
                                {
                                    List<Cell> moved_path = (moved_object as ObstaclePyramid).Path;
                                    GameWorld.RemoveUnavailableCells(ref moved_path);
                                    (moved_object as ObstaclePyramid).SetPath(moved_path);
                                }
                                else if (moved_object is ObstacleMover)
                                {
                                    List<Cell> moved_path = (moved_object as ObstacleMover).Path;
                                    GameWorld.RemoveUnavailableCells(ref moved_path);
                                    (moved_object as ObstacleMover).SetPath(moved_path);
                                }
                                else if (moved_object is ObstacleMill)
                                {
                                    List<Cell> moved_path = (moved_object as ObstacleMill).Path;
                                    GameWorld.RemoveUnavailableCells(ref moved_path);
                                    (moved_object as ObstacleMill).SetPath(moved_path);
                                }
                                GameWorld.AddObstcle(moved_object as ObstacleBase);
                            }
                            // The selection follows the clone, so later drags and SetEditorState
                            // act on the object that is now in the world.
                            DrugbleObject = moved_object;
                            DruginObjectInfo = DrugbleObject.GetObjectName() + "\n" + DrugbleObject.GetObjectInfo();
                            reset_cell_color = true;
                        }
                    }
                    else
                    {
                        // skipper is the exact Manhattan step a new route cell must have from the
                        // last one. It is 1 normally and 2 with Left Control held. A pyramid
                        // always uses 2, whatever the key state.
                        int skipper = 1;
                        if (input.CurrentKeyboardStates.IsKeyDown(Keys.LeftControl)) skipper = 2;
                        if (ActiveObj == ActiveObject.Pyramid) skipper = 2;
                        if (ActiveObj == ActiveObject.Killer || ActiveObj == ActiveObject.Mover || ActiveObj == ActiveObject.Mill || ActiveObj == ActiveObject.Pyramid)
                        {
                            if (SelectedObject != null && EndCell != null)
                            {
                                // Route growth has three cases. Going back onto the second-to-last
                                // cell removes the last one, which is an undo. A cell already on
                                // the route, but not the last or second-to-last, is added again
                                // only at the exact step, which allows loops. A new cell is added
                                // only at the exact step.
                                if (Path.Exists(x => x == EndCell))
                                {
                                    if (Path.Count > 1)
                                    {
                                        // For example, with Path (1,1), (1,2), (1,3) and the
                                        // cursor back at (1,2), the route drops (1,3) and becomes
                                        // (1,1), (1,2).
                                        if (Path[Path.Count - 2] == EndCell)
                                        {
                                            Path.RemoveAt(Path.Count - 1);
                                        }
                                        else
                                        {
                                            if (Path[Path.Count - 1] != EndCell)
                                            {
                                                if (CellDist(Path[Path.Count - 1], EndCell) == skipper)
                                                {
                                                    Path.Add(EndCell);
                                                }
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // With skipper 1 and the last cell at (4, 4), (4, 5) is added
                                    // but (5, 5) is rejected because its distance is 2. With
                                    // skipper 2, both (4, 6) and (5, 5) are accepted.
                                    if (CellDist(Path[Path.Count - 1], EndCell) == skipper)
                                    {
                                        Path.Add(EndCell);
                                    }
                                }

                            }
                        }
                        // In place mode the other kinds paint the dragged-over cells. A new object
                        // is added each time the cursor enters a different cell.
                        if (ActiveObj == ActiveObject.Wall && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleWall(EndCell, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.Checkpoint && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleCheckPoint(EndCell, EditorState.CheckpointDifficultyLevel));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.SpawnLocation && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleSpawnLocation(EndCell));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.RespawnLocation && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleRespawnLocation(EndCell, EditorState.RespawnDifficultyLevel));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.Water && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleWater(EndCell));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.RemoveObject && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddGround(EndCell);
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.Hole && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleHole(EndCell));
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.BlackHole && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleBlackHole(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                        }
                        else if (ActiveObj == ActiveObject.GravityFiled && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleGravityField(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                        }
                        else if (ActiveObj == ActiveObject.SpeedFiled && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleSpeedField(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                        }
                        else if (ActiveObj == ActiveObject.ToxicFiled && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleToxicField(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                        }
                        else if (ActiveObj == ActiveObject.WeakGround && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleWeakGround(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                        }
                        else if (ActiveObj == ActiveObject.Ground && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddGround(EndCell);
                            reset_cell_color = true;
                        }
                        else if (ActiveObj == ActiveObject.WallActive && EndCell != null && EndCell != LastCell)
                        {
                            GameWorld.AddObstcle(new ObstacleWallActive(EndCell, EditorState.ObstacleTeam.ToArray(), EditorState.ObstacleSpeed, EditorState.ObstacleSizeX, EditorState.ObstacleSizeY, EditorState.ObstacleSizeZ, EditorState.ObstacleActivityTimer, EditorState.ObstacleDelayTimer));
                            reset_cell_color = true;
                        }
                        // The object under the drag is re-read each frame, so the info text
                        // follows the cursor.
                        DrugbleObject = GameWorld.GetObject(EndCell);
                        if(DrugbleObject != null)
                        {
                            DruginObjectInfo = DrugbleObject.GetObjectName() + "\n" + DrugbleObject.GetObjectInfo();
                        } else
                        {
                            DruginObjectInfo = "";
                        }

                    }
                    // Recorded after every drag frame, in both select and place mode, as the base
                    // for the next frame's comparisons.
                    LastCell = EndCell;
                    
                }
            }
            else if (input.CurrentMouseState.RightButton == ButtonState.Pressed && input.PreviousMouseState.RightButton == ButtonState.Pressed)
            {
                // Right drag calls AddGround on each new cell the cursor enters, and is skipped
                // while the left button is held.
                Ray ray = GetMouseRay(input.MousePosition);
                EndCell = FindActiveBackground(ray);
                if (EndCell != null && EndCell != LastCell)
                {
                    GameWorld.AddGround(EndCell);
                    reset_cell_color = true;
                }
                LastCell = EndCell;
            }
            else if (input.PreviousMouseState.LeftButton == ButtonState.Pressed && input.CurrentMouseState.LeftButton == ButtonState.Released)
            {
                // On left release the collected Path is given to the route obstacle, and
                // InitializePathGraphics is called after SetPath so its graphics use the final
                // route.
                if (SelectedObject != null)
                {
                    if (ActiveObj == ActiveObject.Killer || ActiveObj == ActiveObject.Mover || ActiveObj == ActiveObject.Mill || ActiveObj == ActiveObject.Pyramid)
                    {
                        (SelectedObject as IMovingObejct).SetPath(Path);
                        (SelectedObject as IMovingObejct).InitializePathGraphics();
                    }
                }
                // Clearing the drag cells and SelectedObject ends route drawing, so Draw stops
                // showing the markers.
                SelectedObject = null;
                StartCell = null;
                EndCell = null;
                LastCell = null;
            }
            // The visual path is refreshed only on frames where an edit or selection marked it,
            // and it is refreshed for whatever DrugbleObject holds after this frame.
            if(reset_cell_color)
            {
                GameWorld.UpdateVisualPath(DrugbleObject);
            }
            return msgs;
        }
        /// <summary>
        /// Manhattan distance between two cells. For example, (1, 1) and (2, 3) give |1 − 2| + |1 −
        /// 3| = 3.
        /// </summary>
        private int CellDist(Cell cell1, Cell cell2)
        {
            return System.Math.Abs(cell1.X - cell2.X) + System.Math.Abs(cell1.Y - cell2.Y);
        }
        /// <summary>
        /// Draws the route markers while a route obstacle is being drawn, then at most one
        /// highlight under DrugbleObject.
        /// </summary>
        public override void Draw(Effect effect)
        {
            if (ActiveObj == ActiveObject.Killer || ActiveObj == ActiveObject.Mover || ActiveObj == ActiveObject.Mill || ActiveObj == ActiveObject.Pyramid)
            {
                
                if (SelectedObject != null)
                {
                    // Markers are reused from the pool in route order, one per cell, capped at the
                    // pool size.
                    for(int i = 0; i < Path.Count && i < StartTowerPlaneAll.Length; i++)
                    {
                        // The multiply sets Y to zero and scales X and Z, then the marker is
                        // lifted 10 units. For example, a cell at (2, 5) with WorldScale 4 gives
                        // (8, 10, 20).
                        StartTowerPlaneAll[i].Position = Path[i].V3 * new Vector3(Settings.WorldScale, 0, Settings.WorldScale) + new Vector3(0, 10, 0);
                        StartTowerPlaneAll[i].Draw(effect);
                    }
                }
            }
            // While dragging, the red highlight is drawn instead of the blue one, even outside
            // select mode.
            if (DrugbleObject != null && IsDruging)
            {
                DrugableObjectSelection.Position = new Vector3(DrugbleObject.Center.X, Z, DrugbleObject.Center.Z);
                DrugableObjectSelection.Draw(effect);
            }
            else if (DrugbleObject != null && SelectObject)
            {
                // The blue highlight marks the selected object when the left button is not held.
                ObjectSelection.Position = new Vector3(DrugbleObject.Center.X, Z, DrugbleObject.Center.Z);
                ObjectSelection.Draw(effect);
            }
        }
    }
}

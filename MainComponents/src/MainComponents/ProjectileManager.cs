namespace MainComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// The ProjectileManager is a class designed to control the behavior of projectiles within the game environment.
    /// </summary>
    /// <remarks>
    /// The Projectile Manager provides functionalities for creating, moving, and detecting collisions of projectiles.
    /// Additionally, it offers the ability to retrieve information about energy and projectile distributions.
    /// </remarks>
    public class ProjectileManager
    {
        /// <summary>
        /// Array of characters indexed by team.
        /// </summary>
        public ProjectileFreeMove[] Characters = new ProjectileFreeMove[Settings.MaxCharactersNumber];

        /// <summary>
        /// Projectiles located in each cell of the game grid.
        /// </summary>
        public readonly List<ProjectileBase>[][] ActiveProjectilesLocation;

        /// <summary>
        /// Towers under attack per team.
        /// </summary>
        public int[,] TowersUnderAttack;

        /// <summary>
        /// The list of active projectiles.
        /// </summary>
        private readonly List<ProjectileBase> ActiveProjectiles;

        /// <summary>
        /// The list of active projectiles that can collide.
        /// </summary>
        private readonly List<ProjectileBase> ActiveCollidableProjectiles;

        /// <summary>
        /// Pool of inactive free-moving projectiles.
        /// </summary>
        private readonly Queue<ProjectileBase> UnActiveProjectiles;

        /// <summary>
        /// Pool of inactive straight projectiles.
        /// </summary>
        private readonly Queue<ProjectileBase> UnActiveProjectilesStraight;

        /// <summary>
        /// The number of rows in the game grid.
        /// </summary>
        private readonly int Rows;

        /// <summary>
        /// The number of columns in the game grid.
        /// </summary>
        private readonly int Cols;

        /// <summary>
        /// The number of projectiles in each pool.
        /// </summary>
        private readonly int MaxProjectileNumber;

        /// <summary>
        /// Energy of projectiles between each pair of towers.
        /// </summary>
        private int[][] TowerEnergy;

        /// <summary>
        /// The number of towers in the game.
        /// </summary>
        private int TowersNb;

        /// <summary>
        /// Counter used to assign identifiers to projectiles.
        /// </summary>
        private int IdCounter = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectileManager"/> class.
        /// </summary>
        /// <param name="rows">The number of rows in the game grid.</param>
        /// <param name="cols">The number of columns in the game grid.</param>
        public ProjectileManager(int rows, int cols)
        {
            // The constructor builds every pooled object and every grid cell up front, so no
            // allocation happens during play.
            this.Rows = rows;
            this.Cols = cols;
            this.TowersNb = 0;
            // Each pool holds this many objects. Dequeue on an empty Queue throws
            // InvalidOperationException, so live free-moving objects (split projectiles plus
            // characters) are capped at 1000, and straight projectiles separately at 1000.
            this.MaxProjectileNumber = 1000;

            this.ActiveProjectiles = new List<ProjectileBase>();
            this.ActiveCollidableProjectiles = new List<ProjectileBase>();

            this.UnActiveProjectiles = new Queue<ProjectileBase>();
            this.UnActiveProjectilesStraight = new Queue<ProjectileBase>();
            // Each pass fills both pools, so each pool starts with exactly MaxProjectileNumber
            // objects.
            for (int j = 0; j < this.MaxProjectileNumber; j++)
            {
                ProjectileBase obj = new ProjectileFreeMove();
                this.UnActiveProjectiles.Enqueue(obj);
                obj = new ProjectileStraight();
                this.UnActiveProjectilesStraight.Enqueue(obj);
            }

            // The grid is indexed [row][column], that is [Y][X]. Every cell gets its own empty
            // list here, so later lookups never meet a null cell.
            this.ActiveProjectilesLocation = new List<ProjectileBase>[this.Rows][];
            for (int i = 0; i < this.Rows; i++)
            {
                this.ActiveProjectilesLocation[i] = new List<ProjectileBase>[this.Cols];
                for (int j = 0; j < this.Cols; j++)
                {
                    this.ActiveProjectilesLocation[i][j] = new List<ProjectileBase>();
                }
            }

            this.TeamsEnergy = new int[Settings.MaxCharactersNumber];
            // The second dimension is fixed at 100 slots per team.
            this.TowersUnderAttack = new int[Settings.MaxTeamsNumber, 100];
        }

        /// <summary>
        /// Defines an event handler delegate for events that are raised during the creation of projectiles managed by the ProjectileManager.
        /// </summary>
        /// <param name="sender">The object that triggers the event.</param>
        /// <param name="e">An instance of <see cref="ProjectileManagerArgs"/> containing information about the event.</param>
        public event EventHandler<ProjectileManagerArgs> OnProjectileCreation;

        /// <summary>
        /// Defines an event handler delegate for events that are raised during the destruction of projectiles managed by the ProjectileManager.
        /// </summary>
        /// <param name="sender">The object that triggers the event.</param>
        /// <param name="e">An instance of <see cref="ProjectileManagerArgs"/> containing information about the event.</param>
        public event EventHandler<ProjectileManagerArgs> OnProjectileDestruction;

        /// <summary>
        /// Gets the list of team energy levels used by the ProjectileManager.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> array containing the energy levels for each team.
        /// </value>
        /// <remarks>
        /// This property provides access to the array representing the energy levels of each team in the ProjectileManager.
        /// Each index in the array corresponds to a team and its respective energy level.
        /// This property allows external components to retrieve information about the energy levels of the teams.
        /// </remarks>
        public int[] TeamsEnergy { get; private set; }

        /// <summary>
        /// Gets the number of projectiles managed by the ProjectileManager.
        /// </summary>
        /// <returns>
        /// An <see cref="int"/> representing the number of active projectiles in the ProjectileManager.
        /// </returns>
        public int ProjectilesNb()
        {
            // This counts every active object, including characters and projectiles that have not
            // appeared yet and so are not in the grid or the collidable list.
            return this.ActiveProjectiles.Count;
        }

        /// <summary>
        /// Sets the number of towers in the game.
        /// </summary>
        /// <param name="towers">The number of towers to set.</param>
        public void SetTowersCount(int towers)
        {
            // TowersProjectilesEnergy sizes its matrix from this value on its first call and
            // reuses that matrix afterwards.
            this.TowersNb = towers;
        }

        /// <summary>
        /// Adds a new projectile to the game.
        /// </summary>
        /// <param name="start">The starting tower from which the projectile originates.</param>
        /// <param name="target">The target tower that the projectile will move towards.</param>
        /// <param name="team">The team to which the projectile belongs.</param>
        /// <param name="path">The path that the projectile will follow.</param>
        /// <param name="energy">The energy of the projectile.</param>
        /// <param name="latency">The latency or delay in projectile's departure time.</param>
        /// <param name="id">The unique identifier of the projectile.</param>
        public void AddProjectile(TowerBase start, TowerBase target, int team, List<Cell> path, ProjectileEnergy energy, int latency, int id = 0)
        {
            // The start tower's energy is split into projectiles of at most this amount. For
            // example, energy 20 gives three projectiles of 8, 8 and 4. Zero or negative energy
            // creates none.
            int amount = 8;
            int energyVal = start.GetEnergy(energy.EnergyType);

            while (energyVal > 0)
            {
                // Split projectiles are taken from the free-moving pool, the same pool
                // AddCharacter draws from.
                ProjectileBase projectile = this.UnActiveProjectiles.Dequeue();
                int subEnergy = Math.Min(energyVal, amount);
                // The post-increment hands out identifiers 1, 2, 3 and so on. They are unique per
                // manager and are the keys used by GetProjectileById and the collision pair check.
                projectile.InitiateAttack(start, target, team, path, subEnergy, latency, this.IdCounter++);

                projectile.CellPositonChangedEvent += this.CellChanged;
                projectile.AppearedEvent += this.Appeared;

                // The projectile becomes active here but collidable only when its AppearedEvent
                // fires, since Appeared is what adds it to the collidable list and the grid.
                this.ActiveProjectiles.Add(projectile);

                // Thrown the event of the creation of the projectile
                if (this.OnProjectileCreation != null)
                {
                    this.OnProjectileCreation(this, new ProjectileManagerArgs(projectile));
                }

                energyVal -= subEnergy;
            }
        }

        /// <summary>
        /// Adds a character to the game at the specified location.
        /// </summary>
        /// <param name="pos">The position to add the character.</param>
        /// <param name="team">The team to which the character belongs.</param>
        /// <param name="energy">The energy of the character.</param>
        public void AddCharacter(Cell pos, int team, int energy)
        {
            // A character is a free-moving object from the shared pool, so characters and split
            // projectiles count against the same 1000.
            ProjectileFreeMove projectile = this.UnActiveProjectiles.Dequeue() as ProjectileFreeMove;
            projectile.Init(pos, team, energy);

            projectile.CellPositonChangedEvent += this.CellChanged;
            projectile.AppearedEvent += this.Appeared;

            this.ActiveProjectiles.Add(projectile);
            // Each team has one slot. A later call for the same team overwrites the slot, while
            // the earlier object stays in ActiveProjectiles.
            this.Characters[team] = projectile;

            // Thrown the event of the creation of the projectile
            if (this.OnProjectileCreation != null)
            {
                this.OnProjectileCreation(this, new ProjectileManagerArgs(projectile));
            }
        }

        /// <summary>
        /// Removes a character from the game based on the specified team.
        /// </summary>
        /// <param name="team">The team of the character to be removed.</param>
        public void RemoveCharacter(int team)
        {
            // The character stays in the lists until a sweep in Update or Reset finds it inactive
            // and removes it.
            this.Characters[team].Die();
        }

        /// <summary>
        /// Adds a straight projectile to the game.
        /// </summary>
        /// <param name="pos">The starting position of the projectile.</param>
        /// <param name="team">The team to which the projectile belongs.</param>
        /// <param name="speed">The speed of the projectile.</param>
        /// <param name="acceleration">The acceleration of the projectile.</param>
        /// <param name="damage">The damage dealt by the projectile.</param>
        /// <param name="direction">The direction of the projectile.</param>
        /// <param name="form_type">The form type of the projectile.</param>
        /// <param name="appering_time">The appearing time of the projectile.</param>
        /// <param name="size_xyz">The size of the projectile in the x, y and z-axes.</param>
        public void AddStraightProjectile(Cell pos, int team, int speed, int acceleration, int damage, int direction, int form_type, int appering_time, int size_xyz)
        {
            // Straight projectiles have their own pool, so RemoveActiveProjectile must return them
            // to that pool for this cast to hold.
            ProjectileStraight projectile = this.UnActiveProjectilesStraight.Dequeue() as ProjectileStraight;
            projectile.FormType = form_type;
            projectile.AppearingTime = appering_time;

            Vector3 rotate;
            float x = 1, z = 0;
            // The direction is an integer in ten-thousandths of a radian. For example, 15708 gives
            // theta 1.5708, about a quarter turn.
            float theta = direction / 10000f;

            rotate.X = (float)(x * Math.Cos(theta) - z * Math.Sin(theta));
            rotate.Z = (float)(x * Math.Sin(theta) + z * Math.Cos(theta));

            // The same size is used on all three axes.
            Vector3 size = new Vector3(size_xyz, size_xyz, size_xyz);

            projectile.Init(pos, team, damage, speed, acceleration, theta, size);

            projectile.CellPositonChangedEvent += this.CellChanged;
            projectile.AppearedEvent += this.Appeared;

            this.ActiveProjectiles.Add(projectile);

            // Thrown the event of the creation of the projectile
            if (this.OnProjectileCreation != null)
            {
                this.OnProjectileCreation(this, new ProjectileManagerArgs(projectile));
            }
        }

        /// <summary>
        /// Resets all active projectiles and updates team energy levels.
        /// </summary>
        public void Reset()
        {
            // Every object is killed first. The sweep below then removes whatever is no longer
            // active.
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                projectile.Die();
            }

            // The loop walks backwards so that RemoveAt does not shift the indices still to be
            // visited.
            for (int i = this.ActiveProjectiles.Count - 1; i > -1; i--)
            {
                if (!this.ActiveProjectiles[i].IsActive)
                {
                    this.RemoveActiveProjectile(i);
                }
                else
                {
                    // The team is checked against the array length before indexing, so a team
                    // outside the array adds nothing.
                    if (this.ActiveProjectiles[i].Team < this.TeamsEnergy.Length)
                    {
                        this.TeamsEnergy[this.ActiveProjectiles[i].Team] += this.ActiveProjectiles[i].Energy;
                    }
                }
            }
        }

        /// <summary>
        /// Kills all projectiles belonging to the specified team.
        /// </summary>
        /// <param name="team">The team whose projectiles to kill.</param>
        public void Kill(int team)
        {
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                if (projectile.Team == team)
                {
                    projectile.Die();
                }
            }
        }

        /// <summary>
        /// Moves the character belonging to the specified team by a certain shift in x and y directions.
        /// </summary>
        /// <param name="shift_x">The shift to be applied in the x direction.</param>
        /// <param name="shift_y">The shift to be applied in the y direction.</param>
        /// <param name="team">The team to which the character belongs.</param>
        public void MoveCharacter(float shift_x, float shift_y, int team)
        {
            if (this.Characters[team] != null)
            {
                this.Characters[team].Deplace(shift_x, shift_y);
            }
        }

        /// <summary>
        /// Calculates the total energy of all projectiles across all active teams.
        /// </summary>
        /// <returns>
        /// An <see cref="int"/> representing the total energy of all projectiles.
        /// </returns>
        public int TotalEnergy()
        {
            int energy = 0;
            // The loop starts at 1, so team 0 is left out of the total.
            for (int i = 1; i < this.TeamsEnergy.Length; i++)
            {
                int energyTeam = this.TeamsEnergy[i];
                energy += energyTeam;
            }

            return energy;
        }

        /// <summary>
        /// Retrieves the total energy of projectiles associated with a specific tower.
        /// </summary>
        /// <param name="tower_ind">The ID of the tower.</param>
        /// <returns>
        /// An <see cref="int"/> representing the total energy of projectiles associated with the specified tower.
        /// </returns>
        public int TowerProjectilesEnergy(int tower_ind)
        {
            int energy = 0;
            // Only projectiles that have appeared are counted. Objects without a start tower are
            // skipped.
            foreach (ProjectileBase projectile in this.ActiveCollidableProjectiles)
            {
                if (projectile.StartTower != null)
                {
                    if (projectile.StartTower.ID == tower_ind)
                    {
                        energy += projectile.Energy;
                    }
                }
            }

            return energy;
        }

        /// <summary>
        /// Retrieves the total energy of projectiles associated with each tower.
        /// </summary>
        /// <returns>
        /// A two-dimensional array of <see cref="int"/> representing the total energy of projectiles associated with each tower.
        /// </returns>
        public int[][] TowersProjectilesEnergy()
        {
            // The matrix is allocated once at TowersNb by TowersNb and cleared on later calls. The
            // same array instance is returned each time, so a caller's earlier result changes on
            // the next call.
            if (this.TowerEnergy == null)
            {
                this.TowerEnergy = new int[this.TowersNb][];
                for (int i = 0; i < this.TowersNb; i++)
                {
                    this.TowerEnergy[i] = new int[this.TowersNb];
                }
            }
            else
            {
                for (int i = 0; i < this.TowersNb; i++)
                {
                    for (int j = 0; j < this.TowersNb; j++)
                    {
                        this.TowerEnergy[i][j] = 0;
                    }
                }
            }

            foreach (ProjectileBase projectile in this.ActiveCollidableProjectiles)
            {
                if (projectile.StartTower != null && projectile.TargetObject != null)
                {
                    // Tower IDs are used directly as indices, so both must lie in the range 0 to
                    // TowersNb - 1.
                    this.TowerEnergy[projectile.StartTower.ID][projectile.TargetObject.ID] += projectile.Energy;
                }
            }

            return this.TowerEnergy;
        }

        /// <summary>
        /// Retrieves a list of projectiles located within the specified cells.
        /// </summary>
        /// <param name="cells">The list of cells to search for projectiles.</param>
        /// <returns>
        /// A list of <see cref="ProjectileBase"/> representing the projectiles located within the specified cells.
        /// </returns>
        public List<ProjectileBase> GetProjectiles(List<Cell> cells)
        {
            List<ProjectileBase> projectiles = new List<ProjectileBase>();

            // For each cell, the cell and its eight neighbours are gathered. A cell outside the
            // grid is skipped entirely, neighbours included.
            foreach (Cell c in cells)
            {
                if (c.Y > -1 && c.Y < this.Rows && c.X > -1 && c.X < this.Cols)
                {
                    projectiles.AddRange(this.ActiveProjectilesLocation[c.Y][c.X]);

                    var x = c.X - 1;
                    var y = c.Y;

                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X + 1;
                    y = c.Y;

                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X;
                    y = c.Y - 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X;
                    y = c.Y + 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X - 1;
                    y = c.Y - 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X - 1;
                    y = c.Y + 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X + 1;
                    y = c.Y - 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }

                    x = c.X + 1;
                    y = c.Y + 1;
                    if (x > -1 && x < this.Cols && y > -1 && y < this.Rows)
                    {
                        projectiles.AddRange(this.ActiveProjectilesLocation[y][x]);
                    }
                }
            }

            // Overlapping neighbourhoods of adjacent input cells add the same projectile more than
            // once, so duplicates are removed here. An empty input list gives an empty result.
            projectiles = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(projectiles));

            return projectiles;
        }

        /// <summary>
        /// Retrieves a list of projectiles located within the specified cell.
        /// </summary>
        /// <param name="cell">The cell to search for projectiles.</param>
        /// <returns>
        /// A list of <see cref="ProjectileBase"/> representing the projectiles located within the specified cell.
        /// </returns>
        public List<ProjectileBase> GetProjectiles(Cell cell)
        {
            List<ProjectileBase> projectiles = new List<ProjectileBase>();

            // Indices are not bounds checked here, so the cell must lie inside the grid.
            projectiles.AddRange(this.ActiveProjectilesLocation[cell.Y][cell.X]);

            return projectiles.Distinct().ToList();
        }

        /// <summary>
        /// Retrieves a projectile by its unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the projectile.</param>
        /// <returns>
        /// A <see cref="ProjectileBase"/> object representing the projectile with the specified identifier, or <c>null</c> if not found.
        /// </returns>
        public ProjectileBase GetProjectileById(int id)
        {
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                if (projectile.ID == id)
                {
                    return projectile;
                }
            }

            return null;
        }

        /// <summary>
        /// Event handler triggered when there is a change in the cell associated with a projectile.
        /// </summary>
        /// <param name="sender">The object triggering the event (projectile).</param>
        /// <param name="e">Event arguments.</param>
        private void CellChanged(object sender, EventArgs e)
        {
            // The grid position is read before the old cell is cleared.
            ProjectileBase projectile = sender as ProjectileBase;

            var gridX = projectile.GridPosition.X;
            var gridY = projectile.GridPosition.Y;
            // The projectile is removed from its previous cell before being added to the new one,
            // so it sits in only one cell at a time.
            this.RemoveProjectileFromGridPreviousPose(projectile);
            if (gridX > -1 && gridX < this.Cols && gridY > -1 && gridY < this.Rows)
            {
                this.AddProjectileToGrid(projectile);
            }
            else
            {
                // A projectile that moves off the grid is killed and is not re-added to any cell.
                projectile.Die();
                return;
            }
        }

        /// <summary>
        /// Event handler triggered when a projectile starts its movement wave.
        /// </summary>
        /// <param name="projectile">The projectile that started the wave.</param>
        private void StartWave(ProjectileBase projectile)
        {
        }

        /// <summary>
        /// Event handler triggered when a projectile appears in the game.
        /// </summary>
        /// <param name="sender">The object triggering the event (projectile).</param>
        /// <param name="e">Event arguments.</param>
        private void Appeared(object sender, EventArgs e)
        {
            ProjectileBase projectile = sender as ProjectileBase;

            // Only from this point can the projectile be found by collision detection and
            // GetProjectiles.
            this.ActiveCollidableProjectiles.Add(projectile);
            this.AddProjectileToGrid(projectile);
        }

        /// <summary>
        /// Adds a projectile to the game grid at its current position.
        /// </summary>
        /// <param name="projectile">The projectile to be added to the grid.</param>
        private void AddProjectileToGrid(ProjectileBase projectile)
        {
            var gridX = projectile.GridPosition.X;
            var gridY = projectile.GridPosition.Y;
            // The Contains check keeps at most one entry per projectile in a cell, even if this
            // runs twice for the same position.
            if (!this.ActiveProjectilesLocation[gridY][gridX].Contains(projectile))
            {
                this.ActiveProjectilesLocation[gridY][gridX].Add(projectile);
            }
        }

        /// <summary>
        /// Removes a projectile from the game grid at its previous position.
        /// </summary>
        /// <param name="projectile">The projectile to be removed from the grid.</param>
        private void RemoveProjectileFromGridPreviousPose(ProjectileBase projectile)
        {
            // A null previous position means the projectile has never been placed, so there is
            // nothing to remove.
            if (projectile.GridPositionPrevious == null)
            {
                return;
            }

            var gridX = projectile.GridPositionPrevious.X;
            var gridY = projectile.GridPositionPrevious.Y;
            if (gridX > -1 && gridX < this.Cols && gridY > -1 && gridY < this.Rows)
            {
                this.ActiveProjectilesLocation[gridY][gridX].Remove(projectile);
            }
        }

        /// <summary>
        /// Removes a projectile from the game grid at its current position.
        /// </summary>
        /// <param name="projectile">The projectile to be removed from the grid.</param>
        private void RemoveProjectileFromGridCurrentPose(ProjectileBase projectile)
        {
            var gridX = projectile.GridPosition.X;
            var gridY = projectile.GridPosition.Y;
            if (gridX > -1 && gridX < this.Cols && gridY > -1 && gridY < this.Rows)
            {
                this.ActiveProjectilesLocation[gridY][gridX].Remove(projectile);
            }
        }

        /// <summary>
        /// Removes a projectile from the game grid at its next position.
        /// </summary>
        /// <param name="projectile">The projectile to be removed from the grid.</param>
        private void RemoveProjectileFromGridNextPose(ProjectileBase projectile)
        {
        }

        /// <summary>
        /// Removes an active projectile from the game.
        /// </summary>
        /// <param name="index">The index of the projectile to be removed.</param>
        private void RemoveActiveProjectile(int index)
        {
            // Thrown the event of the destruction of the projectile
            if (this.OnProjectileDestruction != null)
            {
                this.OnProjectileDestruction(this, new ProjectileManagerArgs(this.ActiveProjectiles[index]));
            }

            // Both the previous and the current cells are cleared, because the projectile may
            // still be listed under either one.
            this.RemoveProjectileFromGridPreviousPose(this.ActiveProjectiles[index]);
            this.RemoveProjectileFromGridCurrentPose(this.ActiveProjectiles[index]);
            this.RemoveProjectileFromGridNextPose(this.ActiveProjectiles[index]);

            // The object goes back to the pool of its own type, so later Dequeue casts in the Add
            // methods stay valid.
            if (this.ActiveProjectiles[index] is ProjectileStraight)
            {
                this.UnActiveProjectilesStraight.Enqueue(this.ActiveProjectiles[index]);
            }
            else
            {
                this.UnActiveProjectiles.Enqueue(this.ActiveProjectiles[index]);
            }

            // The object is dropped from the collidable list too, so it is no longer counted by
            // the energy queries.
            this.ActiveCollidableProjectiles.Remove(this.ActiveProjectiles[index]);

            // The object is removed by index last, because the steps above still read it through
            // that index.
            this.ActiveProjectiles.RemoveAt(index);
        }

        /// <summary>
        /// Removes an active projectile from the game.
        /// </summary>
        /// <param name="projectile">The projectile to be removed.</param>
        private void RemoveActiveProjectile(ProjectileBase projectile)
        {
            // Thrown the event of the destruction of the projectile
            if (this.OnProjectileDestruction != null)
            {
                this.OnProjectileDestruction(this, new ProjectileManagerArgs(projectile));
            }

            this.RemoveProjectileFromGridPreviousPose(projectile);
            this.RemoveProjectileFromGridCurrentPose(projectile);
            this.RemoveProjectileFromGridNextPose(projectile);

            if (projectile is ProjectileStraight)
            {
                this.UnActiveProjectilesStraight.Enqueue(projectile);
            }
            else
            {
                this.UnActiveProjectiles.Enqueue(projectile);
            }

            this.ActiveCollidableProjectiles.Remove(projectile);
            this.ActiveProjectiles.Remove(projectile);
        }

        /// <summary>
        /// Detects possible collisions among animated projectiles.
        /// </summary>
        private void CollisionDetection()
        {
            // Collision Cell Detective
            List<(ProjectileBase, ProjectileBase)> collisison_checked = new List<(ProjectileBase, ProjectileBase)>();
            // Candidates come only from the 3×3 cells around each projectile, which keeps the
            // check local instead of testing every pair.
            foreach (ProjectileBase projectile in this.ActiveCollidableProjectiles)
            {
                List<ProjectileBase> possible_collisons = new List<ProjectileBase>();

                // Add projectiles of the eight adjacent cells and of the central cell
                if (projectile.GridPosition.X - 1 >= 0)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y][projectile.GridPosition.X - 1]);
                }

                if (projectile.GridPosition.X + 1 < this.Cols)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y][projectile.GridPosition.X + 1]);
                }

                if (projectile.GridPosition.Y - 1 >= 0)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y - 1][projectile.GridPosition.X]);
                }

                if (projectile.GridPosition.Y + 1 < this.Rows)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y + 1][projectile.GridPosition.X]);
                }

                if (projectile.GridPosition.X - 1 >= 0 && projectile.GridPosition.Y - 1 >= 0)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y - 1][projectile.GridPosition.X - 1]);
                }

                if (projectile.GridPosition.X - 1 >= 0 && projectile.GridPosition.Y + 1 < this.Rows)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y + 1][projectile.GridPosition.X - 1]);
                }

                if (projectile.GridPosition.X + 1 < this.Cols && projectile.GridPosition.Y - 1 >= 0)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y - 1][projectile.GridPosition.X + 1]);
                }

                if (projectile.GridPosition.X + 1 < this.Cols && projectile.GridPosition.Y + 1 < this.Rows)
                {
                    possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y + 1][projectile.GridPosition.X + 1]);
                }

                possible_collisons.AddRange(this.ActiveProjectilesLocation[projectile.GridPosition.Y][projectile.GridPosition.X]);

                // Erase on projectile itself from the list
                possible_collisons.RemoveAll(item => item == projectile);

                // Collision detection between animated projectiles of cell neighbourhood
                foreach (ProjectileBase candidate in possible_collisons)
                {
                    // A pair met the other way round, as (candidate, projectile), is already resolved.
                    // Straight projectiles all keep ID 0, so the pair is kept by the objects.
                    if (!collisison_checked.Contains((candidate, projectile)))
                    {
                        collisison_checked.Add((projectile, candidate));
                        this.Collision(projectile, candidate);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves collision between two projectiles.
        /// </summary>
        /// <param name="projectile1">First projectile involved in the collision.</param>
        /// <param name="projectile2">Second projectile involved in the collision.</param>
        private void Collision(ProjectileBase projectile1, ProjectileBase projectile2)
        {
            // Check if the projectiles animation boxes are intersected
            if (!projectile1.Collide(projectile2))
            {
                return;
            }

            // Collisions are resolved only when at least one team number exceeds
            // Settings.MaxTeamsNumber and the two teams differ. The higher energy wins; on equal
            // energy, projectile1 dies.
            if (projectile1.Team > Settings.MaxTeamsNumber || projectile2.Team > Settings.MaxTeamsNumber)
            {
                if (projectile1.Team != projectile2.Team)
                {
                    if (projectile1.Energy > projectile2.Energy)
                    {
                        projectile1.Damage(projectile2);
                        projectile2.CollisionObject = ObjectType.Projectile;
                        projectile2.Die();
                    }
                    else
                    {
                        projectile2.Damage(projectile1);
                        projectile1.CollisionObject = ObjectType.Projectile;
                        projectile1.Die();
                    }

                    // The loser's removal waits for the next sweep in Update; Die is called here
                    // and the lists are not touched.
                    if (projectile2.Energy == 0)
                    {
                        projectile2.CollisionObject = ObjectType.Projectile;
                        projectile2.Die();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the game state, handling projectile updates, removal and collision detection.
        /// </summary>
        /// <param name="game_time">The elapsed game time.</param>
        public void Update(MyGameTime game_time)
        {
            // Team energies are rebuilt from scratch every frame from the projectiles that survive
            // the sweep.
            for (int i = 0; i < this.TeamsEnergy.Length; i++)
            {
                this.TeamsEnergy[i] = 0;
            }

            // All objects move first. Grid and collidable-list changes made by their events are in
            // place before the sweep and collision pass that follow.
            for (int i = 0; i < this.ActiveProjectiles.Count; i++)
            {
                this.ActiveProjectiles[i].Update(game_time);
            }

            // The sweep runs backwards so that RemoveAt does not skip elements.
            for (int i = this.ActiveProjectiles.Count - 1; i > -1; i--)
            {
                if (!this.ActiveProjectiles[i].IsActive)
                {
                    this.RemoveActiveProjectile(i);
                }
                else
                {
                    if (this.ActiveProjectiles[i].Team < this.TeamsEnergy.Length)
                    {
                        this.TeamsEnergy[this.ActiveProjectiles[i].Team] += this.ActiveProjectiles[i].Energy;
                    }
                }
            }

            // Collisions run after the sweep, so objects killed here stay in the lists until the
            // next Update removes them.
            this.CollisionDetection();
        }

        /// <summary>
        /// Updates the initial animation state of the projectiles with the given time value.
        /// </summary>
        /// <param name="t">The time value used for updating the initial animation state.</param>
        public void UpdateInitAnimation(float t)
        {
            for (int i = 0; i < this.ActiveProjectiles.Count; i++)
            {
                this.ActiveProjectiles[i].UpdateInitAnimation(t);
            }
        }

        /// <summary>
        /// Updates the final animation state of the projectiles with the given time value.
        /// </summary>
        /// <param name="t">The time value used for updating the final animation state.</param>
        public void UpdateFinalAnimation(float t)
        {
            for (int i = 0; i < this.ActiveProjectiles.Count; i++)
            {
                this.ActiveProjectiles[i].UpdateFinalAnimation(t);
            }
        }

        /// <summary>
        /// Draws all projectiles in the scene using the provided effect.
        /// </summary>
        /// <param name="effect">The effect used for rendering the projectiles.</param>
        public void Draw(Effect effect)
        {
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                projectile.Draw(effect);
            }
        }

        /// <summary>
        /// Draws the state of the character of the specified team using the provided effect and state data.
        /// </summary>
        /// <param name="effect">The effect used for rendering.</param>
        /// <param name="ch_ind">The index of the character team.</param>
        /// <param name="state_data">The state data of the character.</param>
        public void DrawCharacterState(Effect effect, int ch_ind, float[] state_data)
        {
            // Every active object of that team is drawn, including split projectiles as well as
            // the character.
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                if (projectile.Team == ch_ind)
                {
                    projectile.DrawState(effect, state_data);
                }
            }
        }

        /// <summary>
        /// Draws text data of all projectiles in the scene using the provided sprite batch and camera.
        /// </summary>
        /// <param name="sprite_batch">The sprite batch used for drawing text.</param>
        /// <param name="camera">The camera used for rendering.</param>
        public void DrawText(SpriteBatch sprite_batch, Camera camera)
        {
            foreach (ProjectileBase projectile in this.ActiveProjectiles)
            {
                projectile.DrawText(sprite_batch, camera);
            }
        }
    }
}

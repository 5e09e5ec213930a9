/*
 * Runs an endless training loop that evolves a population of neural-network bots with a genetic
 * algorithm on one campaign level. The constructor either builds a random population or reads one
 * from a per-generation binary file, optionally copying that file from another level and
 * generation first. Each individual drives one BotNN input, paired by list index, and bots and
 * individuals stay in that order throughout. A round ends through the defeat check: once every bot
 * is dead, the bots are scored, the population is saved, statistics are logged and the genetic
 * parameters may be adapted. The population is then evolved, the new brains are loaded into the
 * existing bots, and the world is reset and respawned. EndGame instead records one BattleResult
 * per bot and closes the screen.
 */
using EvolutionManager;
using GameStateManagement;
using Input;
using MainComponents;
using MainComponents.Bot;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PathLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Screens
{
    public class BotBattleScreen : GameCampaignScreen
    {
        public event EventHandler<EventArgs> OnAllProjectilesDied;

        /// <summary>
        /// Starting genetic-algorithm rates passed to the GeneticAlgorithm constructor;
        /// UpdateGAParams later adjusts the live values on GA, not these fields.
        /// </summary>
        private float CrossoverRate = 0.9f;
        private float CrossoverSwap = 0.5f;
        private float MutationRate = 0.3f;
        private float MutationStepScale = 1.0f;
        private float PerturbationRate = 0.5f;

        private int MaxTimeCounterTotal = 0;
        /// <summary>
        /// Base step budget per bot, and also the cap on the extra steps added per generation (see
        /// the constructor).
        /// </summary>
        private int MinBotSteps = 300;

        private List<Individual> Indivs;
        private int TowerNbPerTeamLength;
        private int[] BotTeamIndex;
        private List<int[]> TowersNbPerTeam;
        private List<int> TeamIndex;
        private List<BattleResult> GameResults;

        private int EnergyTmp = 0;
        private int EnergyDiff = 0;

        private int TowersMaxTeam2 = 0;
        private int EnergyAllTeam2 = 0;

        private PathSettings PathParams;
        GeneticAlgorithm GA;
        /// <summary>
        /// Highest fitness of the last scored round, floored at 0 because CalculateFitness starts
        /// its maximum at 0.
        /// </summary>
        private float BestFitenessPrev;
        /// <summary>
        /// For each checkpoint, the fraction of bots that reached it in the current round; filled
        /// by CalcCheckpointWeight and read by Fitness.
        /// </summary>
        private float[] CheckpointWeight;

        /// <summary>
        /// Symmetric cache of path lengths between checkpoint pairs; a zero entry is treated as not
        /// yet computed.
        /// </summary>
        private float[,] CheckPointDistance;
        /// <summary>
        /// Cache of precomputed shortest paths indexed by character grid row, grid column and
        /// checkpoint index.
        /// </summary>
        private List<Cell>[,,] PathBetweenObjects;

        public List<BattleResult> GetGameResult()
        {
            return GameResults;
        }

        public BotBattleScreen(int level, int generation,
            int bot_index = -1,
            int level_src = -1, int generation_src = -1) : base(level, false)
        {
            TowerNbPerTeamLength = 180;

            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            // The player's intro story is not for the trainer.
            ShowStory = false;

            GameResults = new List<BattleResult>();

            // One individual per character slot, less one.
            int pop_size = Settings.MaxCharactersNumber - 1;
            // Network layout: NNDirections*3 inputs first and 4 actions last, with the values in
            // between passed as given.
            int[] nn_params = new int[] { Settings.NNDirections * 3 /*inputs*/, 2, 16, 4 /*PlayerController.NumberOfActions*/ };

            PathParams = new PathSettings(level, generation);

            Indivs = new List<Individual>();
            // The copy runs before loading, so the population read below comes from the freshly
            // copied file; PathParams already points at the destination level and generation.
            if (level_src > -1 && generation_src > -1 && generation > -1)
            {
                CopyGeneration(level_src, generation_src, level, generation);
            }
            // A generation of -1 means start from scratch; the generation then becomes 0 so later
            // saves use generation 0.
            if (generation == -1)
            {
                CreatePopulationRandomly(Indivs, pop_size, nn_params);

                generation = 0;
                PathParams = new PathSettings(level, generation);
            }
            else
            {
                LoadPopulationFromFile(Indivs, bot_index);
            }

            GA = new GeneticAlgorithm(CrossoverRate, CrossoverSwap,
                MutationRate, MutationStepScale, generation,
                PerturbationRate);

            // Step budget grows by one per generation up to double the base: generation 0 gives
            // 300, generation 120 gives 420, and any generation from 300 up gives 600.
            BotNN.MaxSteps = MinBotSteps + Math.Min(GA.Generation / 1 /** multiplier */, MinBotSteps);
        }

        protected override void InitMenuButtons() { }

        protected override void SetUserInput(List<HandleInput> GameInput) { }

        /// <summary>
        /// Adds one BotNN per individual in list order, so GameInput[i] and Indivs[i] refer to the
        /// same bot everywhere below.
        /// </summary>
        protected override void SetBotInput(List<HandleInput> GameInput)
        {
            for (int i = 0; i < Indivs.Count; i++)
            {
                GameInput.Add(new BotNN(MyWorld,
                    Indivs[i]));
            }
        }

        /// <summary>
        /// Projectiles are cleared first so none carry into the next round; each bot i then takes
        /// the brain of population[i], so both lists must have the same order and length.
        /// </summary>
        protected void UpdateBotInput(List<HandleInput> GameInput, List<Individual> population)
        {
            MyWorld.KillProjectiles();

            for (int i = 0; i < GameInput.Count; i++)
            {
                (GameInput[i] as BotNN).UpdateBrain(population[i]);
            }
        }

        public override void Update(GameTime game_time, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(game_time, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region spawning
        /// <summary>
        /// Adds one world character per bot, using that bot's team number.
        /// </summary>
        protected override void SpawnCharacter()
        {
            for (int i = 0; i < GameInput.Count; i++)
            {
                if (GameInput[i] is BotNN)
                {
                    MyWorld.AddCharacter((GameInput[i] as BotNN).Team);
                }
            }
        }
        #endregion

        #region conditions checks
        /// <summary>
        /// Every input is cast to BotNN, so only bot inputs are expected; an empty input list
        /// counts as all dead.
        /// </summary>
        protected bool AllBotsDead()
        {
            foreach (var input in GameInput)
            {
                if ((input as BotNN).IsDead == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums team energy for team numbers 0 up to the population size minus one and reports true
        /// only when the total is exactly 0.
        /// </summary>
        protected bool NoEnergy()
        {
            int energy_sum = 0;
            for (int i = 0; i < Indivs.Count; i++)
            {
                energy_sum += MyWorld.TotalTeamEnergy(i);
            }
            if (energy_sum == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The screen never declares victory by itself, so training only advances through the
        /// defeat path below.
        /// </summary>
        protected override bool VictoryCodition() { return false; }
        protected override bool DefeatCodition()
        {
            return NoEnergy() || AllBotsDead();
        }

        /// <summary>
        /// Runs a full generation step only when every bot is dead; a defeat caused only by running
        /// out of energy leaves the state unchanged here.
        /// </summary>
        protected override void ShowDefeateScreen()
        {
            if (AllBotsDead())
            {
                // Fitness must be calculated before the statistics, and statistics before saving
                // and printing, because StatToString reads the latest GA statistics and the new
                // fitness values.
                CalculateFitness(Indivs);
                GA.CalculateFitnessStat(Indivs);
                SavePopulationToFile(Indivs);
                SaveFitnessStat();				
                PrintGAStats();
                if (UpdateGAParams())
                {
	                Console.WriteLine(PrintGAParams());
                }

                // Evolve builds the next generation and CopyNewPopulation writes it back into
                // Indivs before the bots receive their new brains.
                EvolvePopulation(Indivs);
                UpdatePopulation(Indivs);
                UpdateBotInput(GameInput, Indivs);

                // Recomputed after evolution so the step budget follows the new generation number.
                BotNN.MaxSteps = MinBotSteps + Math.Min(GA.Generation / 1 /** multiplier */, MinBotSteps);

                MyWorld.Reset();
                foreach (var player in GameInput)
                {
                    player.Reset();
                }
                SpawnCharacter();
            }
        }
        #endregion

        #region save/load data
        /// <summary>
        /// IDs start at 1 and follow creation order.
        /// </summary>
        private void CreatePopulationRandomly(List<Individual> population, int pop_size, int[] nn_params)
        {
            for (int i = 0; i < pop_size; i++)
            {
                population.Add(new Individual(nn_params));
                population[population.Count - 1].ID = i + 1;
            }
        }

        /// <summary>
        /// The file holds an Int32 count followed by that many serialized individuals; with
        /// bot_index -1 every individual is loaded, otherwise earlier ones are read only to advance
        /// the stream and just the one at bot_index is kept, leaving the list empty if the index is
        /// past the count.
        /// </summary>
        private void LoadPopulationFromFile(List<Individual> population, int bot_index)
        {
            var json_string_reader = new FileStream(PathParams.GetIndividualPath(), FileMode.Open, FileAccess.Read);
            var br = new BinaryReader(json_string_reader);

            int pop_size = br.ReadInt32();
            for (int i = 0; i < pop_size; i++)
            {
                Individual ind = new Individual(br);
                if (bot_index == -1)
                {
                    population.Add(ind);
                }
                else if (i == bot_index)
                {
                    population.Add(ind);
                    break;
                }
            }
            br.Close();
            json_string_reader.Close();
        }

        /// <summary>
        /// The generation is updated first so each generation gets its own file path; an existing
        /// file at that path is replaced, and the layout matches LoadPopulationFromFile.
        /// </summary>
        private void SavePopulationToFile(List<Individual> population)
        {
            PathParams.Generation = GA.Generation;

            PathParams.CreateRootDir();
            PathParams.CreateLevelDir();
            using (FileStream fs = new FileStream(PathParams.GetIndividualPath(), FileMode.Create, FileAccess.Write))
            {
                using (var bw = new BinaryWriter(fs))
                {
                    bw.Write(population.Count);
                    for (int i = 0; i < population.Count; i++)
                    {
                        population[i].Save(bw);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the destination file; an IOException is only printed, so loading then
        /// proceeds with whatever file exists at the destination.
        /// </summary>
        public void CopyGeneration(int level_src, int generation_src, int level_dst, int generation_dst)
        {

            string path_src = (new PathSettings(level_src, generation_src)).GetIndividualPath();

            PathParams.CreateRootDir();
            PathParams.CreateLevelDir();
            string path_dst = PathParams.GetIndividualPath();

            try
            {
                File.Copy(path_src, path_dst, true);
            }
            catch (IOException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region statistics
        /// <summary>
        /// Appends one statistics line per generation to the fitness file.
        /// </summary>
        private void SaveFitnessStat()
        {
            string path = PathParams.GetFitnessPath();
            string data = StatToString();
            using (StreamWriter stat_file = new StreamWriter(path, true))
            {
                stat_file.WriteLine(data);
            }
        }
        #endregion

        #region evolution
        /// <summary>
        /// Scores each bot from its team's final state and also stores its checkpoint fraction and
        /// step count on the matching individual. Checkpoint weights are computed first because
        /// Fitness divides by them.
        /// </summary>
        protected void CalculateFitness(List<Individual> population)
        {
            float best_fitness = 0;
            CalcCheckpointWeight(population);

            for (int i = 0; i < population.Count; i++)
            {
                var team = (GameInput[i] as BotNN).Team;
                var steps = (GameInput[i] as BotNN).Steps;
                var checkpoints_progress = CheckpointsProgress(team);

                GameState state = BotState(team);
                float fitness = Fitness(state, team);

                population[i].Fitness = fitness;
                population[i].Checkpoints = checkpoints_progress;
                population[i].Steps = steps;
                if (fitness > best_fitness)
                {
                    best_fitness = fitness;
                }
            }

            BestFitenessPrev = best_fitness;
        }

        /// <summary>
        /// Weight is the share of bots that checked a checkpoint, e.g. 3 of 12 bots gives 0.25. A
        /// checkpoint checked by the team being scored always has a weight of at least 1 divided by
        /// the population size.
        /// </summary>
        protected void CalcCheckpointWeight(List<Individual> population)
        {
            var checkpoints = MyWorld.Checkpoints();
            CheckpointWeight = new float[checkpoints.Length];

            float population_total = population.Count;
            float total_weight = 0;
            for (int i = 0; i < checkpoints.Length; i++)
            {
                float checked_count = 0;
                for (int k = 0; k < population_total; k++)
                {
                    var team = (GameInput[k] as BotNN).Team;
                    if ((checkpoints[i] as ObstacleCheckPoint).IsChecked(team))
                    {
                        checked_count++;
                    }
                }
                CheckpointWeight[i] = checked_count / population_total;
                total_weight += CheckpointWeight[i];
            }
        }

        protected void EvolvePopulation(List<Individual> population)
        {

            GA.Evolve(population);

        }

        protected void UpdatePopulation(List<Individual> population)
        {

            GA.CopyNewPopulation(population);

        }

        /// <summary>
        /// Uses Last() on the GA statistics lists, so CalculateFitnessStat must have run at least
        /// once; reports the generation totals, the best individual and individual 0.
        /// </summary>
        private string StatToString()
        {
            string data = "";
            data += string.Format("gen.:{0} pop. size:{1} wins:{2}:", GA.Generation, Indivs.Count, GA.TotalWins.Last())
                + string.Format(" fitness Hi:{0:0.0000} Av.:{1:0.0000} Sum:{2:0.0000}",
                    GA.HighestFitness.Last(), GA.AverageFitness.Last(), GA.SumFitness.Last())
                + string.Format(" best indiviudal #:{0} checkpoints:{1:0.00} steps:{2}",
                    GA.BestIndivInd, Indivs[GA.BestIndivInd].Checkpoints, Indivs[GA.BestIndivInd].Steps)
                + string.Format(" indiv:{0} chp:{1:0.00} steps:{2} fit:{3:0.0000}",
                    0, Indivs[0].Checkpoints, Indivs[0].Steps, Indivs[0].Fitness);

            return data;
        }

        private void PrintGAStats()
        {
            Console.WriteLine(StatToString());
        }

        /// <summary>
        /// Adapts the parameters every third generation once at least six averages exist, comparing
        /// the sums of the last two windows of three. For example, with 9 averages, indices 3 to 5
        /// are compared with 6 to 8. A worse recent window raises mutation chance and swap chance
        /// by up to 0.1 (capped at 0.9) and mutation step by up to 0.2 (uncapped). Otherwise the
        /// values drop by the same amounts, with floors of 0.1, 0.0 and 0.1.
        /// </summary>
        private bool UpdateGAParams()
        {
            int num_gens = GA.AverageFitness.Count;
            int window_size = 3;
            if (num_gens % window_size == 0 && num_gens >= window_size*2)
            {
                float last_avg = 0;
                float cur_avg = 0;
                for (int i = (num_gens - window_size*2); i < (num_gens - window_size); i++)
                {
                    last_avg += GA.AverageFitness[i];
                }
                for (int i = (num_gens - window_size); i < num_gens; i++)
                {
                    cur_avg += GA.AverageFitness[i];
                }

                // Seeded from a new GUID hash on every call, so each adjustment draws independent
                // random amounts.
                Random random_prev = new Random((Guid.NewGuid()).GetHashCode());

                // updates GA parameters if no improvement in the fitness
                if (cur_avg < last_avg)
                {
                    // random value
                    GA.MutationChance = (float)Math.Min(0.9f, GA.MutationChance + random_prev.NextDouble() * 0.1f);
                    GA.MutationStep = GA.MutationStep + (float)random_prev.NextDouble() * 0.2f;

                    GA.CrossOverSwapChance = (float)Math.Min(0.9, GA.CrossOverSwapChance + random_prev.NextDouble() * 0.1f);

                    
                }
                else
                {
                    GA.MutationChance = (float)Math.Max(0.1f, GA.MutationChance - random_prev.NextDouble() * 0.1f);
                    GA.MutationStep = (float)Math.Max(0.0, GA.MutationStep - random_prev.NextDouble() * 0.2f);

                    GA.CrossOverSwapChance = (float)Math.Max(0.1f, GA.CrossOverSwapChance - random_prev.NextDouble() * 0.1f);
                }

                return true;
            }
            return false;
        }

        private string PrintGAParams()
        {
            string data = "";
            data += 
                string.Format("GA m_chance:{0} m_step:{1:0.00} c_chance:{2}",
                    GA.MutationChance, GA.MutationStep, GA.CrossOverSwapChance);
            
            return data;
        }
        #endregion

        #region ending screens
        /// <summary>
        /// Reached only if the base screen triggers victory, since VictoryCodition here is always
        /// false.
        /// </summary>
        protected override void ShowVictoryScreen()
        {
            EndGame(GameState.Won);
        }

        /// <summary>
        /// Captures one result per bot in index order, including its grid cell and world position,
        /// and then closes the screen; the caller reads the results through GetGameResult.
        /// </summary>
        private void EndGame(GameState state)
        {
            for (int i = 0; i < Indivs.Count; i++)
            {
                BattleResult br = new BattleResult();
                var team = (GameInput[i] as BotNN).Team;
                var steps = (GameInput[i] as BotNN).Steps;
                var checkpoints_progress = CheckpointsProgress(team);

                GameState bot_state = BotState(team);
                float fitness = Fitness(bot_state, team);

                br.Id = i;
                br.Checkpoints = checkpoints_progress;
                br.Steps = steps;
                br.GameState = bot_state;
                br.Fitness = fitness;
                br.GridX = MyWorld.GetCharacter(team).GridPosition.X;
                br.GridY = MyWorld.GetCharacter(team).GridPosition.Y;
                br.CenterX = MyWorld.GetCharacter(team).Center.X;
                // The Z world coordinate is stored as the vertical map coordinate.
                br.CenterY = MyWorld.GetCharacter(team).Center.Z;

                GameResults.Add(br);
            }
            ExitScreen();
        }

        /// <summary>
        /// Returns the fraction of checkpoints the team has checked, e.g. 2 of 5 gives 0.4.
        /// </summary>
        private float CheckpointsProgress(int team)
        {
            return ((float)MyWorld.CheckpointsChecked(team) / (float)MyWorld.CheckpointsNb());
        }

        /// <summary>
        /// Won requires every checkpoint checked; otherwise a still-active character counts as a
        /// timeout and an inactive one as lost.
        /// </summary>
        private GameState BotState(int team)
        {
            if ((float)MyWorld.CheckpointsChecked(team) == (float)MyWorld.CheckpointsNb())
            {
                return GameState.Won;
            }
            if (MyWorld.GetCharacter(team).IsActive)
            {
                return GameState.TimeOut;
            }
            return GameState.Lost;
        }

        private void InitCheckPointDistance(int size)
        {
            CheckPointDistance = new float[size, size];
            for (int i = 0; i < CheckPointDistance.GetUpperBound(0); i++)
            {
                for (int j = 0; j < CheckPointDistance.GetUpperBound(1); j++)
                {
                    CheckPointDistance[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Dimensions are rows, columns and checkpoints, matching the Y, X, checkpoint indexing
        /// used in Fitness.
        /// </summary>
        private void InitPathBetweenObjectsCache(int size)
        {
            PathBetweenObjects = new List<Cell>[MyWorld.Rows, MyWorld.Cols, size];
            for (int i = 0; i < PathBetweenObjects.GetUpperBound(0); i++)
            {
                for (int j = 0; j < PathBetweenObjects.GetUpperBound(1); j++)
                {
                    for (int k = 0; k < PathBetweenObjects.GetUpperBound(2); k++)
                    {
                        PathBetweenObjects[i, j, k] = null;
                    }
                }
            }
        }

        /** distance between all checkpoints */
        private float Fitness(GameState state, int team)
        {
            float fitness = 0;
            float path_len = 0;
            float dist = 0.0f;

            var checkpoints = MyWorld.Checkpoints();
            var character = MyWorld.GetCharacter(team);
    

            // Both caches are created lazily on first use and kept for the lifetime of the screen.
            if (CheckPointDistance == null)
            {
                InitCheckPointDistance(checkpoints.Length);
            }

            if (PathBetweenObjects == null)
            {
                InitPathBetweenObjectsCache(checkpoints.Length);
            }

            // steps taken
            float dist_min = 0;
            float steps = 0;

            
            // With several bots, team numbers are used as 1-based positions in GameInput.
            if (GameInput.Count == 1)
            {
                steps = (GameInput[0] as BotNN).Steps;
            }
            else
            {
                steps = (GameInput[team - 1] as BotNN).Steps;
            }
            
            if (GameInput.Count == 1)
            {
                // dist_min is the largest minimum-step value recorded for the team; when it is 0
                // the bot's own step count is used instead.
                dist_min = MyWorld.CheckPointsMinSteps[0].Max();
            }
            else
            {
                dist_min = MyWorld.CheckPointsMinSteps[team].Max();
            }

            if (dist_min == 0.0)
            {
                dist_min = steps;
            }
           

            // A winner's score grows with map area and falls with the square of dist_min, then is
            // squared. For example, 100 cells with dist_min 100 gives 10000*100/10000 = 100, which
            // becomes 10000.
            if (state == GameState.Won)
            {
                fitness = 10000 * (MyWorld.Rows * MyWorld.Cols) / (dist_min * dist_min);
                fitness *= fitness;
            }
            else
            {
                float reward_prev = 0;
                float reward = 0;

                // distance
                List<Vector2> dist_list = new List<Vector2>();
                float dist_total = 0;

                // Unchecked checkpoints contribute a path distance from the character and the
                // bot's per-checkpoint reward value. Checked ones add 3 plus 0.5 divided by their
                // weight, so rarer checkpoints pay more: weight 0.25 gives 5, weight 1 gives 3.5.
                for (int i = 0; i < checkpoints.Length; i++)
                {
                    // distance
                    if (!(checkpoints[i] as ObstacleCheckPoint).IsChecked(team))
                    {

                        // find shortest distance from character to checkpoints
                        var char_grid = character.GridPosition;

                        // If the character has left the grid, its previous cell is used so the
                        // cache indices stay in range.
                        if (char_grid.X < 0 || char_grid.X >= MyWorld.Cols ||
                            char_grid.Y < 0 || char_grid.Y >= MyWorld.Rows)
                        {
                            char_grid = character.GridPositionPrevious;
                        }

                        // The first lookup from a given cell stores the found path; later lookups
                        // from that cell reuse the cached path.
                        if (PathBetweenObjects[char_grid.Y, char_grid.X, i] == null)
                        {
                            List<MainComponents.Cell> precalc_min_path;
                            dist = MyWorld.GetShortestDistanceBetweenObjects(character, checkpoints[i], out precalc_min_path);
                            PathBetweenObjects[char_grid.Y, char_grid.X, i] = precalc_min_path;
                        }
                        else
                        {
                            var cache_min_path = PathBetweenObjects[char_grid.Y, char_grid.X, i];
                            dist = MyWorld.GetShortestDistanceBetweenObjects(character, checkpoints[i], cache_min_path);
                        }
                        dist_list.Add(new Vector2(i, dist));
                        dist_total += dist;

                        // reward calc
                        reward += (float)(GameInput[team - 1] as BotNN).CheckpointDist[i];
                    }

                    else
                    {
                        reward_prev += 3 + 0.5f / CheckpointWeight[i];
                    }
                }

                // sorts the list
                dist_list = dist_list.OrderBy(item => item.Y).ToList();

                // Sums the lengths between consecutive checkpoints in the sorted order, filling
                // both symmetric entries of the cache on first use.
                for (int i = 0; i < dist_list.Count - 1; i++)
                {
                    int first = (int)dist_list[i].X;
                    int second = (int)dist_list[i + 1].X;

                    if (CheckPointDistance[first, second] == 0)
                    {
                        dist = MyWorld.GetShortestDistanceBetweenObjects(checkpoints[first], checkpoints[second]);
                        CheckPointDistance[first, second] = dist;
                        CheckPointDistance[second, first] = dist;
                    }
                    else
                    {
                        dist = CheckPointDistance[first, second];
                    }
                    path_len += dist;
                }

                // distance to begginning point
                path_len += dist_list[0].Y;


                // conversion to meters
                path_len /= Settings.WorldScale;
                dist_total /= Settings.WorldScale;

                // A shorter remaining route gives a higher score, and the checkpoint rewards are
                // added on top: 3 times reward_prev and one tenth of reward.
                fitness = 1 / path_len;
                fitness += reward_prev * 3.0f;
                fitness += reward / 10.0f;
            }

            return fitness;
        }
        #endregion

        protected override string GetInfo()
        {

            return base.GetInfo();
        }
    }

    /// <summary>
    /// Per-bot record of one finished battle, built by EndGame.
    /// </summary>
    public class BattleResult
    {
        public GameState GameState;
        public int Id;
        public int ResultData;
        public int Time;		// 1/60 s -> 1e3
        public int Steps;
        public float Checkpoints;   // 1e3
        public float Fitness;		// 1e3    
        public int GridX;
        public int GridY;
        public float CenterX;
        public float CenterY;

        public int GetTeam()
        {
            return (int)GameState;
        }
    }
}

/*
 * Runs one generational step of a genetic algorithm over a list of individuals that the caller
 * owns. CalculateFitnessStat must run first on the scored population: it records per-generation
 * statistics, keeps a copy of the fittest individual, sets each parent chance and supplies the
 * maximum that pool building divides by. Evolve then fills NextGeneration with copied elites,
 * followed by uniform-crossover children drawn from a fitness-weighted pool, and mutates only the
 * children. CopyCreatures or CopyNewPopulation finally writes NextGeneration back into the
 * caller's list slot by slot, resetting each individual and numbering IDs from 1.
 */
using MainComponents;
using Bot = MainComponents.Bot;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace EvolutionManager
{
    class GeneticAlgorithm
    {
        public int Generation;          // Current generation

        public int BestIndivInd = -1;   // Best individual from population

        /// <summary>
        /// Fraction of the population carried over unchanged; the constructor derives it as 1 minus
        /// CrossOverChance, so a crossover chance of 0.85 keeps 15%.
        /// </summary>
        public float ElitismChance;         
        public float CrossOverChance;       
        /// <summary>
        /// Handed to CrossOverUniform for every child.
        /// </summary>
        public float CrossOverSwapChance;   
        public float MutationChance;        // chance that some weight will be mutated
        public float PerturbChance;         // chance that this weight will be changed or replaced
        /// <summary>
        /// Passed with MutationChance and PerturbChance to Mutate for every non-elite child.
        /// </summary>
        public float MutationStep;       

        /// <summary>
        /// These lists gain one entry per CalculateFitnessStat call, so entry k holds the
        /// statistics of the k-th scored generation.
        /// </summary>
        public List<float> AverageFitness;  // All Gens Statistic
        public List<float> HighestFitness;
        public List<float> SumFitness;

        /// <summary>
        /// Per generation, the number of individuals that reached at least one checkpoint.
        /// </summary>
        public List<int> TotalWins;

        /// <summary>
        /// Rebuilt on each Evolve call, with elites first and crossover children after them, so its
        /// length equals the population size.
        /// </summary>
        public List<Bot.Individual> NextGeneration;

        private Bot.Individual BestIndividual;
        /// <summary>
        /// Replaced by a copy of the latest best individual whenever Generation reaches a multiple
        /// of ten.
        /// </summary>
        private Bot.Individual BaseParent;

        /// <summary>
        /// Each individual appears in this pool once per whole percent of the top fitness it
        /// reaches, so a uniform pick from the pool favours fitter parents.
        /// </summary>
        private List<Bot.Individual> IndivPool;

        public GeneticAlgorithm(float crossover_chance, float swap_chance, float mutation_chance, float mutation_step, int generation = 0, float perturb_chance = 0.7f)
        {
            BaseParent = null;
            BestIndividual = null;

            Generation = generation;

            CrossOverChance = crossover_chance;
            ElitismChance = 1.0f - CrossOverChance;
            CrossOverSwapChance = swap_chance;

            MutationChance = mutation_chance;
            MutationStep = mutation_step;
            PerturbChance = perturb_chance;

            SumFitness = new List<float>();
            HighestFitness = new List<float>();
            AverageFitness = new List<float>();
            TotalWins = new List<int>();
        }
        /// <summary>
        /// Create new generation
        /// </summary>
        /// <param name="population"></param>
        public void Evolve(List<Bot.Individual> population)
        {
            NextGeneration = new List<Bot.Individual>();

            // The order of these calls matters: Mutation skips the leading slots on the assumption
            // that they hold the elites that Elitism adds before CrossOver appends children.
            Elitism(population);

            CrossOver(population);

            Mutation();

            Generation++;

            if (Generation % 10 == 0)
            {
                // BestIndividual is only set by CalculateFitnessStat, so that call must come
                // before Evolve; for example, the step from generation 9 to 10 stores a copy here.
                BaseParent = BestIndividual.Copy();
            }
        }
        /// <summary>
        /// Selected best individuals
        /// </summary>
        /// <param name="population"></param>
        public void Elitism(List<Bot.Individual> population)
        {
            // Sort by fitness
            population = population.OrderBy((Bot.Individual indiv) => indiv.Fitness).ToList();

            // The elite count rounds up; 50 individuals at 0.15 give ceil(7.5) = 8.
            int count = (int)Math.Ceiling(population.Count() * ElitismChance);

            // The sort is ascending and builds a new list, so walking down from the last index
            // copies the top count individuals, fittest first, and leaves the caller's order
            // unchanged.
            for (int i = population.Count - 1; i >= population.Count - count; --i)
            {
                NextGeneration.Add(population[i].Copy());
            }
        }
        /// <summary>
        /// Calc sum, max, avg fitness
        /// </summary>
        /// <param name="population"></param>
        public void CalculateFitnessStat(List<Bot.Individual> population)
        {
            float SumAll = 0.0f;
            // Because Max starts at -1, BestIndivInd only moves for a fitness above -1, and ties
            // keep the earliest index because the comparison is strict.
            float Max = -1.0f;

            float Average = 0.0f;
            int total_wins = 0;

            int ind = 0;
            foreach (Bot.Individual individual in population)
            { 
                SumAll += individual.Fitness;
                if (individual.Fitness > Max)
                {
                    Max = individual.Fitness;
                    BestIndivInd = ind;
                }
                if (individual.Checkpoints >= 1) total_wins++;

                ind++;
            }

            Average = SumAll / population.Count();

            // Create chance of parent selection
            foreach (Bot.Individual par in population)
            {
                // Parent chance is the raw fitness and is not normalised to sum to one.
                par.ParentChance = par.Fitness;
            }

            BestIndividual = population[BestIndivInd].Copy();

            SumFitness.Add(SumAll);
            HighestFitness.Add(Max);
            AverageFitness.Add(Average);

            TotalWins.Add(total_wins);
        }
        /// <summary>
        /// Pick a random candidate from the pool
        /// </summary>
        /// <param name="population"></param>
        /// <returns></returns>
        public Bot.Individual Selection(List<Bot.Individual> population)
        {
            // Ignores its argument and picks uniformly from the IndivPool built by
            // CreateIndivPool, creating a new Random seeded from a fresh Guid hash on every call.
            // NextDouble stays below 1, so n stays in the range 0 to Count-1.
            int n = (int)(new Random(Guid.NewGuid().GetHashCode()).NextDouble() * IndivPool.Count());

            return IndivPool[n];
        }
        /// <summary>
        /// Create pool of candidate
        /// </summary>
        /// <param name="population"></param>
        private void CreateIndivPool(List<Bot.Individual> population)
        {
            IndivPool = new List<Bot.Individual>();
 
            for (int i = 0; i < population.Count; i++)
            {
                // Fitness is scaled against the last recorded maximum and truncated to a whole
                // percent; with a maximum of 8, a fitness of 6 gives 75 entries, the best gives
                // 100, and anything under 1% of the maximum gives none.
                int ratio = (int)((population[i].Fitness / HighestFitness.Last()) * (100.0f));

                int len =  (int)(ratio);

                for (int j = 0; j < len; j++)
                {
                    IndivPool.Add(population[i]);
                }
            }
        }
        public void CrossOver(List<Bot.Individual> population)
        {
            int elitism_population = (int)Math.Ceiling(population.Count() * ElitismChance);
            // Children fill the slots that the elites leave free, so 50 individuals with 8 elites
            // get 42 children.
            int N = population.Count - elitism_population;

            CreateIndivPool(population);

            for (int i = 0; i < N; ++i)
            {
                Bot.Individual indiv_f = Selection(population);
                Bot.Individual indiv_s = Selection(population);

                var new_indiv = indiv_f.CrossOverUniform(indiv_s, CrossOverSwapChance);

                NextGeneration.Add(new_indiv);
            }
        }
        public void Mutation()
        {
            Random random = new Random(Guid.NewGuid().GetHashCode());

            // Rounded up as in Elitism, so every elite is skipped; for example 50 at 0.15 skips 8.
            int elitism_population = (int)Math.Ceiling(NextGeneration.Count() * ElitismChance);

            for (int i = elitism_population; i < NextGeneration.Count(); ++i)
            {
                NextGeneration[i].Mutate(MutationChance, PerturbChance, MutationStep);
            }
        }
        /// <summary>
        /// Copy next generation to population
        /// </summary>
        /// <param name="population"></param>
        public void CopyCreatures(List<Bot.Individual> population)
        {
            for (int i =0; i < population.Count(); i++)
            {
                // Each slot is replaced by the object from NextGeneration, then reset and given an
                // ID counting from 1; NextGeneration must hold at least as many entries as the
                // population.
                population[i] = NextGeneration[i];
                population[i].Reset();

                population[i].ID = i + 1;
            }
        }
        public void CopyNewPopulation(List<Bot.Individual> population)
        {
            for (int i = 0; i < population.Count(); i++)
            {
                // Performs the same steps as CopyCreatures.
                population[i] = NextGeneration[i];
                population[i].Reset();

                population[i].ID = i+1;
            }
        }
    }
}

/*
 * Tests the bot battle mode and its genetic algorithm. The first test plays a real round inside
 * TestGame, advancing frames until the fitness file appears, and then reads back the saved
 * generation. The second drives GeneticAlgorithm through reflection on a population built by hand.
 * Both compare neural networks by the bytes their Save writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MainComponents.Bot;
using Screens;
using Xunit;

namespace Tests
{
    public class BotTests
    {
        /// <summary>
        /// Disposing the writer also closes the stream, which ToArray still allows on a
        /// MemoryStream, so every buffered byte is returned.
        /// </summary>
        private static byte[] Bytes(NeuralNet nn)
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                nn.Save(writer);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads the private Indivs field; if it is renamed, GetField gives null and GetValue
        /// throws NullReferenceException.
        /// </summary>
        private static List<Individual> Population(BotBattleScreen screen)
        {
            return (List<Individual>)typeof(BotBattleScreen).GetField("Indivs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        /// <summary>
        /// One round as the example host joins it: a random population of level 1 plays until all
        /// bots are dead, then generation 0 is saved and its fitness line written; the saved file
        /// loads back into the networks that played.
        /// </summary>
        [Fact]
        public void RoundSavesTheGenerationThatLoadsBackAndWritesItsFitnessLine()
        {
            string old = Directory.GetCurrentDirectory();
            // The screen's files are read here by relative path, so the round runs in a fresh
            // temporary directory, and the old directory is restored in finally.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            BotBattleScreen screen = null;
            try
            {
                List<byte[]> played = null;
                TestGame.Run(manager =>
                {
                    screen = new BotBattleScreen(1, -1);
                    // The networks are captured before any play, so the saved file can be compared
                    // with what actually played.
                    played = Population(screen).Select(i => Bytes(i.NN)).ToList();
                    // A short bot life (steps) keeps the round short.
                    typeof(BotBattleScreen).Assembly.GetType("MainComponents.Bot.BotNN").GetField("MaxSteps").SetValue(null, 20);
                    manager.AddScreen(screen, Microsoft.Xna.Framework.PlayerIndex.One);
                });
                string fitness = "NNBot/Level_0001/Fitness.txt";
                // Waits at most 100 × 10 = 1000 frames; if the file is still missing, ReadAllLines
                // throws and the test fails.
                for (int i = 0; i < 100 && !File.Exists(fitness); i++)
                    TestGame.Frames(10);
                Assert.StartsWith("gen.:0 pop. size:4 ", Assert.Single(File.ReadAllLines(fitness)));

                using var reader = new BinaryReader(File.OpenRead("NNBot/Level_0001/Generation_0000.bin"));
                Assert.Equal(4, reader.ReadInt32());
                for (int i = 0; i < 4; i++)
                {
                    var loaded = new Individual(reader);
                    Assert.Equal(i + 1, loaded.ID);
                    Assert.Equal(played[i], Bytes(loaded.NN));
                }
                // The whole file must be consumed, with nothing after the fourth individual.
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
            finally
            {
                if (screen != null)
                    TestGame.Run(manager => manager.RemoveScreen(screen));
                Directory.SetCurrentDirectory(old);
            }
        }

        /// <summary>
        /// Four individuals at elitism 10 %: the fittest is carried over unchanged, the other three
        /// are bred and mutated.
        /// </summary>
        [Fact]
        public void EvolveKeepsTheEliteAndChangesTheRest()
        {
            Type type = typeof(BotBattleScreen).Assembly.GetType("EvolutionManager.GeneticAlgorithm");
            object ga = Activator.CreateInstance(type, 0.9f, 0.5f, 0.3f, 1.0f, 0, 0.5f);
            var population = new List<Individual>();
            // The fittest is the second individual, with fitness 4, so parents[1] is the one
            // expected at population[0] after evolving.
            foreach (float fitness in new[] { 1f, 4f, 2f, 3f })
                population.Add(new Individual(new[] { 96, 2, 16, 4 }) { Fitness = fitness });
            List<byte[]> parents = population.Select(i => Bytes(i.NN)).ToList();

            // The same list is checked afterwards, so the new generation must end up written into
            // it.
            type.GetMethod("CalculateFitnessStat").Invoke(ga, new object[] { population });
            type.GetMethod("Evolve").Invoke(ga, new object[] { population });
            type.GetMethod("CopyNewPopulation").Invoke(ga, new object[] { population });

            Assert.Equal(1, type.GetField("Generation").GetValue(ga));
            Assert.Equal(parents[1], Bytes(population[0].NN));
            foreach (Individual child in population.Skip(1))
                Assert.DoesNotContain(parents, parent => parent.SequenceEqual(Bytes(child.NN)));
        }
    }
}

/*
 * An individual whose genome is a list of step directions instead of network weights. Run replays
 * the list, returning each direction for four calls in a row before it advances, and marks the
 * individual dead once the list runs out. New genomes come from random directions, a copy, a
 * parent prefix spliced onto another genome, a flat x,y array, or the stream layout Save writes:
 * ID, count, then an x,y float pair per direction. Mutation replaces single directions, and
 * crossover splices two genomes at one point.
 */
using System;
using System.Collections.Generic;
using IO = System.IO;

namespace MainComponents.Bot
{
    /// <summary>
    /// Structure used for individual decisions plain object that holds the gene genome and the fitness of the genome. 
    /// A population is an array of individuals.   
    /// </summary>
    public class IndividualRndMove : Individual
    {
        private List<Microsoft.Xna.Framework.Vector2> Directions;
        private int MaxMoves;
        private int MovesCounter;
        public int Step { get; protected set; }
        public bool IsDead { get; set; }
        public int Size { get { return Directions.Count; } }

        public IndividualRndMove(int size) 
        {
            // Every constructor first runs Individual's parameterless constructor, so NN is a
            // zero-sized network that none of this class's overrides use.
            Init();
            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            for(int x = 0; x < size; x++)
            {
                Directions.Add(GetRandomDirection());
            }
        }

        public IndividualRndMove(IndividualRndMove indiv)
        {
            Init();
            // Only the Steps field and the directions are copied; ID and Fitness are not carried
            // over, Step starts at 0 and IsDead is false.
            Steps = indiv.Steps;

            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            for (int x = 0; x < indiv.Directions.Count; x++)
            {
                Directions.Add(indiv.Directions[x]);
            }
        }

        public IndividualRndMove(IndividualRndMove parent, IndividualRndMove indiv)
        {
            Init();
            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            for (int x = 0; x < indiv.Directions.Count; x++)
            {
                // Keeps all but the last ten of the parent's recorded Steps. With Steps 50,
                // indices 0 to 39 come from the parent and 40 onward from indiv; with Steps 10 or
                // less, all come from indiv. The length follows indiv, and the parent needs at
                // least Steps - 10 directions.
                if(x < parent.Steps - 10)
                {
                    Directions.Add(parent.Directions[x]);
                } else
                {
                    Directions.Add(indiv.Directions[x]);
                }
                
            }
        }

        public IndividualRndMove(float[] directions)
        {
            Init();
            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            // Consecutive values form x,y pairs, so the array length must be even.
            for (int x = 0; x < directions.Length; x += 2)
            {
                Directions.Add(new Microsoft.Xna.Framework.Vector2(directions[x], directions[x + 1]));
            }
        }

        public IndividualRndMove(string filename)
        {
            Init();
            var fs = new IO.FileStream(filename, IO.FileMode.Open, IO.FileAccess.Read);
            var br = new IO.BinaryReader(fs);
            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            ID = br.ReadInt32();
            var num_dir = br.ReadInt32();
            for (int x = 0; x < num_dir; x++)
            {
                var x_val = br.ReadSingle();
                var y_val = br.ReadSingle();
                Directions.Add(new Microsoft.Xna.Framework.Vector2(x_val, y_val));
            }
            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Unlike the filename overload, the stream stays open and ends up just past this record,
        /// ready for the next read.
        /// </summary>
        public IndividualRndMove(IO.BinaryReader bin_reader)
        {
            Init();
            Directions = new List<Microsoft.Xna.Framework.Vector2>();
            ID = bin_reader.ReadInt32();
            var num_dir = bin_reader.ReadInt32();
            for (int x = 0; x < num_dir; x++)
            {
                var x_val = bin_reader.ReadSingle();
                var y_val = bin_reader.ReadSingle();
                Directions.Add(new Microsoft.Xna.Framework.Vector2(x_val, y_val));
            }
        }

        private void Init()
        {
            Step = 0;
            IsDead = false;
            MaxMoves = 3;
            MovesCounter = MaxMoves;
        }

        private Microsoft.Xna.Framework.Vector2 GetRandomDirection()
        {
            // Cases 0 to 7 step in turn around the eight neighbouring offsets, starting at (0,1);
            // 8 and any other value mean standing still.
            int value = Utils.MyMath.NextInt(0, 9);
            switch (value)
            {
                case 0:
                    return new Microsoft.Xna.Framework.Vector2(0, 1);
                case 1:
                    return new Microsoft.Xna.Framework.Vector2(1, 1);
                case 2:
                    return new Microsoft.Xna.Framework.Vector2(1, 0);
                case 3:
                    return new Microsoft.Xna.Framework.Vector2(1, -1);
                case 4:
                    return new Microsoft.Xna.Framework.Vector2(0, -1);
                case 5:
                    return new Microsoft.Xna.Framework.Vector2(-1, -1);
                case 6:
                    return new Microsoft.Xna.Framework.Vector2(-1, 0);
                case 7:
                    return new Microsoft.Xna.Framework.Vector2(-1, 1);
                case 8:
                    return new Microsoft.Xna.Framework.Vector2(0, 0);
                default:
                    return new Microsoft.Xna.Framework.Vector2(0, 0);
            }
        }

        /// <summary>
        /// Mutate by randomizing some of the decision genes in the genome by some modifier. The modifier is the mutation
        /// chance.
        /// </summary>
        /// <param name="MutationChance">
        /// The probability that a gene in the genome will mutate.
        /// </param>
        public override void Mutate(float MutationChance, float PerturbChance, float Step)
        {
            Random rd = new Random(Guid.NewGuid().GetHashCode());

            // Simply loop through the genome of the individual
            // and replace the attributes of the decision with a mutation
            var directions = this.Directions;

            for (int i = 0; i < directions.Count; i++)
            {

                // Apply this mutation to this decision if true
                // Generate 2 two random numbers, between 0 and 99.
                double mDice = rd.Next(0, 100);
                // The dice are whole numbers from 0 to 99, so both chances are on a 0 to 100 scale
                // and both must hit. MutationChance 10 and PerturbChance 50 replace a direction
                // about 5% of the time, while a fraction such as 0.1 hits only when the die shows
                // 0.
                double pDice = rd.Next(0, 100);
                if (mDice < MutationChance && pDice < PerturbChance)
                    directions[i] = GetRandomDirection();
            }
        }

        /// <summary>
        /// Crossover copies ranges of the gene decisions from both individuals into a new individual.
        /// </summary>
        /// <param name="indiv">
        /// An individual whose gene decisions will be merged into this individual to make a child.
        /// </param>
        public override Individual CrossOver(Individual indiv)
        {

            Random r = new Random(Guid.NewGuid().GetHashCode());
            var indiv1 = this;
            IndividualRndMove indiv2 = indiv as IndividualRndMove;
            var parent_1 = indiv1.Directions.ToArray();
            var parent_2 = indiv2.Directions.ToArray();
            var child = new float[parent_1.Length * 2];
            // Random.Next excludes its upper bound, so the cut falls from 1 to Length - 2. For 10
            // directions, a cut of 4 takes 0 to 3 from this genome and 4 to 9 from the partner.
            // The partner must be an IndividualRndMove at least as long, and this genome needs two
            // or more directions, since with one the max passed to Next would be below its min.
            int crossOverPoint = r.Next(1, parent_1.Length - 1);
            int i;
            for (i = 0; i < crossOverPoint; i++)
            {
                child[i * 2] = parent_1[i].X;
                child[i * 2 + 1] = parent_1[i].Y;
            }
            for (; i < parent_1.Length; i++)
            {
                child[i * 2] = parent_2[i].X;
                child[i * 2 + 1] = parent_2[i].Y;
            }

            // The float[] constructor rebuilds vectors from the flat x,y array; the child starts
            // with ID 0.
            return new IndividualRndMove(child);
        }

        public override float[] Run(float[] inputs)
        {
            if (IsDead == true)
            {
                return null;
            }

            if(Step >= Directions.Count)
            {
                IsDead = true;
                return null;
            }

            var result_arr = new float[2] { Directions[Step].X, Directions[Step].Y };

            // Trace from a fresh start: calls one to three count the counter down from 3 to 0 and
            // return direction 0. Call four sees 0, moves Step to 1 and still returns direction 0,
            // because result_arr was read before the increment.
            if (MovesCounter == 0)
            {
                Step++;
                MovesCounter = MaxMoves;
                return result_arr;
            } else
            {
                MovesCounter--;
                return result_arr;
            }
        }

        /// <summary>
        /// Appends size random directions, which lengthens how long Run goes before the individual
        /// dies.
        /// </summary>
        public new void IncreaseMovese(int size)
        {
            for (int x = 0; x < size; x++)
            {
                Directions.Add(GetRandomDirection());
            }
        }

        public override Individual Copy()
        {
            // Goes through the copy constructor, so unlike Individual.Copy, ID and Fitness are not
            // carried over.
            return new IndividualRndMove(this);
        }

        public override void Save(IO.BinaryWriter bin_writer)
        {
            bin_writer.Write(ID);
            bin_writer.Write(Directions.Count);
            for (int x = 0; x < Directions.Count; x++)
            {
                bin_writer.Write(Directions[x].X);
                bin_writer.Write(Directions[x].Y);
            }
        }
    }
}

/*
 * A genetic-algorithm individual that wraps a NeuralNet together with bookkeeping fields such as
 * ID, fitness and parent chance. Crossover and mutation are handed to the network, and each
 * crossover child is a new individual whose fitness fields start at zero. Run turns the network's
 * outputs into a two-axis move or null. Save and the BinaryReader constructor share one layout:
 * the ID, then the network.
 */
using System.IO;

namespace MainComponents.Bot
{
    /// <summary>
    /// Structure used for individual decisions plain object that holds the gene genome and the fitness of the genome. 
    /// A population is an array of individuals.   
    /// </summary>
    public class Individual
    {
        public NeuralNet NN;
        public int ID;
        public int Steps;
        public float Fitness;
        public float Checkpoints;
        public float ParentChance;

        private int RunCounter;
        public int InputCount { get { return NN.InputCount; } }
        public int HiddenLayerCount { get { return NN.HiddenLayersNum; } }
        public int HiddenLayerNeuronCount { get { return NN.HiddenLayerNeuronsNum; } }
        public int OutputCount { get { return NN.OutputCount; } }

        public Individual()
        {
            NN = new NeuralNet(0, 0, 0, 0);
            Init();
        }

        public Individual(int input_count, int hidden_layer_count, int hidden_layer_neuron_count, int output_count)
        {
            // NeuralNet takes the neuron count before the layer count, so the arguments are
            // reordered here.
            NN = new NeuralNet(input_count, hidden_layer_neuron_count, hidden_layer_count, output_count);
            Init();
        }

        public Individual(int[] nn_params)
        {
            // The array is read as input count, hidden layer count, hidden neuron count, output
            // count.
            NN = new NeuralNet(nn_params[0], nn_params[2], nn_params[1], nn_params[3]);
            Init();
        }

        public Individual(NeuralNet nn)
        {
            this.NN = new NeuralNet(nn);
            Init();
        }

        public string tostring()
        {
            return NN.tostring();
        }

        public Individual(BinaryReader bin_reader)
        {
            ID = bin_reader.ReadInt32();
            NN = NeuralNet.Load(bin_reader);
            Init();
        }

        private void Init()
        {
            Fitness = 0;
            ParentChance = 0;
            RunCounter = 0;
            Checkpoints = 0;
        }

        /// <summary>
        /// Empty here; IndividualRndMove declares its version with new, so a call through an
        /// Individual reference reaches this empty body.
        /// </summary>
        public virtual void IncreaseMovese(int size)
        {
            
        }

        public void Reset()
        {
            Fitness = 0;
            ParentChance = 0;
            Checkpoints = 0;
        }

        public virtual void Save(BinaryWriter bin_writer)
        {
            bin_writer.Write(ID);
            NN.Save(bin_writer);
        }

        /// <summary>
        /// Crossover copies ranges of the gene decisions from both individuals into a new individual.
        /// </summary>
        /// <param name="indiv">
        /// An individual whose gene decisions will be merged into this individual to make a child.
        /// </param>
        public virtual Individual CrossOver(Individual indiv)
        {
            var nn1 = new NeuralNet(this.NN);
            var nn2 = new NeuralNet(indiv.NN);
            // Toggling matrix crossover with chance 0.5; the child is a new Individual with ID 0
            // and zeroed fitness fields.
            var result_nn = nn1.crossover(nn2, 0.5f);

            var result = new Individual(result_nn);
            return result;
        }

        public virtual Individual CrossOverUniform(Individual indiv, float swap_chance)
        {
            var nn1 = new NeuralNet(this.NN);
            var nn2 = new NeuralNet(indiv.NN);
            var result_nn = nn1.crossover_uniform(nn2, swap_chance);

            var result = new Individual(result_nn);
            return result;
        }

        public virtual void Mutate(float MutationChance, float PerturbChance, float StepScale)
        {
            // PerturbChance is not used in this version; each weight and bias changes with
            // probability MutationChance.
            this.NN.mutate(MutationChance, StepScale);
        }

        public virtual Individual Copy()
        {
            var nn = new NeuralNet(NN);
            // Unlike crossover children, the copy keeps ID, Steps, Fitness, Checkpoints and
            // ParentChance.
            return new Individual(nn) { ID = ID, Steps = Steps, Fitness = Fitness, Checkpoints = Checkpoints, ParentChance = ParentChance };
        }

        public virtual float[] Run(float[] inputs)
        {
            var result_arr = NN.output(inputs);

            // The network ends in ReLU, so all outputs are non-negative and the sum is the total
            // activation.
            double max_val = result_arr[0];
            double sum = result_arr[0];
            for(int i = 1; i < result_arr.Length; i++)
            {
                sum += result_arr[i];
                if(result_arr[i] > max_val)
                {
                    max_val = result_arr[i];
                }
            }
            // The strongest output must carry at least 85% of the total. Outputs 0.9, 0, 0.1, 0
            // give 0.9 and pass, while 0.6, 0.4, 0, 0 give 0.6 and return null. When every output
            // is zero, 0/0 is NaN, the comparison is false, and the method returns (0,0).
            max_val /= sum;
            if(max_val < 0.85)
            {
                return null;
            }

            var result = new float[2] { 0, 0 };
            float MIN_VALUE = 0.5f;
            // Outputs above 0.5 set the axes: index 0 gives +x, 1 gives -x, 2 gives +y and 3 gives
            // -y. A later index overwrites an earlier one on the same axis, and indexes past 3 are
            // ignored.
            for(int i = 0; i < result_arr.Length; i++)
            {
                if (result_arr[i] > MIN_VALUE)
                {
                    if(i == 0)
                    {
                        result[0] = 1;
                    } else if(i == 1)
                    {
                        result[0] = -1;
                    } else if(i == 2)
                    {
                        result[1] = 1;
                    } else if(i == 3)
                    {
                        result[1] = -1;
                    }
                }
            }

            return result;
        }
    }
}

/*
 * A fully connected feed-forward network that holds one weight matrix and one bias column per
 * layer: hLayers hidden layers plus an output layer. output multiplies, adds the bias and applies
 * ReLU at every layer, the last one included. Crossover and mutation work matrix by matrix through
 * Matrix. Save writes the four sizes and then each layer's weights and biases in the order Load
 * reads them.
 */
using System.IO;
using Utils;

namespace MainComponents.Bot
{
    public class NeuralNet
    {
        public int InputCount { get { return this.iNodes; } }
        public int HiddenLayersNum { get { return this.hLayers; } }
        public int HiddenLayerNeuronsNum { get { return this.hNodes; } }
        public int OutputCount { get { return this.oNodes; } }

        int iNodes;
        int hNodes;
        int oNodes;
        int hLayers;
        Matrix[] weights;
        Matrix[] biases;

        public NeuralNet(int input, int hidden_nodes, int hidden_layers, int output)
        {
            this.iNodes = input;
            this.hNodes = hidden_nodes;
            this.hLayers = hidden_layers;
            this.oNodes = output;
            
            // Shapes: layer 0 is hNodes×iNodes, the middle layers hNodes×hNodes, the last
            // oNodes×hNodes. With zero hidden layers, the last assignment replaces layer 0 and
            // leaves one oNodes×hNodes layer.
            this.weights = new Matrix[this.hLayers + 1];
            this.weights[0] = new Matrix(this.hNodes, this.iNodes);
            this.biases = new Matrix[this.hLayers + 1];
            this.biases[0] = new Matrix(this.hNodes, 1);
            for (int i = 1; i < this.hLayers; i++)
            {
                this.weights[i] = new Matrix(this.hNodes, this.hNodes);
                this.biases[i] = new Matrix(this.hNodes, 1);
            }
            this.weights[this.hLayers] = new Matrix(this.oNodes, this.hNodes);
            this.biases[this.hLayers] = new Matrix(this.oNodes, 1);
            foreach (Matrix w in this.weights)
            {
                // Weights are scaled by 1/sqrt(columns), the number of inputs to a layer: 16
                // inputs give values in [-0.25, 0.25). Biases use scale 1.
                double scale = 1 / (System.Math.Sqrt(w.Cols));
                w.randomize(scale);
            }
            foreach (Matrix b in this.biases)
            {
                b.randomize();
            }
        }

        public NeuralNet(NeuralNet nn)
        {
            this.iNodes = nn.InputCount;
            this.hNodes = nn.HiddenLayerNeuronsNum; 
            this.hLayers = nn.HiddenLayersNum;
            this.oNodes = nn.OutputCount;

            this.weights = new Matrix[nn.weights.Length];
            this.biases = new Matrix[nn.biases.Length];
            // Deep copy: each matrix is cloned, so changes to the copy never reach nn.
            for(int i = 0; i < this.weights.Length; i++)
            {
                this.weights[i] = nn.weights[i].clone();
                this.biases[i] = nn.biases[i].clone();
            }
        }

        public static NeuralNet Load(BinaryReader bin_reader)
        {
            int input_count = bin_reader.ReadInt32();
            int hidden_node_num = bin_reader.ReadInt32();
            int hidden_layer_num = bin_reader.ReadInt32();
            int output_count = bin_reader.ReadInt32();
            // The constructor first fills a randomized network; every layer is then overwritten
            // from the stream.
            var result = new NeuralNet(input_count, hidden_node_num, hidden_layer_num, output_count);
            result.weights = new Matrix[hidden_layer_num + 1];
            int rows = hidden_node_num;
            int cols = input_count;
            for (int i = 0; i < hidden_layer_num + 1; i++)
            {
                if(i == 0)
                {
                    rows = hidden_node_num;
                    cols = input_count;
                } else if(i < hidden_layer_num)
                {
                    rows = hidden_node_num;
                    cols = hidden_node_num;
                } else if(i == hidden_layer_num)
                {
                    rows = output_count;
                    cols = hidden_node_num;
                }
                // Each layer reads rows*cols four-byte floats, then rows bias floats. With 4
                // inputs, 8 neurons, 2 hidden layers and 4 outputs, that is 128+32, then 256+32,
                // then 128+16 bytes.
                var tmp = bin_reader.ReadBytes(rows * cols * 4);
                var vals = tmp.GetFloat();
                result.weights[i] = new Matrix(rows, cols, vals);

                var bias_tmp = bin_reader.ReadBytes(rows * 4);
                var bias_vals = bias_tmp.GetFloat();
                result.biases[i] = new Matrix(rows, 1, bias_vals);
            }

            return result;
        }

        public void Save(BinaryWriter bin_writer)
        {
            bin_writer.Write(iNodes);
            bin_writer.Write(hNodes);
            bin_writer.Write(hLayers);
            bin_writer.Write(oNodes);

            for (int i = 0; i < hLayers + 1; i++)
            {
                var weight_tmp = weights[i].toarray().GetBytes();
                bin_writer.Write(weight_tmp);

                var bias_tmp = biases[i].toarray().GetBytes();
                bin_writer.Write(bias_tmp);
            }
        }

        /// <summary>
        /// Every matrix, weights first and then biases, mutates on its own with the same rate and
        /// step.
        /// </summary>
        public void mutate(float mutation_rate, float step_scale)
        {
            foreach (Matrix w in this.weights)
            {
                w.mutate(mutation_rate, step_scale);
            }
            foreach (Matrix b in this.biases)
            {
                b.mutate(mutation_rate, step_scale);
            }
        }

        public float[] output(float[] inputsArr)
        {
            // weights[0] only serves as the receiver for the helper. inputsArr becomes a column
            // and should have iNodes entries, since a length mismatch makes dot return zeros.
            Matrix inputs = this.weights[0].singleColumnMatrixFromArray(inputsArr);

            for (int i = 0; i < this.hLayers; i++)
            {
                var a = this.weights[i].dot(inputs);
                var b = a.add(this.biases[i]);
                var c = b.activate();
                inputs = c;
            }

            var out1 = this.weights[this.hLayers].dot(inputs);
            var out2 = out1.add(this.biases[this.hLayers]);
            // ReLU also runs on the output layer, so every returned value is 0 or more.
            var out3 = out2.activate();

            return out3.toArray();
        }

        public NeuralNet crossover(NeuralNet partner, float swap_chance = 0.5f)
        {
            // The child is built with fresh random matrices that are all replaced; partner must
            // have the same shapes.
            NeuralNet child = new NeuralNet(this.iNodes, this.hNodes, this.hLayers, this.oNodes);
            for (int i = 0; i < this.weights.Length; i++)
            {
                // Uses Matrix's toggling crossover, not its single-cut overload.
                child.weights[i] = this.weights[i].crossover(partner.weights[i], swap_chance);
                child.biases[i] = this.biases[i].crossover(partner.biases[i],  swap_chance);
            }
            return child;
        }

        public NeuralNet crossover_uniform(NeuralNet partner, float swap_chance)
        {
            // Same steps as crossover; only the default swap chance differs.
            NeuralNet child = new NeuralNet(this.iNodes, this.hNodes, this.hLayers, this.oNodes);
            for (int i = 0; i < this.weights.Length; i++)
            {
                child.weights[i] = this.weights[i].crossover(partner.weights[i], swap_chance);
                child.biases[i] = this.biases[i].crossover(partner.biases[i], swap_chance);
            }
            return child;
        }

        public NeuralNet clone()
        {
            // Gives the same result as the copy constructor, after first building random matrices
            // that are then replaced.
            NeuralNet clone = new NeuralNet(this.iNodes, this.hNodes, this.hLayers, this.oNodes);
            for (int i = 0; i < this.weights.Length; i++)
            {
                clone.weights[i] = this.weights[i].clone();
                clone.biases[i] = this.biases[i].clone();
            }
            return clone;
        }

        public string tostring()
        {
            string result = "";
            for (int i = 0; i < this.weights.Length; i++)
            {
                // Only weights are included; biases are left out.
                result += this.weights[i].tostring();
            }
            return result;
        }
    }
}

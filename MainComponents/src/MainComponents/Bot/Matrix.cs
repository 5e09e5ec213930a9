/*
 * A dense row-major float matrix used for network weights and biases. Arithmetic, activation,
 * crossover and clone return new matrices and leave their operands as they were, while randomize
 * and mutate change this matrix in place. Flattening and the array constructor both use row-major
 * order, so an array from toarray rebuilds the same matrix.
 */
using System;

namespace MainComponents.Bot
{
    public class Matrix
    {
        public int Rows { get; protected set; }
        public int Cols { get; protected set; }
        protected float[,] Data;

        /// <summary>
        /// Each matrix has its own generator, seeded from a new Guid's hash.
        /// </summary>
        System.Random Random = new System.Random(Guid.NewGuid().GetHashCode());

        public Matrix(int r, int c)
        {
            this.Rows = r;
            this.Cols = c;
            this.Data = new float[Rows, Cols];
        }

        /// <summary>
        /// data must hold at least r * c values, read row by row: for a 2×3 matrix, data[4] lands
        /// at [1,1].
        /// </summary>
        public Matrix(int r, int c, float[] data)
        {
            this.Rows = r;
            this.Cols = c;
            this.Data = new float[Rows, Cols];

            int counter = 0;
            for(int i = 0; i < this.Rows; i++)
            {
                for(int j = 0; j < this.Cols; j++)
                {
                    this.Data[i, j] = data[counter];
                    counter++;
                }
            }
        }

        public float[] toarray()
        {
            float[] result = new float[this.Rows * this.Cols];

            int counter = 0;
            for(int i = 0; i < this.Rows; i++)
            {
                for(int j = 0; j < this.Cols; j++)
                {
                    result[counter] = this.Data[i, j];
                    counter++;
                }
            }
            return result;
        }

        public Matrix dot(Matrix n)
        {
            // The result is this.Rows × n.Cols; when this.Cols differs from n.Rows it comes back
            // all zeros.
            var result = new Matrix(this.Rows, n.Cols);
            if (this.Cols == n.Rows)
            {
                for (int i = 0; i < this.Rows; i++)
                {
                    for (int j = 0; j < n.Cols; j++)
                    {
                        float sum = 0;
                        for (int k = 0; k < this.Cols; k++)
                        {
                            // Row-by-column sum: a 2×3 times a 3×1 gives a 2×1 whose entry i adds
                            // three products.
                            sum += this.Data[i, k] * n.Data[k, j];
                        }
                        result.Data[i, j] = sum;
                    }
                }
            }
            return result;
        }

        public Matrix add(Matrix n)
        {
            var result = new Matrix(this.Rows, this.Cols);
            // When the shapes differ, the zero-filled result is returned.
            if (this.Rows == n.Rows && this.Cols == n.Cols)
            {
                for (int i = 0; i < this.Rows; i++)
                {
                    for (int j = 0; j < this.Cols; j++)
                    {
                        result.Data[i, j] = this.Data[i, j] + n.Data[i, j];
                    }
                }
            }
            return result;
        }

        public void randomize(double scale = 1)
        {
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // NextDouble lies in [0,1), so each entry lands in [-scale, scale): scale 0.5
                    // and a draw of 0.8 give 0.3.
                    Data[i, j] = (float)((random() * 2 - 1) * scale);
                }
            }
        }

        /// <summary>
        /// Uses no state of this matrix; it only builds an n×1 column from arr.
        /// </summary>
        public Matrix singleColumnMatrixFromArray(float[] arr)
        {
            var result = new Matrix(arr.Length, 1);
            for (int i = 0; i < arr.Length; i++)
            {
                result.Data[i, 0] = arr[i];
            }
            return result;
        }

        public float[] toArray()
        {
            var result = new float[(this.Rows * this.Cols)];
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // Same row-major order as toarray: in a 2×3 matrix, [1,2] goes to 2 + 1*3 = 5.
                    result[j + (i * this.Cols)] = this.Data[i, j];
                }
            }
            return result;
        }

        /// <summary>
        /// Reads only column 0 and appends a constant 1, giving a (Rows+1)×1 column.
        /// </summary>
        public Matrix addBias()
        {
            var result = new Matrix(this.Rows + 1, 1);
            for (int i = 0; i < this.Rows; i++)
            {
                result.Data[i, 0] = this.Data[i, 0];
            }
            result.Data[this.Rows, 0] = 1; // bias
            return result;
        }

        /// <summary>
        /// Applies ReLU, so negative entries become 0.
        /// </summary>
        public Matrix activate()
        {
            var result = new Matrix(this.Rows, this.Cols);
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    result.Data[i, j] = relu(this.Data[i, j]);
                }
            }
            return result;
        }

        public float relu(float x)
        {
            return (float)Math.Max(0, x);
        }

        public double sigmoid(double x)
        {
            // Inputs beyond ±10 return exactly 1 or 0 without calling Math.Exp.
            if (x > 10) return 1;
            if (x < -10) return 0;
            return ((double)1) / (((double)1) + Math.Exp(-x));
        }

        public void mutate(float mutation_rate, float step_scale)
        {
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // Each entry changes with probability mutation_rate. randomGaussian returns a
                    // uniform draw, so the shift is uniform in [-step_scale, step_scale): with
                    // step_scale 0.1 and a draw of 0.75 the entry gains 0.05.
                    if ((float)(this.random()) < mutation_rate)
                    {
                        this.Data[i, j] += (float)(this.randomGaussian() * 2 * step_scale - step_scale);
                    }
                }
            }
        }

        public Matrix crossover(Matrix partner)
        {
            var result = new Matrix(this.Rows, this.Cols);

            // A single cut in row-major order: entries up to and including (randR, randC) come
            // from this matrix, the rest from partner. For a 3×3 with randR 1 and randC 0, row 0
            // and [1,0] are ours and everything else is the partner's.
            int randC = this.random(0, this.Cols);
            int randR = this.random(0, this.Rows);

            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // all genes from this & all from partner < k
                    // at point k switch over for the square submatrix from i,j to a,b
                    // then finish copying the rest of the partner
                    if ((i < randR) || (i == randR && j <= randC))
                    {
                        result.Data[i, j] = this.Data[i, j];
                    }
                    else
                    {
                        result.Data[i, j] = partner.Data[i, j];
                    }
                }
            }
            return result;
        }

        public Matrix crossover(Matrix partner, float swap_chance)
        {
            var result = new Matrix(this.Rows, this.Cols);

            bool is_ours = false;
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // Before each entry, in row-major order, the source flips with probability
                    // swap_chance, so entries come in runs from one parent. Chance 0 copies this
                    // matrix; chance 1 flips every time, alternating partner, this, partner and so
                    // on.
                    if(this.random() < swap_chance)
                    {
                        is_ours = !is_ours;
                    }

                    if (!is_ours)
                    {
                        result.Data[i, j] = this.Data[i, j];
                    }
                    else
                    {
                        result.Data[i, j] = partner.Data[i, j];
                    }
                }
            }
            return result;
        }

        private double random()
        {
            return Random.NextDouble();
        }

        private double randomGaussian()
        {
            return this.random();
        }

        private int random(int min_val, int max_val)
        {
            // A new generator on each call, separate from the instance field.
            System.Random rd = new System.Random(System.Guid.NewGuid().GetHashCode());
            return rd.Next(min_val, max_val);
        }

        public Matrix clone()
        {
            Matrix result = new Matrix(this.Rows, this.Cols);
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    result.Data[i, j] = this.Data[i, j];
                }
            }
            return result;
        }

        public string tostring()
        {
            string result = "";
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Cols; j++)
                {
                    // Entries in row-major order, each followed by a space, with no row breaks.
                    result += this.Data[i, j] + " ";
                }
            }
            return result;
        }
    }
}

/*
 * Lets a neural network pick one attack per interval. Once accumulated game time passes
 * Settings.ElapsedTimeBot, it builds an input vector, runs the Individual, and turns the strongest
 * output into Select and Attack messages for its team.
 */
using GameStateManagement;
using Input;
using System.Collections.Generic;

namespace MainComponents.Bot {
    class Bot4 : HandleInput {
        private World GameWorld;
        private BaseObject[] Towers;
        Individual NN;
        int Team;
        private int ElapsedTime;
        double MaxEnergy = 100d;

        public Bot4(World game_world, Individual nn, int team) {
            GameWorld = game_world;
            Towers = game_world.Towers;
            NN = nn;
            Team = team;
            ElapsedTime = 0;
        }

        public override List<BaseMessage> Update(MyGameTime game_time, InputState input) {
            List<BaseMessage> messages = new List<BaseMessage>();

            ElapsedTime += game_time.UpdateCounter;
            // Strict > means the interval must be exceeded, not just reached; the surplus carries
            // over to the next call.
            if (ElapsedTime > Settings.ElapsedTimeBot) {
                ElapsedTime -= Settings.ElapsedTimeBot;
                float[] nn_input = GetNNInput();
                float[] nn_output = NN.Run(nn_input);
                messages = ExecuteNNOutput(nn_output);
            }
            return messages;
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.Effect effect) {

        }

        private float[] GetNNInput() {
            float[] input = new float[NN.InputCount];

            return input;
        }

        /// <summary>
        /// Scales by MaxEnergy: 50 energy gives 0.5.
        /// </summary>
        private double TowerEnergyNormalization(double energy) {
            return energy / MaxEnergy;
        }
        private double ProjectileEnergyNormalization(double energy) {
            return energy / MaxEnergy;
        }

        /// <summary>
        /// Argmax in which the first index wins ties; an empty array gives index -1.
        /// </summary>
        private void Max(float[] arr, out float max_value, out int max_value_ind) {
            max_value_ind = -1;
            max_value = float.MinValue;
            for (int i = 0; i < arr.Length; i++) {
                if (arr[i] > max_value) {
                    max_value = arr[i];
                    max_value_ind = i;
                }
            }
        }

        /// <summary>
        /// Outputs are read as TowersNum × TowersNum source-target pairs followed by one no-op
        /// slot. Example with 5 towers: index 7 gives source 1 and target 2; index 6 pairs tower 1
        /// with itself and sends nothing; the last index also sends nothing.
        /// </summary>
        private List<BaseMessage> ExecuteNNOutput(float[] nn_output) {
            List<BaseMessage> messages = new List<BaseMessage>();

            Max(nn_output, out float max_value, out int max_value_ind);
            // An empty output also returns here, since -1 equals Length - 1.
            if (max_value_ind == nn_output.Length - 1) {
                return messages;
            }
            int tower_ind = max_value_ind / GameWorld.TowersNum;
            int tower_ind2 = max_value_ind % GameWorld.TowersNum;
            if (tower_ind2 != tower_ind) {
                messages.Add(new BaseMessage(MsgType.Select, Towers[tower_ind].GridPosition, Team, -1, -1, 0, 0));
                messages.Add(new BaseMessage(MsgType.Attack, Towers[tower_ind2].GridPosition, Team, 1, -1, 0, 0));
            }

            return messages;
        }
    }
}

/*
 * Steers one character with a neural network on each Update until it is done. It finishes when all
 * checkpoints are checked, when it exceeds MaxSteps, or when the World's destruction event reports
 * its own free-moving projectile. The character's state vector is split into network inputs and a
 * trailing block of 100 checkpoint readings. The highest positive reading per checkpoint is kept
 * in CheckpointDist, and output pairs become Move messages.
 */
using GameStateManagement;
using Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MainComponents.Bot {
    internal class BotNN : HandleInput {
        public static int MaxSteps = 100;
        private bool _is_dead;
        private Individual Brain;
        private World GameWorld;
        private GameObjectsManager TowersManager;
        /// <summary>
        /// Character index, should match brain ID
        /// </summary>
        public int Team {
            get; protected set;
        }
        public int Steps {
            get; protected set;
        }
        public int CheckPointSteps {
            get; protected set;
        }

        /// <summary>
        /// Marks the bot dead when a destroyed ProjectileFreeMove carries this brain's ID as its
        /// team.
        /// </summary>
        private void OnProjectileDestruction(object sender, ProjectileManagerArgs event_args) {
            if (event_args.Projectile is ProjectileFreeMove && (event_args.Projectile as ProjectileFreeMove).Team == Brain.ID) {
                IsDead = true;
            }
        }

        public double[] CheckpointDist = new double[100];

        public bool IsDead {
            get {
                return _is_dead;
            }
            protected set {
                _is_dead = value;
            }
        }

        public BotNN(World game_world, Individual indiv) {
            SetWorld(game_world);
            Brain = indiv.Copy();
            Team = Brain.ID;
            Steps = 0;
            CheckPointSteps = 0;
            for (int i = 0; i < CheckpointDist.Length; i++) {
                CheckpointDist[i] = 0;
            }

            game_world.OnProjectileDestruction += OnProjectileDestruction;
        }

        /// <summary>
        /// Takes a copy of the new brain, revives the bot, and clears the step and checkpoint
        /// counters.
        /// </summary>
        public void UpdateBrain(Individual indiv) {
            Brain = indiv.Copy();
            IsDead = false;
            Reset();
        }

        /// <summary>
        /// Leaves IsDead and dont_move_counter unchanged.
        /// </summary>
        public override void Reset() {
            Steps = 0;
            CheckPointSteps = 0;
            for (int i = 0; i < CheckpointDist.Length; i++) {
                CheckpointDist[i] = 0;
            }
        }

        protected void SetWorld(World game_world) {
            GameWorld = game_world;
            TowersManager = game_world.ObjectsManager;
        }

        public void CheckPoint() {
            CheckPointSteps = Steps;
        }

        private int dont_move_counter = 0;
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input) {
            List<BaseMessage> messages = new List<BaseMessage>();

            if (GameWorld.CheckpointsChecked(Team) == GameWorld.CheckpointsNb()) {
                IsDead = true;
                return messages;
            }

            // Steps is checked before it is incremented, so MaxSteps + 1 steps run: with 100,
            // steps 1 through 101.
            if (Steps > MaxSteps) {
                IsDead = true;
                return messages;
            }

            if (IsDead) {
                return messages;
            }

            Steps++;

            float[] state = GameWorld.CharacterState[Brain.ID];
            // The last 100 entries are checkpoint readings kept out of the network input, so the
            // state must hold at least 100 values.
            float[] nn_state = new float[state.Length - 100];
            Array.Copy(state, nn_state, nn_state.Length);

            float[] nn_output = Brain.Run(nn_state);
            if (nn_output == null) {
                dont_move_counter++;
                // A null output means no move; after more than 100 in a row, the character is
                // killed, and again on each further null call.
                if (dont_move_counter > 100) {
                    GameWorld.GetCharacter(Team).Die();
                }
            } else {
                dont_move_counter = 0;
            }

            // Runs even when the output is null, keeping the highest positive reading seen for
            // each checkpoint.
            for (int i = 0; i < CheckpointDist.Length; i++) {
                if (state[i + nn_state.Length] > 0 && CheckpointDist[i] < state[i + nn_state.Length]) {
                    CheckpointDist[i] = state[i + nn_state.Length];
                }
            }

            if (nn_output == null || IsDead) {
                return messages;
            }

            // Outputs are read in (x, y) pairs, so their count must be even. Values are scaled by
            // CharacterSpeed and truncated: 0.4 at speed 2 gives 0, so no message is sent.
            for (int i = 0; i < nn_output.Length; i += 2) {
                float x_dir = (float)nn_output[i] * Settings.CharacterSpeed;
                float y_dir = (float)nn_output[i + 1] * Settings.CharacterSpeed;

                if (x_dir != 0 || y_dir != 0) {
                    Cell direction = new Cell((int)x_dir, (int)y_dir);
                    messages.Add(new BaseMessage(MsgType.Move, direction, Team, -1, -1, 0, 0));
                }
            }
            return messages;
        }

        public float Fitness(List<Cell> checkpoints) {
            return 0;
        }
    }
}

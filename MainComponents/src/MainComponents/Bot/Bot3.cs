/*
 * Chooses moves by alpha-beta search over a simplified model of the towers. Every thirtieth Update
 * call builds a GameApproximation from the World and searches nine plies, with team 2 maximising
 * and team 1 minimising. The first move of the best line becomes Select and Attack messages. The
 * model queues half of a tower's energy as a packet that lands after the shortest-path length in
 * ticks, and it scores a state as team 2 energy minus team 1 energy. Path lengths are cached in
 * static fields that every instance shares.
 */
using GameStateManagement;
using Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MainComponents.Bot {
    public class Bot3 : HandleInput {
        public enum MoveType {
            DoNothing,
            Attack050
        }
        private int Team;
        private World GameWorld;
        private GameObjectsManager TowersManager;
        private BaseObject[] Towers;
        private int elapsed_time;
        public Bot3(World game_world, int team) {
            SetWorld(game_world);
            Team = team;
        }

        public void SetWorld(World game_world) {
            GameWorld = game_world;
            TowersManager = game_world.ObjectsManager;
            Towers = TowersManager.Towers;
        }

        /// <summary>
        /// Search node: the moves played from the root so far, plus the score given to the leaf
        /// that ended that line.
        /// </summary>
        public class MMNode {
            public int Score;
            public List<Move> MoveList = new List<Move>();
            public MMNode(int score = 0) {
                Score = score;
            }

            public void Add(Move move) {
                MoveList.Add(move);
            }

            /// <summary>
            /// Copies each Move so that a child can append to its list without changing its
            /// parent's list.
            /// </summary>
            public MMNode clone() {
                MMNode clone = new MMNode(Score);
                clone.MoveList = MoveList.Select(item => item.Clone()).ToList();

                return clone;
            }


            public void Clean() {
                MoveList.Clear();
            }
        }

        /// <summary>
        /// One ply: either DoNothing, or Attack050 sending half of TowerInd1's energy toward
        /// TowerInd2. Distance is stored and copied only.
        /// </summary>
        public class Move {
            public MoveType MType {
                get; protected set;
            }

            public int TowerInd1 {
                get; protected set;
            }
            public int TowerInd2 {
                get; protected set;
            }
            private int Distance;
            public Move(MoveType move_type, int tower_ind1 = -1, int tower_ind2 = -1, int distnace = 0) {
                MType = move_type;
                TowerInd1 = tower_ind1;
                TowerInd2 = tower_ind2;
                Distance = distnace;
            }

            public Move Clone() {
                return new Move(MType, TowerInd1, TowerInd2, Distance);
            }
        }

        /// <summary>
        /// Returns the leaf node of the best line. Its MoveList holds the whole line from the root,
        /// so MoveList[0] is the move to play now.
        /// </summary>
        public Bot3.MMNode LaunchBestMoveSearch() {
            Bot3.MMNode node = new MMNode(0);
            GameApproximation game_state_init = new GameApproximation(GameWorld);

            // Depth counts single plies, alternating sides, starting with the maximiser (team 2).
            // With b moves per ply, the tree has up to b^9 leaves before pruning.
            MMNode best_score_node = AlphaBeta(node, 9, int.MinValue, int.MaxValue, true, game_state_init);
            return best_score_node;
        }


        /// <summary>
        /// Same search as AlphaBeta but without pruning; it recurses into a move even when applying
        /// that move fails.
        /// </summary>
        public MMNode MiniMax(MMNode node, int depth, bool maximizingPlayer, GameApproximation game_state_init) {
            MMNode bestScoreNode;

            if (depth == 0) {
                // A leaf scores the state reached by its whole line; the team argument follows
                // whose turn it would be.
                int score_value = EvalutateGame(game_state_init, node, maximizingPlayer ? 2 : 1);
                node.Score = score_value;
                return node;
            }

            if (maximizingPlayer) {
                bestScoreNode = new MMNode(int.MinValue);

                foreach (Move move in GenerateMoves(game_state_init, 2)) {
                    MMNode child_node = node.clone();
                    child_node.Add(move);
                    GameApproximation game_state = new GameApproximation(game_state_init, child_node);
                    game_state.ApplyMovesUpdate(move);

                    MMNode score_node = MiniMax(child_node, depth - 1, false, game_state);

                    if (score_node.Score > bestScoreNode.Score) {
                        bestScoreNode = score_node;
                    }
                }

            } else {
                bestScoreNode = new MMNode(int.MaxValue);

                foreach (Move move in GenerateMoves(game_state_init, 1)) {
                    MMNode child_node = node.clone();
                    child_node.Add(move);
                    GameApproximation game_state = new GameApproximation(game_state_init, child_node);
                    game_state.ApplyMovesUpdate(move);

                    MMNode score_node = MiniMax(child_node, depth - 1, true, game_state);

                    if (score_node.Score < bestScoreNode.Score) {
                        bestScoreNode = score_node;
                    }
                }


            }
            return bestScoreNode;
        }

        /// <summary>
        /// Returns the best leaf node rather than a bare score, so the caller can read back the
        /// line. Alpha is the score the maximiser is already sure of, and beta the one the
        /// minimiser is sure of; once beta &lt;= alpha, the remaining siblings cannot change the
        /// choice above and are skipped.
        /// </summary>
        public MMNode AlphaBeta(MMNode node, int depth, int alpha, int beta, bool maximizingPlayer, GameApproximation game_state_init) {
            MMNode bestScoreNode;
            if (depth == 0) {
                int score_value = EvalutateGame(game_state_init, node, maximizingPlayer ? 2 : 1);
                node.Score = score_value;
                return node;
            }

            if (maximizingPlayer) {
                // Starting at int.MinValue and comparing strictly keeps the first of equally
                // scored moves, so DoNothing, which is generated first, wins ties.
                bestScoreNode = new MMNode(int.MinValue);

                foreach (Move move in GenerateMoves(game_state_init, 2)) {
                    MMNode child_node = node.clone();
                    child_node.Add(move);
                    // Each child gets its own deep copy of the towers, so sibling moves never see
                    // each other's effects.
                    GameApproximation game_state = new GameApproximation(game_state_init, child_node);
                    // A move that fails to apply (source not owned, or nothing to send) is
                    // dropped. DoNothing always applies, so every level has at least one child to
                    // recurse into.
                    if (game_state.ApplyMovesUpdate(move)) {
                        MMNode score_node = AlphaBeta(child_node, depth - 1, alpha, beta, false, game_state);
                        if (score_node.Score > bestScoreNode.Score) {
                            bestScoreNode = score_node;
                        }
                        alpha = Math.Max(bestScoreNode.Score, alpha);
                        if (beta <= alpha) {
                            break;
                        }
                    }
                }
            } else {
                // The minimiser (team 1) mirrors the branch above, using int.MaxValue and beta.
                bestScoreNode = new MMNode(int.MaxValue);

                foreach (Move move in GenerateMoves(game_state_init, 1)) {
                    MMNode child_node = node.clone();
                    child_node.Add(move);
                    GameApproximation game_state = new GameApproximation(game_state_init, child_node);

                    if (game_state.ApplyMovesUpdate(move)) {
                        MMNode score_node = AlphaBeta(child_node, depth - 1, alpha, beta, true, game_state);

                        if (score_node.Score < bestScoreNode.Score) {
                            bestScoreNode = score_node;
                        }

                        beta = Math.Min(bestScoreNode.Score, beta);
                        if (beta <= alpha) {
                            break;
                        }
                    }
                }
            }

            return bestScoreNode;
        }


        /// <summary>
        /// Lists DoNothing first, then Attack050 for every ordered pair whose source belongs to
        /// team in the modelled state; targets may be any other tower, own ones included. Example:
        /// with 4 towers and team owning one, this gives 1 + 3 = 4 moves.
        /// </summary>
        private List<Move> GenerateMoves(GameApproximation game_state, int team) {
            List<Move> moves = new List<Move>();

            moves.Add(new Move(MoveType.DoNothing, -1, -1, 0));
            for (int i = 0; i < Towers.Length; i++) {
                for (int j = 0; j < Towers.Length; j++) {
                    int tower_team = game_state.TowerTeam(i);
                    if (i != j && tower_team == team) {
                        moves.Add(new Move(MoveType.Attack050, i, j, 0));

                    }
                }
            }

            return moves;
        }

        private int EvalutateGame(GameApproximation game_init_state, MMNode node, int team) {
            int score = game_init_state.Evaluate(team);
            return score;
        }

        /// <summary>
        /// elapsed_time counts calls, not game time: every 30th call runs a full search and resets
        /// the count.
        /// </summary>
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input) {
            List<BaseMessage> messages = new List<BaseMessage>();

            elapsed_time++;
            if (elapsed_time == 30) {
                MMNode node = LaunchBestMoveSearch();
                // Only the first move of the best line is played; the next search starts again
                // from the live world.
                if (node.MoveList[0].MType == MoveType.Attack050) {
                    // Indices map straight onto GameWorld.Towers, because the model is built in
                    // that order.
                    messages.Add(new BaseMessage(MsgType.Select, GameWorld.Towers[node.MoveList[0].TowerInd1].GridPosition, GameWorld.Towers[node.MoveList[0].TowerInd1].Team, -1, -1, 0, 0));
                    messages.Add(new BaseMessage(MsgType.Attack, GameWorld.Towers[node.MoveList[0].TowerInd2].GridPosition, GameWorld.Towers[node.MoveList[0].TowerInd1].Team, 1, -1, 0, 0));
                }
                elapsed_time = 0;
            }

            return messages;
        }


        /// <summary>
        /// Cheap copy of the game for the search: one GameObj per tower, plus the node whose moves
        /// it can replay.
        /// </summary>
        public class GameApproximation {
            /// <summary>
            /// Static: path lengths are shared by all instances and worked out again when the World
            /// or its number of towers changes.
            /// </summary>
            private static int[,] TowersPathLength;
            private static int MaxPathLength;
            private static World PathWorld;
            private List<GameObj> GameObjects;
            /// <summary>
            /// Held by reference, not copied; ApplyMovesUpdate() clears this node's move list.
            /// </summary>
            private MMNode Node;


            class GameObjList {
                private List<GameObj> GameObjectsList = new List<GameObj>();
            }

            enum GameObjType {
                Nothing,
                Tower,
                Projectile
            }
            /// <summary>
            /// Modelled tower: its owner, its energy, and the packets still travelling toward it.
            /// </summary>
            class GameObj {
                public GameObjType Type;
                public int Team;
                public int Level;
                public int Energy;
                public List<EnergyType> EnergyFuture;

                public GameObj(int level, int energy, int team) {
                    Level = level;
                    Energy = energy;
                    Team = team;
                    EnergyFuture = new List<EnergyType>();
                }

                public GameObj(int level, int energy, int team, List<EnergyType> energy_future) {
                    Level = level;
                    Energy = energy;
                    Team = team;
                    EnergyFuture = new List<EnergyType>();
                    foreach (EnergyType item in energy_future) {
                        EnergyFuture.Add(item.Clone());
                    }
                }

                public GameObj Clone() {
                    return new GameObj(Level, Energy, Team, EnergyFuture);
                }

                /// <summary>
                /// One simulation tick. An owned tower (Team &gt; 0) first gains 1 energy. Each
                /// packet then moves one step; on arrival it adds to a friendly tower or is
                /// subtracted from another. Falling below zero hands the tower to the packet's team
                /// with the surplus: energy 3 hit by 5 from team 2 becomes team 2 with 2. Landing
                /// exactly at zero keeps the owner.
                /// </summary>
                public void Update() {
                    if (Team > 0) {
                        Energy++;
                    }
                    // Walking backward lets RemoveAt(i) run without skipping the next packet.
                    for (int i = EnergyFuture.Count; i-- > 0;) {
                        EnergyFuture[i].OneStep();
                        if (EnergyFuture[i].IsArrived) {
                            if (Team != EnergyFuture[i].Team) {
                                Energy -= EnergyFuture[i].Energy;
                                if (Energy < 0) {
                                    Team = EnergyFuture[i].Team;
                                    Energy *= -1;
                                }
                            } else {
                                Energy += EnergyFuture[i].Energy;
                            }
                            EnergyFuture.RemoveAt(i);
                        }
                    }
                }

                /// <summary>
                /// Attack050 takes floor(half): 5 gives 2 and leaves 3, while 1 gives 0 and leaves
                /// the tower unchanged. Other move types take nothing.
                /// </summary>
                public int RemoveEnergy(Move move) {
                    int energy = 0;
                    if (move.MType == MoveType.Attack050) {
                        energy = (int)Math.Floor(Energy * 0.5);

                    }
                    Energy -= energy;
                    return energy;
                }

                public void AddEnergy(int team, int energy, int distance) {
                    EnergyFuture.Add(new EnergyType(team, energy, distance));
                }

                /// <summary>
                /// Ticks until no packet remains. Each tick also grows owned towers, so energy
                /// changes by more than the packets alone.
                /// </summary>
                public void ApplyAllEnergy() {
                    while (EnergyFuture.Count > 0) {
                        Update();
                    }
                }
            }


            class EnergyType {
                public int Team {
                    get; protected set;
                }
                public int Energy {
                    get; protected set;
                }
                private int Distance;
                public EnergyType(int team, int energy, int distance) {
                    Team = team;
                    Energy = energy;
                    Distance = distance;
                }

                /// <summary>
                /// A packet queued with distance d lands on the d-th OneStep; a packet with d of 0
                /// lands on the first.
                /// </summary>
                public bool IsArrived {
                    get {
                        if (Distance >= 1) {
                            return false;
                        } else {
                            return true;
                        }
                    }
                }

                public void OneStep() {
                    Distance--;
                }

                public EnergyType Clone() {
                    return new EnergyType(Team, Energy, Distance);
                }
            }


            /// <summary>
            /// MaxPathLength starts from [0, 1] and is then raised only from column 0, so the
            /// matrix needs at least two rows and two columns.
            /// </summary>
            private static void SetPathMatrix(int[,] towers_path_length) {
                TowersPathLength = towers_path_length;
                MaxPathLength = towers_path_length[0, 1];
                for (int i = 1; i < towers_path_length.GetLength(0); i++) {
                    if (towers_path_length[i, 0] > MaxPathLength) {
                        MaxPathLength = towers_path_length[i, 0];
                    }
                }
            }

            public GameApproximation(World game_world) {
                // MaxPathLength == 0 is tested first, so on first use the still-null
                // TowersPathLength is never read. The cache is rebuilt for a new World, for a
                // changed tower count, or when every path has length 0.
                if (MaxPathLength == 0 || PathWorld != game_world || TowersPathLength.GetLength(0) != game_world.TowersNum) {
                    MaxPathLength = 0;
                    PathWorld = game_world;
                    // Only pairs with i < j are searched; each result fills both halves of the
                    // matrix, and the diagonal stays 0.
                    TowersPathLength = new int[game_world.TowersNum, game_world.TowersNum];
                    for (int i = 0; i < game_world.TowersNum; i++) {
                        for (int j = i + 1; j < game_world.TowersNum; j++) {
                            List<Cell> shortest_path = game_world.GetShortestPathBetweenTowers(i, j);
                            // Length counts steps, not cells: a path of 5 cells is 4 steps, which
                            // becomes the packet's travel time in ticks.
                            TowersPathLength[i, j] = shortest_path.Count - 1;
                            TowersPathLength[j, i] = shortest_path.Count - 1;

                            if (shortest_path.Count - 1 > MaxPathLength) {
                                MaxPathLength = shortest_path.Count - 1;
                            }
                        }
                    }
                }

                GameObjects = new List<GameObj>();
                for (int i = 0; i < game_world.TowersNum; i++) {
                    GameObjects.Add(new GameObj(game_world.Towers[i].Level, game_world.Towers[i].Energy, game_world.Towers[i].Team));
                }
                Node = new MMNode(0);
            }

            /// <summary>
            /// Return which team the tower tower_ind belong to
            /// </summary>
            public int TowerTeam(int tower_ind) {
                return GameObjects[tower_ind].Team;
            }

            /// <summary>
            /// Deep-copies every tower and its packets so changes stay local to this branch; node
            /// is kept by reference.
            /// </summary>
            public GameApproximation(GameApproximation game_state_init, MMNode node) {
                GameObjects = new List<GameObj>();
                foreach (GameObj item in game_state_init.GameObjects) {
                    GameObjects.Add(item.Clone());
                }
                Node = node;
            }

            /// <summary>
            /// Replays Node's moves in order, with one tick after each. On the first failure it
            /// returns false, leaving earlier moves applied and the list intact; on success it
            /// clears the list.
            /// </summary>
            public bool ApplyMovesUpdate() {
                foreach (Move move in Node.MoveList) {
                    if (!ApplyMove(move)) {
                        return false;
                    }
                    Update();
                }
                Node.Clean();
                return true;
            }

            /// <summary>
            /// Applies one move and then advances one tick, so a packet with distance 1 has already
            /// landed when this returns.
            /// </summary>
            public bool ApplyMovesUpdate(Move move) {
                if (!ApplyMove(move)) {
                    return false;
                }
                Update();
                return true;
            }

            public int Evaluate(int team) {
                return EvaluteGame(team);
            }

            /// <summary>
            /// Attack050 needs an owned source and at least 1 energy to send; the packet carries
            /// the source's team and the cached path length. DoNothing always succeeds.
            /// </summary>
            private bool ApplyMove(Move move) {
                if (move.MType == MoveType.Attack050) {
                    if (GameObjects[move.TowerInd1].Team > 0) {
                        int energy = GameObjects[move.TowerInd1].RemoveEnergy(move);
                        if (energy > 0) {
                            GameObjects[move.TowerInd2].AddEnergy(GameObjects[move.TowerInd1].Team, energy, TowersPathLength[move.TowerInd1, move.TowerInd2]);
                            return true;
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return true;
                }
            }

            private void Update() {
                for (int i = 0; i < GameObjects.Count; i++) {
                    GameObjects[i].Update();
                }
            }

            /// <summary>
            /// Sums tower energy by owner plus in-flight packets by sender; team numbers must lie
            /// in 0..4. Example: team 2 holding 10 and 4 plus a 3-energy packet, against team 1
            /// holding 12, scores 17 - 12 = 5.
            /// </summary>
            private int EvaluteGame(int team) {
                int[] team_energy = new int[5];
                foreach (var game_obj in GameObjects) {
                    foreach (var energy_fut in game_obj.EnergyFuture) {
                        team_energy[energy_fut.Team] += energy_fut.Energy;
                    }
                    team_energy[game_obj.Team] += game_obj.Energy;
                }

                return team_energy[2] - team_energy[1];
            }

            public void SetNode(MMNode node) {
                Node = node;
            }
        }

        public void Draw() {

        }
    }
}

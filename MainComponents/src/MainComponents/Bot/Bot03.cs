/*
 * Picks one attack per interval for a team. Once enough game time has built up, it takes its
 * strongest owned tower holding more than 2 energy and the closest tower not on its team. It then
 * emits a Select message for the first and an Attack message for the second. Towers and
 * obstacle-aware distances come from the world's object manager, which SetWorld binds.
 */
using GameStateManagement;
using Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MainComponents.Bot {
    internal class Bot03 : HandleInput {
        private int Team;
        private World GameWorld;
        private GameObjectsManager TowersManager;
        private BaseObject[] Towers;
        public Bot03(World game_world, int team) {
            Team = team;
            SetWorld(game_world);
        }

        public void SetWorld(World game_world) {
            GameWorld = game_world;
            TowersManager = game_world.ObjectsManager;
            Towers = TowersManager.Towers;
        }

        private int ElapsedTime;
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input) {
            List<BaseMessage> messages = new List<BaseMessage>();
            ElapsedTime += game_time.UpdateCounter;

            // Time accumulates across calls; until the interval is reached, no messages go out and
            // nothing is subtracted.
            if (ElapsedTime < Settings.ElapsedTimeBot) {
                return messages;
            }

            int tower1 = -1;
            int max_tower1_energy = -1;
            int tower_min_dist = -1;
            float min_dist = float.MaxValue;
            for (int i = 0; i < Towers.Length; i++) {
                // Only owned towers count, so a bot on team 0 never acts.
                if (Towers[i].Team == Team && Towers[i].Team != 0) {
                    if (Towers[i].Energy > 2) {
                        // Strict comparison keeps the lowest index when energies tie.
                        if (Towers[i].Energy > max_tower1_energy) {
                            tower1 = i;
                            max_tower1_energy = Towers[i].Energy;
                        }
                    }
                    // The nearest target is searched from every owned tower, whatever its energy,
                    // so it need not be nearest to tower1.
                    for (int j = 0; j < Towers.Length; j++) {
                        if (Towers[j].Team != Team && i != j) {
                            float dist = TowersManager.GetTowersDistanceWithObstacles(i, j);
                            if (dist < min_dist) {
                                tower_min_dist = j;
                                min_dist = dist;
                            }
                        }

                    }

                }
            }
            if (tower1 > -1 && tower_min_dist > -1) {
                messages.Add(new BaseMessage(MsgType.Select, GameWorld.Towers[tower1].GridPosition, GameWorld.Towers[tower1].Team, -1, -1, 0, 0));
                messages.Add(new BaseMessage(MsgType.Attack, GameWorld.Towers[tower_min_dist].GridPosition, GameWorld.Towers[tower1].Team, 1, -1, 0, 0));
            }
            // Only one interval is taken off, so leftover time carries into the next call.
            ElapsedTime -= Settings.ElapsedTimeBot;
            return messages;
        }
    }
}

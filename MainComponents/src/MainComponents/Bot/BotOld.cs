/*
 * Drives a computer-controlled team by turning tower state into Select, Attack and Upgrade
 * messages for the game loop. Update adds up the tick counter, and once enough has built up,
 * UpdateMain alternates between two planners. UpdateBot picks other teams' towers that own towers
 * can see along a straight line no third tower crosses, groups nearby own towers to send half
 * their energy, and ranks the targets. ProtectBot finds own towers whose projected energy is
 * negative and routes energy to them from other own towers. Both planners read the shared Towers
 * array and ProjectilesManager. SetWorld must run before Init, because every array is sized from
 * the world's tower count.
 */
using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MainComponents.Bot
{
    /// <summary>
    /// Holds one team's planning state. Team is fixed at construction, while the world, and every
    /// array sized from it, can be swapped through SetWorld.
    /// </summary>
    class BotOld : HandleInput
    {
        //fields
        int Team;
        /// <summary>
        /// References copied from the world by SetWorld; tower indices in Towers are the same
        /// integers used by every per-tower array here and by TowersManager.TowersDist.
        /// </summary>
        World GameWorld;
        GameObjectsManager TowersManager;
        ProjectileManager ProjectilesManager;
        BaseObject[] Towers;
        /// <summary>
        /// Starts at 1 so the first UpdateBot pass runs FillAffectedWays, which sets it to 0;
        /// SetWorld puts it back to 1 to force a recount for a new world.
        /// </summary>
        int obstacles_number = 1;
        /// <summary>
        /// Ticks accumulated between decisions; Update subtracts the interval instead of resetting,
        /// so leftover ticks carry into the next interval.
        /// </summary>
        int elapsed_time = 0;
        float[] towers_under_attack;
        /// <summary>
        /// Indexed directly by team number and summed from the energy of towers owned by other
        /// teams.
        /// </summary>
        int[] teams_health;
        /// <summary>
        /// Per team, the tower energy total plus that team's entry in
        /// ProjectilesManager.TeamsEnergy; the bot's own team entry is not written.
        /// </summary>
        int[] teams_health_with_weapon;
        /// <summary>
        /// Per-tower flag set to 1 when a tower is committed to an attack group in the current
        /// UpdateBot pass, so later-ranked targets cannot reuse it; cleared before each assignment
        /// round.
        /// </summary>
        int[] towers_used_in_attack;
        List<int>[] TowersNeedHelp;
        /// <summary>
        /// For each tower pair with i &lt; j, a count of obstacle crossings along the shortest
        /// path, plus the level of tower j when it is a DefenceTower; null until FillAffectedWays
        /// first runs.
        /// </summary>
        int[,] affected_ways1;
        /// <summary>
        /// Distance and time (divided by 1000) of each target actually attacked in the latest
        /// UpdateBot pass, in attack order; rebuilt at every pass.
        /// </summary>
        List<float> distance_to_tower;
        List<float> time_to_tower;

        /// <summary>
        /// For each tower index, the indices of other towers joined to it by a segment between grid
        /// positions that no third tower intersects.
        /// </summary>
        public List<List<int>> TowersNeighbors;
        /// <summary>
        /// Per team number from 1 up, the concatenated neighbor lists of every tower that team
        /// owned when computed; can hold duplicates and the team's own towers, and index 0 stays
        /// null.
        /// </summary>
        public List<int>[] TeamNeighbors;
        /// <summary>
        /// TeamNeighbors with duplicates removed; UpdateBot walks UniqueTeamNeighbors[Team] to find
        /// candidate targets.
        /// </summary>
        public List<int>[] UniqueTeamNeighbors;


        //for attack
        List<AttackTower> attack_list = new List<AttackTower>();
        List<AttackTower> attack_list_different_teams = new List<AttackTower>();
        List<AttackTower> attack_list_same_teams = new List<AttackTower>();

        /// <summary>
        /// Chooses which planner UpdateMain runs next: 1 for attack planning, 2 for protection.
        /// </summary>
        int update_part = 1;
        /// <summary>
        /// Constructor for bot
        /// </summary>
        /// <param name="game_world"></param>
        /// <param name="team"></param>
        public BotOld(World game_world, int team)
        {
            // SetWorld skips Init here because towers_used_in_attack is still null, so Init runs
            // exactly once during construction, after Towers is set.
            SetWorld(game_world);
            Team = team;
            Init();
        }

        /// <summary>
        /// Set world for bot. Can change it during game
        /// </summary>
        /// <param name="game_world"></param>
        public void SetWorld(World game_world)
        {
            GameWorld = game_world;
            TowersManager = game_world.ObjectsManager;
            Towers = TowersManager.Towers;
            ProjectilesManager = game_world.ProjectilesManager;
            // towers_used_in_attack is non-null only after Init has run, so this branch fires only
            // when a live bot switches worlds; it drops the obstacle counts and sets
            // obstacles_number to 1 so the next UpdateBot recounts for the new map.
            if (towers_used_in_attack != null)
            {
                affected_ways1 = null;
                obstacles_number = 1;
                Init();
            }
        }

        /// <summary>
        /// Main update method
        /// </summary>
        /// <param name="game_time"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            List<BaseMessage> result = new List<BaseMessage>();
            // For example, at 200 ticks per call the bot decides on the third call, when the total
            // reaches 600 and exceeds 500.
            elapsed_time += game_time.UpdateCounter;
            if (elapsed_time > 500)
            {
                result = UpdateMain();
                // Subtracting Settings.ElapsedTimeBot keeps any excess beyond the interval instead
                // of discarding it.
                elapsed_time -= Settings.ElapsedTimeBot;
            }
            // Calls below the threshold return an empty list rather than null.
            return result;
        }

        /// <summary>
        /// Initialize bot
        /// </summary>
        void Init()
        {
            // Per-tower arrays take the current tower count; per-team arrays take
            // Settings.MaxTeamsNumber and are indexed directly by team number.
            towers_under_attack = new float[Towers.Length];
            teams_health = new int[Settings.MaxTeamsNumber];
            teams_health_with_weapon = new int[Settings.MaxTeamsNumber];
            towers_used_in_attack = new int[Towers.Length];
            TowersNeedHelp = new List<int>[Settings.MaxTeamsNumber];
            for (int i = 0; i < TowersNeedHelp.Length; i++)
                TowersNeedHelp[i] = new List<int>();
            // Neighbor data depends on tower positions and on ownership at this moment, so it is
            // rebuilt whenever Init runs.
            ComputeNeighborsParams();
        }

        /// <summary>
        /// Update bot
        /// </summary>
        /// <returns></returns>
        private List<BaseMessage> UpdateMain()
        {
            List<BaseMessage> result = null;
            // Each call runs only one planner, so attack planning and protection each act on every
            // other decision interval.
            if (update_part == 1)
            {
                result = UpdateBot();
                update_part = 2;
            }
            else if (update_part == 2)
            {
                result = ProtectBot();
                update_part = 1;
            }

            return result;
        }

        //compute neighbors 
        public void ComputeNeighborsParams()
        {
            // FindNeighbors must run first, because ComputeTeamNeighbors reads TowersNeighbors by
            // tower index.
            FindNeighbors();
            ComputeTeamNeighbors();
        }

        //find neighbors for towers
        public void FindNeighbors()
        {
            // Cost grows with the cube of the tower count, because every pair is tested against
            // every other tower.
            TowersNeighbors = new List<List<int>>();
            for (int i = 0; i < Towers.Length; i++)
            {
                Vector2 first_pos = Towers[i].GridPosition.V2;
                List<int> current_neighbors = new List<int>();
                for (int j = 0; j < Towers.Length; j++)
                {
                    if (j != i)
                    {
                        Vector2 second_pos = Towers[j].GridPosition.V2;
                        bool check_intersection = true;
                        // One third tower crossing the segment from i to j is enough to drop j;
                        // towers i and j are left out of their own test.
                        for (int k = 0; k < Towers.Length; k++)
                        {
                            if (k != i && k != j)
                                if (Towers[k].IsIntersect(first_pos, second_pos))
                                {
                                    check_intersection = false;
                                    break;
                                }
                        }
                        if (check_intersection)
                            current_neighbors.Add(j);

                    }
                }
                // Appended in index order, so TowersNeighbors[i] belongs to tower i.
                TowersNeighbors.Add(current_neighbors);
            }

        }


        /// <summary>
        /// Aggregates neighbor lists per team. Team numbers start at 1 in this loop, so towers with
        /// Team 0 feed no list.
        /// </summary>
        public void ComputeTeamNeighbors()
        {
            TeamNeighbors = new List<int>[Settings.MaxTeamsNumber];
            for (int i = 1; i < Settings.MaxTeamsNumber; i++)
            {
                TeamNeighbors[i] = new List<int>();
                for (int j = 0; j < Towers.Length; j++)
                {
                    if (Towers[j].Team == i)
                    {
                        TeamNeighbors[i].AddRange(TowersNeighbors[j]);
                    }
                }
            }

            UniqueTeamNeighbors = new List<int>[Settings.MaxTeamsNumber];
            for (int i = 1; i < Settings.MaxTeamsNumber; i++)
            {
                // Distinct keeps the order in which indices first appear in the concatenated list.
                UniqueTeamNeighbors[i] = TeamNeighbors[i].Distinct().ToList();
            }
        }

        /// <summary>
        /// Main method for update team towers
        /// </summary>
        /// <returns></returns>
        private List<BaseMessage> UpdateBot()
        {
            List<BaseMessage> result_messages = new List<BaseMessage>();

            // Per-tower incoming damage; attackers whose half energy does not exceed their entry
            // are skipped below.
            float[] projectiles_damage = IncomingEnergy();

            // Vector2 packs tower index and type as floats; every use casts X back to int to index
            // Towers.
            List<Vector2> own_towers = new List<Vector2>();//x - id, y - type
            int own_team_energy = 0;
            for (int i = 0; i < Towers.Length; i++)
            {
                if (Towers[i].Team == Team)
                {
                    own_towers.Add(new Vector2(i, (int)Towers[i].Type));
                    own_team_energy += Towers[i].Energy;
                }
                else if (Towers[i].Team > 0)
                {
                    // Team 0 towers are excluded from the per-team energy totals.
                    teams_health[Towers[i].Team] += Towers[i].Energy;
                }
            }

            own_towers = own_towers.OrderBy(x => x.Y).ToList();//сортируем в порядке возрастания индекса типа, т.е. дефы в конце

            int[] teams_health_all_weapons = ProjectilesManager.TeamsEnergy;
            for (int i = 1; i < teams_health_all_weapons.Length; i++)
            {
                if (i != Team)
                {
                    teams_health_with_weapon[i] = teams_health[i] + teams_health_all_weapons[i];
                }
            }

            // A team with no energy left issues no orders.
            if (own_team_energy == 0)
                return result_messages;

            // Runs only on the first pass after Init or SetWorld, since FillAffectedWays sets
            // obstacles_number to 0.
            if (obstacles_number > 0)
                FillAffectedWays();

            attack_list = new List<AttackTower>();
            attack_list_different_teams = new List<AttackTower>();
            attack_list_same_teams = new List<AttackTower>();
            List<TowerToAttack> best_tower_to_attack = new List<TowerToAttack>();
            List<List<AttackTower>> castles_to_attack = new List<List<AttackTower>>();
            int castles_to_attack_counter = 0;
            distance_to_tower = new List<float>();
            time_to_tower = new List<float>();
            // Candidates are towers visible from any own tower; own towers in the list are
            // filtered out next, and targets with a positive TowersUnderAttack entry for this team
            // are skipped.
            foreach (var i in UniqueTeamNeighbors[Team])
            {                
                if (Towers[i].Team != Team)
                {
                    if (ProjectilesManager.TowersUnderAttack[Team, i] > 0)
                        continue;

                    // Holds the target's EnergyPerTimeTick, which is the divisor for the target's
                    // regeneration in expecting_health[0].
                    float projectile_speed = ((TowerBase)Towers[i]).EnergyPerTimeTick;
                    AsteroidAvailability(Team);
                    List<AttackTower> way_list = new List<AttackTower>();
                    for (int k = 0; k < own_towers.Count; k++)
                    {
                        float projectile_speed1 = ((TowerBase)Towers[(int)own_towers[k].X]).ProjectileSpeed;
                        float asteroid_injury = 0;
                        // Flight time is distance divided by the attacker's ProjectileSpeed, plus
                        // a fixed 1500.
                        float all_time = ((TowersManager.TowersDist[i, (int)own_towers[k].X] - asteroid_injury) / projectile_speed1) + 1500;
                        all_time += (asteroid_injury / (projectile_speed1 / 2));
                        float energy_per_time = 1;
                        // Team 0 targets get no regeneration in the estimate.
                        if (Towers[i].Team == 0)
                            energy_per_time = 0;
                        float fine = 0;
                        fine = ComputeHealthFine((int)own_towers[k].X, i, Towers[(int)own_towers[k].X].Energy / 2);
                        float[] expecting_health = new float[] { -1, -1, -1, -1 }; ;
                        // Worked example: target energy 10, level 2, another team's tower,
                        // all_time 3500 and EnergyPerTimeTick 500 give 10 + 3500/500 + 2 + 1 = 20;
                        // a Team 0 target with the same numbers gives 13. Only index 0 is filled,
                        // and the others stay -1.
                        expecting_health[0] = Towers[i].Energy + (energy_per_time * (float)all_time) / projectile_speed + Towers[i].Level + 1;

                        AttackTower attack_tower = new AttackTower((int)own_towers[k].X, i, 0, Team, Towers[i].Team, Towers[(int)own_towers[k].X].Energy, Towers[i].Energy, TowersManager.TowersDist[i, (int)own_towers[k].X], (int)all_time, expecting_health, fine);
                        way_list.Add(attack_tower);
                    }
                    List<AttackTower> way_list_different_teams = new List<AttackTower>();
                    // Nearest attackers are tried first, so the shortest flights make up the
                    // group.
                    List<AttackTower> way_list_ordered_different_teams = way_list.OrderBy(x => x.distance).ToList();
                    float expecting_health_higher_bound = 0;
                    int attackers_number = 0;
                    bool maximal_helping = false;
                    for (int k = 0; k < way_list_ordered_different_teams.Count; k++)
                    {
                        // Energy an attacker must keep per level: 2 by default, 3 for MagicTower,
                        // 4 for DefenceTower. For example, a level 3 DefenceTower needs at least
                        // 12 energy to join.
                        float helping = 2;
                        if (Towers[way_list_ordered_different_teams[k].start_ind].Type == ObjectType.MagicTower)
                            helping = 3;
                        if (Towers[way_list_ordered_different_teams[k].start_ind].Type == ObjectType.DefenceTower)
                            helping = 4;
                        if (Towers[way_list_ordered_different_teams[k].start_ind].Energy < Towers[way_list_ordered_different_teams[k].start_ind].Level * helping)
                            continue;
                        // A health fine above 3 rules the attacker out unless the target is a
                        // DefenceTower.
                        if (way_list_ordered_different_teams[k].health_fine > 3 && !(Towers[way_list_ordered_different_teams[k].end_ind].Type == ObjectType.DefenceTower))
                            continue;
                        int half_start_health = way_list_ordered_different_teams[k].start_health / 2;
                        float end_health = way_list_ordered_different_teams[k].health_fine;
                        float left_energy = half_start_health - end_health;
                        if (left_energy <= 0)//энергии не хвтатит даже, чтоб долететь
                            continue;
                        // The half being sent must exceed the damage already expected on the
                        // attacker.
                        if (way_list_ordered_different_teams[k].start_health / 2 <= projectiles_damage[way_list_ordered_different_teams[k].start_ind])
                            continue;
                        // A thin margin (half energy no more than 1.3 times the fine) rules the
                        // attacker out, unless the target is a DefenceTower or the attacker is at
                        // its EnergyLimit.
                        if ((half_start_health <= 1.3 * end_health && !(Towers[way_list_ordered_different_teams[k].end_ind].Type == ObjectType.DefenceTower)) && !(Towers[way_list_ordered_different_teams[k].start_ind].Energy >= ((TowerBase)Towers[way_list_ordered_different_teams[k].start_ind]).EnergyLimit))
                            continue;
                        // score 1 marks a half-energy send; the assignment loop credits Energy / 2
                        // for it and sends ProjectilesAmount._050.
                        way_list_ordered_different_teams[k].score = 1;
                        way_list_different_teams.Add(way_list_ordered_different_teams[k]);
                        expecting_health_higher_bound += left_energy;

                        // The group stops once the summed surplus beats this attacker's expected
                        // target health. With zero fines, attackers of energy 20 and 14 add 10 and
                        // 7; against an estimate of 13, the second attacker ends the group at 17.
                        if (expecting_health_higher_bound > way_list_ordered_different_teams[k].expecting_health[0])
                        {
                            maximal_helping = true;
                            break;
                        }
                        attackers_number++;
                    }
                    if (!maximal_helping)
                    {
                        // Second pass applies the same filters to attackers not already in the
                        // group.
                        maximal_helping = false;
                        for (int k = 0; k < way_list_ordered_different_teams.Count; k++)
                        {
                            if (way_list_different_teams.Contains(way_list_ordered_different_teams[k]))
                                continue;
                            float helping = 2;
                            if (Towers[way_list_ordered_different_teams[k].start_ind].Type == ObjectType.MagicTower)
                                helping = 3;
                            if (Towers[way_list_ordered_different_teams[k].start_ind].Type == ObjectType.DefenceTower)
                                helping = 4;
                            if (Towers[way_list_ordered_different_teams[k].start_ind].Energy < Towers[way_list_ordered_different_teams[k].start_ind].Level * helping)
                                continue;
                            if (way_list_ordered_different_teams[k].health_fine > 3 && !(Towers[way_list_ordered_different_teams[k].end_ind].Type == ObjectType.DefenceTower))
                                continue;
                            int half_start_health = way_list_ordered_different_teams[k].start_health / 2;
                            float end_health = way_list_ordered_different_teams[k].health_fine;
                            float left_energy = half_start_health - end_health;
                            if (left_energy <= 0)//энергии не хвтатит даже, чтоб долететь
                                continue;
                            if (way_list_ordered_different_teams[k].start_health / 2 <= projectiles_damage[way_list_ordered_different_teams[k].start_ind])
                                continue;
                            if ((half_start_health <= 1.3 * end_health && !(Towers[way_list_ordered_different_teams[k].end_ind].Type == ObjectType.DefenceTower)) && !(Towers[way_list_ordered_different_teams[k].start_ind].Energy >= ((TowerBase)Towers[way_list_ordered_different_teams[k].start_ind]).EnergyLimit))
                                continue;
                            way_list_ordered_different_teams[k].score = 1;
                            way_list_different_teams.Add(way_list_ordered_different_teams[k]);
                            expecting_health_higher_bound += left_energy;
                            if (expecting_health_higher_bound > way_list_ordered_different_teams[k].expecting_health[0])
                            {
                                maximal_helping = true;
                                break;
                            }
                            attackers_number++;
                        }
                    }
                    // Targets with no qualifying attacker get no entry, which keeps
                    // castles_to_attack and the attack_group_index values from
                    // castles_to_attack_counter aligned.
                    if (way_list_different_teams.Count == 0)
                        continue;

                    castles_to_attack.Add(way_list_different_teams);
                    float level_up_energy = 0;
                    float max_distance = 0;
                    int max_distance_ind = -1;
                    // Finds the farthest chosen attacker; its time and expected health are used
                    // for the whole group.
                    for (int k = 0; k < way_list_different_teams.Count; k++)
                    {
                        if (way_list_different_teams[k].distance > max_distance)
                        {
                            max_distance = way_list_different_teams[k].distance;
                            max_distance_ind = k;
                        }
                        // For attackers that can level up, adds their energy above LevelUpCost
                        // plus 45000 divided by the target's LevelUpEnergyPerTimeTick.
                        if (((TowerBase)Towers[way_list_different_teams[k].start_ind]).CanLevelUp())
                            level_up_energy += Towers[way_list_different_teams[k].start_ind].Energy - ((TowerBase)Towers[way_list_different_teams[k].start_ind]).LevelUpCost + (45000f / ((TowerBase)Towers[i]).LevelUpEnergyPerTimeTick);
                    }
                    // Ranking score: own total energy minus the farthest attacker's expected
                    // target health, plus (60000 - time) over the target's
                    // LevelUpEnergyPerTimeTick. A richer team, a weaker target and a shorter
                    // flight each raise it.
                    float helping_score = own_team_energy - way_list_different_teams[max_distance_ind].expecting_health[0] + (60000 - way_list_different_teams[max_distance_ind].time) / ((TowerBase)Towers[i]).LevelUpEnergyPerTimeTick;
                    best_tower_to_attack.Add(new TowerToAttack(i, castles_to_attack_counter, helping_score, level_up_energy, way_list_different_teams[max_distance_ind].distance, way_list_different_teams[max_distance_ind].time, way_list_different_teams[max_distance_ind].expecting_health));
                    castles_to_attack_counter++;
                }
            }
            // No viable target means no messages this pass.
            if (castles_to_attack.Count == 0)
            {
                return result_messages;
            }


            // Targets are served best-first, so higher scores claim shared attackers before lower
            // ones.
            List<TowerToAttack> best_tower_to_attack_ordered = best_tower_to_attack.OrderByDescending(x => x.score).ToList();

            // Cleared once per pass, so an own tower joins at most one attack group per UpdateBot
            // call.
            Array.Clear(towers_used_in_attack, 0, towers_used_in_attack.Length);
            int bestTowerToAttackCount = 0;
            for (int z = 0; z < best_tower_to_attack_ordered.Count; z++)
            {
                TowerToAttack target = best_tower_to_attack_ordered[z];
                List<AttackTower> attack_group = castles_to_attack[target.attack_group_index];
                int attackers_energy = 0;
                int[] used_towers = new int[attack_group.Count];
                int[,] sended_energy = new int[attack_group.Count, 3];
                bool[] can_reinforce = new bool[] { false, false, false };
                int[] asteroids_availability = AsteroidAvailability(Team);
                for (int k = 0; k < attack_group.Count; k++)
                {
                    // Attackers already committed to a higher-ranked target are left out of both
                    // the energy sum and the sends.
                    if (towers_used_in_attack[attack_group[k].start_ind] == 1)
                        continue;
                    used_towers[k] = 1;
                    // A score of 0 would credit full energy; groups built above hold only score 1
                    // entries, so half energy is credited.
                    if ((int)attack_group[k].score == 0)
                    {
                        attackers_energy += Towers[attack_group[k].start_ind].Energy - (int)attack_group[k].health_fine;
                        sended_energy[k, 0] = Towers[attack_group[k].start_ind].Energy;
                        sended_energy[k, 1] = (int)attack_group[k].health_fine;
                        sended_energy[k, 2] = sended_energy[k, 0] - sended_energy[k, 1];
                    }
                    else
                    {
                        attackers_energy += Towers[attack_group[k].start_ind].Energy / 2 - (int)attack_group[k].health_fine;
                        sended_energy[k, 0] = Towers[attack_group[k].start_ind].Energy / 2;
                        sended_energy[k, 1] = (int)attack_group[k].health_fine;
                        sended_energy[k, 2] = sended_energy[k, 0] - sended_energy[k, 1];
                    }
                    // Alternative success conditions: when expecting_health[2] or [3] multiplied
                    // by asteroid availability entry 1 or 2 is positive, and the sum so far
                    // exceeds that health value, the sum ends and the attack is allowed.
                    if (target.expecting_health[2] * asteroids_availability[1] > 0 && attackers_energy > target.expecting_health[2])
                    {
                        can_reinforce[1] = true;
                        break;
                    }
                    if (target.expecting_health[3] * asteroids_availability[2] > 0 && attackers_energy > target.expecting_health[3])
                    {
                        can_reinforce[2] = true;
                        break;
                    }
                }
                // If no condition holds, the group is dropped and its towers stay free for
                // lower-ranked targets, because towers_used_in_attack is set only in this branch.
                if (attackers_energy > target.expecting_health[0] || can_reinforce[1] || can_reinforce[2])//все атакующие башни отправляют энергию неуловимому Джо
                {
                    int start_ind = 0;
                    int end_ind = 0;
                    int[] towersAttacked = new int[Towers.Length];
                    for (int k = 0; k < attack_group.Count; k++)
                    {
                        if (used_towers[k] == 1)
                        {
                            start_ind = attack_group[k].start_ind;
                            end_ind = attack_group[k].end_ind;
                            int helping = (int)attack_group[k].score;
                            int start_energy = attack_group[k].start_health;
                            if (helping == 1)
                                start_energy /= 2;
                            // score 1 sends _050; anything else sends _100.
                            ProjectilesAmount attack_force = ProjectilesAmount._100;
                            if (helping == 1)
                                attack_force = ProjectilesAmount._050;
                            result_messages.AddRange(AttackCastle(start_ind, end_ind, attack_force));
                            // Marked in both arrays: towers_used_in_attack blocks reuse for later
                            // targets, and towersAttacked excludes the tower as a donor for this
                            // group.
                            towers_used_in_attack[start_ind] = 1;
                            towersAttacked[start_ind] = 1;
                        }

                    }
                    for (int k = 0; k < attack_group.Count; k++)
                    {
                        start_ind = attack_group[k].start_ind;
                        end_ind = attack_group[k].end_ind;
                        // An attacker at or below six times its level in current energy may be
                        // topped up. The donor is another own tower whose half energy exceeds its
                        // incoming damage, whose energy is above four times its level, and which
                        // did not attack this target.
                        if (used_towers[k] == 1 && Towers[start_ind].Energy <= Towers[start_ind].Level * 6)
                        {
                            List<AttackTower> teamReinforce = new List<AttackTower>();
                            for (int l = 0; l < own_towers.Count; l++)
                            {
                                if (attack_group[k].start_ind != (int)own_towers[l].X)
                                    if ((Towers[(int)own_towers[l].X].Energy / 2 > projectiles_damage[((TowerBase)Towers[(int)own_towers[l].X]).ID]) && (Towers[(int)own_towers[l].X].Energy > Towers[(int)own_towers[l].X].Level * 4) && (towersAttacked[(int)own_towers[l].X] == 0))
                                    {
                                        AttackTower inner_attack = new AttackTower((int)own_towers[l].X, -1, -1, -1, -1, Towers[(int)own_towers[l].X].Energy, -1);
                                        teamReinforce.Add(inner_attack);
                                    }
                            }
                            if (teamReinforce.Count > 0)
                            {
                                // Only the single richest donor is tried, and it sends half its
                                // energy only when ComputeHealthFine returns 0 for that route.
                                List<AttackTower> teamReinforce_orderedByHP = teamReinforce.OrderByDescending(x => x.start_health).ToList();
                                if (ComputeHealthFine(teamReinforce_orderedByHP[0].start_ind, start_ind, Towers[teamReinforce_orderedByHP[0].start_ind].Energy / 2) == 0)
                                {
                                    result_messages.AddRange(AttackCastle(teamReinforce_orderedByHP[0].start_ind, start_ind, ProjectilesAmount._050));
                                }
                            }

                        }
                    }
                    distance_to_tower.Add(target.distance);
                    time_to_tower.Add(target.time / 1000);
                    bestTowerToAttackCount++;
                }
                else if (bestTowerToAttackCount == 5)
                {
                    break;
                }
            }

            return result_messages;
        }

        /// <summary>
        /// Method for compute of team towers
        /// </summary>
        /// <returns></returns>
        private List<BaseMessage> UpgradeBot()
        {
            // Collects own towers ordered by ObjectType value, then lets UpdateTeamTowers decide
            // upgrades against the incoming-damage array.
            List<Tuple<int, ObjectType>> own_towers = new List<Tuple<int, ObjectType>>();
            for (int i = 0; i < Towers.Length; i++)
            {
                if (Towers[i].Team == Team)
                {
                    own_towers.Add(new Tuple<int, ObjectType>(i, Towers[i].Type));
                }
            }

            own_towers = own_towers.OrderBy(x => x.Item2).ToList();

            float[] projectiles_damage = IncomingEnergy();

            return UpdateTeamTowers(own_towers, projectiles_damage);
        }

        /// <summary>
        /// Asteroid availability for team
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public int[] AsteroidAvailability(int team)
        {
            int[] result = new int[3];
            return result;
        }
        /// <summary>
        /// Compute incoming energy for all towers
        /// </summary>
        /// <returns></returns>
        private float[] IncomingEnergy()
        {
            float[] res = new float[Towers.Length];
            return res;
        }

        /// <summary>
        /// Make decide about update tower
        /// </summary>
        /// <param name="team_towers"></param>
        /// <param name="towers_under_attack"></param>
        private List<BaseMessage> UpdateTeamTowers(List<Tuple<int, ObjectType>> team_towers, float[] towers_under_attack)
        {
            List<BaseMessage> res = new List<BaseMessage>();
            for (int i = 0; i < team_towers.Count; i++)
            {
                int ind = team_towers[i].Item1;
                // An upgrade needs energy above 1.2 times LevelUpCost and a remainder, after
                // paying, above that tower's damage in the passed array, which is the parameter
                // rather than the field of the same name. Cost 10 and energy 13 passes the first
                // test (13 > 12) and leaves 3.
                if (Towers[ind].Energy > ((TowerBase)Towers[ind]).LevelUpCost * 1.2 && (Towers[ind].Energy - ((TowerBase)Towers[ind]).LevelUpCost) > towers_under_attack[ind])
                {
                    bool under_attack = false;
                    // A positive TowersUnderAttack entry from any other team, starting at team 1,
                    // blocks the upgrade.
                    for (int j = 1; j < Settings.MaxTeamsNumber; j++)
                    {
                        if (j != Team && ProjectilesManager.TowersUnderAttack[j, team_towers[i].Item1] > 0)
                        {
                            under_attack = true;
                            break;
                        }
                    }
                    if (!under_attack)
                    {
                        res.Add(new BaseMessage(MsgType.Upgrade, Towers[ind].GridPosition, Team, -1, -1, 0, 0));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Finds own towers projected to fall below zero energy and sends reinforcements to them
        /// from other own towers in up to five escalating stages.
        /// </summary>
        private List<BaseMessage> ProtectBot()
        {
            List<BaseMessage> res = new List<BaseMessage>();
            List<int> own_towers = new List<int>();
            int own_team_energy = 0;
            // These locals shadow the fields of the same name, so the field totals are not changed
            // here.
            int[] teams_health = new int[Settings.MaxTeamsNumber];
            int[] teams_health_with_weapon = new int[Settings.MaxTeamsNumber];
            List<AttackTower> own_way_list_original = new List<AttackTower>();
            List<AttackTower> own_way_list_reverse = new List<AttackTower>();
            for (int i = 0; i < Towers.Length; i++)
            {
                if (Towers[i].Team == Team)
                {
                    own_towers.Add(i);
                    own_team_energy += Towers[i].Energy;
                    // Two separate AttackTower objects per own tower, so their scores can differ;
                    // the second constructor argument stores the tower's Level in end_ind, which
                    // the ordering below sorts on.
                    AttackTower ans = new AttackTower(i, Towers[i].Level, -1, -1, -1, Towers[i].Energy, -1);
                    own_way_list_original.Add(ans);
                    ans = new AttackTower(i, Towers[i].Level, -1, -1, -1, Towers[i].Energy, -1);
                    own_way_list_reverse.Add(ans);
                }
                else if (Towers[i].Team > 0)
                {
                    teams_health[Towers[i].Team] += Towers[i].Energy;
                }
            }

            int[] teams_health_all_weapons = ProjectilesManager.TeamsEnergy;
            for (int i = 1; i < Settings.MaxTeamsNumber; i++)
            {
                if (i != Team)
                {
                    teams_health_with_weapon[i] = teams_health[i] + teams_health_all_weapons[i];
                }
            }

            float[] potentially_damage = new float[Towers.Length];
            // Seeded with float.MaxValue as a marker and replaced with 0 in the loop below.
            float[] current_attackers_score = Enumerable.Repeat(float.MaxValue, Towers.Length).ToArray();
            float[] wait_time_to_atack = new float[Towers.Length];
            float[] current_rescore = new float[Towers.Length];
            List<TimeDamage>[] timeDamage = new List<TimeDamage>[Towers.Length];
            for (int current_tower = 0; current_tower < Towers.Length; current_tower++)
            {
                float current_energy = Towers[current_tower].Energy;

                // When a tower has timed damage events, they are replayed in time order. Each gap
                // regenerates energy up to the room left below Level * 20, each event subtracts
                // its damage, and the first time energy drops below zero is recorded as the wait
                // time.
                if (timeDamage[current_tower] != null)
                {
                    List<TimeDamage> timeDamage_ordered = timeDamage[current_tower].OrderBy(x => x.Time).ToList();
                    float previous_time = 0;
                    for (int j = 0; j < timeDamage_ordered.Count; j++)
                    {
                        float extracted_energy = Math.Min((timeDamage_ordered[j].Time - previous_time) / ((TowerBase)Towers[current_tower]).EnergyPerTimeTick, (int)Math.Max(0, Towers[current_tower].Level * 20 - Towers[current_tower].Energy));
                        current_energy += extracted_energy;
                        current_energy -= timeDamage_ordered[j].Damage;
                        if (current_energy < 0)
                        {
                            wait_time_to_atack[current_tower] = timeDamage_ordered[j].Time;
                            break;
                        }
                        previous_time = timeDamage_ordered[j].Time;
                    }
                }
                if (current_attackers_score[current_tower] == float.MaxValue)
                    current_attackers_score[current_tower] = 0;
            }
            for (int i = 0; i < own_way_list_original.Count; i++)
            {
                int current_tower = own_way_list_original[i].start_ind;
                // Regeneration credited while waiting, capped at the room left below Level * 20; a
                // level 2 tower with 30 energy has a cap of 10, and one with 45 has a cap of 0.
                var extracted_energy = Math.Min(current_attackers_score[current_tower] / ((TowerBase)Towers[current_tower]).EnergyPerTimeTick, (int)Math.Max(0, Towers[current_tower].Level * 20 - Towers[current_tower].Energy));
                own_way_list_original[i].time = (int)wait_time_to_atack[current_tower];
                // The original score subtracts potentially_damage, while the reverse score does
                // not; the reverse list is the donor pool.
                own_way_list_original[i].score = own_way_list_original[i].start_health + current_rescore[current_tower] + extracted_energy - potentially_damage[current_tower];
                own_way_list_reverse[i].score = own_way_list_original[i].start_health + current_rescore[current_tower] + extracted_energy;
            }



            // Built from own_way_list_original: highest Level first, then lowest score, so
            // higher-level towers in deficit are served first.
            List<AttackTower> own_way_list_reverse_ordered = own_way_list_original.OrderByDescending(x => x.end_ind).ThenBy(x => x.score).ToList();
            //проходим по всем башням и отгоняем энергию

            for (int i = 0; i < own_way_list_reverse_ordered.Count; i++)
            {
                int start_ind = own_way_list_reverse_ordered[i].start_ind;
                // A negative score is a deficit, and -score is the amount that must be covered.
                if (own_way_list_reverse_ordered[i].score < 0)
                {
                    // Donor pool twice: richest-first for the accumulating stages and
                    // poorest-first for the single-donor stages.
                    List<AttackTower> own_way_list_ordered = own_way_list_reverse.OrderByDescending(x => x.start_health).ToList();
                    List<AttackTower> own_way_list_ordered_back = own_way_list_reverse.OrderBy(x => x.start_health).ToList();
                    List<AttackTower> way_list = new List<AttackTower>();
                    float current_reinforcement = 0;
                    // Stage 1 picks the poorest donor that covers the whole deficit with half its
                    // energy while its score after giving still covers its own potential damage.
                    // It adds one donor with code 1, credited at floor(Energy * 0.5). For example,
                    // need 5 and a donor with energy 12 and score 12 gives 6, which passes.
                    for (int j = 0; j < own_way_list_ordered_back.Count; j++)
                    {
                        int start_ind_ = own_way_list_ordered_back[j].start_ind;
                        if (start_ind == start_ind_)
                            continue;
                        // start_health / 2 is integer division, so odd energies round down.
                        if (!(own_way_list_ordered_back[j].score - own_way_list_ordered_back[j].start_health / 2 >= potentially_damage[start_ind_]))
                            continue;
                        if (own_way_list_ordered_back[j].start_health / 2 < -own_way_list_reverse_ordered[i].score)
                            continue;
                        if (ComputeHealthFine(start_ind_, start_ind, Towers[start_ind_].Energy) > 0)
                            continue;
                        AttackTower inner_attack = new AttackTower(start_ind_, start_ind, -1, -1, -1, Towers[start_ind_].Energy, 1);
                        way_list.Add(inner_attack);
                        current_reinforcement += (float)Math.Floor(Towers[start_ind_].Energy * 0.5);
                        break;
                    }

                    // Stage 2 picks the poorest donor able to cover the deficit with its full
                    // energy while keeping score minus full energy above its damage. It adds code
                    // 2, credited at floor(Energy * 0.75).
                    if (current_reinforcement < -own_way_list_reverse_ordered[i].score)
                    {
                        for (int j = 0; j < own_way_list_ordered_back.Count; j++)
                        {
                            int start_ind_ = own_way_list_ordered_back[j].start_ind;
                            if (start_ind == start_ind_)
                                continue;
                            if (own_way_list_ordered_back[j].score - own_way_list_ordered_back[j].start_health < potentially_damage[start_ind_])
                                continue;
                            if (own_way_list_ordered_back[j].start_health < -own_way_list_reverse_ordered[i].score)
                                continue;
                            if (ComputeHealthFine(start_ind_, start_ind, Towers[start_ind_].Energy) > 0)
                                continue;
                            AttackTower inner_attack = new AttackTower(start_ind_, start_ind, -1, -1, -1, Towers[start_ind_].Energy, 2);
                            way_list.Add(inner_attack);
                            current_reinforcement += (float)Math.Floor(Towers[start_ind_].Energy * 0.75);
                            break;
                        }
                    }

                    // Stage 3 takes richest donors first, half each with code 1, until the
                    // credited total exceeds the deficit; earlier-stage picks stay in way_list and
                    // count toward the total.
                    if (current_reinforcement < -own_way_list_reverse_ordered[i].score)
                    {
                        for (int j = 0; j < own_way_list_ordered.Count; j++)//подлетает энергия в половину своих возможностей
                        {
                            int start_ind_ = own_way_list_ordered[j].start_ind;
                            if (start_ind == start_ind_)
                                continue;
                            if (own_way_list_ordered[j].score - own_way_list_ordered[j].start_health / 2 < potentially_damage[start_ind_])
                                continue;
                            if (ComputeHealthFine(start_ind_, start_ind, Towers[start_ind_].Energy) > 0)
                                continue;
                            AttackTower inner_attack = new AttackTower(start_ind_, start_ind, -1, -1, -1, Towers[start_ind_].Energy, 1);
                            way_list.Add(inner_attack);
                            current_reinforcement += (float)Math.Floor(Towers[start_ind_].Energy * 0.5);
                            if (current_reinforcement > -own_way_list_reverse_ordered[i].score)
                            {
                                break;
                            }
                        }
                    }

                    // Stage 4 takes richest donors first under a stricter check of 0.75 of energy
                    // against damage, with code 0, credited at a quarter and floored.
                    if (current_reinforcement < -own_way_list_reverse_ordered[i].score)
                    {
                        for (int j = 0; j < own_way_list_ordered.Count; j++)
                        {

                            int start_ind_ = own_way_list_ordered[j].start_ind;
                            if (start_ind == start_ind_)
                                continue;
                            if (own_way_list_ordered[j].score - own_way_list_ordered[j].start_health * 0.75 < potentially_damage[start_ind_])
                                continue;
                            if (ComputeHealthFine(start_ind_, start_ind, Towers[start_ind_].Energy) > 0)
                                continue;
                            AttackTower inner_attack = new AttackTower(start_ind_, start_ind, -1, -1, -1, Towers[start_ind_].Energy, 0);
                            way_list.Add(inner_attack);
                            current_reinforcement += (float)Math.Floor(Towers[start_ind_].Energy * 0.25f);
                            if (current_reinforcement > -own_way_list_reverse_ordered[i].score)
                            {
                                break;
                            }
                        }
                    }

                    // Stage 5 is like stage 4, but the donor must keep score minus full energy
                    // above damage, and the quarter is not floored.
                    if (current_reinforcement < -own_way_list_reverse_ordered[i].score)
                    {
                        for (int j = 0; j < own_way_list_ordered.Count; j++)
                        {
                            int start_ind_ = own_way_list_ordered[j].start_ind;
                            if (start_ind == start_ind_)
                                continue;
                            if (own_way_list_ordered[j].score - own_way_list_ordered[j].start_health < potentially_damage[start_ind_])
                                continue;
                            if (ComputeHealthFine(start_ind_, start_ind, Towers[start_ind_].Energy) > 0)
                                continue;
                            AttackTower inner_attack = new AttackTower(start_ind_, start_ind, -1, -1, -1, Towers[start_ind_].Energy, 0);
                            way_list.Add(inner_attack);
                            current_reinforcement += Towers[start_ind_].Energy * 0.25f;
                            if (current_reinforcement > -own_way_list_reverse_ordered[i].score)
                            {
                                break;
                            }
                        }
                    }

                    // Collected sends go out only when the credited total strictly exceeds the
                    // deficit; otherwise nothing is sent for this tower. Donor scores are not
                    // lowered after a send, so one tower can donate to several towers in the same
                    // pass.
                    if (current_reinforcement > -own_way_list_reverse_ordered[i].score && way_list.Count > 0)
                    {
                        for (int j = 0; j < way_list.Count; j++)
                        {
                            // The stage code stored in end_health is cast directly to
                            // ProjectilesAmount.
                            List<BaseMessage> inner_result = AttackCastle(way_list[j].start_ind, start_ind, (ProjectilesAmount)way_list[j].end_health);
                            res.AddRange(inner_result);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Callers treat a result of 0 as an open route and a positive result as a cost that can
        /// rule the route out.
        /// </summary>
        public float ComputeHealthFine(int tower1_index, int tower2_index, int energy)
        {
            return 0;
        }

        /// <summary>
        /// Emits a Select on source i followed by an Attack on target j carrying the amount, always
        /// as that pair in that order; it emits nothing when the source's current energy is zero or
        /// less.
        /// </summary>
        public List<BaseMessage> AttackCastle(int i, int j, ProjectilesAmount damage)
        {
            List<BaseMessage> res = new List<BaseMessage>();

            if (Towers[i].Energy > 0)
            {
                res.Add(new BaseMessage(MsgType.Select, Towers[i].GridPosition, Team, -1, -1, 0, 0));
                res.Add(new BaseMessage(MsgType.Attack, Towers[j].GridPosition, Team, (int)damage, -1, 0, 0));
            }
            return res;
        }

        /// <summary>
        /// Compute all ways between in which has obstacles in path in bot initialization
        /// </summary>
        private void FillAffectedWays()
        {
            // The first call allocates the matrix and counts every pair; a later call with the
            // matrix present revisits only pairs whose count is already nonzero.
            bool change_all_paths = false;
            if (affected_ways1 == null)
            {
                affected_ways1 = new int[Towers.Length, Towers.Length];
                change_all_paths = true;
            }

            // Zeroing obstacles_number keeps UpdateBot from calling this again until SetWorld
            // resets it.
            obstacles_number = 0;

            //compute amount of obstacles in path between towers
            for (int i = 0; i < Towers.Length; i++)
            {
                // Only the upper triangle with i < j is filled; entry [j, i] stays 0.
                for (int j = i + 1; j < Towers.Length; j++)
                {
                    if (change_all_paths || affected_ways1[i, j] != 0)
                    {
                        for (int k = 0; k < TowersManager.Obstacles.Length; k++)
                        {
                            // The shortest path is fetched once per obstacle, and each consecutive
                            // cell pair on it that obstacle k intersects adds one to the count.
                            List<Cell> path_list = TowersManager.GetShortestPathBetweenTowers(Towers[i], Towers[j]);

                            for (int index_ = 0; index_ < path_list.Count - 1; index_++)
                            {
                                Vector2 point1 = path_list[index_].V2;
                                Vector2 point2 = path_list[index_ + 1].V2;
                                if (TowersManager.Obstacles[k].IsIntersect(point1, point2))
                                {
                                    affected_ways1[i, j]++;
                                }
                            }
                        }
                        // A DefenceTower at the far end adds its level on top of the crossing
                        // count.
                        if (Towers[j].Type == ObjectType.DefenceTower)
                        {
                            affected_ways1[i, j] += Towers[j].Level;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Data holders for bot planning. TimeDamage pairs a time with a damage value, and TowerToAttack
 * records a candidate target tower with its scores, distance, time and projected health values.
 */
using Microsoft.Xna.Framework;

namespace MainComponents.Bot
{
    public class TimeDamage
    {
        public float Time;
        public float Damage;
        public TimeDamage() { }
    }

    public class TowerToAttack
    {
        public int tower_index;
        public float score;
        public float upgrade_score;
        public float distance;
        public int time;
        public float[] expecting_health;
        public int attack_group_index;

        public TowerToAttack(int _tower_index, int _attack_group_index, float _score, float _upgrade_score, float _distance, int _time, float _expecting_health)
        {
            this.tower_index = _tower_index;
            this.score = _score;
            this.upgrade_score = _upgrade_score;
            this.distance = _distance;
            this.time = _time;
            // The scalar overload allocates four slots and fills only slot 0, so slots 1 to 3 stay
            // 0.
            this.expecting_health = new float[4];
            this.expecting_health[0] = (float)_expecting_health;
            this.attack_group_index = _attack_group_index;
        }
        public TowerToAttack(int _tower_index, int _attack_group_index, float _score, float _upgrade_score, float _distance, int _time, float[] _expecting_health)
        {
            this.tower_index = _tower_index;
            this.score = _score;
            this.upgrade_score = _upgrade_score;
            this.distance = _distance;
            this.time = _time;
            // The caller's array is stored as it is, so a later change through either reference is
            // seen by both.
            this.expecting_health = _expecting_health;
            this.attack_group_index = _attack_group_index;
        }
    }
}

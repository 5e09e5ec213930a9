namespace MainComponents.Bot
{
    /// <summary>
    /// Contains information about the path that leads from start tower to a destination tower. 
    /// Contains information about how the attack is going to be accomplished.
    /// 
    /// score: is an estimate of the benefit of the move
    /// time: is an estimate of the time of the move
    /// start_team: is the team of the attacking tower
    /// start_health: is the health of the attacking tower
    /// end_team: is a projected team of the destination tower after gathering all the avaialbe points upon reaching it.
    /// end_health: is a projected health of the destination tower after gathering all the available points upon reaching it.
    /// </summary>
    public class AttackTower
    {
        /// <summary>
        /// Index of the attacking tower; end_ind is the index of the destination tower.
        /// </summary>
        public int start_ind;
        public int end_ind;
        public float score;
        public int start_team;
        public int end_team;
        public int start_health;
        public int end_health;
        public float distance;
        public int time;
        public float[] expecting_health;
        public float health_fine;

        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health, float _distance, int _time, float _expecting_health, float _health_fine)
        {
            start_ind = _start_ind;
            end_ind = _end_ind;
            score = _score;
            start_team = _start_team;
            end_team = _end_team;
            start_health = _start_health;
            end_health = _end_health;
            distance = _distance;
            time = _time;
            // Only slot 0 is filled here; slots 1 to 3 stay zero.
            expecting_health = new float[4];
            expecting_health[0] = (float)_expecting_health;
            health_fine = _health_fine;
        }
        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health, float _distance, int _time, float[] _expecting_health, float _health_fine)
        {
            start_ind = _start_ind;
            end_ind = _end_ind;
            score = _score;
            start_team = _start_team;
            end_team = _end_team;
            start_health = _start_health;
            end_health = _end_health;
            distance = _distance;
            time = _time;
            // The caller's array is kept by reference, so later changes to it show through here.
            expecting_health = _expecting_health;
            health_fine = _health_fine;
        }
        /// <summary>
        /// This overload leaves time, expecting_health and health_fine at their defaults, so
        /// expecting_health is null.
        /// </summary>
        public AttackTower(int _start_ind, int _end_ind, float _score, int _start_team, int _end_team, int _start_health, int _end_health)
        {
            this.start_ind = _start_ind;
            this.end_ind = _end_ind;
            this.score = _score;
            this.start_team = _start_team;
            this.end_team = _end_team;
            this.start_health = _start_health;
            this.end_health = _end_health;
            distance = 0;
        }
    }
}

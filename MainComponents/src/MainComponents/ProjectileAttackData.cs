namespace MainComponents
{

    /// <summary>
    /// Stores information about a projectile attack.
    /// </summary>
    public class ProjectileAttackData
    {
        /// <summary>
        /// The tower from which the projectile is launched.
        /// </summary>
        public TowerBase StartTower;

        /// <summary>
        /// The tower targeted by the projectile.
        /// </summary>
        public TowerBase TargetTower;

        /// <summary>
        /// The amount of projectiles to be launched in the attack.
        /// </summary>
        public ProjectilesAmount Amount;

        /// <summary>
        /// The latency (delay in departure time) associated with the projectile attack.
        /// </summary>
        public int Latency;

        /// <summary>
        /// The unique identifier of the projectile attack.
        /// </summary>
        public int Id;
    }
}

/*
 * Plain record classes with public fields and no methods, used to pass tower, projectile and
 * planned-action data between other code. Each field starts at its type's default of zero, false
 * or null, except HelpingTowers. Whoever fills a record must therefore set every value that its
 * readers rely on.
 */
using System;
using System.Collections.Generic;

namespace MainComponents
{
    public class TowerAttackScore
    {
        public int SourceTowerIndex;
        public int TargetTowerIndex;
        public float TargetTowerScore;
        public float TargetTowerExpectedEnergy;
        /// <summary>
        /// Stored as an int rather than a bool.
        /// </summary>
        public int IsFrontTower;
        public float SourceTowerMaxPushEnergy;
        public float TargetTowerMaxPushEnergy;
        public float PushEnergy;
        public float EnergyRequired;
    }

    public class TowerUpgradeScore
    {
        public int TowerIndex;
        public int AvailableEnergy;
        public int IsFrontTower;
        public int DistanceToFrontTower;
    }

    public class TowerAttackData
    {
        public int StartInSteps;
        public int SourceTowerIndex;
        public int TargetTowerIndex;
        public int AttackingProjectileID;
        public int AttackIndex;
        public int ExpectedAttackPrjectileEnergy;
        public int Distance;
    }

    public class TowerDefenceData
    {
        public ProjectileBase AttackingProjectile;
        public float ProjectileEnergy;
    }

    public class RepeatDefenceData
    {
        public ProjectileBase AttackingProjectile;
        public int Trials;
        public int RepeatInSteps;
    }

    public class AbandonedTowerData
    {
        public int TowerId;
        public int ProjectileId;
    }

    /// <summary>
    /// Holds the projectile reference alongside separate id fields, so each has to be set on its
    /// own.
    /// </summary>
    public class ProjectileTypeData
    {
        public int ProjectileId;
        public ProjectileBase AttackingProjectile;
        public int AttackingProjectileId;
        public int TowerSourceId;
        public int TowerDestinationId;
        public int ReservedEnergy;
        public ProjectileType ProjType;
    }

    public class DefenceProjectileData
    {
        public int SourceTower;
        public int TargetTower;
        public int ProjectileId;
        public ProjectileBase AttackingProjectile;
        public float ProjectileHealth;
    }

    public class AttackProjectileData
    {
        public int SourceTower;
        public int TargetTower;
        public int ProjectileId;
        public ProjectileBase AttackingProjectile;
    }

    public class BackupProjectilesData
    {
        public ProjectileBase AttackingProjectile;
        /// <summary>
        /// Starts as an empty list, so tower ids can be added without creating it first.
        /// </summary>
        public List<int> HelpingTowers = new List<int>();
    }

    /// <summary>
    /// Internal, so only code in the same assembly can use it.
    /// </summary>
    internal class AIAction
    {
        public int ID;
        public bool Done;
        public int TargetTowerIndex;
        public int TowersCount;
    }

    public class ActionData
    {
        public ProjectileBase Projectile;
        public ActionType Action;
    }
}

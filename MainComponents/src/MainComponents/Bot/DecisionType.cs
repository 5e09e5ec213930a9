/*
 * Lists the ratio kinds a bot decision can be keyed on, plus None.
 */
namespace MainComponents.Bot
{
    public enum DecisionType
    {
        MyEnergyEnemyRatio,
        MyEnergyTowerProjectileRatio,
        MyTowersEnemyRatio,
        MyTowersNotMyTowersRatio,
        ActualEnergyTowerRatio,
        ActualEnergyTowerProjectileRatio,
        None
    }
}

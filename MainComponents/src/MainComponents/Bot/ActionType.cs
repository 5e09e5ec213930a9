/*
 * Lists the moves a bot can choose among: attacks on targets picked by various measures and
 * owners, reinforcing, upgrading, or doing nothing. It is separate from the simpler
 * MainComponents.ActionType.
 */
namespace MainComponents.Bot
{
    public enum ActionType
    {
        AttackNearestNeutral,
        AttackNearestEnemy, AttackNearestNotMy,

        AttackWeakesNeuatral, AttackWeakesEnemy, AttackWeakesNotMy,

        AttackStrongestNeutral, AttackStrongestEnemy, AttackStrongestNotMy,

        AttackHighestGrowthRateNeutral, AttackHighestGrowthRateEnemy, AttackHighestGrowthRateNotMy,
        AttackAttractiveNeutral, AttackAttractiveEnemy, AttackAttractiveNotMy,

        AttackRandom,

        AttackQuickestNeutral, AttackQuickestEnemy, AttackQuickestNotMy,

        ReinforceNearest, ReinforceStrongest, ReinforceHighestGrowthRate,

        DoNothing, Upgrade,
        None
    } 
}

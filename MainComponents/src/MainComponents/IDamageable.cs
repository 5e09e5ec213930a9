/*
 * Lets an object take damage given as an energy amount.
 */
namespace MainComponents
{
    interface IDamageable
    {
        void Damage(int energy);
    }
}

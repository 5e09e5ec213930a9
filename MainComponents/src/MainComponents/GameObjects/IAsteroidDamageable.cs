/*
 * Declares how an object reacts to each of four asteroid damage kinds.
 */
namespace MainComponents.GameObjects
{
    interface IAsteroidDamageable
    {
        void FreezeDamage(int time);
        void ToxicDamage(int time);
        void FireDamage(int energy);
        void NeutronDamage();
    }
}

/*
 * Abstract gene base; both string forms return empty unless overridden.
 */
namespace MainComponents.Bot
{
    public abstract class Gene
    {
        protected Gene() { }

        public virtual string ToStringPrint() { return ""; }
        public virtual string ToStringSerialize() { return ""; }
    }
}

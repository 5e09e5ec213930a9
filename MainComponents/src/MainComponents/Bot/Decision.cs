/*
 * A gene that holds a DecisionType and a float value. The print form shows the enum's number, and
 * the serialized form gives the name and value fields that the string constructor takes.
 */
using System;

namespace MainComponents.Bot
{
    public class Decision : Gene
    {
        public DecisionType MyDecision { get; set; }
        public float Value { get; set; }

        public Decision(DecisionType decision, float value)
        {
            this.MyDecision = decision;
            this.Value = value;
        }

        public Decision(string decision, string value)
        {
            // Parsing ignores case.
            this.MyDecision = (DecisionType)Enum.Parse(typeof(DecisionType), decision, true);
            this.Value = float.Parse(value);
        }

        public override string ToStringPrint()
        {
            return "D:" + ((int)MyDecision).ToString() + " - " + Value.ToString();
        }

        public override string ToStringSerialize()
        {
            return "D," + MyDecision.ToString() + "," + Value.ToString();
        }
    }
}

using System;
using System.Linq;

namespace MainComponents.Bot
{
    public class Action : Gene
    {
        public ActionType MyAction { get; set; }
        /// <summary>
        /// Bots are bred from Actions; Value is 0 to 1 and its meaning depends on MyAction.
        /// </summary>
        public float Value { get; set; } // from 0 to 1. 
        /// <summary>
        /// for select: 0(0) - own tower / 1(1) - enemy tower
        /// for attack: from 0(0.25) = 100% to 3(1) = 25%
        /// ProjectilesAmount = Value * 4 - 1;
        /// </summary>
        public Action(ActionType action, float value)
        {
            MyAction = action;
            Value = value;
        }
        /// <summary>
        /// For uploading Actions from parent
        /// </summary>
        /// <param name="action">first parameter from string</param>
        /// <param name="value">second parameter from string</param>
        public Action(string action, string value)
        {
            MyAction = (ActionType)Enum.Parse(typeof(ActionType), action, true);
            // Uses the current culture, so a saved value written with a comma decimal mark parses
            // only under a matching culture.
            Value = float.Parse(value);
        }
        public ProjectilesAmount GetProjectileAmount()
        {
            // Value 0.25 maps to 0, 0.5 to 1, 1 to 3; values below 0.25 give -1.
            return (ProjectilesAmount)(int)(Value * 4 - 1);
        }
        public override string ToStringPrint()
        {
            return "A:" + ((int)MyAction).ToString() + " - " + Value.ToString();
        }
        public override string ToStringSerialize()
        {
            // Saves the enum name while the printed form uses its number; the string constructor
            // reads the name back.
            return "A," + MyAction.ToString() + "," + Value.ToString();
        }
    }
}

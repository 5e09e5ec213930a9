/*
 * Builds random trees of Node. Decision nodes get a random type and a threshold from
 * MyMath.NextDouble, and Action leaves get a random type and a value that is a multiple of 0.25.
 */
using System;
using Utils;

namespace MainComponents.Bot
{
    public class NodeFactory
    {
        private static Node GetFunction()
        {
            var node = new Node(GetRandomDecision());

            return node;
        }

        private static Node GetTerminal()
        {
            var node = new Node(GetRandomAction());
            return node;
        }

        public static Decision GetRandomDecision()
        {
            return new Decision(GetRandomDecisionType(), GetRandomDecisionValue());
        }

        private static Action GetRandomAction()
        {
            return new Action(GetRandomActionType(), GetRandomActionValue());
        }

        public static DecisionType GetRandomDecisionType()
        {
            // The random index is cast straight to the enum, so this relies on the members being
            // numbered consecutively from zero.
            return (DecisionType) MyMath.NextInt(Enum.GetNames(typeof(DecisionType)).Length - 1);
        }

        public static ActionType GetRandomActionType()
        {
            return (ActionType) MyMath.NextInt(Enum.GetNames(typeof(ActionType)).Length - 1);
        }



        private static float GetRandomDecisionValue()
        {
            return (float)MyMath.NextDouble();
        }

        private static float GetRandomActionValue()
        {
            return MyMath.NextInt(1, 5) * 0.25f;
        }

        /// <summary>
        /// Produces a full tree: every level above the last holds Decisions with two children, and
        /// the leaves are Actions. For example, max_depth 3 gives 1+2 Decisions and 4 Actions,
        /// while 1 or less gives a single Action.
        /// </summary>
        public static Node GenerateFull(Node parent, int max_depth)
        {
            var node = max_depth > 1 ? GetFunction() : GetTerminal();

            node.Parent = parent;

            if (max_depth > 1)
            {
                node.Left = GenerateFull(node, max_depth - 1);
                node.Right = GenerateFull(node, max_depth - 1);
            }

            return node;
        }
    }
}

/*
 * A binary decision tree node: interior nodes hold a Decision that routes by comparing one input
 * value with a threshold, and leaves hold an Action. Each node keeps a Parent link, which
 * CloneTree uses to copy a tree without recursion. A node can also be built from a three-field
 * comma-separated string whose first field picks the kind.
 */
using System;
using Utils;

namespace MainComponents.Bot
{
    public class Node
    {
        public Node Parent;
        public Node Left;
        public Node Right;
        public Gene Data { get; protected set; }

        public Node(Gene data)
        {
            Parent = null;
            Left = null;
            Right = null;
            Data = data;
        }

        /// <summary>
        /// Expects exactly three fields: "D,x,y" makes a Decision and "A,x,y" an Action from the
        /// last two fields. Anything else throws. Children stay null and must be set by the caller.
        /// </summary>
        public Node(Node parent, string str)
        {
            var split = str.Split(',');
            if (split.Length != 3)
                throw new Exception("incorrect node string");

            if (split[0].Equals("A"))
                Data = new Action(split[1], split[2]);
            else if (split[0].Equals("D"))
                Data = new Decision(split[1], split[2]);
            else
                throw new Exception("incorrect node string");

            Parent = parent;
        }

        public void PrintPretty(string indent, bool last)
        {
            Console.Write(indent);
            if (last)
            {
                Console.Write("└╴");
                indent += "  ";
            }
            else
            {
                Console.Write("├╴");
                indent += "| ";
            }

            Console.WriteLine(Data.ToStringPrint());

            // Decision nodes are assumed to have both children set; a Decision with a null child
            // would throw here.
            if (!IsTerminal())
            {
                Left.PrintPretty(indent, false);
                Right.PrintPretty(indent, true);
            }
        }

        public bool IsLeft(float[] decision_data)
        {
            // The decision type, cast to int, indexes the input array. For example, with threshold
            // 0.5, an input of 0.3 goes left, while 0.5 or more goes right.
            if (decision_data[(int) (Data as Decision).MyDecision] < (Data as Decision).Value)
                return true;

            return false;
        }

        public string ToStringSerialize()
        {
            return Data.ToStringSerialize();
        }

        public void SetChildNode(Node node)
        {
        }

        public Node CloneWithoutChildren(Node parent)
        {
            return new Node(Data) {Parent = parent};
        }

        public static Node CloneTree(Node original)
        {
            if (original == null)
                return null;

            var orig = original;
            var end = original.Parent;
            var head = original.CloneWithoutChildren(null);
            var c = head;
            var gen_num = 0;

            // Walks the original depth-first while a copy cursor moves in step: descend left if
            // not yet copied, else right, else climb both. The walk ends on climbing above the
            // start node, so subtrees with a non-null Parent copy correctly too.
            while (orig != end)
            {
                if (orig.Left != null && c.Left == null)
                {
                    c.Left = orig.Left.CloneWithoutChildren(c);
                    orig = orig.Left;
                    c = c.Left;
                }
                else if (orig.Right != null && c.Right == null)
                {
                    c.Right = orig.Right.CloneWithoutChildren(c);
                    orig = orig.Right;
                    c = c.Right;
                }
                else
                {
                    orig = orig.Parent;
                    c = c.Parent;
                }

                gen_num++;
            }

            return head;
        }

        public bool IsTerminal()
        {
            if (Data is Decision)
                return false;

            return true;
        }
    }
}

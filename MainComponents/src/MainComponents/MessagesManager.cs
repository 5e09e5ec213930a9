/*
 * Queues messages and, on each Update, advances every queued message and hands the ones flagged
 * Execute to the World stored by SetManagres, then removes them from the queue. Messages not yet
 * flagged stay queued for later updates. SetManagres must run before any message executes, since
 * every dispatch goes through GameWorld.
 */
using System.Collections.Generic;

namespace MainComponents
{
    //<summary>
    /// Messages manager: sends and recives messages.
    /// </summary>
    public class MessagesManager
    {
        private World GameWorld;
        /// <summary>
        /// Newest messages sit at the end and are visited first by Update, which walks the list
        /// backwards.
        /// </summary>
        private readonly List<BaseMessage> Messages = new List<BaseMessage>();
        /// <summary>
        /// Set manages.
        /// </summary>
        public void SetManagres(World game_objects_manager)
        {
            GameWorld = game_objects_manager;
        }
        /// <summary>
        /// Add message: (for inner use only!)
        /// </summary>
        public void AddMessage(BaseMessage msg)
        {
            Messages.Add(msg);
        }
        /// <summary>
        /// Add messages: (for inner use only!)
        /// </summary>
        public void AddMessages(List<BaseMessage> msgs)
        {
            foreach (BaseMessage msg in msgs)
                AddMessage(msg);
        }
        /// <summary>
        /// Update. Send and receives messages
        /// </summary>
        public void Update(int world_elapsed_time)
        {
            // Walking backwards lets RemoveAt(i) run inside the loop: with three messages,
            // removing index 2 leaves indices 0 and 1 where the loop expects them.
            for (int i = Messages.Count - 1; i > -1; i--)
            {
                BaseMessage msg = Messages[i];
                // Update runs before Execute is read, so a message can become ready and be
                // dispatched in the same pass.
                msg.Update();
                if (msg.Execute)
                {
                    switch (msg.Type)
                    {
                        case MsgType.Character:
                            // Data[0] and Data[1] are the X and Y passed to Cell here and in every
                            // case that builds a Cell.
                            GameWorld.AddCharacter(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], msg.Data[3]);
                            break;
                        case MsgType.Move:
                            GameWorld.MoveCharacter(msg.Data[0], msg.Data[1], msg.Data[2]);
                            break;
                        case MsgType.Upgrade:
                            GameWorld.LevelUp(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2], msg.Data[4], world_elapsed_time);
                            break;
                        case MsgType.Select:
                            GameWorld.Sellect(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2]);
                            break;
                        case MsgType.Unselect:
                            GameWorld.UnSellect(new Cell(msg.Data[0], msg.Data[1]), msg.Data[2]);
                            break;
                        case MsgType.AsteroidFire:
                            GameWorld.AddAsteroidFire(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], world_elapsed_time);
                            break;
                        case MsgType.AsteroidIce:
                            GameWorld.AddAsteroidIce(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], world_elapsed_time);
                            break;
                        case MsgType.AsteroidToxic:
                            GameWorld.AddAsteroidToxic(new Cell(msg.Data[0], msg.Data[1]), msg.Data[3], world_elapsed_time);
                            break;
                        case MsgType.AttackBoss:
                            // AttackBoss reaches the World with no call, yet is still removed
                            // below.
                            break;
                    }
                    // Every executed message is removed, including a type that matches no case.
                    Messages.RemoveAt(i);
                }
            }
        }
    }
}

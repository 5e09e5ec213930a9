/*
 * Drives one team's character from an IndividualRndMove genome. Each Update asks the brain for its
 * next direction, scales it by Settings.CharacterSpeed and returns a single Move message for the
 * team. Once the brain returns null, Update returns an empty list. The world's
 * projectile-destruction event marks the brain dead when a free-moving projectile of the same team
 * is destroyed.
 */
using System.Collections.Generic;
using GameStateManagement;

namespace MainComponents.Bot
{
    internal class BotRndMove : HandleInput
    {
        World GameWorld;
        GameObjectsManager TowersManager;
        IndividualRndMove Brain;
        public int Team { get; protected set; }
        public bool IsDead { get { return Brain.IsDead; } }
        public int Steps { get { return Brain.Step; } }

        public BotRndMove(World game_world, int team)
        {
            SetWorld(game_world);
            Team = team;
            // A fresh genome of 1000 random directions; each direction is replayed for four
            // updates, so it lasts 4000 updates.
            Brain = new IndividualRndMove(1000);

            GameWorld.OnProjectileDestruction += OnProjectileDestruction;
        }

        public BotRndMove(World game_world, Individual indiv)
        {
            SetWorld(game_world);
            Brain = indiv as IndividualRndMove;
            // The team comes from the individual's ID, and projectile teams are compared against
            // that value.
            Team = Brain.ID;

            GameWorld.OnProjectileDestruction += OnProjectileDestruction;
        }

        private void OnProjectileDestruction(object sender, ProjectileManagerArgs event_args)
        {
            // Only projectiles whose Team equals this bot's Team count.
            if (event_args.Projectile is ProjectileFreeMove && (event_args.Projectile as ProjectileFreeMove).Team == Team)
            {
                Brain.IsDead = true;
            }
        }

        protected void SetWorld(World game_world)
        {
            GameWorld = game_world;
            TowersManager = game_world.ObjectsManager;
        }

        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            List<BaseMessage> resultMessages = new List<BaseMessage>(); //The list of messages that we will return

            // IndividualRndMove.Run ignores its inputs, hence null.
            float[] result = Brain.Run(null);
            if(result == null)
            {
                return resultMessages;
            }

            var direction = new Microsoft.Xna.Framework.Vector2(result[0], result[1]);
            var movement = (direction * Settings.CharacterSpeed);

            // The cast truncates toward zero: a diagonal (1,-1) at a speed of 2.5 becomes the cell
            // offset (2,-2).
            var movement_cell = new Cell((int)movement.X, (int)movement.Y);
            BaseMessage bm = new BaseMessage(MsgType.Move, movement_cell, Team, -1, -1, 0, 0);

            resultMessages.Add(bm);
            return resultMessages;
        }

        public float Fitness(List<Cell> checkpoints)
        {
            return 0;
        }
    }
}

using System;
using System.Collections.Generic;
using GameStateManagement;
using MainComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Screens;

namespace Input
{
    /// <summary>
    /// One game pad's controls for one team: the d-pad or the left stick moves the team's hero,
    /// Y restarts and, in debug mode, X ticks every checkpoint. Connecting the pad adds the team's
    /// hero to the game and disconnecting it removes the hero again.
    /// </summary>
    public class HandleGamePadInput : HandleInput
    {
        private int Team;
        private int PadIndex;
        private bool Joined;
        protected World GameWorld;
        private GameCampaignScreen GameScreen;

        public HandleGamePadInput(GameCampaignScreen game_screen, World game_world, Camera camera, int team, int pad_index)
        {
            GameScreen = game_screen;
            GameWorld = game_world;
            MyCamera = camera;
            Team = team;
            PadIndex = pad_index;
        }

        public override List<BaseMessage> Update(MyGameTime game_time, InputState input)
        {
            List<BaseMessage> msg_list = new List<BaseMessage>();
            if (IsActive == false) return msg_list;

            GamePadState pad = input.CurrentGamePadStates[PadIndex];
            GamePadState prev_pad = input.PreviousGamePadStates[PadIndex];

            // Drop-in co-op. The first team is also played by keyboard and touch, so its hero stays
            // when the pad goes; AddChacter ignores a team that is already playing.
            if (pad.IsConnected != Joined)
            {
                Joined = pad.IsConnected;
                if (Joined)
                    GameScreen.AddChacter(Team);
                else if (Team != GameScreen.Team[0])
                    GameScreen.RemoveChacter(Team);
            }
            if (!Joined) return msg_list;

            if (Settings.DebugModeIsOn && pad.IsButtonDown(Buttons.X) && prev_pad.IsButtonUp(Buttons.X))
                GameWorld.CheckAllCheckpoint(Team);
            if (pad.IsButtonDown(Buttons.Y) && prev_pad.IsButtonUp(Buttons.Y))
                GameScreen.Restart();

            // The d-pad works like the arrow keys (right wins over left, up over down); without it
            // the left stick gives the direction. The stick's Y axis points up, the grid's down.
            float dx = 0;
            float dy = 0;
            if (pad.DPad.Right == ButtonState.Pressed)
                dx = 1;
            else if (pad.DPad.Left == ButtonState.Pressed)
                dx = -1;
            if (pad.DPad.Up == ButtonState.Pressed)
                dy = -1;
            else if (pad.DPad.Down == ButtonState.Pressed)
                dy = 1;
            if (dx == 0 && dy == 0)
            {
                dx = pad.ThumbSticks.Left.X;
                dy = -pad.ThumbSticks.Left.Y;
            }

            if (dx != 0 || dy != 0)
            {
                float rotation = 0;
                if (Settings.UserSettings.GamepadRotated)
                    rotation = MathHelper.ToRadians(-45f);
                // As for the keyboard: only the direction counts, every move has CharacterSpeed.
                Vector2 direction = Vector2.Normalize(new Vector2((float)(dx * Math.Cos(rotation) - dy * Math.Sin(rotation)), (float)(dx * Math.Sin(rotation) + dy * Math.Cos(rotation)))) * (float)Settings.CharacterSpeed;
                msg_list.Add(new BaseMessage(MsgType.Move, new Cell((int)direction.X, (int)direction.Y), Team, -1, -1, 0, 0));
            }

            return msg_list;
        }
    }
}

/*
 * Base class for menu screens. Activate reads the viewport size and then calls CreateMenu, where a
 * subclass builds MainControls. This class then moves focus through those controls from touch
 * flicks, the gamepad and the keyboard, and draws the GUI and a title that fade and slide with the
 * screen transition. HandleInput runs the touch, gamepad and keyboard handlers in that order. Each
 * handler compares ActiveControlIndex before and after its work and calls ActiveIndexChanged if it
 * moved, so one frame can play the change sound more than once. The field bf is a shared
 * millisecond timer that throttles held gamepad and key steps.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
using GUI.Controls;

namespace Screens
{
    public class MenuScreen : GameScreen
	{
		protected string Title;
		
		protected Vector2 TitlePosition;
		protected Vector2 TitlePositionOrigin;
		
		protected Vector2 TitleOrigin;

		protected Color TitleColorInit = Color.White;
		protected Color TitleColor;

		protected float TitleScale = 1.25f;

		protected GUIControl Menu;
		
		protected Vector2 ScreenSize;
		
		protected Vector2 ButtonGap = new Vector2(10, 10);
		protected Vector2 ButtonSize = new Vector2(300,75);

		protected int ActiveControlIndex = 0;

		protected MyGUI.Form MainControls;

		protected Keys EnterKey;
		protected Keys ExitKey;
        protected Keys NextKey;
        protected Keys PrevKey;

        /// <summary>
        /// XNA builds a GamePadDPad from up, down, left and right, so DpadNext has only right
        /// pressed and DpadPrev only left. The match uses equality of all four states, so a
        /// diagonal press is not a step.
        /// </summary>
        protected GamePadDPad DpadReleased;
		protected GamePadDPad DpadNext;
		protected GamePadDPad DpadPrev;
		protected GamePadButtons DpadEnter;
		protected GamePadButtons DPadExit;
		/// <summary>
		/// A left-stick X at or beyond +0.5 or -0.5 counts as a step in that direction.
		/// </summary>
		protected Vector2 ThumbStickNext;
		protected Vector2 ThumbStickPrev;
		
		protected bool ExitButtonPressed = false;
		
		/// <summary>
		/// Minimum milliseconds between accepted gamepad or key steps. Each accepted step resets bf
		/// to 0, so holding Right steps about four times a second.
		/// </summary>
		protected double ButtonsPressElapsedTime = 250;
		protected double bf = 0;

		public MenuScreen(string title)
		{
			Title = title;

			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);

			EnterKey = Keys.Enter;
			ExitKey = Keys.Escape;

			NextKey = Keys.Right;
			PrevKey = Keys.Left;

			DpadReleased = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
			DpadNext = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
			DpadPrev = new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released);

			ThumbStickNext = new Vector2(0.5f, 0);
			ThumbStickPrev = new Vector2(-0.5f, 0);
		}

		public override void Activate(bool instancePreserved)
		{
			base.Activate(instancePreserved);
			
			ScreenSize = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
			
			CreateMenu();
		}
		
		protected virtual void CreateMenu()
		{}
		
		/// <summary>
		/// Hooked to a control's mouse-enter by subclasses. It clears focus and hover on every
		/// control, records the sender's position (0 if not found) and focuses it. It plays the
		/// change sound even when the index is unchanged.
		/// </summary>
		protected virtual void OnActivation(MyGUI.Control sender) 
		{ 
			ActiveControlIndex = 0;
			int i = 0;
			foreach(MyGUI.Control c in MainControls.Controls)
			{
				c.Focus = false;
				c.MouseOver = false;
				if(c == sender) ActiveControlIndex = i;
				i++;
			}	
			sender.Focus = true;

			ActiveIndexChanged();
		}

		protected virtual void OnDesActivation(MyGUI.Control sender) 
		{ 
			// With -1, a following next step gives (-1 + 1) % n = 0, the first control.
			ActiveControlIndex = -1;
			int i = 0;
			foreach(MyGUI.Control c in MainControls.Controls)
			{
				c.Focus = false;
				i++;
			}
		}

		public override void HandleInput(GameTime game_time, InputState input)
		{
			// Only the active screen counts time and reads input, so bf does not grow while a
			// popup covers this one.
			if(ScreenState != ScreenState.Active) return;

			bf += game_time.ElapsedGameTime.TotalMilliseconds;

			base.HandleInput(game_time, input);

			TouchHnadling(input);
			GamePadHadling(input);
			KeyboardHadling(input);
		}

		public virtual bool IsNextKeyWasPressed(InputState input)
		{
			// Reads the current key state, not a key-down edge: a held key repeats once bf passes
			// ButtonsPressElapsedTime. Keyboard and gamepad share bf, so a step from either one
			// delays the other.
			if(input.CurrentKeyboardStates.IsKeyDown(NextKey) && bf > ButtonsPressElapsedTime)
			{
				bf = 0;
				return true;
			}
			return false;
		}

		public virtual bool IsPrevKeyWasPressed(InputState input)
		{
			if(input.CurrentKeyboardStates.IsKeyDown(PrevKey) && bf > ButtonsPressElapsedTime)
			{
				bf = 0;
				return true;
			}
			return false;
		}

		public virtual bool IsDpadNext(InputState input)
		{
			// Needs ControllingPlayer to have a value, or the cast throws. GamePadHadling checks
			// this before it calls here.
			int index = (int)ControllingPlayer;

			if((input.CurrentGamePadStates[index].DPad == DpadNext) || (input.CurrentGamePadStates[index].ThumbSticks.Left.X >= ThumbStickNext.X))
			if(bf > ButtonsPressElapsedTime)
			{
				Console.WriteLine("next:" + input.CurrentGamePadStates[index].ThumbSticks.Left.ToString());
				bf = 0;
				return true;
			}
			return false;
		}

		public virtual bool IsDpadPrev(InputState input)
		{
			int index = (int)ControllingPlayer;
			
			if((input.CurrentGamePadStates[index].DPad == DpadPrev) || (input.CurrentGamePadStates[index].ThumbSticks.Left.X <= ThumbStickPrev.X))
			if(bf > ButtonsPressElapsedTime)
			{
				Console.WriteLine("prev:" + input.CurrentGamePadStates[index].ThumbSticks.Left.ToString());
				bf = 0;
				return true; 
			}
			return false;
		}
	
		public virtual void GamePadHadling(InputState input)
		{
			int old_index = ActiveControlIndex;

			if(!ControllingPlayer.HasValue) return;

			int index = (int)ControllingPlayer;
			
			// Cancel fires on release: B or Back was pressed last frame and is up now.
			if((input.CurrentGamePadStates[index].Buttons.B == ButtonState.Released && input.PreviousGamePadStates[index].Buttons.B == ButtonState.Pressed)
				||
				(input.CurrentGamePadStates[index].Buttons.Back == ButtonState.Released && input.PreviousGamePadStates[index].Buttons.Back == ButtonState.Pressed)
				)
			{
				ExitButtonPressed = true;
				SetMouseOff();
				OnCancel();
			}

			// This comes after the cancel check, so cancel still works on a screen with no
			// controls.
			if(MainControls == null || MainControls.Controls.Count == 0) return;

			if(IsDpadNext(input))
			{
				SetMouseOff();
				UpdateActiveIndex((ActiveControlIndex + 1) % MainControls.Controls.Count);
			}
			else
			if(IsDpadPrev(input))
			{
				SetMouseOff();
				// Adding Count keeps the value non-negative. With 3 controls and index 0: (0 - 1 +
				// 3) % 3 = 2, the last control.
				UpdateActiveIndex((ActiveControlIndex - 1 + MainControls.Controls.Count) % MainControls.Controls.Count);
			}
			if(old_index != ActiveControlIndex)
			{
				ActiveIndexChanged();
			}
		}

		public virtual void KeyboardHadling(InputState input)
		{
			int old_index = ActiveControlIndex;

			// Escape acts on release, in the same way as B or Back on the gamepad.
			if(input.CurrentKeyboardStates.IsKeyUp(ExitKey))
			{
				if (input.PreviousKeyboardStates.IsKeyDown(ExitKey))
				{
					ExitButtonPressed = true;
					SetMouseOff();
					OnCancel();
				}
			}

			if(MainControls == null || MainControls.Controls.Count == 0) return;
			
			if(IsNextKeyWasPressed(input))
			{
				SetMouseOff();
				UpdateActiveIndex((ActiveControlIndex + 1) % MainControls.Controls.Count);
			}
			else
			if(IsPrevKeyWasPressed(input))
			{
				SetMouseOff();
				UpdateActiveIndex((ActiveControlIndex - 1 + MainControls.Controls.Count) % MainControls.Controls.Count);
			}
			if(old_index != ActiveControlIndex)
			{
				ActiveIndexChanged();
			}
		}
		
		protected virtual void UpdateActiveIndex(int new_active_index)
		{
			ActiveControlIndex = new_active_index;
			foreach(MyGUI.Control c in MainControls.Controls) 
			{ 
				c.Focus = false;
				c.MouseOver = false;
			}	
			// Focus goes to exactly one control. The index must already be within 0 to Count - 1.
			MainControls.Controls[ActiveControlIndex].Focus = true;
		}

		protected virtual void ActiveIndexChanged()
		{
			// SoundOn is read on each change, so toggling it in the options takes effect at once.
			if(MainComponents.Settings.UserSettings.SoundOn)
			Managers.SoundManager.ButtonChangeSound.Play();
		}

		protected virtual void PlayMusic()
		{
			if(MainComponents.Settings.UserSettings.MusicOn)
			{
				Managers.SoundManager.PlayTrack("menu", true);
			}
			else
			{
				Managers.SoundManager.StopTrack();
			}
		}
					
		private void TouchHnadling(InputState input)
		{
			if(MainControls == null || MainControls.Controls.Count == 0) return;

			int old_index = ActiveControlIndex;

			foreach (GestureSample gesture in input.Gestures)
			{
				if(gesture.GestureType == GestureType.Flick)
				{
					Vector2 flick = Vector2.Normalize(gesture.Delta);
					// A flick counts only when its horizontal part is more than three times its
					// vertical part, about 18 degrees from horizontal. A right flick steps to the
					// next control. Each flick steps once and is not throttled by bf.
					if(flick.X > Math.Abs(flick.Y) * 3)
					{
						UpdateActiveIndex((ActiveControlIndex + 1) % MainControls.Controls.Count);
					}
					else
					if(-flick.X > Math.Abs(flick.Y) * 3)
					{
						UpdateActiveIndex((ActiveControlIndex - 1 + MainControls.Controls.Count) % MainControls.Controls.Count);
					}
				}
			}

			if(old_index != ActiveControlIndex)
			{
				ActiveIndexChanged();
			}
		}

		protected virtual void OnCancel()
		{ }

		protected virtual void UpdateTitle(SpriteFont font)
		{
			// TransitionPosition goes from 0 when fully on to 1 when off. At 0.5, t = 0.25 and the
			// title sits 25 pixels above TitlePositionOrigin; fully off, it sits 100 pixels above.
			float t = (float)Math.Pow(TransitionPosition, 2);
			TitleOrigin = font.MeasureString(Title) / 2;
			TitlePosition = TitlePositionOrigin;
			TitleColor = TitleColorInit * TransitionAlpha;
			TitlePosition.Y -= t * 100;
		}
		
		protected virtual void DrawGUI(SpriteBatch sprite_batch)
		{
			// At TransitionPosition 0.5 this gives (byte)127.5 = 127.
			GUIManager.Alpha = (byte)(255f * (1 - TransitionPosition));
			GUIManager.Draw(sprite_batch);
		}

		public override void Draw(GameTime gameTime)
		{
			// Nothing is drawn while DelayPostion is above zero.
			if(DelayPostion > 0) return;

			SpriteBatch sprite_batch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.FontMenu;

			sprite_batch.Begin();
	
			DrawGUI(sprite_batch);

			// Only an empty title is skipped; a title of a single space still goes through
			// UpdateTitle and DrawString.
			if(Title != "")
			{
				UpdateTitle(font);
				sprite_batch.DrawString(font, Title, TitlePosition, TitleColor, 0, TitleOrigin, TitleScale, SpriteEffects.None, 0);
			}
			
			sprite_batch.End();
			
			base.Draw(gameTime);
		}
	}
}

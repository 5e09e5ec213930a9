using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GUI.Controls;

namespace Screens
{
	/// <summary>
	/// A popup message box screen with an "ok" button.
	/// </summary>
	public class MessageBoxScreen : GameScreen
	{
		#region Fields

		Button BackButton;
		
		string message;
		InputAction menuSelect;
		InputAction menuCancel;
		bool selectDown;
		bool cancelDown;

		#endregion

		#region Events

		public event EventHandler<PlayerIndexEventArgs> Accepted;
		public event EventHandler<PlayerIndexEventArgs> Cancelled;

		#endregion

		#region Initialization


		/// <summary>
		/// Constructor automatically includes the standard "A=ok, B=cancel"
		/// usage text prompt.
		/// </summary>
		public MessageBoxScreen(string message)
			: this(message, true)
		{ }


		/// <summary>
		/// Constructor lets the caller specify whether to include the standard
		/// "A=ok, B=cancel" usage text prompt.
		/// </summary>
		public MessageBoxScreen(string message, bool includeUsageText)
		{
			// The usage text is appended to the message itself, so it is measured and centred
			// together with it.
			if (includeUsageText)
			{
				this.message = message + "\nA button, Space, Enter = ok" +
											"\nB button, Esc = cancel";
			}
			else
			{
				this.message = message;
			}
			// As a popup, the screen below stays visible, dimmed by the fade in Draw.
			IsPopup = true;

			TransitionOnTime = TimeSpan.FromSeconds(0.2);
			TransitionOffTime = TimeSpan.FromSeconds(0.2);

			// The final false argument makes these actions read a held key or button; HandleInput
			// acts when it comes up.
			menuSelect = new InputAction(
				new Buttons[] { Buttons.A, Buttons.Start },
				new Keys[] { Keys.Space, Keys.Enter }, false);

			menuCancel = new InputAction(
				new Buttons[] { Buttons.B, Buttons.Back },
				new Keys[] { Keys.Escape, Keys.Back }, false);


			BackButton = new Button("ok");
			// A tap on the ok button accepts, as the select keys do.
			BackButton.Tapped += new EventHandler<EventArgs>(BackButton_Tapped);
		}

		void BackButton_Tapped(object sender, EventArgs e)
		{
			Accepted?.Invoke(this, new PlayerIndexEventArgs(ControllingPlayer ?? PlayerIndex.One));
			ExitScreen();
		}

		public override void Activate(bool instancePreserved)
		{
			if (!instancePreserved)
			{
				ContentManager content = ScreenManager.Game.Content;
			}
		}

		#endregion

		#region Handle Input

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			PlayerIndex playerIndex;
			// The box acts when its key comes up, as the menus below act on a key's release: so
			// the whole key press is the box's, and its release does not reach them.
			bool select = menuSelect.Evaluate(input, ControllingPlayer, out playerIndex);
			bool cancel = menuCancel.Evaluate(input, ControllingPlayer, out playerIndex);
			if (selectDown && !select)
			{
				Accepted?.Invoke(this, new PlayerIndexEventArgs(ControllingPlayer ?? PlayerIndex.One));
				ExitScreen();
			}
			else if (cancelDown && !cancel)
			{
				Cancelled?.Invoke(this, new PlayerIndexEventArgs(ControllingPlayer ?? PlayerIndex.One));
				ExitScreen();
			}
			else
				BackButton.HandleInput(input);
			selectDown = select;
			cancelDown = cancel;
		}

		#endregion

		#region Draw

		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sprite_batch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.FontMenu;

			// Dims the screen underneath to at most two thirds black, scaled by this screen's
			// fade.
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
			Vector2 textSize = font.MeasureString(message);
			// Centres the message text in the viewport.
			Vector2 textPosition = (viewportSize - textSize) / 2;

			// Places the button centre one button-height below the text and subtracts half the
			// size so the button sits centred at that point.
			BackButton.Position = new Vector2(viewportSize.X / 2, textPosition.Y + textSize.Y + BackButton.Size.Y) - BackButton.Size / 2;

			Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
														(int)textPosition.Y - 16,
														(int)textSize.X + 64,
														(int)textSize.Y + 32);

			Color color = Color.White * TransitionAlpha;

			sprite_batch.Begin();

			sprite_batch.DrawString(font, message, textPosition, color);
			
			BackButton.Draw(this);
			
			sprite_batch.End();
		}


		#endregion
	}
}

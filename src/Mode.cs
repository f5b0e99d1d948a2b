/*
 * Abstract base for a game mode held by a Container: subclasses handle update, render and input,
 * and may override the transition flag, alpha, start and stop hooks, and how elapsed game time is
 * scaled.
 */
using System;
using Franca;
using Franca.Tweening;

namespace SuperBernieWorld {
	public abstract class Mode {
		public virtual bool DoTransition => true;
		public virtual double Alpha => 1;

		public Container Parent;

		public Mode(Container parent) {
			Parent = parent;
		}
		public abstract void Update();
		public abstract void Render(SpriteBatch batch);
		public abstract void Move(InputDirection dir);
		public abstract void MainButton(bool held);
		public abstract void AltButton(bool held);
		public abstract void Navigate(InputDirection dir);
		public abstract void Accept(bool primaryButton);
		public abstract void Cancel(bool primaryButton);
		public abstract void OpenUrl(InputDevice device);
		public virtual void Start() { }
		public virtual void Stop() { }
		/// <summary>
		/// The default passes elapsed time through unchanged.
		/// </summary>
		public virtual TimeSpan GetElapsedGameTime(TimeSpan elapsed) {
			return elapsed;
		}
	}
}

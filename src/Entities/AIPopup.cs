/*
 * Runs a repeating cycle: hidden at maxY (1.5 s), rising to minY (1 s), staying up (1.5 s),
 * lowering (1 s). It won't rise while a Bernie stands over it, and it turns to face Bernie before
 * each rise. lastPhaseTime marks each phase start, so a frame that overshoots a phase shortens the
 * next one.
 */
using System;
using System.Collections.Generic;
using Franca;
using Franca.Audio;

namespace SuperBernieWorld.Entities
{
	public class AIPopup : BaseAI
	{
		private TimeSpan lastPhaseTime;
		private double minY, maxY;
		private const double phaseLurkSeconds = 1.5;
		private const double phaseRiseSeconds = 1;
		private const double phaseThreatSeconds = 1.5;
		private const double phaseLowerSeconds = 1;

		/// <summary>
		/// Risen fraction times the sprite height in pixels; e.g. Y halfway between maxY and minY
		/// with SizeY 2 gives Floor(0.5×2×16) = 16.
		/// </summary>
		public int VisibleHeight { get { return Calc.Floor((1 - ((Parent.Y - minY) / (maxY - minY))) * Parent.Sprite.SizeY * 16d); } }

		public AIPopup(Entity parent) : base(parent)
		{
			Parent.ApplyPhysics = false;
			Parent.SpeedScalar = 0.5;
		}

		private bool Stuck()
		{
			foreach (var e in Parent.Map.Entities)
			{
				var b = e as Bernie;
				if (b == null) continue;
				b.GetCollisionInfo(out _, out var collisionH, out _);
				// Blocks rising when a Bernie's second collision rectangle is within 2 units of X
				// on either side and his Y is below maxY+3.
				if (collisionH.Right >= Parent.X - 2 && collisionH.Left <= Parent.X + 2 && b.Y < maxY + 3)
				{
					return true;
				}
			}
			return false;
		}

		protected override IEnumerable<int> Routine()
		{
			while (true)
			{
				var elapsed = Time.Game - lastPhaseTime;

				// Lurk
				while (elapsed < TimeSpan.FromSeconds(phaseLurkSeconds))
				{
					Parent.Y = maxY;
					yield return 1;
					// During this phase elapsed grows by frame time rather than being recomputed.
					elapsed += Time.GameElapsed;
				}

				// Wait until space free to rise
				while (Stuck())
					yield return 1;

				// Enter phase rising,
				// correct overtime
				var overTime = elapsed - TimeSpan.FromSeconds(phaseLurkSeconds);
				// Set after the stuck wait, so time spent blocked isn't counted toward the rise.
				lastPhaseTime = Time.Game - overTime;
				elapsed -= TimeSpan.FromSeconds(phaseLurkSeconds);

				// Turn around
				foreach (var e in Parent.Map.Entities)
				{
					var b = e as Bernie;
					if (b != null)
					{
						// Flips when the Bernie is on the side opposite the current facing.
						if (b.X > Parent.X && Parent.Mirror || b.X <= Parent.X && !Parent.Mirror)
						{
							Parent.Flip();
						}
					}
				}

				// Rise
				while (elapsed < TimeSpan.FromSeconds(phaseRiseSeconds))
				{
					Parent.Y = Calc.Lerp(maxY, minY, Calc.Clamp(elapsed.TotalSeconds / phaseRiseSeconds, 0, 1));
					yield return 1;
					elapsed = Time.Game - lastPhaseTime;
				}

				// Enter phase threat,
				// correct overtime
				lastPhaseTime += TimeSpan.FromSeconds(phaseRiseSeconds);
				elapsed -= TimeSpan.FromSeconds(phaseRiseSeconds);

				// Threat
				while (elapsed < TimeSpan.FromSeconds(phaseThreatSeconds))
				{
					Parent.Y = minY;
					yield return 1;
					elapsed = Time.Game - lastPhaseTime;
				}

				// Enter phase lowering,
				// correct overtime
				lastPhaseTime += TimeSpan.FromSeconds(phaseThreatSeconds);
				elapsed -= TimeSpan.FromSeconds(phaseThreatSeconds);

				// Lower
				while (elapsed < TimeSpan.FromSeconds(phaseLowerSeconds))
				{
					Parent.Y = Calc.Lerp(minY, maxY, Calc.Clamp(elapsed.TotalSeconds / phaseLowerSeconds, 0, 1));
					yield return 1;
					elapsed = Time.Game - lastPhaseTime;
				}

				// Enter phase lurking,
				// correct overtime
				lastPhaseTime += TimeSpan.FromSeconds(phaseLowerSeconds);

				continue;
			}
		}

		public override void OnActivate()
		{
			// Backdating by phaseLowerSeconds cuts the first lurk, e.g. to 0.5 s if the routine
			// starts at activation.
			lastPhaseTime = Time.Game - TimeSpan.FromSeconds(phaseLowerSeconds);
			minY = Parent.Y;
			// minY is the fully raised Y; maxY lies one sprite height lower, hidden.
			maxY = minY + Parent.Sprite.SizeY;
		}
	}
}

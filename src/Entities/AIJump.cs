/*
 * Moves the parent, with physics off, on a timed arc above its activation Y, flips it while it
 * falls, and spawns one lava-splash particle each time it crosses Y 13 in either direction.
 */
using System;
using System.Collections.Generic;
using Franca;
using Franca.Audio;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
	public class AIJump : BaseAI
	{
		private TimeSpan initialTime;
		private double initialY;

		public double JumpSpeedScalar { get; set; }

		public AIJump(Entity parent) : base(parent)
		{
			JumpSpeedScalar = 1.67;
			Parent.ApplyPhysics = false;
		}

		protected override IEnumerable<int> Routine()
		{
			var lastY = Parent.Y;
			var spawnedParticle = false;
			while (true)
			{
				// 1-t equals the clamped cosine, so Y starts 11 above initialY, falls to initialY,
				// rests there while cosine is negative, then rises; one cycle lasts 2π/(1.5×1.67)
				// ≈ 2.5 s.
				var t = 1d - Calc.Clamp(Math.Cos(((Time.Game - initialTime).TotalSeconds * 1.5) * JumpSpeedScalar), 0, 1);
				Parent.Y = initialY - (1 - t) * 11;

				// Y grows downward, so this is the falling case; a frame without change counts as
				// rising.
				if (lastY < Parent.Y)
				{
					if (!Parent.Flipped)
					{
						Parent.Flipped = true;
						// Resetting on each direction change allows one splash per crossing.
						spawnedParticle = false;
					}
					if (Parent.Y >= 13 && !spawnedParticle)
					{
						Core.SpawnParticle(new Particle(Assets.Get<Sprite>(AssetType.LavaSplashSprite), new Vector2(Parent.X, 13.25)));
						spawnedParticle = true;
					}
				}
				else
				{
					if (Parent.Flipped)
					{
						Parent.Flipped = false;
						spawnedParticle = false;
					}
					if (Parent.Y <= 13 && !spawnedParticle)
					{
						Core.SpawnParticle(new Particle(Assets.Get<Sprite>(AssetType.LavaSplashSprite), new Vector2(Parent.X, 13.375)));
						spawnedParticle = true;
					}
				}

				lastY = Parent.Y;
				yield return 1;
			}
		}

		public override void OnActivate()
		{
			initialTime = Time.Game;
			initialY = Parent.Y;
		}
	}
}

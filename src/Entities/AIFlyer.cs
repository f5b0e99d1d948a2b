/*
 * Makes the parent bob up and down on a cosine wave below and above its activation height, with
 * physics turned off.
 */
using System;
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld.Entities
{
	public class AIFlyer : BaseAI
	{
		private TimeSpan initialTime;
		private double initialY;

		public double FlightSpeedScalar { get; set; }

		public AIFlyer(Entity parent) : base(parent)
		{
			FlightSpeedScalar = 1;
			Parent.ApplyPhysics = false;
		}

		protected override IEnumerable<int> Routine()
		{
			while (true)
			{
				// cos/2+0.5 lies in 0..1, so Y swings between initialY and initialY-5, starting at
				// initialY when OnActivate ran.
				Parent.Y = initialY - (1d - (Math.Cos(((Time.Game - initialTime).TotalSeconds * 1.5) * FlightSpeedScalar) / 2 + 0.5)) * 5;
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

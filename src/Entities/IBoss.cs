/*
 * Contract for bosses: a replaceable texture supplier, a read-only flag and a difficulty setter.
 */
using System;

using Franca;

namespace SuperBernieWorld.Entities
{
	public interface IBoss
	{
		Func<SubTexture> TextureOverride { get; set; }
		bool IsFlamingHotCheeto { get; }
		void SetDifficulty(int n);
	}
}

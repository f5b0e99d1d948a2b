/*
 * One tileset tile whose source rectangle stays fixed or, with several rectangles, cycles through
 * them.
 */
using Franca;

namespace SuperBernieWorld.Maps {
	public class Tile {
		public readonly int ID;
		public readonly Tileset Tileset;

		private readonly Rectangle[] source;

		public Rectangle Source {
			get {
				if (source.Length == 1) {
					return source[0];
				}
				else {
					// Six frames per second of game time: with three rectangles at 2.5 s,
					// floor(15) mod 3 gives index 0.
					return source[Calc.Mod((int)((Time.Game.TotalSeconds * 6)), source.Length)];
				}
			}
		}

		public Tile(int id, Tileset ts, params Rectangle[] source) {
			ID = id;
			Tileset = ts;
			this.source = source;
		}
	}
}

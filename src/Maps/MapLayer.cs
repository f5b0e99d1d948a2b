/*
 * One rectangular tile layer, placed at Area within the map, with flags for blocking, foreground
 * and coin use, plus a scroll speed.
 */
using System;
using Franca;

namespace SuperBernieWorld.Maps {
	public class MapLayer: ICloneable {
		public bool Blocks;
		public double ScrollSpeed;
		public bool Foreground;
		public bool IsCoinLayer;
		public Rectangle Area;
		public TileID[,] Tiles;
		public string Name;

		public MapLayer Clone() {

			var ml = new MapLayer { Blocks = Blocks, ScrollSpeed = ScrollSpeed, Foreground = Foreground, IsCoinLayer=IsCoinLayer, Area = Area, Name = Name };
			// A fresh grid copied cell by cell, so MapInstance can rewrite tiles without changing
			// the source Map's layers.
			ml.Tiles = new TileID[Tiles.GetLength(0), Tiles.GetLength(1)];
			for (int i = 0; i < Tiles.GetLength(1); i++) {
				for (int j = 0; j < Tiles.GetLength(0); j++) {
					ml.Tiles[j, i] = Tiles[j, i];
				}
			}
			return ml;
		}

		object ICloneable.Clone() {
			return Clone();
		}
	}
}

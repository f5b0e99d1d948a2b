/*
 * Builds the playable form of a map. Init runs once from Map.MakeInstance after layers and
 * entities are cloned, and it rewrites their tile grids in place. Star-block tiles become
 * TileEntity objects, flag tiles are replaced by a generated pole layer and sprite, and tiles with
 * ID 38 move to a separate coin layer. After that it records the first Lever and points every
 * entity back at this instance.
 */
using SuperBernieWorld.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using SuperBernieWorld.Sprites;
using Franca;

namespace SuperBernieWorld.Maps {
	public class MapInstance {
		/// <summary>
		/// Tiles erased when the flag is rebuilt; flagBase is not in the list, so that tile stays
		/// in its layer.
		/// </summary>
		public static readonly List<int> flagTiles = new List<int> { flagPole, flagLeft, flagRight, flagTop };

		public int Width;
		public int Height;
		public List<TilesetInfo> Tilesets;
		public List<MapLayer> Layers;
		public List<Entity> Entities;

		public double FlagX;
		public double FlagY;
		public int FlagPoleBaseY;

		public Lever Lever;

		const int flagBase = 137;
		const int flagPole = 105;
		const int flagLeft = 72;
		const int flagRight = 73;
		const int flagTop = 41;
		public Sprite FlagSprite;

		public void Init() {
			FlagX =Width- 0.5;
			// Order matters: star blocks run first so their new TileEntity objects get Map set
			// below, and coins run last so they also scan the layer ConvertFlag adds.
			ConvertStarBlocks();
			ConvertFlag();
			ConvertCoins();
			Lever = Entities.Where(e => e is Lever).FirstOrDefault() as Lever;
			foreach (var e in Entities) {
				e.Map = this;
			}
		}

		private void ConvertCoins() {
			var cl = new MapLayer {
				Area = new Rectangle(0, 0, Width, Height),
				Blocks = false,
				Foreground = false,
				Tiles = new TileID[Width, Height],
				IsCoinLayer = true
			};
			// The coin layer covers the whole map and is added before the scan begins, because
			// adding to Layers inside the foreach would throw.
			Layers.Add(cl);

			foreach (var l in Layers) {
				for (int y = 0; y < Height; y++) {
					for (int x = 0; x < Width; x++) {
						// A layer may cover only part of the map, so map coordinates are shifted
						// by the Area corner into the layer's own grid.
						if (l.Area.Contains(x, y)) {
							var t = l.Tiles[x - l.Area.Left, y - l.Area.Top];
							if (t.Tile == 38) {
								l.Tiles[x - l.Area.Left, y - l.Area.Top] = new TileID();
								cl.Tiles[x, y] = Core.CoinTile;
							}
						}
					}
				}
			}
		}

		private void ConvertFlag() {
			var flagBaseRow = -1;
			// Takes the first tileset whose file name contains "outdoor", or else index 0, so
			// Tilesets must not be empty.
			var outdoor = Tilesets[0];
			var outdoorIndex = 0;
			for (int i = 0; i < Tilesets.Count; i++) {
				if (Tilesets[i].Tileset != null && Tilesets[i].Tileset.Filename != null && Tilesets[i].Tileset.Filename.Contains("outdoor")) {
					outdoor = Tilesets[i];
					outdoorIndex = i;
					break;
				}
			}
			if (outdoor.Tileset == null) {
				return;
			}
			foreach (var l in Layers) {
				for (int y = 0; y < Height; y++) {
					for (int x = 0; x < Width; x++) {
						if (l.Area.Contains(x, y)) {
							var t = l.Tiles[x - l.Area.Left, y - l.Area.Top];
							if (t.Tileset == outdoorIndex) {
								// If there are several flagBase tiles, the last one in scan order
								// sets the position.
								if (t.Tile == flagBase) {
									FlagX = x + 0.5;
									flagBaseRow = FlagPoleBaseY = y;
								}
								else if (flagTiles.Contains(t.Tile)) {
									l.Tiles[x - l.Area.Left, y - l.Area.Top] = new TileID();
								}
							}
						}
					}
				}
			}

			if (flagBaseRow > -1) {
				// Two columns ending at the flag column: a flagBase at (50, 12) gives FlagX 50.5
				// and an Area starting at x 49, so column 1 is x 50, where the pole fills rows 4
				// to 11 below the top at row 3.
				var flagArea = new Rectangle(Calc.Floor(FlagX) - 1, 0, 2, Height);

				var flagLayer = new MapLayer {
					Area = flagArea,
					Blocks = false,
					Tiles = new TileID[flagArea.Width, flagArea.Height]
				};
				for (int y = 4; y < flagBaseRow; y++) {
					flagLayer.Tiles[1, y] = new TileID(Tilesets.IndexOf(outdoor), flagPole);
				}
				flagLayer.Tiles[1, 3] = new TileID(Tilesets.IndexOf(outdoor), flagTop);

				Layers.Add(flagLayer);

				var outdoorSrcRect = outdoor.Tileset.Texture.Source;
				// A 2x1-tile frame taken 8 tiles right and 2 tiles down from the outdoor tileset's
				// source area.
				FlagSprite = new Sprite(2, 1, new List<SubTexture> { Sprite.MakeFrame(outdoor.Tileset.Texture.BaseTexture, outdoorSrcRect.Left, outdoorSrcRect.Top, 8, 2, 2, 1) });

				FlagY = 5;
			}
		}

		private void ConvertStarBlocks() {
			foreach (var starLayer in Layers) {
				if (!starLayer.Blocks) {
					continue;
				}
				// The first non-empty tile of each blocking layer chooses the tileset; Cast walks
				// the [x, y] array with y changing fastest.
				var starID = starLayer.Tiles.Cast<TileID>().Where(t => t != new TileID()).FirstOrDefault();
				SubTexture st = null;
				TilesetInfo ti =new TilesetInfo();
				foreach (var ts in Tilesets) {
					if (ts.Tileset == null) {
						continue;
					}
					foreach (var t in ts.Tileset) {
						if (t != null && t.ID == starID.Tile && Tilesets.IndexOf(ts) == starID.Tileset) {
							st = ts.Tileset.Texture;
							ti = ts;
							break;
						}
					}
					if (st != null) {
						break;
					}
				}
				if (st != null) {
					var tex = st.BaseTexture;
					var rect = st.Source;

					const int width = 1;
					const int height = 1;

					// Six copies of column 0 hold the sprite still before columns 1 to 3 of the
					// second tile row play.
					var framesIdle = new List<SubTexture>();
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 0, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 1, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 2, 1, width, height));
					framesIdle.Add(Sprite.MakeFrame(tex, rect.Left, rect.Top, 3, 1, width, height));

					
					// Arguments are passed by position: framesIdle as standing, column 5 as moving
					// and column 4 as jumping; every star-block entity shares this one sprite.
					var bs = new Sprite(width, height, framesIdle, new List<SubTexture> { Sprite.MakeFrame(tex, rect.Left, rect.Top, 5, 1, width, height) },null,new List<SubTexture> { Sprite.MakeFrame(tex, rect.Left, rect.Top, 4, 1, width, height) });

					for (int y = 0; y < Height; y++) {
						for (int x = 0; x < Width; x++) {
							if (starLayer.Area.Contains(x, y)) {
								var lx = x - starLayer.Area.Left;
								var ly = y - starLayer.Area.Top;
								if (starLayer.Tiles[lx, ly].Tile >= Core.StarBlockMinID && starLayer.Tiles[lx, ly].Tile <= Core.StarBlockMaxID) {
									Entities.Add(new TileEntity(this, x, y, bs));
									// The tile keeps its tileset index but takes the ID of the
									// last tile in the matched tileset.
									starLayer.Tiles[lx, ly] = new TileID(starLayer.Tiles[lx, ly].Tileset,ti.Tileset.Last().ID);
								}
							}
						}
					}
				}
			}
		}
	}
}

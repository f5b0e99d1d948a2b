/*
 * Draws one frame of a side-scrolling tile map: parallax background layers, map layers split by
 * their Blocks and Foreground flags, entities, the flag, the player and particles, all shifted by
 * a horizontal pixel scroll. Scroll is kept unclamped and clamped at each use, against a width
 * that stops at an unactivated lever. Render runs CalcScroll first unless title mode or
 * ScrollOverride is set, then derives the visible column range once and passes it to every draw.
 * Each DrawLayers call opens and closes its own batch, so it must not run inside another
 * Begin/End.
 */
using System.Collections.Generic;
using static Franca.Calc;
using static SuperBernieWorld.Core;
using System;
using System.Linq;
using SuperBernieWorld.Sprites;
using SuperBernieWorld.Maps;
using Franca;
using SuperBernieWorld.Entities;

namespace SuperBernieWorld {
	public class GameRenderer {
		MapInstance map;
		public MapInstance Map {
			get { return map; }
			set { map = value; }
		}
		Map background;
		public Map Background {
			get { return background; }
			set { background = value; }
		}
		public int Scroll { get; set; }
		public bool ScrollOverride { get; set; }

		/// <summary>
		/// Limits scroll to the range 0 up to (mapWidth - DrawTilesX + 2) * TileSize pixels.
		/// </summary>
		public int ClampScroll(int scroll, int mapWidth) {
			return Clamp(scroll, 0, (mapWidth - DrawTilesX + 2) * TileSize);
		}
		/// <summary>
		/// While a lever exists and is not activated, the usable width ends one column past the
		/// lever sprite's right half: lever X 50 with SizeX 3 gives Ceiling(51.5) + 1 = 53.
		/// Otherwise the full map width is used.
		/// </summary>
		public int GetClampWidth(MapInstance map) {
			int mapWidth = map.Width;
			if (map.Lever != null && !map.Lever.Activated) {
				mapWidth = Ceiling((map.Lever.X + map.Lever.Sprite.SizeX / 2.0)) + 1;
			}
			return mapWidth;
		}
		/// <summary>
		/// Computes the player-following scroll against the full map width, ignoring the lever
		/// limit, and returns it without storing it; the end scene tweens toward this value.
		/// </summary>
		public int GetUnclampedScroll(Entity player) {
			int clampScroll = ClampScroll(Scroll, map.Width);
			double clampedPlayerX = player.X - (clampScroll / 16.0);
			return Floor((player.X - Clamp(clampedPlayerX, 6.0, 8)) * TileSize); // scroll so the player is as close to the middle of the screen as possible
		}
		/// <summary>
		/// The player's screen column (position minus clamped scroll / 16) is held between 6 and 8,
		/// and Scroll is set so that holds, giving a band where the camera stays still. Player X 20
		/// with clamped scroll 160 gives screen column 10, clamped to 8, so Scroll becomes Floor(12
		/// * TileSize). The result is stored unclamped.
		/// </summary>
		void CalcScroll(Entity player) {
			int clampScroll = ClampScroll(Scroll, GetClampWidth(map));
			double clampedPlayerX = player.X - (clampScroll / 16.0);
			Scroll = Floor((player.X - Clamp(clampedPlayerX, 6.0, 8)) * TileSize); // scroll so the player is as close to the middle of the screen as possible
		}

		/// <summary>
		/// Visible columns for the current Scroll, clamped against the lever-limited width.
		/// </summary>
		public void GetScreenTiles(out int startX, out int endX, int padding = 0) {
			GetScreenTiles(Scroll, true, GetClampWidth(map), out startX, out endX, padding);
		}
		/// <summary>
		/// startX sits one column (plus padding) left of the first scrolled column, and endX is
		/// exclusive. For scroll 40 and padding 0, startX = Floor(2.5) - 1 = 1 and endX = 1 +
		/// DrawTilesX + 2.
		/// </summary>
		public void GetScreenTiles(int scroll, bool clamp, int mapWidth, out int startX, out int endX, int padding = 0) {
			if (clamp) {
				scroll = ClampScroll(scroll, mapWidth);
			}
			startX = Floor((scroll / 16.0)) - 1 - padding;
			endX = startX + DrawTilesX + 2 + padding;
		}
		/// <summary>
		/// Each background layer gets its own scroll: ScrollSpeed -1 pins it at 0, other values at
		/// or below 0 count as 1, and larger values divide the scroll, so speed 2 moves half as
		/// fast as the map. Title mode divides the raw Scroll, otherwise the clamped one.
		/// </summary>
		void RenderBg(SpriteBatch batch, bool titleMode = false) {
			foreach (var layer in background.Layers) {
				double scrollSpeed = layer.ScrollSpeed;
				int scroll;
				if (scrollSpeed == -1) { // sky background; don't scroll this further at all after the initial oversroll
					scroll = 0;
				} else {
					if (scrollSpeed <= 0) {
						scrollSpeed = 1.0;
					}
					scroll = titleMode ? Floor(Scroll / scrollSpeed) : Floor((ClampScroll(Scroll, GetClampWidth(map)) / scrollSpeed));
				}
				// Background columns are taken unclamped and drawn with wrap on, so the layer
				// repeats across background.Width.
				GetScreenTiles(scroll, false, background.Width, out int startX, out int endX, 0);
				// For non-negative scroll the low four bits are the pixel offset within a 16-pixel
				// column, subtracted from every draw position.
				int tileScroll = scroll & 15;
				DrawLayers(background.Tilesets, batch, Enumerable.Repeat(layer, 1), startX, endX, background.Width, background.Height, tileScroll, true);
			}
		}
		/// <summary>
		/// Shorthand that draws against the current map's width and height.
		/// </summary>
		void DrawLayers(List<TilesetInfo> tilesets, SpriteBatch batch, IEnumerable<MapLayer> layers, int startX, int endX, int tileScroll, bool wrap = false) {
			DrawLayers(tilesets, batch, layers, startX, endX, map.Width, map.Height, tileScroll, wrap);
		}
		/// <summary>
		/// Draws every row and the columns startX to endX - 1 of each layer. Column x lands at
		/// screen column x - startX - 1, so startX is drawn one column left of the screen edge;
		/// with scroll 40, tileScroll 8 puts column 2 at pixel -8.
		/// </summary>
		void DrawLayers(List<TilesetInfo> tilesets, SpriteBatch batch, IEnumerable<MapLayer> layers, int startX, int endX, int mapWidth, int mapHeight, int tileScroll, bool wrap = false) {
			Sprites.Sprite coinSprite = Assets.Get<Sprites.Sprite>(AssetType.CoinSprite);
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.ClampToEdge, null);
			foreach (var layer in layers) {
				for (int y = 0; y < mapHeight; y++) {
					for (int x = startX; x < endX; x++) {
						int px;
						// Wrap folds x by mapWidth so columns outside the map repeat; unwrapped
						// columns outside the layer's Area are skipped.
						if (wrap) {
							px = Wrap(x, mapWidth) - layer.Area.Left;
						} else {
							if (x < layer.Area.Left || x >= layer.Area.Right) {
								continue;
							}
							px = x - layer.Area.Left;
						}
						if (px >= 0 && px < layer.Area.Width) {
							TileID tileID = layer.Tiles[px, y];
							// A default TileID marks an empty cell.
							if (tileID == new TileID()) {
								continue;
							}
							int xx = x - startX - 1;
							// Coin tiles draw the animated coin sprite, passing game seconds times
							// 8 to GetStanding, instead of a tileset tile.
							if (tileID == Core.CoinTile) {
								batch.Draw(coinSprite.GetStanding(Time.Game.TotalSeconds * 8), new Vector2((xx * TileSize) - tileScroll, y * TileSize).Floor(), Color.White, SpriteEffects.None, 0);
							} else {
								TilesetInfo tileset = tilesets[tileID.Tileset];
								Tileset ts = tileset.Tileset;
								Tile tile = ts[tileID.Tile];
								// Tile ids with no tile in their tileset are skipped.
								if (tile != null) {
									batch.DrawSrc(ts.Texture,
										tile.Source,
										new Vector2((xx * TileSize) - tileScroll, y * TileSize).Floor(),
										Color.White, SpriteEffects.None, 0
									);
								}
							}
						}
					}
				}
			}
			batch.End();
		}
		/// <summary>
		/// Draw order sets the layering: black clear, background, non-blocking layers, then
		/// (outside title mode) top panel, UI callback and DrawUnder entities, then blocking
		/// layers, other entities and the flag, the player, particles, and foreground layers on
		/// top. Nothing is drawn when no map is set.
		/// </summary>
		public void Render(SpriteBatch batch, Entity player, List<Particle> particles, bool titleMode = false, Action<SpriteBatch> renderUi = null, bool hidePlayer = false) {
			if (map == null) {
				return;
			}
			if (!titleMode && !ScrollOverride) {
				CalcScroll(player);
			}
			batch.GraphicsDevice.Clear(Color.Black);
			RenderBg(batch, titleMode);
			// Title mode and ScrollOverride use Scroll as is, so scripted scrolls can pass the
			// lever limit; otherwise the clamped value is used.
			int actualScroll = titleMode || ScrollOverride ? Scroll : ClampScroll(Scroll, GetClampWidth(map));
			int startX, endX;
			if (titleMode || ScrollOverride) {
				GetScreenTiles(actualScroll, false, map.Width, out startX, out endX, 0);
			} else {
				GetScreenTiles(out startX, out endX, 0);
			}
			int tileScroll = actualScroll & 15;
			var bgLayers = map.Layers.Where(l => !l.Blocks);
			var tileLayers = map.Layers.Where(l => l.Blocks);
			var overLayers = map.Layers.Where(l => l.Foreground);
			// In title mode wrap is on, so map layers repeat while the title scrolls.
			DrawLayers(map.Tilesets, batch, bgLayers, startX, endX, tileScroll, titleMode);
			if (!titleMode) {
				batch.Begin();
				batch.Draw(Assets.Get<Franca.Texture>(AssetType.TopPanel), Vector2.Zero, Color.White, SpriteEffects.None, 0);
				batch.End();
				renderUi?.Invoke(batch);
				batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.ClampToEdge, null);
				foreach (var ent in map.Entities) {
					if (ent.DrawUnder) {
						double ex = ent.X - startX - 1;
						ent.Render(batch, new Vector2((ex * TileSize) - tileScroll, ent.Y * TileSize).Floor());
					}
				}
				batch.End();
			}
			DrawLayers(map.Tilesets, batch, tileLayers, startX, endX, tileScroll, titleMode);
			if (!titleMode) {
				batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.ClampToEdge, null);
				foreach (var ent in map.Entities) {
					// The player is skipped here and drawn last through the palette effect.
					if (ent != player && !ent.DrawUnder) {
						double ex = ent.X - startX - 1;
						ent.Render(batch, new Vector2((ex * TileSize) - tileScroll, ent.Y * TileSize).Floor());
					}
				}
				if (map.FlagSprite != null) {
					// The flag is centred horizontally on its column, with its bottom edge at
					// FlagY.
					int flagX = Floor(map.FlagX) - startX - 1;
					Franca.SubTexture tex = map.FlagSprite.GetStanding(0);
					batch.Draw(tex, new Vector2((flagX * TileSize) - tileScroll - (tex.Width / 2.0), map.FlagY * TileSize - tex.Height).Floor(), Color.White, SpriteEffects.None, 0);
				}
				batch.End();
				// render player
				if (!hidePlayer) {
					Franca.Effect paletteEffect = Assets.Get<Franca.Effect>(AssetType.FxPalette);
					Franca.Texture palTex = Assets.Get<Franca.Texture>(AssetType.TexPalette);
					// The player is drawn through the palette shader: colCount is the palette
					// texture's width, palCount its height, and the palette is bound to sampler
					// slot 1.
					batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.ClampToEdge, paletteEffect);
					batch.CurrentProgram = "default";
					paletteEffect["colCount"].SetValue((float)palTex.Width);
					paletteEffect["palCount"].SetValue(new Vector2(1, palTex.Height));
					paletteEffect.SetSampler(1, palTex, "palSampler", TextureWrap.Repeat, TextureFilter.Nearest);
					double pxx = player.X - startX - 1;
					player.Render(batch, new Vector2((pxx * TileSize) - tileScroll, player.Y * TileSize).Floor());
					batch.End();
				}
			}
			if (particles != null) {
				batch.Begin();
				// Walks backwards so RemoveAt on a dead particle does not shift the ones not yet
				// visited; a particle dead this frame is still rendered once.
				for (int i = particles.Count - 1; i >= 0; i--) {
					var particle = particles[i];
					particle.Render(batch, new Vector2(((particle.Position.X - startX - 1) * TileSize - tileScroll), particle.Position.Y * TileSize));
					if (particle.Dead) {
						particles.RemoveAt(i);
					}
				}
				batch.End();
			}
			DrawLayers(map.Tilesets, batch, overLayers, startX, endX, tileScroll, titleMode);
		}
		/// <summary>
		/// Encodes a palette index as red and green coordinates in a palettesX by palettesY grid:
		/// index 5 with a 4 by 3 grid gives x = 1/3 and y = 1/2. Rows wrap by palettesY.
		/// </summary>
		public static Color GetPaletteColor(int index, int palettesX, int palettesY, double alpha) {
			double x = ((index % palettesX) / (double)(palettesX - 1));
			double y = (((index / palettesX) % palettesY) / (double)(palettesY - 1));
			return new Color(x, y, 0, alpha);
		}
	}
}

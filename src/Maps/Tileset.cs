/*
 * Loads a Tiled tileset from JSON in one of two forms. An image tileset cuts its texture into tile
 * rectangles and drops fully transparent ones; a tileset without an image is an object tileset,
 * whose tiles carry their own image, type, alignment and default data. Load reads the file
 * asynchronously and, for image tilesets, waits for the texture before InitFrom runs.
 * FinalizeContent then marks the tileset loaded and raises OnLoad once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Franca;
using Franca.Serialization;
using Franca.Text;

namespace SuperBernieWorld.Maps
{
	public class Tileset : IAsset, IEnumerable<Tile>
	{
		private bool initialized;
		private SubTexture texture;
		private Tile[] tiles;
		private int objectTileCount;
		public bool IsObjectTileset;
		public Dictionary<int, ObjectTile> ObjectTiles;

		public string Filename { get; protected set; }
		public string Name { get; set; }
		private bool loaded;
		public bool Loaded { get { return this.loaded; } }
		public event AssetLoadedHandler OnLoad;
		public bool Ready { get { return Loaded; } }
		public int Count
		{
			get
			{
				// An object tileset counts up to its highest key plus one, gaps included.
				if (!IsObjectTileset) return tiles.Length;
				return objectTileCount;
			}
		}
		/// <summary>
		/// Indexes image tiles only; object tiles live in ObjectTiles.
		/// </summary>
		public Tile this[int index] { get { return tiles[index]; } set { tiles[index] = value; } }
		public SubTexture Texture { get { return texture; } }

		public Tileset() { }

		public Tileset(string json, SubTexture texture)
		{
			this.Init(json, texture);
		}

		private void Init(string json, SubTexture texture)
		{
			this.InitFrom(Json.Parse(json), texture);
		}

		private void InitFrom(JsonValue data, SubTexture texture)
		{
			this.texture = texture;

			if (this.texture != null) this.tiles = new Tile[(int)data["tilecount"]];
			var width = (int)data["tilewidth"];
			var height = (int)data["tileheight"];
			var columns = (int)data["columns"];
			var margin = (int)data["margin"];
			var spacing = (int)data["spacing"];

			// tileproperties may be absent; props.IsNull is checked before use.
			var props = data.Get("tileproperties", true);

			if (this.texture != null)
			{
				#region Load tiles from image
				var x = 0;
				var y = 0;
				for (var i = 0; i < tiles.Length; i++)
				{
					// The rectangle skips margin and spacing; e.g. margin 1, spacing 2, width 16,
					// column 3 gives x = 1 + 3×18 = 55.
					tiles[i] = new Tile(i, this, new Rectangle(margin + x * (width + spacing), margin + y * (height + spacing), width, height));
					var pixels = texture.GetPixelData(tiles[i].Source);
					var vis = false;
					// The last tile is kept whatever its pixels.
					if (i == tiles.Length - 1)
					{
						vis = true;
					}
					else
						for (var py = 0; py < pixels.Height; py++)
						{
							for (var px = 0; px < pixels.Width; px++)
							{
								// Any pixel with alpha above 0 makes the tile visible; a tile with
								// none becomes null.
								if (pixels[px, py, 3] > 0)
									vis = true;
							}
						}
					if (!vis)
						tiles[i] = null;

					// Columns wrap to the next row after the configured count.
					x++;
					if (x >= columns)
					{
						x = 0;
						y++;
					}
				}
				#endregion
			}
			else
			{
				#region Load object tiles
				this.IsObjectTileset = true;
				this.ObjectTiles = new Dictionary<int, ObjectTile>();
				var numTiles = (int)data["tilecount"];
				var tilesObj = data["tiles"];
				foreach (var k in tilesObj.Pairs)
				{
					var key = k.Key.ToStringInvariant();
					int n;
					if (!Calc.TryParseInt(key, out n))
						throw new FileLoadException(String.Format("Error in object tileset '{0}': key '{1}' was not an integer", (string)data.Get("name", true) ?? "<null>", key));
					// Keys 0, 2 and 7 give objectTileCount 8.
					objectTileCount = Math.Max(n + 1, objectTileCount);
					if (tilesObj.ContainsKey(key))
					{
						var tile = new ObjectTile(
							(string)tilesObj[key]["image"],
							(int)tilesObj[key]["imagewidth"],
							(int)tilesObj[key]["imageheight"],
							(string)(tilesObj[key].ContainsKey("type") ? tilesObj[key]["type"] : null)
						);
						if (!props.IsNull && props.ContainsKey(key))
						{
							var tileProps = props[key];
							// aligned defaults to false; tiles without a properties entry keep the
							// ObjectTile constructor's values.
							tile.IsAligned = tileProps.ContainsKey("aligned") && (bool)tileProps["aligned"];
							tile.DefaultData = tileProps.ContainsKey("data") ? Json.Parse((string)tileProps["data"]) : JsonValue.Dict;
						}
						ObjectTiles[n] = tile;
					}
				}
				#endregion
			}

			this.initialized = true;
		}

		public void FinalizeContent()
		{
			// Object tilesets need no texture; image tilesets wait for it. The loaded check makes
			// OnLoad fire once.
			if (!loaded && initialized && (IsObjectTileset || (texture != null && texture.Loaded)))
			{
				this.loaded = true;
				if (OnLoad != null)
					OnLoad(this);
			}
		}

		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			Name = name;
			Filename = Platform.GetFileName(file);

			// Until this callback, and for image tilesets the texture's OnLoad, has run InitFrom,
			// initialized stays false and FinalizeContent does nothing.
			File.Load<TextFile>(file, f => {
				var contents = ((FileResult<TextFile>)f).Value.Contents;
				var tsd = Json.Parse(contents);

				if (tsd.ContainsKey("image")) {
					var tex = content.LoadTexture((string)tsd["image"]);
					tex.OnLoad += a => this.InitFrom(tsd, new SubTexture(tex));
				}
				else
					this.InitFrom(tsd, null);
			});
		}

		/// <summary>
		/// Yields nothing for object tilesets, and null entries for dropped transparent tiles.
		/// </summary>
		public IEnumerator<Tile> GetEnumerator()
		{
			if (tiles != null)
				foreach (var tile in tiles) yield return tile;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Pairs a tileset with its first global id; Tileset is null for the map's index-0 placeholder.
	/// </summary>
	public struct TilesetInfo
	{
		public readonly int FirstGlobalID;
		public readonly Tileset Tileset;

		public TilesetInfo(int firstGID, Tileset tileset)
		{
			this.FirstGlobalID = firstGID;
			this.Tileset = tileset;
		}
	}
}

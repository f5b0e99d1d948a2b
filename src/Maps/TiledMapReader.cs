/*
 * Builds a Map from a Tiled JSON export. Tilesets go into map.Tilesets behind a null placeholder
 * at index 0, tile and image layers become TileID grids by finding the tileset whose gid range
 * holds each gid, and object-group objects become entities chosen by type. Objects with a gid take
 * type, alignment and default data from an object tile; the others use their own type attribute
 * and a tile-unit area. Both lookups read map.Tilesets, so LoadTilesets must fill it before layers
 * are read.
 */
using System;
using System.Collections.Generic;
using Franca;
using Franca.Serialization;
using SuperBernieWorld.Entities;

namespace SuperBernieWorld.Maps
{
	public static class TiledMapReader
	{
		/// <summary>
		/// Static, so placeholder numbers keep counting across every map loaded in the process.
		/// </summary>
		private static IDGenerator placeholderIdGen = new IDGenerator();

		public static Map LoadFromJson(string json)
		{
			var m = new Map();
			LoadFromJson(Json.Parse(json), m);
			return m;
		}

		public static void LoadTilesets(JsonValue data, Map map)
		{
			// The placeholder keeps real tilesets at index 1 and up, so default TileID
			// (EmptySpace, tileset 0) never points at a real tile.
			map.Tilesets.Add(new TilesetInfo(0, null));
			for (var i = 0; i < data["tilesets"].Count; i++)
			{
				var ts = data["tilesets"][i];
				map.Tilesets.Add(new TilesetInfo((int)ts["firstgid"], Core.Content.Load<Tileset>((string)ts["source"])));
			}
		}

		private static string GetPlaceholderName()
		{
			return "Unnamed layer " + placeholderIdGen.GetID().ToStringInvariant();
		}

		private static void SetLayerProperties(MapLayer layer, JsonValue props, Map map)
		{
			if (props.ContainsKey("blocks"))
				layer.Blocks = (bool)props["blocks"];
			if (props.ContainsKey("speed"))
				layer.ScrollSpeed = (double)props["speed"];
			if (props.ContainsKey("foreground"))
				layer.Foreground = (bool)props["foreground"];
		}

		public static void LoadFromJson(JsonValue data, Map map)
		{
			// Gids already reported, so each object-tile-in-tile-layer warning prints once per
			// load.
			var bad = new HashSet<int>();
			map.Width = (int)data["width"];
			map.Height = (int)data["height"];

			for (var i = 0; i < data["layers"].Count; i++)
			{
				var l = data["layers"][i];

				// Layers of any other type, and those marked invisible, are skipped.
				if (l["type"] != "tilelayer" && l["type"] != "objectgroup" && l["type"] != "imagelayer")
					continue;
				if (l["visible"] == false)
					continue;

				if (l["type"] == "tilelayer" || l["type"] == "imagelayer")
				{
					var layer = new MapLayer();
					layer.Area = new Rectangle((int)l["x"], (int)l["y"], (int)l["width"], (int)l["height"]);
					layer.Tiles = new TileID[layer.Area.Width, layer.Area.Height];

					var idx = 0;
					// Data is row-major: idx = y×width + x, so with width 10 the tile at (3, 2) is
					// data[23].
					for (var y = 0; y < layer.Area.Height; y++)
						for (var x = 0; x < layer.Area.Width; x++)
					{

						var gid = (int)l["data"][idx];
						// Gid 0 is an empty cell and stays EmptySpace.
						if (gid > 0)
						{
							// The scan doesn't stop at a match; if ranges overlapped, the last
							// matching tileset wins.
							for (var j = 0; j < map.Tilesets.Count; j++)
							{
								var tInfo = map.Tilesets[j];
								// The null Tileset check skips the placeholder; the local id is
								// gid − firstgid, e.g. firstgid 1 and gid 5 give tile 4.
								if (gid >= tInfo.FirstGlobalID && tInfo.Tileset != null && gid < (tInfo.FirstGlobalID + tInfo.Tileset.Count))
								{
									if (tInfo.Tileset.IsObjectTileset)
									{
										if (!bad.Contains(gid))
										{
											bad.Add(gid);
											Console.WriteLine("Expected tile in map '{0}' but instead found object tile, global id: {1}, tileset id: {2}, tileset: '{3}'. Re-export the map and try again.", map.Filename, gid, gid - tInfo.FirstGlobalID, tInfo.Tileset.Filename);
										}
									}
									else if(tInfo.Tileset[gid - tInfo.FirstGlobalID] != null)
									{
										layer.Tiles[x, y] = new TileID(j, gid - tInfo.FirstGlobalID);
									}
								}
							}
						}
						idx++;
					}
					layer.Name = l.ContainsKey("name") ? (string)l["name"] : GetPlaceholderName();
					if (l.ContainsKey("properties")) {
						var props = l["properties"];
						SetLayerProperties(layer, props, map);
					}
					map.Layers.Add(layer);
				}
				else if(l["type"] == "objectgroup")
				{
					for (var j = 0; j < l["objects"].Count; j++)
					{
						var o = l["objects"][j];
						string name = null;
						// The trimmed name is only used in error messages below.
						if (o.ContainsKey("name") && !o["name"].IsNull)
							name = o["name"].ToStringInvariant().Trim();
						JsonValue typeV;
						// A type attribute is required even for gid objects, whose type then comes
						// from the object tile.
						if (!o.TryGetValue("type", out typeV) || typeV.IsNull)
							throw new EntityLoadException("Missing type attribute in entity.", name);
						string type = null;
						var aligned = true;
						Rectangle area = default(Rectangle);
						Vector2 start = default(Vector2);
						Entity entity = null;
						string entityData = null;
						
						if (o.ContainsKey("gid"))
						{
							var gid = (int)o["gid"];
							var oTile = GetObjectTile(map, gid);
							if (oTile == null)
								throw new EntityLoadException("Couldn't find object tile with global id " + gid.ToStringInvariant() + " in map '" + map.Filename + "'");
							type = oTile.Type;
							aligned = oTile.IsAligned;
							// x plus half the tile width centres the object; dividing by 16 turns
							// pixels into tiles, e.g. x 40, width 16 gives 48/16 = 3.
							start = new Vector2((int)o["x"] + (oTile.Width / 2), (int)o["y"]) / 16d;
							// Non-aligned objects keep a fractional start and a default area.
							if (aligned)
							{
								start = start.Floor();
								// Aligned objects snap to whole tiles and get a 1x1 area in the
								// floored centre column, one tile up from the bottom anchor; e.g.
								// start (3, 4) gives area (3, 3, 1, 1).
								area = new Rectangle((int)start.X, (int)start.Y - 1, 1, 1);
							}
							// Tile defaults are written first and the object's own data after, so
							// its keys win: defaults {a:1,b:2} with data {b:3} give {a:1,b:3}.
							// With neither, entityData is null.
							if (HasData(o) || oTile.DefaultData != null && oTile.DefaultData.Count > 0)
							{
								var dataObj = HasData(o) ? Json.Parse((string)o["properties"]["data"]) : JsonValue.Dict;
								var merged = (JObject)JsonValue.Dict;
								if (oTile.DefaultData != null) {
									foreach (var kv in oTile.DefaultData.Pairs) {
										merged[kv.Key] = kv.Value;
									}
								}
								foreach (var kv in dataObj.Pairs) {
									merged[kv.Key] = kv.Value;
								}
								entityData = Json.Stringify(merged);
							}
							else entityData = null;
						}

						else
						{
							// Only this branch lowercases and trims the type; gid types must match
							// the case labels exactly. aligned stays true, so these entities get
							// the area.
							type = o["type"].ToStringInvariant().Trim().ToLowerInvariant();
							area = ObjectMapToArea(o);
							entityData = (string)(HasData(o) ? o["properties"]["data"] : null);
						}

						switch (type)
						{
							case "bernie":
								entity = aligned ? new Bernie(entityData, area) : new Bernie(entityData, start);
								break;
							case "magamba":
								entity = aligned ? new Magamba(entityData, area) : new Magamba(entityData, start);
								break;
							case "mitch-green":
								entity = aligned ? new Mitch(Mitch.Color.Green, entityData, area) : new Mitch(Mitch.Color.Green, entityData, start);
								break;
							case "mitch-red":
								entity = aligned ? new Mitch(Mitch.Color.Red, entityData, area) : new Mitch(Mitch.Color.Red, entityData, start);
								break;
							case "paramitch-green":
								entity = aligned ? new ParaMitch(Mitch.Color.Green, entityData, area) : new ParaMitch(Mitch.Color.Green, entityData, start);
								break;
							case "paramitch-red":
								entity = aligned ? new ParaMitch(Mitch.Color.Red, entityData, area) : new ParaMitch(Mitch.Color.Red, entityData, start);
								break;
							case "trashman":
								entity = aligned ? new Trashman(entityData, area) : new Trashman(entityData, start);
								break;
							case "gopoboo":
								entity = aligned ? new Gopoboo(entityData, area) : new Gopoboo(entityData, start);
								break;
							case "cheese":
								entity = aligned ? new Cheese(entityData, area) : new Cheese(entityData, start);
								break;
							case "tikitorcher":
								entity = aligned ? new TikiTorcher(entityData, area) : new TikiTorcher(entityData, start);
								break;
							case "ice":
								entity = aligned ? new Ice(entityData, area) : new Ice(entityData, start);
								break;
							case "fire":
								entity = aligned ? new Fire(entityData, area) : new Fire(entityData, start);
								break;
							case "lever":
								entity = aligned ? new Lever(entityData, area) : new Lever(entityData, start);
								break;
							case "republican":
								entity = aligned ? new Republican(entityData, area) : new Republican(entityData, start);
								break;
							case "cheeto":
								entity = aligned ? new Cheeto(entityData, area) : new Cheeto(entityData, start);
								break;
							case "fist":
								entity = aligned ? new BernieFist(entityData, area) : new BernieFist(entityData, start);
								break;
							default:
								// An unknown type aborts the whole load with the object's name.
								throw new EntityLoadException("Unknown map entity of type '" + type + "' in map", name);
						}

						if (entity != null)
							map.Entities.Add(entity);
					}
				}
			}

			// Reached only when every layer parsed; any exception above leaves Loaded unset.
			map.Loaded = true;
		}

		/// <summary>
		/// Returns the first matching object tile, or null. A match in a non-object tileset only
		/// logs and the search goes on.
		/// </summary>
		private static ObjectTile GetObjectTile(Map map, int gid)
		{
			foreach (var tInfo in map.Tilesets)
			{
				if (tInfo.Tileset == null) continue;
				if (((gid >= tInfo.FirstGlobalID && gid < (tInfo.FirstGlobalID + tInfo.Tileset.Count)) || (tInfo.Tileset.IsObjectTileset && tInfo.Tileset.ObjectTiles.ContainsKey(gid - tInfo.FirstGlobalID))))
				{
					var id = gid - tInfo.FirstGlobalID;
					if (!tInfo.Tileset.IsObjectTileset)
						Console.WriteLine("Couldn't find object tile with id " + id.ToStringInvariant() + " in tileset '" + tInfo.Tileset.Filename + "': tileset wasn't an object tileset. Re-export the map and try again.");
					else if (tInfo.Tileset.ObjectTiles.ContainsKey(id))
						return tInfo.Tileset.ObjectTiles[id];
					else
						Console.WriteLine("Couldn't find object tile with id " + id.ToStringInvariant() + " in tileset '" + tInfo.Tileset.Filename + "'. Re-export the map and try again.");
				}
			}
			return null;
		}

		/// <summary>
		/// True only when properties.data is a JSON string; the gid branch parses that string, the
		/// other passes it on raw.
		/// </summary>
		private static bool HasData(JsonValue obj)
		{
			return obj != null &&
				obj.ContainsKey("properties") &&
				!obj["properties"].IsNull &&
				obj["properties"].ContainsKey("data") &&
				obj["properties"]["data"].IsString;
		}

		/// <summary>
		/// Pixel values are divided by Core.TileSize with integer division, so partial tiles are
		/// truncated; e.g. x 40 with a tile size of 16 gives 2.
		/// </summary>
		public static Rectangle ObjectMapToArea(JsonValue obj)
		{
			return new Rectangle(
			    (int)obj["x"] / Core.TileSize,
			    (int)obj["y"] / Core.TileSize,
			    (int)obj["width"] / Core.TileSize,
			    (int)obj["height"] / Core.TileSize
			);
		}
	}

	/// <summary>
	/// Names a tile by tileset index and tile index, each held in 16 bits.
	/// </summary>
	public struct TileID : IEquatable<TileID>
	{
		public readonly ushort Tileset;
		public readonly ushort Tile;

		public static readonly TileID EmptySpace = default(TileID);

		public TileID(int tileset, int tile)
		{
			// Values outside 0..65535 throw rather than wrap in the ushort cast.
			if (tileset < 0 || tileset > ushort.MaxValue) throw new ArgumentOutOfRangeException("tileset");
			if (tile < 0 || tile > ushort.MaxValue) throw new ArgumentOutOfRangeException("tile");
			Tileset = (ushort)tileset;
			Tile = (ushort)tile;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			// as TileID? gives null for any other type, which returns false.
			var tid = obj as TileID?;
			if (!tid.HasValue) return false;
			return tid.Value.Tileset == this.Tileset && tid.Value.Tile == this.Tile;
		}

		public bool Equals(TileID other)
		{
			return other.Tileset == this.Tileset && other.Tile == this.Tile;
		}

		public override int GetHashCode()
		{
			// Tileset fills the upper 16 bits and Tile the lower, so distinct pairs hash
			// differently; (1, 5) gives 65541.
			return Tileset << 16 | Tile;
		}

		public static bool operator ==(TileID lhs, TileID rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(TileID lhs, TileID rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}

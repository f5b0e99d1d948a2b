/*
 * Loads a map asset from a JSON text file in two stages: the tilesets first, then, once all of
 * them have loaded, the map contents, after which Ready is set and OnLoad is raised. MakeInstance
 * then builds a separate playable copy that can be changed without touching this asset.
 */
using Franca;
using System;
using System.Collections.Generic;
using System.Linq;
using SuperBernieWorld.Sprites;
using SuperBernieWorld.Entities;

namespace SuperBernieWorld.Maps {
	public class Map : IAsset {
		public int Width;
		public int Height;
		public List<TilesetInfo> Tilesets;
		public List<MapLayer> Layers;
		public List<Entity> Entities;

		private JsonValue jsonData;

		public event AssetLoadedHandler OnLoad;
		public bool Loaded { get; set; }
		public string Name { get; set; }
		public bool Ready { get; set; }

		public string Filename { get; set; }

		public Map() {
			Tilesets = new List<TilesetInfo>();
			Layers = new List<MapLayer>();
			Entities = new List<Entity>();
		}

		/// <summary>
		/// Layer grids and entities are cloned because Init rewrites tiles and adds layers and
		/// entities; Init runs last because it converts the copies.
		/// </summary>
		public MapInstance MakeInstance() {
			var mi = new MapInstance();
			mi.Width = Width;
			mi.Height = Height;
			mi.Tilesets = Tilesets.ToList();
			mi.Layers = Layers.Select(l => l.Clone()).ToList();
			mi.Entities = Entities.Select(e => e.Clone()).ToList();
			mi.Init();
			return mi;
		}

		/// <summary>
		/// Does nothing while any tileset is still unloaded, so it must be called again once they
		/// finish; it also needs the jsonData that Load sets.
		/// </summary>
		public void FinalizeContent() {
			if (jsonData != null) {
				if (Tilesets != null) {
					foreach (var ts in Tilesets) {
						if (ts.Tileset != null && !ts.Tileset.Loaded) {
							// We haven't loaded all the tilesets, so wait until later
							// Don't do anything yet!
							return;
						}
					}
				}
				TiledMapReader.LoadFromJson(jsonData, this);
				Ready = true;
				if (OnLoad != null) {
					OnLoad(this);
				}
			}
		}

		public void Load(ContentManager content, string file, string name, params object[] args) {
			Name = name;
			Filename = file;
			if (Filename.StartsWith(content.ContentRoot)) {
				// Stores the path relative to the content root, and the +1 drops the separator
				// too, so root "Content" with "Content/maps/w1.json" gives "maps/w1.json".
				Filename = Filename.Substring(content.ContentRoot.Length + 1);
			}
			File.Load<Franca.Text.TextFile>(file, f => {
				var s = ((FileResult<Franca.Text.TextFile>)f).Value.Contents;
				jsonData = Franca.Serialization.Json.Parse(s);
				TiledMapReader.LoadTilesets(jsonData, this);
				FinalizeContent();
			});
		}
	}
}

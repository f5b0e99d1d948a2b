/*
 * Builds small Tiled-format maps as JSON text, loads them through TiledMapReader and checks what
 * the load and Map.MakeInstance make of them. Read is the shared path: it fills a row-major tile
 * array, wraps it with one object group into JSON, then loads the tilesets and after them the
 * layers and objects into a new Map. Tests then check the loaded Map's Entities, or the layers,
 * entities and flag fields of the instance MakeInstance returns.
 */
using System.Linq;
using Franca.Serialization;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// Map reading and the conversions a map instance makes: coins, the flag and star blocks.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Map width in tiles: it sets the JSON width, the row stride of the tile array and the
        /// FlagX a map without a flag falls back to (20 - 0.5 = 19.5).
        /// </summary>
        const int Width = 20;

        /// <summary>
        /// A 20x15 map on the first outdoor tileset (firstgid 1, so gid = tile id + 1) with one tile
        /// layer holding the given (x, y, tile id) cells, and one object layer.
        /// </summary>
        static Map Read(string objects, bool blocks = true, params (int x, int y, int id)[] tiles)
        {
            Play.Loaded();
            var data = new int[Width * 15];
            foreach (var t in tiles)
            {
                // Cells hold gids in row-major order: (3, 5) with tile id 38 sets data[5 * 20 + 3]
                // = data[103] to 39, while untouched cells stay 0, which Tiled reads as empty.
                data[t.y * Width + t.x] = t.id + 1;
            }
            string json = "{\"width\":" + Width + ",\"height\":15,\"tilesets\":[{\"firstgid\":1,\"source\":\"world1_outdoor.json\"}],\"layers\":["
                + "{\"type\":\"tilelayer\",\"visible\":true,\"name\":\"ground\",\"x\":0,\"y\":0,\"width\":" + Width + ",\"height\":15,\"properties\":{\"blocks\":" + (blocks ? "true" : "false") + "},\"data\":[" + string.Join(",", data) + "]},"
                + "{\"type\":\"objectgroup\",\"visible\":true,\"objects\":[" + objects + "]}]}";
            var map = new Map();
            var parsed = Json.Parse(json);
            // Tilesets go into the map before the objects are read, because an object's gid is
            // resolved against them, as the gid 5 case below shows.
            TiledMapReader.LoadTilesets(parsed, map);
            TiledMapReader.LoadFromJson(parsed, map);
            return map;
        }

        [Fact]
        public void PlainObjectsBecomeEntitiesByTrimmedLowerCaseType()
        {
            var map = Read("{\"type\":\" Bernie \",\"x\":32,\"y\":160,\"width\":16,\"height\":16},{\"type\":\"MAGAMBA\",\"x\":96,\"y\":160,\"width\":16,\"height\":16}");

            // Pixels become tiles: x 32 / 16 = 2, and y 160 with height 16 gives (160 + 16) / 16 =
            // 11, the object's bottom edge.
            var bernie = Assert.IsType<Bernie>(map.Entities[0]);
            Assert.Equal(2, bernie.X);
            Assert.Equal(11, bernie.Y);
            Assert.IsType<Magamba>(map.Entities[1]);

            // An aligned tile object, anchored at the bottom-left of the same tile, stands where
            // the plain object does.
            var objects = new Tileset("{\"tilewidth\":16,\"tileheight\":16,\"columns\":0,\"margin\":0,\"spacing\":0,\"tilecount\":1,"
                + "\"tiles\":{\"0\":{\"image\":\"bernie.png\",\"imagewidth\":16,\"imageheight\":16}},\"tileproperties\":{\"0\":{\"aligned\":true}}}", null);
            var tiled = new Map();
            tiled.Tilesets.Add(new TilesetInfo(1, objects));
            // The type is empty, yet the object loads as a Bernie, so its kind comes from tile gid
            // 1 of the tileset added just above.
            TiledMapReader.LoadFromJson(Json.Parse("{\"width\":20,\"height\":15,\"layers\":[{\"type\":\"objectgroup\",\"visible\":true,\"objects\":["
                + "{\"type\":\"\",\"gid\":1,\"x\":32,\"y\":176,\"width\":16,\"height\":16}]}]}"), tiled);
            var aligned = Assert.IsType<Bernie>(tiled.Entities[0]);
            Assert.Equal(bernie.X, aligned.X);
            Assert.Equal(bernie.Y, aligned.Y);
        }

        [Fact]
        public void BadObjectsFailTheWholeLoad()
        {
            // An object with no type throws rather than being skipped, so one bad object stops the
            // whole map.
            var missing = Assert.Throws<EntityLoadException>(() => Read("{\"name\":\"nameless\",\"x\":0,\"y\":0,\"width\":16,\"height\":16}"));
            Assert.Contains("Missing type", missing.Message);

            var unknown = Assert.Throws<EntityLoadException>(() => Read("{\"type\":\"dragon\",\"x\":0,\"y\":0,\"width\":16,\"height\":16}"));
            Assert.Contains("'dragon'", unknown.Message);

            // A tile object whose gid lands in an image tileset has no object tile.
            var tile = Assert.Throws<EntityLoadException>(() => Read("{\"type\":\"\",\"gid\":5,\"x\":0,\"y\":0,\"width\":16,\"height\":16}"));
            Assert.Contains("global id 5", tile.Message);
        }

        [Fact]
        public void CoinsMoveToTheCoinLayer()
        {
            // Tile id 38 at (3, 5) leaves the ground layer and goes to a separate coin layer as
            // Core.CoinTile, while id 1 at (4, 5) stays and reads back as 1 once the firstgid
            // offset is removed.
            var instance = Read("", false, (3, 5, 38), (4, 5, 1)).MakeInstance();

            var ground = instance.Layers.First(l => l.Name == "ground");
            var coins = instance.Layers.Single(l => l.IsCoinLayer);
            Assert.Equal(TileID.EmptySpace, ground.Tiles[3, 5]);
            Assert.Equal(1, ground.Tiles[4, 5].Tile);
            Assert.Equal(Core.CoinTile, coins.Tiles[3, 5]);
            Assert.Equal(TileID.EmptySpace, coins.Tiles[4, 5]);
        }

        [Fact]
        public void FlagBaseSetsTheFlagAndItsTilesAreRedrawn()
        {
            var instance = Read("", false, (12, 12, 137), (12, 8, 105), (11, 4, 72)).MakeInstance();

            // The base tile, id 137 at column 12 and row 12, gives FlagX 12 + 0.5 = 12.5 and
            // FlagPoleBaseY 12.
            Assert.Equal(12.5, instance.FlagX);
            Assert.Equal(12, instance.FlagPoleBaseY);
            Assert.Equal(5, instance.FlagY);
            Assert.NotNull(instance.FlagSprite);
            var ground = instance.Layers.First(l => l.Name == "ground");
            // The other two flag tiles are cleared from ground and redrawn in their own layer, two
            // tiles wide from column 11; the base tile stays in ground.
            Assert.Equal(TileID.EmptySpace, ground.Tiles[12, 8]);
            Assert.Equal(TileID.EmptySpace, ground.Tiles[11, 4]);
            Assert.Equal(137, ground.Tiles[12, 12].Tile);
            var pole = instance.Layers.Single(l => l.Area.Left == 11 && l.Area.Width == 2);
            Assert.Equal(41, pole.Tiles[1, 3].Tile);
            Assert.Equal(105, pole.Tiles[1, 11].Tile);

            var noFlag = Read("", false, (3, 12, 1)).MakeInstance();
            // Without flag tiles there is no sprite, and FlagX sits half a tile inside the map's
            // right edge.
            Assert.Equal(Width - 0.5, noFlag.FlagX);
            Assert.Null(noFlag.FlagSprite);
        }

        [Fact]
        public void StarBlocksBecomeTileEntitiesOnlyInBlockingLayers()
        {
            var tileset = Assets.Get<Tileset>(AssetType.TilesetOutdoor1);
            var instance = Read("", true, (5, 9, 1), (6, 9, 33)).MakeInstance();

            // In a blocking layer the id 33 cell becomes the only entity, a TileEntity at 6.5 (the
            // middle of column 6) and 10 (the bottom of row 9), and its ground cell becomes the
            // tileset's last tile.
            var star = Assert.IsType<TileEntity>(Assert.Single(instance.Entities));
            Assert.Equal(6.5, star.X);
            Assert.Equal(10, star.Y);
            Assert.Equal(tileset.Last().ID, instance.Layers.First(l => l.Name == "ground").Tiles[6, 9].Tile);

            // The same cells in a non-blocking layer give no entities.
            var background = Read("", false, (5, 9, 1), (6, 9, 33)).MakeInstance();
            Assert.Empty(background.Entities);
        }
    }
}

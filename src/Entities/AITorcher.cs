/*
 * Extends the thrower so that its jumps can move between platforms. Before each jump it rolls a
 * number and then scans the entity's map column for a platform above to land on, scans for one
 * below to drop to, or uses a fixed symmetric jump. The chosen rise and fall heights feed the base
 * class curve, which lands at start Y - jumpHeight + fallHeight. Scans read only the map's
 * blocking layers.
 */
using System;
using System.Linq;
using Franca;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld.Entities
{
    public class AITorcher : AIThrower
    {
        public AITorcher(Entity parent)
            : base(parent)
        {
        }

        /// <summary>
        /// True when any blocking layer whose area contains (x, y) holds a non-default tile there.
        /// </summary>
        private bool IsTile(int x, int y)
        {
            foreach (var layer in Parent.Map.Layers)
            {
                if (!layer.Blocks)
                    continue;

                if (!layer.Area.Contains(x, y))
                    continue;
                if (layer.Tiles[x, y] != default(TileID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the five rows above the entity, from the top down. A row counts as open when it
        /// and the row above it are empty, and the first solid row found after an open row is
        /// returned. Example: at Y 10 it checks rows 5 to 9. If rows 6 and 7 are empty and row 8 is
        /// solid, open becomes 7 and row 8 is returned.
        /// </summary>
        private double? GetTileAbove()
        {
            const int heightCheck = 5;

            var fromY = Calc.Round(Parent.Y);
            var pickFromY = Math.Max(0, fromY - heightCheck);
            var checkX = Calc.Floor(Parent.X);

            var open = -1;
            var block = -1;

            for (int y = pickFromY; y < fromY; y++)
            {
                if (!IsTile(checkX, y))
                {
                    if (!IsTile(checkX, y - 1))
                        open = y;
                }
                else
                {
                    block = y;
                    if (open > -1)
                        break;
                }
            }

            if (open > -1 && block > -1 && block > open)
                return block;

            return null;
        }

        /// <summary>
        /// Scans five rows downward from the entity's own row with the same open-then-solid rule as
        /// GetTileAbove, and returns the first solid row below an open gap.
        /// </summary>
        private double? GetTileBelow()
        {
            const int heightCheck = 5;

            var fromY = Calc.Round(Parent.Y);
            var toY = Math.Max(0, fromY + heightCheck);
            var checkX = Calc.Floor(Parent.X);

            var open = -1;
            var block = -1;

            for (int y = fromY; y < toY; y++)
            {
                // The scan gives up entirely once it reaches row 15.
                if (y >= 15)
                    return null;

                if (!IsTile(checkX, y))
                {
                    if (!IsTile(checkX, y - 1))
                        open = y;
                }
                else
                {
                    block = y;
                    if (open > -1)
                        break;
                }
            }

            if (open > -1 && block > -1 && block > open)
                return block;

            return null;
        }

        protected override void SetJumpFallHeight()
        {
            // The roll is 0 to 11. Rolls 0 to 4 (5 in 12) try to jump up, 5 to 9 (5 in 12) try to
            // drop, and 10 to 11 always use the default jump.
            int roll = Core.Random.Next(0, 12);

            if (roll < 5)
            {
                // Jump up to a platform
                var upY = GetTileAbove();
                if (upY.HasValue)
                {
                    // The landing Y is Y - (Y - upY + 1.5) + 1.5 = upY, so the jump ends exactly
                    // on the found row after peaking 1.5 above it.
                    jumpHeight = Parent.Y - upY.Value + 1.5;
                    fallHeight = 1.5;
                }
                else
                    SetDefaultJump();
            }
            else if (roll >= 5 && roll < 10)
            {
                // Fall
                var downY = GetTileBelow();
                if (downY.HasValue)
                {
                    jumpHeight = 1.5;
                    // The landing Y is Y - 1.5 + (downY - Y + 1.5) = downY: a small 1.5 hop, then
                    // a fall to the found row.
                    fallHeight = downY.Value - Parent.Y + 1.5;
                }
                else
                    SetDefaultJump();
            }
            else
                SetDefaultJump();
        }

        /// <summary>
        /// This jump is lower than the base class default of 3.25 and still lands where it started.
        /// </summary>
        private void SetDefaultJump()
        {
            jumpHeight = 2.1775;
            fallHeight = 2.1775;
        }
    }
}

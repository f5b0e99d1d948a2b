/*
 * Plays a one-shot bump on a tile entity. Over 0.2 s it rises and returns along a half sine that
 * peaks 0.3 units above its start, then marks the tile spent, clears Jumping, and the coroutine
 * ends.
 */
using System;
using Franca;
using SuperBernieWorld.Sprites;
using Coroutines;
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
    public class AITileEntity : BaseAI
    {
        private TileEntity tileEnt;

        public AITileEntity(Entity parent)
            : base(parent)
        {
            // The cast throws InvalidCastException if the parent is not a TileEntity.
            tileEnt = (TileEntity)parent;
        }

        protected override IEnumerable<int> Routine()
        {
            var startTime = Time.Game;
            var duration = TimeSpan.FromSeconds(0.2);

            var startY = tileEnt.Y;

            tileEnt.SetAnim(TileEntity.Animation.Bonked);
            while (Time.Game - startTime < duration)
            {
                // The sine goes from 0 up to 1 and back over the duration, so the tile peaks at
                // the halfway point, 0.1 s in.
                tileEnt.Y = startY - Math.Sin((Time.Game - startTime).TotalSeconds / duration.TotalSeconds * Math.PI) * 0.3;
                yield return 1;
            }

            // The last tick in the loop usually stops short of the end, so Y is snapped back to
            // the exact start.
            tileEnt.Y = startY;
            tileEnt.SetAnim(TileEntity.Animation.Spent);
            tileEnt.Jumping = false;
        }
    }
}

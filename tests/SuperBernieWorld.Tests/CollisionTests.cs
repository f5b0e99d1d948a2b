using System;
using System.Collections.Generic;
using Franca;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// What Bernie's touch does to an enemy and to him: stomps, hits and shell kicks.
    /// </summary>
    public class CollisionTests
    {
        public CollisionTests()
        {
            Play.Loaded();
            Core.BernieState = BernieState.Small;
            Core.GodMode = false;
        }

        [Fact]
        public void AStompKillsAndBouncesWhileASideTouchHurtsBernieUnlessInGodMode()
        {
            var bernie = new Bernie(null, new Vector2(10, 12));
            var magamba = new Magamba(null, new Vector2(10, 13));
            bernie.Touch(magamba, true);
            Assert.True(magamba.Dying);
            Assert.False(bernie.Dying);
            Assert.Equal(-0.075, bernie.SpeedY);

            Core.GodMode = true;
            bernie.Touch(new Magamba(null, new Vector2(10.5, 12)), false);
            Assert.False(bernie.Dying);
            Core.GodMode = false;

            Core.BernieState = BernieState.Large;
            bernie.Touch(new Magamba(null, new Vector2(10.5, 12)), false);
            Assert.False(bernie.Dying);
            Assert.Equal(BernieState.Small, Core.BernieState);
            Assert.True(bernie.Invulnerable);

            var small = new Bernie(null, new Vector2(10, 12));
            small.Touch(new Magamba(null, new Vector2(10.5, 12)), false);
            Assert.True(small.Dying);
        }

        /// <summary>
        /// Each kill adds the enemy's Points once: a stomped Ice or Tiki Torcher, and a Trashman
        /// that a rose hits in a level.
        /// </summary>
        [Fact]
        public void AKilledEnemyScoresItsPointsOnce()
        {
            var bernie = new Bernie(null, new Vector2(10, 12));
            foreach (Entity enemy in new Entity[] { new Ice(null, new Vector2(10, 13)), new TikiTorcher(null, new Vector2(10, 13)) })
            {
                Score.Value = 0;
                bernie.Touch(enemy, true);
                Assert.True(enemy.Dying);
                Assert.Equal(enemy.Points, Score.Value);
            }

            var trashman = new Trashman(null, new Vector2(10, 13));
            var rose = new RoseProjectile(null, new Vector2(10, 13));
            var map = new MapInstance { Width = 20, Height = 15, Layers = new List<MapLayer>(), Entities = new List<Entity> { rose, trashman } };
            foreach (Entity e in map.Entities)
            {
                e.Map = map;
                e.Activate();
            }
            Score.Value = 0;
            Physics.Reset();
            TimeSpan accumulator = TimeSpan.FromSeconds(1 / 60.0);
            Physics.Resolve(map, ref accumulator);
            Assert.True(trashman.Dead);
            Assert.Equal(200, Score.Value);
        }

        /// <summary>
        /// A resting shell that Bernie walks into is kicked away from him, pushed just out of the
        /// overlap when that is under the 0.45 tile cap, on either side.
        /// </summary>
        [Theory]
        [InlineData(0.5, 1)]
        [InlineData(-0.5, -1)]
        public void AKickedShellMovesOutOfTheOverlapOnEitherSide(double offset, int direction)
        {
            var mitch = new Mitch(Mitch.Color.Green, null, new Vector2(10 + offset, 13));
            mitch.Stomped();
            Time.Update(TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.2));
            var bernie = new Bernie(null, new Vector2(10, 13));
            Rectangle pal = bernie.GetHitbox();
            Rectangle shell = mitch.GetHitbox();
            double overlap = direction > 0 ? pal.Right - shell.Left : shell.Right - pal.Left;
            Assert.InRange(overlap, 1, 7);

            bernie.Touch(mitch, false);

            Assert.True(mitch.ShellState.Bouncing);
            Assert.Equal(10 + offset + direction * overlap / 16.0, mitch.X, 6);
        }
    }
}

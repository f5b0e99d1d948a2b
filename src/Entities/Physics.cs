/*
 * Runs tile-map physics at a fixed step. Resolve adds the frame's game time to the caller's
 * accumulator, rebuilds the shared list of blocking layers, and runs whole 1/240 s steps, moving
 * every activated entity and checking entity contacts on every fourth step. Each entity step
 * updates speed first, then moves in StepsPerMove substeps, resolving against blocking tiles
 * sideways and then vertically. The tick counter persists across calls until Reset.
 */
using Franca;
using SuperBernieWorld.Maps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SuperBernieWorld.Entities
{
    public static class Physics
    {
        public const int TicksPerFrame = 4;
        public const int StepsPerMove = 2;

        public const double Gravity = 0.006;
        public const double MaxGrav = 0.400;

        public const double Accel = 0.001;
        public const double MaxAccel = 0.1;

        public static void Reset()
        {
            ticks = 0;
        }

        public static void Resolve(MapInstance map, ref TimeSpan accumulator)
        {
            List<Entity> watch = map.Entities;

            // Time shorter than one step stays in the accumulator for the next call. A 1/60 s
            // frame of 166,667 ticks runs 4 steps of 41,666 ticks and keeps 3.
            accumulator += Time.GameElapsed;

            blockingLayers.Clear();
            foreach (MapLayer layer in map.Layers)
                if (layer.Blocks)
                    blockingLayers.Add(layer);

            while (accumulator >= timeStep)
            {
                accumulator -= timeStep;

                foreach (Entity ent in watch.SafeEnumerate())
                    if (ent.Activated)
                        Resolve(ent, map);

                ticks++;
                if (ticks % TicksPerFrame == 0)
                    ResolveEntityCollisions(map);
            }
        }

        /// <summary>
        /// Compares GetHitbox pixel boxes, handling each entity by the first matching role: Bernie,
        /// RoseProjectile, bouncing shell, or anything else. Targets that are inactive, dying or
        /// dead are skipped, but the outer entity is not filtered that way.
        /// </summary>
        private static void ResolveEntityCollisions(MapInstance map)
        {
            for (int i = 0; i < map.Entities.Count; i++)
            {
                Entity ent = map.Entities[i];

                if (ent is Bernie b)
                {
                    Rectangle entbox = ent.GetHitbox();
                    // Y grows downward, so positive SpeedY while off the ground means Bernie is
                    // coming down. Touch receives this flag with each overlapping entity.
                    bool falling = !b.OnGround && b.SpeedY > 0;
                    for (int j = 0; j < map.Entities.Count; j++)
                    {
                        Entity ent2 = map.Entities[j];
                        if (ent2 == ent || ent2 is Bernie || !ent2.Activated || ent2.Dying || ent2.Dead)
                            continue;

                        Rectangle ent2box = ent2.GetHitbox();
                        if (entbox.Intersects(ent2box))
                            b.Touch(ent2, falling);
                    }
                }
                else if (ent is RoseProjectile rp)
                {
                    Rectangle entbox = ent.GetHitbox();
                    for (int j = 0; j < map.Entities.Count; j++)
                    {
                        Entity ent2 = map.Entities[j];
                        // Projectiles ignore non-enemies and bosses. An overlapping enemy dies
                        // only if CanBeKilled, but the projectile dies on any such overlap.
                        if (ent2 == ent || !ent2.IsEnemy || !ent2.Activated || ent2.Dying || ent2.Dead || ent2 is IBoss)
                            continue;

                        Rectangle ent2box = ent2.GetHitbox();
                        if (entbox.Intersects(ent2box))
                        {
                            if (ent2.CanBeKilled)
                                ent2.Die();
                            rp.Die();
                        }
                    }
                }
                else if (ent is IShellEntity se && se.ShellState.InShell && se.ShellState.Bouncing)
                {
                    Rectangle entbox = ent.GetHitbox();
                    for (int j = 0; j < map.Entities.Count; j++)
                    {
                        Entity ent2 = map.Entities[j];
                        if (ent2 == ent || !ent2.IsEnemy || !ent2.Activated || ent2.Dying || ent2.Dead)
                            continue;

                        Rectangle ent2box = ent2.GetHitbox();
                        if (entbox.Intersects(ent2box))
                        {
                            // Two bouncing shells destroy each other. Any other killable enemy
                            // dies only on the side the shell faces: a mirrored shell faces left,
                            // so one at X 5 kills an enemy at 4.5 but not one at 5.5.
                            if (ent2 is IShellEntity se2 && se2.ShellState.InShell && se2.ShellState.Bouncing)
                            {
                                ent.Die();
                                ent2.Die();
                            }
                            else if (ent2.CanBeKilled)
                            {
                                if ((ent.Mirror && ent.X >= ent2.X) || (!ent.Mirror && ent.X <= ent2.X))
                                {
                                    ent2.Die();
                                }
                            }
                        }
                    }
                }
                else
                {
                    Rectangle entbox = ent.GetHitbox();
                    AIMeander aim = ent.AI as AIMeander;
                    // Only enemies with physics are compared. Each one whose AIMeander has
                    // FlipOnTouch turns when facing the other, and since every pair is visited
                    // from both sides, two walkers meeting head on both turn back.
                    if (ent.ApplyPhysics && ent.IsEnemy)
                    {
                        for (int j = 0; j < map.Entities.Count; j++)
                        {
                            Entity ent2 = map.Entities[j];
                            if (ent2 == ent || !ent2.IsEnemy || !ent2.Activated || ent2.Dying || ent2.Dead || !ent2.ApplyPhysics)
                                continue;

                            Rectangle ent2box = ent2.GetHitbox();
                            if (entbox.Intersects(ent2box))
                            {
                                // Turn around if colliding with another walking enemy
                                if (aim != null && aim.FlipOnTouch)
                                {
                                    if ((ent.Mirror && ent.X >= ent2.X) || (!ent.Mirror && ent.X < ent2.X))
                                        aim.Flip = true;
                                }

                                AIMeander aim2 = ent2.AI as AIMeander;
                                if (aim2 != null && aim2.FlipOnTouch)
                                {
                                    if ((ent2.Mirror && ent2.X > ent.X) || (!ent2.Mirror && ent2.X <= ent.X))
                                        aim2.Flip = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void Resolve(Entity ent, MapInstance map)
        {
            if (ent.Dead)
                return;

            if (ent.Dying)
            {
                if (!ent.ApplyDeathPhysics)
                    return;
            }
            else if (!ent.ApplyPhysics)
            {
                return;
            }

            // Declared outside the substep loop, so a landing in the first substep still counts
            // after the second.
            bool onGround = false;

            double spx = ent.SpeedX;
            double spy = ent.SpeedY;
            double run = ent.GetRunScalar();

            if (ent.ApplyMovementPhysics)
            {
                // Rising with jump input still held uses the smaller gravity, which lengthens the
                // jump. Falling at GravityScalar 1 adds 0.006 / 4 = 0.0015 per step, and SpeedY is
                // capped at MaxAccel, 0.1.
                double g = (ent.JumpInputEnded || ent.SpeedY >= 0) ? Gravity : 0.0026666666666666666;
                g /= StepsPerMove * 2;
                g *= ent.GravityScalar;
                spy = Math.Min(MaxAccel, spy + g);

                if (!ent.Dying)
                {
                    if (ent.MoveDir != 0)
                    {
                        double accel = Accel;
                        // Pressing against the motion, or starting from rest where Math.Sign(0)
                        // differs from MoveDir, uses 2.5 times the acceleration. Skidding needs
                        // |SpeedX| above Accel, so starting from rest never skids.
                        if (Math.Sign(ent.MoveDir) != Math.Sign(spx))
                        {
                            accel *= 2.5f;
                            if (Math.Abs(ent.SpeedX) > Accel)
                                ent.Skidding = true;
                        }
                        else
                        {
                            accel *= run;
                        }
                        // Walking from rest, the first step gives 0.000625 and later steps add
                        // 0.00025 each, reaching the 0.025 cap after about 100 steps, roughly 25
                        // frames.
                        spx = Calc.Clamp(spx + (ent.MoveDir * accel / 4), -MaxAccel * run / 4, MaxAccel * run / 4);
                    }
                    else
                    {
                        // Without input, friction removes 0.0004375 per step and stops at zero
                        // instead of reversing.
                        if (spx > 0)
                            spx = Calc.Max(0, spx - .00175 / 4);
                        else if (spx < 0)
                            spx = Calc.Min(0, spx + .00175 / 4);
                    }
                }
                else
                {
                    spx = 0;
                }
            }
            else
            {
                // Without movement physics, gravity is a quarter of Gravity per step, and
                // horizontal speed comes from MoveDir alone: 0.1 * 2 / 3 / 4 ≈ 0.0167 per step,
                // with no acceleration.
                double gravity = Gravity / 4.0;
                gravity *= ent.GravityScalar;
                spy = Math.Min(MaxAccel, spy + gravity);
                spx = ent.MoveDir * MaxAccel * 2.0 / 3.0 / (StepsPerMove * 2);
            }

            // A dying entity without movement physics keeps its SpeedX and the computed spx is
            // dropped.
            if (!ent.Dying || ent.ApplyMovementPhysics)
                ent.SpeedX = spx;
            ent.SpeedY = spy;

            for (int i = 0; i < StepsPerMove; i++)
            {
                // SpeedScalar scales only horizontal movement. Over both substeps the entity moves
                // SpeedX * SpeedScalar and SpeedY per step.
                ent.X += ent.SpeedX * ent.SpeedScalar / StepsPerMove;
                ent.Y += ent.SpeedY / StepsPerMove;

                if (!ent.Dying && ent.CanCollide)
                {
                    ent.GetCollisionInfo(out Rectangle volume, out RectangleF collisionH, out RectangleF collisionV);

                    // The upper half of collisionV detects ceilings and the lower half floors.
                    RectangleF collisionV_Top = new RectangleF(
                        collisionV.Left, collisionV.Top,
                        collisionV.Width, collisionV.Height / 2);

                    RectangleF collisionV_Bot = new RectangleF(
                        collisionV.Left, collisionV.Top + collisionV.Height / 2,
                        collisionV.Width, collisionV.Height / 2);

                    // Blocks
                    if (ent is Bernie)
                    {
                        // Among tiles hit by the upper half while moving up, the one whose centre
                        // is nearest X horizontally is chosen, so at most one block is bonked per
                        // substep.
                        RectangleF hitBlock = RectangleF.Empty;
                        double minDist = ushort.MaxValue;
                        foreach (RectangleF area in GetCollisions(volume))
                        {
                            if (ent.SpeedY < 0 && collisionV_Top.Intersects(area))
                            {
                                double dist = Math.Abs(area.Left + area.Width / 2 - ent.X);
                                if (dist < minDist)
                                {
                                    minDist = dist;
                                    hitBlock = area;
                                }
                            }
                        }

                        // bonk a single block
                        if (hitBlock != RectangleF.Empty)
                        {
                            // Left and bottom edges match the centre-bottom position of an entity
                            // built by PositionFromArea. For example, the tile at (7, 3) has Left
                            // 7 and Bottom 4, which matches a TileEntity at (7.5, 4).
                            int tilex = Calc.Round(hitBlock.Left);
                            int tiley = Calc.Round(hitBlock.Bottom);
                            TileEntity tileEnt = null;
                            foreach (Entity e in map.Entities)
                                if (e is TileEntity te && Calc.Floor(te.X) == tilex && Calc.Round(te.Y) == tiley)
                                {
                                    tileEnt = te;
                                    break;
                                }
                            if (tileEnt != null)
                                tileEnt.Bonk(map, tilex, tiley);
                        }
                    }

                    // X
                    foreach (RectangleF area in GetCollisions(volume))
                    {
                        if (collisionH.Intersects(area))
                        {
                            // The entity is pushed to whichever side of the tile centre its X lies
                            // on. At X 4.3 against a tile with Left 5 it moves left by
                            // collisionH.Right - 5. Speed is zeroed and the AI told only when
                            // moving into the tile.
                            if (ent.X <= area.Left + area.Width / 2)
                            {
                                ent.X -= collisionH.Right - area.Left;
                                if (ent.SpeedX > 0)
                                {
                                    ent.SpeedX = 0;
                                    if (ent.AI != null)
                                        ent.AI.OnCollideH();
                                }
                            }
                            else
                            {
                                ent.X += area.Right - collisionH.Left;
                                if (ent.SpeedX < 0)
                                {
                                    ent.SpeedX = 0;
                                    if (ent.AI != null)
                                        ent.AI.OnCollideH();
                                }
                            }
                            // The next tile is checked against the pushed box.
                            ent.GetCollisionInfo(out _, out collisionH, out _);
                        }
                    }

                    ent.GetCollisionInfo(out volume, out collisionH, out collisionV);
                    collisionV_Top = new RectangleF(collisionV.Left, collisionV.Top, collisionV.Width, collisionV.Height / 2);
                    collisionV_Bot = new RectangleF(collisionV.Left, collisionV.Top + collisionV.Height / 2, collisionV.Width, collisionV.Height / 2);
                    foreach (RectangleF area in GetCollisions(volume))
                    {
                        if (collisionV.Intersects(area))
                        {
                            // A ceiling hit puts the top of collisionV at the tile's bottom, and a
                            // landing puts Y on the tile's top. With SpeedY exactly 0 neither
                            // branch applies.
                            if (ent.SpeedY < 0 && collisionV_Top.Intersects(area))
                            {
                                ent.SpeedY = 0;
                                ent.Y = area.Bottom + collisionV.Height;
                                Audio.PlaySound(AssetType.SfxBounce, 1, 1);
                            }
                            else if (ent.SpeedY > 0 && collisionV_Bot.Intersects(area))
                            {
                                ent.SpeedY = 0;
                                ent.Y = area.Top;
                                ent.Land();
                                onGround = true;
                            }
                        }
                    }

                    // Bernie cannot pass the left map edge: X stays at least half of collisionH's
                    // width.
                    if (ent is Bernie)
                        ent.X = Math.Max(collisionH.Width / 2, ent.X);
                    ent.OnGround = onGround;
                }
                else
                {
                    ent.OnGround = false;
                }
            }
        }

        /// <summary>
        /// Filled by Resolve with layers whose Blocks flag is set, and read by GetCollisions only
        /// while it is being enumerated.
        /// </summary>
        private static List<MapLayer> blockingLayers = new List<MapLayer>();

        /// <summary>
        /// Lazily yields a unit rectangle for each cell in volume, with the right and bottom edges
        /// excluded, that lies in a blocking layer's Area and holds a tile other than
        /// default(TileID). A cell filled in two layers is yielded twice.
        /// </summary>
        public static IEnumerable<RectangleF> GetCollisions(Rectangle volume)
        {
            for (int j = 0; j < blockingLayers.Count; j++)
            {
                MapLayer layer = blockingLayers[j];
                for (int y = volume.Top; y < volume.Bottom; y++)
                    for (int x = volume.Left; x < volume.Right; x++)
                    {
                        if (layer.Area.Contains(x, y))
                        {
                            TileID index = layer.Tiles[x, y];
                            if (index != default(TileID))
                                yield return new RectangleF(x, y, 1, 1);
                        }
                    }
            }
        }

        private static int ticks;
        private static TimeSpan timeStep = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60 / TicksPerFrame);
    }
}

/*
 * Player entity. Its power level is kept in Core.BernieState, and it handles contact with other
 * entities and drives the power-change and temporary fist effects. Update either steps the
 * power-change coroutine, which freezes normal updating, or runs base physics plus the
 * invulnerability and fist timers. Animate picks the palette. Touch dispatches by entity kind: the
 * fist kills non-boss enemies, power-ups are collected, shell entities are stomped, kicked or hurt
 * the player, and other enemies are stomped or hit. Hit kills a small player and powers down any
 * other.
 */
using System;
using Franca;
using System.Collections.Generic;
using SuperBernieWorld.Sprites;
using Coroutines;
using Franca.Audio;
using System.Linq;

namespace SuperBernieWorld.Entities
{
    public class Bernie : Entity
    {
        public const int InvulTimeSeconds = 2;

        public override bool ApplyMovementPhysics { get { return true; } }
        public override int Points { get { return 0; } }
        public override bool IsEnemy { get { return false; } }
        /// <summary>
        /// True while a power-change coroutine exists and has not ended. Update and GetTex both
        /// branch on it.
        /// </summary>
        public bool PoweringUpDown { get { return coPowerUpDown != null && coPowerUpDown.Status != CoStatus.Ended; } }

        private Coroutine<int> coPowerUpDown;
        /// <summary>
        /// Chooses power-down frames instead of power-up frames in GetTex.
        /// </summary>
        private bool powerDown;
        private TimeSpan invulTimeout;
        private ISoundInstance jumpSound;
        private bool bernieFist;
        private bool bernieFistSlow;
        private TimeSpan bernieFistTime;
        /// <summary>
        /// The music that was playing before the fist effect started; it is restored when the
        /// effect enters its slow phase.
        /// </summary>
        private AssetType prevMusic;

        public int Palette { get; set; }

        public Bernie(string data, Rectangle area)
            : this(data, PositionFromArea(area))
        {
        }

        public Bernie(string data, Vector2 pos)
            : base(Assets.Get<Sprite>(AssetType.BernieSpriteSmall), data, pos)
        {
            Activated = true; // "player" is always active
        }

        protected override Color GetEntityColor(double alpha)
        {
            var tex = Assets.Get<Texture>(AssetType.TexPalette);
            return GameRenderer.GetPaletteColor(Palette, tex.Width / 5, tex.Height, alpha);
        }

        protected override void OnJump()
        {
            // A new jump cuts off the previous jump sound. The third argument is 0.8 while the
            // large sprite is in use and 1.0 otherwise.
            if (jumpSound != null && jumpSound.State != AudioState.Stopped)
                jumpSound.Stop();
            jumpSound = Audio.PlaySound(AssetType.SfxJump, 1.0, (this.Sprite == Assets.Get<Sprite>(AssetType.BernieSpriteLarge)) ? 0.8 : 1.0);
        }

        public void Shoot()
        {
            // Only the Rose state shoots, and at most 3 RoseProjectiles may be on the map at once.
            if (Core.BernieState == BernieState.Rose)
            {
                if (Map != null)
                {
                    var rosesOnMap = Map.Entities.Where(e => e is RoseProjectile).Count();
                    if (rosesOnMap >= 3)
                        return;
                }

                // The shot spawns 0.25 units to the facing side, the negative X side when
                // mirrored, and 0.5 units up.
                var shot = new RoseProjectile(null, new Vector2(X + 0.25 * (Mirror ? -1 : 1), Y - 0.5));
                if (Mirror)
                    shot.Flip();
                Core.SpawnEntity(shot);
                Audio.PlaySound(AssetType.SfxShoot, 1.0, 1.0);
            }
        }

        public override void Die()
        {
            // Dying also resets the player to the small sprite and the Small state.
            base.Die();
            SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteSmall));
            Core.BernieState = BernieState.Small;
        }

        private void Hit()
        {
            if (Core.GodMode)
                return;

            // Contact does nothing while dying, invulnerable or unkillable. PowerDown sets
            // Invulnerable, so repeated contact right after a hit is ignored for InvulTimeSeconds.
            if (Dying || Invulnerable || !CanBeKilled)
                return;

            if (Core.BernieState == BernieState.Small)
                Die();
            else
                PowerDown();
        }

        private bool StompEntity(Entity ent)
        {
            // The stomp sound plays only when the stomp succeeded and the entity is not dying as a
            // result.
            var result = ent.Stomped();
            if (result && !ent.Dying)
                Audio.PlaySound(AssetType.SfxStomp, 1.0, 1.0);

            return result;
        }

        public void Touch(Entity ent, bool stomp)
        {
            // Contact with dying or dead entities has no effect.
            if (ent.Dying || ent.Dead)
                return;

            // While the fist effect is active, touching any non-boss enemy kills it outright,
            // whether or not the player is stomping.
            if (bernieFist && ent.IsEnemy && !(ent is IBoss))
            {
                ent.Die();
                return;
            }

            // Bounces the player up off a stomped entity at a fixed speed; negative SpeedY is
            // upward.
            Action bounce = () =>
            {
                Jumping = true;
                JumpInputEnded = true;
                SpeedY = -0.075;
            };

            var lever = ent as Lever;

            var powerUp = ent as PowerUp;
            if (powerUp == null)
            {
                var iEnt = ent as IShellEntity;
                if (iEnt == null)
                {
                    // Levers have no contact effect here.
                    if (lever != null)
                    {
                        return;
                    }

                    if (ent.IsEnemy)
                    {
                        // If a stomp does not succeed, the player is hit instead.
                        if (stomp && StompEntity(ent))
                            bounce();
                        else
                            Hit();
                    }
                }
                else
                {
                    var state = iEnt.ShellState;

                    // Sends the shell away from the player, then pushes it out of the overlap by
                    // the hitbox overlap divided by 16, capped at 0.45 units. Example: an overlap
                    // of 4 moves it 0.25.
                    Action kickShell = () =>
                    {
                        var dir = ent.X > X ? Direction.Right : Direction.Left;
                        state.Bounce(dir);

                        var entHitbox = ent.GetHitbox();
                        var playerHitbox = GetHitbox();

                        if (dir == Direction.Left)
                            ent.X -= Math.Min(0.45, (entHitbox.Right - playerHitbox.Left) / 16.0);
                        else
                            ent.X += Math.Min(0.45, (playerHitbox.Right - entHitbox.Left) / 16.0);
                    };

                    // When the player lands on a shell that can be stomped, a shell that is out or
                    // already moving is stomped and bounces the player, and a resting shell is
                    // kicked. If it cannot be stomped, nothing happens.
                    if (stomp)
                    {
                        if (state.CanStomp)
                        {
                            if (!state.InShell || state.Bouncing)
                            {
                                StompEntity(ent);
                                bounce();
                            }
                            else
                                kickShell();
                        }
                    }
                    else
                    {
                        // Side contact with a shell entity that is out of its shell hurts the
                        // player.
                        if (!state.InShell)
                        {
                            Hit();
                        }
                        else
                        {
                            if (state.Bouncing)
                            {
                                // Hit if facing towards it
                                if (((ent.Mirror && ent.X >= X) ||
                                    (!ent.Mirror && ent.X <= X)))
                                    Hit();
                            }
                            else if (state.CanStomp)
                                kickShell();
                        }
                    }
                }
            }
            else
            {
                powerUp.PickedUp(this);
            }
        }

        protected override SubTexture GetTex()
        {
            // Power-change frames are shown only below Rose; the change to Rose flashes the
            // palette instead. This relies on the order of the BernieState values.
            if (PoweringUpDown && Core.BernieState < BernieState.Rose)
            {
                if (!powerDown)
                    return Sprite.GetPowerUp(frame);
                else
                    return Sprite.GetPowerDown(frame);
            }
            else
                return base.GetTex();
        }

        /// <summary>
        /// Steps frame at 12 per second of real time, so it runs at a fixed real-time speed. It
        /// ends once floor(|frame|) reaches Sprite.PowerUpFrames; with 8 frames that takes about
        /// 0.67 s.
        /// </summary>
        private IEnumerable<int> PowerUpDown(bool down)
        {
            powerDown = down;
            frame = 0;

            // Go back and forth Sprite.PowerUpFrames a few times
            while (Calc.Floor(Math.Abs(frame)) < Sprite.PowerUpFrames)
            {
                frame += Time.RealElapsed.TotalSeconds * 60.0 / 5.0;
                yield return 1;
            }
        }

        /// <summary>
        /// Cycles Palette through 0 to 4 at 12 steps per second of real time and stops once 8 steps
        /// have passed, about 0.67 s.
        /// </summary>
        private IEnumerable<int> PowerUpRose()
        {
            Palette = 0;

            double pal = 0;
            // Go back and forth 8 times
            while (Calc.Floor(Math.Abs(pal)) < 8)
            {
                pal += Time.RealElapsed.TotalSeconds * 60.0 / 5.0;
                Palette = Calc.Floor(pal) % 5;
                yield return 1;
            }
        }

        public void PowerUp()
        {
            // Each pickup moves the player up one step: Small to Large with the grow animation,
            // Large to Rose with the palette flash, and Rose only adds 500 points.
            if (Core.BernieState == BernieState.Small)
            {
                // Gro large
                coPowerUpDown = Coroutine.Create<int>(PowerUpDown(false), false);
                SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
                Audio.PlaySound(AssetType.SfxPowUp, 1.0, 1.0);
                Core.BernieState = BernieState.Large;
            }
            else if (Core.BernieState == BernieState.Large)
            {
                // Or if getting a cheese while large, gro rose. Whee
                coPowerUpDown = Coroutine.Create<int>(PowerUpRose(), false);
                // Rose keeps the large sprite and is set apart only by its palette.
                SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
                Audio.PlaySound(AssetType.SfxPowUp, 1.0, 1.0);
                Core.BernieState = BernieState.Rose;
            }
            else
            {
                // Get points?
                Score.Value += 500;
                Audio.PlaySound(AssetType.SfxCoin, 1.0, 2.0);
            }
        }

        public void PowerDown()
        {
            // From any state the player drops straight to Small, plays the shrink animation and
            // becomes invulnerable for InvulTimeSeconds.
            coPowerUpDown = Coroutine.Create<int>(PowerUpDown(true), false);
            Invulnerable = true;
            invulTimeout = Time.Game + TimeSpan.FromSeconds(InvulTimeSeconds);
            SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteSmall));
            Audio.PlaySound(AssetType.SfxPowDown, 1.0, 1.0);
            Core.BernieState = BernieState.Small;
            Palette = 0;
        }

        public void BernieFist()
        {
            // Picking up a second fist during the effect would otherwise save the invincible music
            // as prevMusic.
            if (Audio.LastMusic != AssetType.MusInvincible)
                prevMusic = Audio.LastMusic;

            bernieFist = true;
            bernieFistSlow = false;
            // Resetting the timer means a new pickup restarts the full 12 s effect.
            bernieFistTime = TimeSpan.Zero;

            Audio.Music.StopAllInstances();
            Audio.PlayMusic(AssetType.MusInvincible, true);
        }

        public void StopBernieFist()
        {
            bernieFist = false;
        }

        public void SetLarge()
        {
            SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
        }

        public void SetRose()
        {
            SetSprite(Assets.Get<Sprite>(AssetType.BernieSpriteLarge));
            Palette = 4;
        }

        public override void Update()
        {
            // While a power change plays, base.Update is skipped, so movement and the fist timer
            // pause. Invulnerability ends by absolute game time, so it can expire during the
            // animation.
            if (PoweringUpDown)
            {
                coPowerUpDown.Resume(null);
            }
            else
            {
                base.Update();

                if (Invulnerable && Time.Game >= invulTimeout)
                    Invulnerable = false;

                if (bernieFist)
                {
                    bernieFistTime += Time.GameElapsed;
                    // After 10 s the previous music is restored and the palette flash slows. The
                    // effect ends at 12 s. If no previous music was recorded, the music simply
                    // stops.
                    if (bernieFistTime.TotalSeconds > 10 && !bernieFistSlow)
                    {
                        bernieFistSlow = true;
                        Audio.Music.StopAllInstances();
                        if (prevMusic != AssetType.Invalid)
                        {
                            Audio.PlayMusic(prevMusic, true);
                        }
                    }

                    if (bernieFistTime.TotalSeconds > 12)
                    {
                        bernieFist = false;
                    }
                }
            }

            // The jump sound is cut as soon as the player stops rising.
            if (jumpSound != null && jumpSound.State == AudioState.Playing && SpeedY >= 0)
            {
                jumpSound.Stop();
                jumpSound = null;
            }
        }

        public override void Animate()
        {
            // While moving, frames advance in proportion to horizontal speed; while standing they
            // advance at 60 per second.
            if (Moving)
                frame += Math.Abs(SpeedX) * 5.0 * Time.GameElapsed.TotalSeconds * 60.0;
            else
                frame += Time.GameElapsed.TotalSeconds * 60.0;

            if (!PoweringUpDown)
            {
                // The fist effect cycles palettes 6 to 9, at 12 changes per second or 6 in the
                // slow phase. Example: at game time 1.3 s in the fast phase, floor(15.6) % 4 = 3,
                // giving palette 9.
                if (bernieFist)
                    Palette = 6 + Calc.Floor(Time.Game.TotalSeconds * (bernieFistSlow ? 6 : 12)) % 4;
                else
                    Palette = Core.BernieState == BernieState.Rose ? 4 : 0;
            }
        }

        protected override BaseAI CreateAI()
        {
            return null;
        }

        public override Entity Clone()
        {
            // The clone is rebuilt from data and position only.
            return new Bernie(data, new Vector2(X, Y));
        }
    }
}

/*
 * Defines game entities built on Entity: a PowerUp base that waits inside a block and rises out
 * through a coroutine, two throwers with their projectiles, a shell helper, block tiles and a
 * pop-up enemy. Each concrete entity loads its sprite asset in the constructor and picks its
 * behaviour by returning an AI from CreateAI. Clone builds a fresh instance from the same data and
 * current position. Throw(alpha) shows a throw frame derived from alpha until alpha reaches 1.
 * ShellState is owned by one entity: Stomped starts a five-second shell timer that Update
 * advances, Bounce swaps in a sliding AI with its own speed and gravity, and a later stomp
 * restores the saved values.
 */
using System;
using System.Collections.Generic;

using Franca;
using Franca.Serialization;

namespace SuperBernieWorld.Entities
{
	/// <summary>
	/// Pickups start drawn under tiles, without physics and not auto-activated, so they stay hidden
	/// in a block until activated, for example by TileEntity.Bonk.
	/// </summary>
	public abstract class PowerUp : Entity
	{
		public override bool ApplyMovementPhysics { get { return false; } }

		public override bool IsEnemy { get { return false; } }

		public abstract void PickedUp(Bernie player);

		/// <summary>
		/// The position is snapped to the tile grid because TileEntity.Bonk finds its power-up by
		/// exact X and Y equality with its own snapped position.
		/// </summary>
		public PowerUp(Sprites.Sprite sprite, string data, Franca.Vector2 pos) : base(sprite, data, Entity.SnapPositionToTile(pos))
		{
			DrawUnder = true;
			RenderOffset = Franca.Vector2.Zero;
			ApplyPhysics = false;
			DoNotAutoActivate = true;
		}

		/// <summary>
		/// Coroutine that yields once per frame while lifting the entity one tile up over 0.3 s. At
		/// 0.15 s elapsed, t is 0.5 and Y is startY - 0.5.
		/// </summary>
		public static IEnumerable<int> PopOutOfBlock(Entity ent)
		{
			Audio.PlaySound(AssetType.SfxReveal, 1, 1);
			var startTime = Time.Game;
			var elapsed = TimeSpan.Zero;
			var startY = ent.Y;
			var duration = 0.3;
			// The assignment inside the condition refreshes elapsed on every check, so the loop
			// needs no separate update.
			while ((elapsed = Time.Game - startTime) < TimeSpan.FromSeconds(duration))
			{
				var t = Calc.Clamp(elapsed.TotalSeconds / duration, 0, 1);
				ent.Y = startY - t;
				yield return 1;
			}
			// The last frame overshoots the duration, so the rise ends at exactly one tile.
			ent.Y = startY - 1;
			// Once clear of the block, it is drawn on top and physics takes over its movement.
			ent.DrawUnder = false;
			ent.ApplyPhysics = true;
		}
	}

	/// <summary>
	/// Throwing boss that starts mirrored and throws money-bag projectiles through an AIThrower.
	/// </summary>
	public class Republican : Entity, IBoss, IThrower
	{
		public override bool ApplyMovementPhysics { get { return false; } }

		public override int Points { get { return 2500; } }

        public Func<SubTexture> TextureOverride
		{
			get;
			set;
        }

        public bool IsFlamingHotCheeto { get { return false; } }

		public Republican(string data, Franca.Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}

		public Republican(string data, Franca.Vector2 pos) : base(Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.RepublicanSprite),
																	data, 
																	pos)
		{
            Mirror = true;
		}

        /// <summary>
        /// The frame index passed to the sprite is twice alpha, so alpha 0.6 shows throw frame 1.2.
        /// At alpha 1 or more the normal texture returns.
        /// </summary>
        public void Throw(double alpha)
        {
            throwing = true;
            throwAlpha = alpha * 2;

            if (alpha >= 1)
                throwing = false;
        }

        /// <summary>
        /// A set TextureOverride wins over the throw frame. If it returns null, the base texture is
        /// used, not the throw frame.
        /// </summary>
        protected override SubTexture GetTex()
        {
            if (TextureOverride != null)
                return TextureOverride() ?? base.GetTex();
            if (throwing)
                return Sprite.GetPowerUp(throwAlpha);
            return base.GetTex();
        }

		/// <summary>
		/// Difficulty is read only here, so SetDifficulty affects only AIs built after it is
		/// called.
		/// </summary>
		protected override BaseAI CreateAI()
		{
			var ai = new AIThrower(this);
			ai.ProjectileSprite = Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.MoneyBagSprite);
			ApplyDifficulty(ai);
			return ai;
		}

        public override Entity Clone()
        {
			// The copy gets a fresh AI, difficulty 0 and the constructor's mirroring, not the
			// current facing.
			return new Republican(data, new Vector2(X, Y));
        }

        bool throwing = false;
        double throwAlpha = 0;
		private int difficulty;

		public void SetDifficulty(int n) { difficulty = n; }

        /// <summary>
        /// Difficulty 2 falls into case 1: minimum count +1 and maximum +3. Difficulty 1 adds 2 to
        /// the maximum only. Any other value leaves the counts unchanged.
        /// </summary>
        private void ApplyDifficulty(AIThrower throwAI)
        {
			if (throwAI == null)
				return;
			switch (difficulty)
			{
				case 2:
					throwAI.ProjectileMinCount += 1;
					throwAI.ProjectileMaxCount += 1;
					goto case 1;
				case 1:
					throwAI.ProjectileMaxCount += 2;
					break;
			}
        }
    }

	/// <summary>
	/// Projectile that CanBeKilled does not allow to be killed, uses the projectile collision style
	/// and moves by AIRoseProjectile.
	/// </summary>
	public class RoseProjectile : Entity
	{
		public override int Points { get { return 0; } }

		public override bool ApplyMovementPhysics { get { return false; } }

		public override bool IsEnemy { get { return false; } }

		public RoseProjectile(string data, Franca.Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}

		public RoseProjectile(string data, Franca.Vector2 pos) : base(Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.RoseProjectileSprite),
																		data, pos)
		{
			CanBeKilled = false;
			collisionStyle = CollisionBoxStyle.Projectile;
		}

		public override void Die()
		{
			// Dead is set before base.Die runs.
			Dead = true;
			base.Die();
			Audio.PlaySound(AssetType.SfxBounce, 0.67, 1.5);
		}

		protected override BaseAI CreateAI()
		{
			return new AIRoseProjectile(this);
		}

		public override Entity Clone()
		{
			return new RoseProjectile(data, new Vector2(X, Y));
		}

		/// <summary>
		/// Square hitbox of 0.75 tile, centred on X and centred in the tile whose bottom is Y, then
		/// converted to pixels. With a tile size of 16, X 10 and Y 5 give left 154, right 166, top
		/// 66 and bottom 78.
		/// </summary>
		public override Rectangle GetHitbox()
		{
			var w = 0.75;
			var h = 0.75;
			var l = Calc.Floor((X - w / 2) * Core.TileSize);
			var t = Calc.Floor((Y - 1 + (1 - h) / 2) * Core.TileSize);
			var r = Calc.Floor((X + w / 2) * Core.TileSize);
			var b = Calc.Floor((Y - (1 - h) / 2) * Core.TileSize);
			return Rectangle.FromLTRB(l, t, r, b);
		}
	}

	/// <summary>
	/// Shell behaviour for one Parent entity. Update must be called every frame, or the shell timer
	/// never runs out.
	/// </summary>
	public class ShellState
	{
		public Entity Parent;

		public bool InShell;
		public bool Bouncing;
		/// <summary>
		/// baseSpeed, baseGrav and parentAI hold the parent's values captured by Bounce, so a stomp
		/// during bouncing can restore them.
		/// </summary>
		private double baseGrav;
		private BaseAI parentAI;
		private Sprites.Sprite parentSprite;
		private bool parentCollision;
		private AIMeander bounceAI;
		private Coroutines.Coroutine<int> shellCo;

		private bool animateShell = false;
		private Vector2 baseRenderOffset;

		private double baseSpeed;

		/// <summary>
		/// A stomp or bounce blocks the next stomp for 0.125 s.
		/// </summary>
		public bool CanStomp
		{
			get
			{
				return Time.Game - lastStompTime >= TimeSpan.FromSeconds(0.125);
			}
		}
		public ShellState(Entity parent, AssetType shellSprite)
		{
			Parent = parent;

			// Created once and reused for every bounce. It does not flip on touch, and it plays
			// the bounce sound each time it flips.
			bounceAI = new AIMeander(Parent) {
				FlipOnTouch = false,
				OnFlip = () => 
				{
					Audio.PlaySound(AssetType.SfxBounce, 1, 1);
				}
			};

            this.shellSprite = shellSprite;
		}

		/// <summary>
		/// Advances the caller's frame counter by elapsed time: 12.5 per second while bouncing and
		/// 5 per second while resting in the shell.
		/// </summary>
		public SubTexture GetTex(Func<SubTexture> baseFunc, ref double frame)
		{
			if (InShell)
			{
				if (Bouncing)
				{
					frame += Time.GameElapsed.TotalSeconds * 12.5;
					return Parent.Sprite.GetMoving(frame);
				}
				else
				{
					frame += Time.GameElapsed.TotalSeconds * 5;
					// While animating, floor(frame / 0.5) % 2 raises the offset by 1 on every
					// other 0.1 s step, which makes the shell jiggle. Otherwise the offset stays
					// at its base value.
					Parent.RenderOffset = animateShell ? new Vector2(baseRenderOffset.X, baseRenderOffset.Y - Calc.Floor(frame / 0.5) % 2) : baseRenderOffset;
					return Parent.Sprite.GetStanding(animateShell ? frame : 0);
				}
			}
			return baseFunc();
		}

        AssetType shellSprite;
		private TimeSpan lastStompTime;

		/// <summary>
		/// Ignored while already bouncing. It cancels the shell timer so the shell does not revert
		/// mid-slide.
		/// </summary>
		public void Bounce(Direction dir)
		{
			if (Bouncing)
				return;
			Audio.PlaySound(AssetType.SfxStomp, 1, 1.25);
			lastStompTime = Time.Game;
			Bouncing = true;
			animateShell = false;
			if (shellCo != null)
			{
				shellCo.Dispose();
				shellCo = null;
			}
			InShell = true;
			Parent.RenderOffset = baseRenderOffset;

			// Per the switch, Mirror means facing left. Up, Down and None keep the current facing.
			switch (dir)
			{
				case Direction.Left:
					if (!Parent.Mirror)
						Parent.Flip();
					break;
				case Direction.Right:
					if (Parent.Mirror)
						Parent.Flip();
					break;
			}

			// The parent's values are saved before being replaced with speed 2.6 and gravity 0.33,
			// so Stomped can put them back.
			baseSpeed = Parent.SpeedScalar;
			baseGrav = Parent.GravityScalar;
			parentAI = Parent.AI;
			Parent.SetAI(bounceAI);
			Parent.SpeedScalar = 2.6;
			Parent.GravityScalar = 0.33;
		}

		/// <summary>
		/// A stomp while bouncing stops the slide and restarts the shell timer. A stomp while
		/// resting in the shell does nothing. A stomp outside the shell saves the sprite, swaps in
		/// the shell sprite and starts the timer.
		/// </summary>
		public void Stomped()
		{
			if (InShell)
			{
				if (Bouncing)
				{
					Parent.SpeedScalar = baseSpeed;
					Parent.GravityScalar = baseGrav;
					Parent.SetAI(parentAI);
					Bouncing = false;
					InShell = true;
					lastStompTime = Time.Game;
					shellCo = Coroutines.Coroutine.Create<int>(Shelled());
					Parent.Move(InputDirection.None);
				}
			}
			else
			{
				parentSprite = Parent.Sprite;
				Parent.SetSprite(Assets.Get<SuperBernieWorld.Sprites.Sprite>(shellSprite));
				InShell = true;
				lastStompTime = Time.Game;
				shellCo = Coroutines.Coroutine.Create<int>(Shelled());
				Parent.Move(InputDirection.None);
			}
		}

		/// <summary>
		/// Captures the render offset, rests 3.5 s, then animates until 5 s have passed, then
		/// leaves the shell and restores the saved sprite.
		/// </summary>
		private IEnumerable<int> Shelled()
		{
			baseRenderOffset = Parent.RenderOffset;
			var startTime = Time.Game;
			while (Time.Game - startTime < TimeSpan.FromSeconds(3.5))
				yield return 1;
			animateShell = true;
			while (Time.Game - startTime < TimeSpan.FromSeconds(5))
				yield return 1;
			InShell = false;
			animateShell = false;
			Parent.RenderOffset = baseRenderOffset;
			Parent.SetSprite(parentSprite);
		}

		public void Update()
		{
			if (shellCo != null)
				shellCo.Resume(null);
		}

		/// <summary>
		/// Only gravity is restored on death; speed and AI stay as the bounce set them.
		/// </summary>
		public void Died()
		{
			if (Bouncing)
				Parent.GravityScalar = baseGrav;
		}
	}

	/// <summary>
	/// Thrown projectile with CanBeKilled and CanCollide off, moved by AIThrownProjectile. Its
	/// hitbox uses the RoseProjectile layout at 0.67 tile.
	/// </summary>
	public class TikiTorch : Entity
	{
		public override int Points { get { return 0; } }

		public override bool ApplyMovementPhysics { get { return false; } }

		public TikiTorch(string data, Franca.Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}

		public TikiTorch(string data, Franca.Vector2 pos) : base(Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.TikiTorchSprite),
																	data, pos)
		{
			CanBeKilled = false;
			CanCollide = false;
		}

		protected override BaseAI CreateAI()
		{
			return new AIThrownProjectile(this);
		}

		public override Entity Clone()
		{
			return new TikiTorch(data, new Vector2(X, Y));
		}

		public override Rectangle GetHitbox()
		{
			var w = 0.67;
			var h = 0.67;
			var l = Calc.Floor((X - w / 2) * Core.TileSize);
			var t = Calc.Floor((Y - 1 + (1 - h) / 2) * Core.TileSize);
			var r = Calc.Floor((X + w / 2) * Core.TileSize);
			var b = Calc.Floor((Y - (1 - h) / 2) * Core.TileSize);
			return Rectangle.FromLTRB(l, t, r, b);
		}
	}

	public class TikiTorcher : Entity, IThrower
	{
		public override bool ApplyMovementPhysics { get { return false; } }

		public override int Points { get { return 375; } }

		public TikiTorcher(string data, Franca.Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}

		public TikiTorcher(string data, Franca.Vector2 pos) : base(Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.TikiTorcherSprite),
																	data, 
																	pos)
		{
		}

		public void Throw(double alpha)
		{
			throwing = true;
			throwAlpha = alpha * 2;

			if (alpha >= 1)
				throwing = false;
		}

		/// <summary>
		/// The throw frame is hidden while dying, so the death texture shows.
		/// </summary>
		protected override SubTexture GetTex()
		{
			if (throwing && !Dying)
				return Sprite.GetPowerUp(throwAlpha);
			return base.GetTex();
		}

		/// <summary>
		/// Falls with normal gravity and without AI once stomped; Die adds its Points once.
		/// </summary>
		public override bool Stomped()
		{
			GravityScalar = 1;
			SetAI(null);
			Die();
			return true;
		}

		public override void Die()
		{
			// Normal gravity is reset here too, so a death that does not come through Stomped also
			// falls normally.
			GravityScalar = 1;
			base.Die();
		}

		protected override BaseAI CreateAI()
		{
			// Patrol bounds are two tiles either side of X as it is when the AI is created.
			return new AITorcher(this) { 
				ProjectileMaxCount = 1, 
				ThrowAnimFrames = 30, 
				MinX = X - 2, 
				MaxX = X + 2,
				JumpPeriodScalar = 0.75,
				ThrowPeriodScalar = 0.5
			};
		}

		public override Entity Clone()
		{
			return new TikiTorcher(data, new Vector2(X, Y));
		}

		bool throwing = false;
		double throwAlpha = 0;

		public void SetDifficulty(int n)
		{
			// nothing atm
		}
	}

    /// <summary>
    /// Block tile that can be bonked once to release a power-up sitting at its position.
    /// </summary>
    public class TileEntity : Entity
    {
        public enum Animation
        {
            Normal,
            Bonked,
            Spent
        }

        public override bool ApplyMovementPhysics { get { return false; } }

        public override bool IsEnemy { get { return false; } }

        /// <summary>
        /// Map cell (x, y) becomes an entity at the bottom centre of that cell, snapped like
        /// PowerUp positions.
        /// </summary>
        public TileEntity(SuperBernieWorld.Maps.MapInstance map, int x, int y, SuperBernieWorld.Sprites.Sprite sprite) : base(sprite, null, Entity.SnapPositionToTile(new Vector2(x + 0.5, y + 1)))
        {
            this.map = map;
            mapX = x;
            mapY = y;
            
            ApplyPhysics = false;
            RenderOffset = Vector2.Zero;
            DoNotAutoActivate = true;
        }

        protected override SubTexture GetTex()
        {
            switch (anim)
            {
                // Unknown values fall through to the Normal animation.
                default:
                case Animation.Normal:
                    return Sprite.GetStanding(frame);
                case Animation.Bonked:
                    return Sprite.GetJumping(frame);
                case Animation.Spent:
                    return Sprite.GetMoving(frame);
            }
        }

        /// <summary>
        /// Ignored while its AI is still running or once spent. Clearing AI and Activated lets
        /// Activate start a fresh AITileEntity, and spent then blocks further bonks.
        /// </summary>
        public virtual void Bonk(SuperBernieWorld.Maps.MapInstance map, int tileX, int tileY)
        {
            if ((AI != null && !AI.Done) || spent)
                return;

            for (int i = 0; i < map.Entities.Count; i++)
            {
                var powerUp = map.Entities[i] as PowerUp;
                // Exact equality works because both positions come from SnapPositionToTile.
                if (powerUp != null && powerUp.X == X && powerUp.Y == Y)
                    powerUp.Activate();
            }
            AI = null;
            Activated = false;
            Activate();
            spent = true;
        }

        protected override BaseAI CreateAI()
        {
            return new AITileEntity(this);
        }

        public void SetAnim(Animation anim)
        {
            this.anim = anim;
        }

        public override Entity Clone()
        {
            throw new NotSupportedException();
        }

        SuperBernieWorld.Maps.MapInstance map;
        int mapX, mapY;

        Animation anim = Animation.Normal;

        bool spent = false;
    }

	/// <summary>
	/// Pop-up enemy driven by AIPopup.
	/// </summary>
	public class Trashman : Entity
	{
		public override bool ApplyMovementPhysics { get { return false; } }

		public override int Points { get { return 200; } }

		public Trashman(string data, Franca.Rectangle area)
			: this(data, Entity.PositionFromArea(area))
		{
		}

        public Trashman(string data, Franca.Vector2 pos) : base(Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.TrashmanSprite),
																	data, 
																	pos)
		{
        }

		/// <summary>
		/// Sets Dead, adds its Points and plays the stomp sound without calling the base Die, so it
		/// does not hop.
		/// </summary>
		public override void Die()
		{
			Dead = true;
			Score.Value += Points;
			Audio.PlaySound(AssetType.SfxStomp, 1, 1);
			DeathAudioPlayed = true;
		}

		protected override BaseAI CreateAI()
		{
			return new AIPopup(this);
		}

        public override Entity Clone()
        {
			return new Trashman(data, new Vector2(X, Y));
        }
    }
}

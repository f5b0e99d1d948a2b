/*
 * Holds animation frame lists for each state of a sprite that is SizeX by SizeY tiles, and picks a
 * frame from a state and a frame counter. Each getter falls back to another state when its list is
 * null or empty, ending at standing. Standing in turn falls back to moving, so at least one of
 * those two must have frames. MakeFrame cuts frames out of a texture in tile units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Franca;

namespace SuperBernieWorld.Sprites {
	public class Sprite {
		List<SubTexture> standing;
		List<SubTexture> moving;
		List<SubTexture> skidding;
		List<SubTexture> jumping;
		List<SubTexture> falling;
		List<SubTexture> dying;
		List<SubTexture> idle;
		List<SubTexture> crouching;
		List<SubTexture> powerUp;

		public int SizeX { get; private set; }
		public int SizeY { get; private set; }

		/// <summary>
		/// Falls back to 8 when there are no power-up frames.
		/// </summary>
		public int PowerUpFrames => powerUp?.Count > 0 ? powerUp.Count : 8;

		public Sprite(
			int sizeX, int sizeY,
			List<SubTexture> standing = null,
			List<SubTexture> moving = null,
			List<SubTexture> skidding = null,
			List<SubTexture> jumping = null,
			List<SubTexture> falling = null,
			List<SubTexture> dying = null,
			List<SubTexture> idle = null,
			List<SubTexture> crouching = null,
			List<SubTexture> powerUp = null
		) {
			SizeX = sizeX;
			SizeY = sizeY;
			this.standing = standing;
			this.moving = moving;
			this.skidding = skidding;
			this.jumping = jumping;
			this.falling = falling;
			this.dying = dying;
			this.idle = idle;
			this.crouching = crouching;
			this.powerUp = powerUp;
		}

		public SubTexture GetStanding(double frame) { int _; return GetStanding(frame, out _); }
		/// <summary>
		/// The out index is the index actually used, even when a fallback list supplied it; the
		/// counter is floored and then wrapped, so 9.7 over 9 frames gives index 0.
		/// </summary>
		public SubTexture GetStanding(double frame, out int f) {
			if (standing == null || standing.Count == 0) {
				var frames = moving;
				f = Calc.Mod(Calc.Floor(frame), frames.Count);
				return frames[f];
			}
			else {
				var frames = standing;
				f = Calc.Mod(Calc.Floor(frame), frames.Count);
				return frames[f];
			}
		}
		public SubTexture GetIdle(double frame) { int _; return GetIdle(frame, out _); }
		public SubTexture GetIdle(double frame, out int f) {
			// Idle, crouching, dying and power-up fall back straight to standing.
			if (idle == null || idle.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = idle;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetCrouching(double frame) { int _; return GetCrouching(frame, out _); }
		public SubTexture GetCrouching(double frame, out int f) {
			if (crouching == null || crouching.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = crouching;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetMoving(double frame) { int _; return GetMoving(frame, out _); }
		public SubTexture GetMoving(double frame, out int f) {
			if (moving == null || moving.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = moving;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetSkidding(double frame) { int _; return GetSkidding(frame, out _); }
		public SubTexture GetSkidding(double frame, out int f) {
			// Skidding and jumping fall back to moving; falling falls back to jumping, then to
			// moving, then to standing.
			if (skidding == null || skidding.Count == 0) {
				return GetMoving(frame, out f);
			}
			var frames = skidding;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetJumping(double frame) { int _; return GetJumping(frame, out _); }
		public SubTexture GetJumping(double frame, out int f) {
			if (jumping == null || jumping.Count == 0) {
				return GetMoving(frame, out f);
			}
			var frames = jumping;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetFalling(double frame) { int _; return GetFalling(frame, out _); }
		public SubTexture GetFalling(double frame, out int f) {
			if (falling == null || falling.Count == 0) {
				return GetJumping(frame, out f);
			}
			var frames = falling;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetDying(double frame) { int _; return GetDying(frame, out _); }
		public SubTexture GetDying(double frame, out int f) {
			if (dying == null || dying.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = dying;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetPowerUp(double frame) { int _; return GetPowerUp(frame, out _); }
		public SubTexture GetPowerUp(double frame, out int f) {
			if (powerUp == null || powerUp.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = powerUp;
			f = Calc.Mod(Calc.Floor(frame), frames.Count);
			return frames[f];
		}
		public SubTexture GetPowerDown(double frame) { int _; return GetPowerDown(frame, out _); }
		public SubTexture GetPowerDown(double frame, out int f) {
			// Plays the power-up frames backwards: frame 0 gives floor(-0.0001) = -1, which wraps
			// to the last frame, and frame 1 gives the one before it; the small offset keeps whole
			// counters from landing on the first frame.
			if (powerUp == null || powerUp.Count == 0) {
				return GetStanding(frame, out f);
			}
			var frames = powerUp;
			f = Calc.Mod(Calc.Floor(-frame - 0.0001), frames.Count);
			return frames[f];
		}

		/// <summary>
		/// Tile coordinates and sizes are multiplied by Core.TileSize to give the pixel rectangle.
		/// </summary>
		static public SubTexture MakeFrame(Texture tex, int charX, int charY, int width, int height) {
			return new SubTexture(tex, new Rectangle(charX * Core.TileSize, charY * Core.TileSize, width * Core.TileSize, height * Core.TileSize));
		}
		/// <summary>
		/// Same, but offset from a pixel corner such as a tileset's source rectangle; charX 8 and
		/// charY 2 start 8 tiles right and 2 tiles down from it.
		/// </summary>
		static public SubTexture MakeFrame(Texture tex, int left, int top, int charX, int charY, int width, int height) {
			return new SubTexture(tex, new Rectangle(left + charX * Core.TileSize, top + charY * Core.TileSize, width * Core.TileSize, height * Core.TileSize));
		}
	}
}

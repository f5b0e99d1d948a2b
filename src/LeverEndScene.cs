/*
 * Scripted end-of-level sequence run as a coroutine: each yielded value marks one frame, 1 while
 * steps play and falling toward 0 in the closing walk. It marks the boss AI defeated, optionally
 * plays the Cheeto dialogue scene, flips the lever, removes the drawbridge column by column, drops
 * the boss, scrolls to the castle, walks the player there and counts down votes and score. Waits
 * use real time, while the drawbridge uses game time. It writes shared state on the Game,
 * renderer, Score and map tiles as it goes.
 */
using System;
using Franca;
using Franca.Audio;
using Franca.Tweening;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Entities;
using static SuperBernieWorld.Core;
using static Franca.Calc;
using System.Collections.Generic;
using System.Linq;

namespace SuperBernieWorld {
	public static class LeverEndScene {
		/// <summary>
		/// Casts the boss to Cheeto, so any other IBoss throws. Both scroll targets are computed
		/// before the lever is activated, so they are clamped to the width the lever still limits;
		/// ScrollOverride stays on after this returns.
		/// </summary>
		static IEnumerable<double> TrumpCutscene(Bernie player, MapInstance map, Game game, IBoss boss, GameRenderer renderer) {
			foreach (var ent in map.Entities) {
				(ent as RoseProjectile)?.Die();
			}
			Cheeto cheeto = (Cheeto)boss;
			int baseScroll = renderer.ClampScroll(renderer.Scroll, renderer.GetClampWidth(map));
			int targetScroll = renderer.ClampScroll(renderer.Scroll + 1000, renderer.GetClampWidth(map));
			renderer.ScrollOverride = true;
			map.Lever.Activate();
			// The tween drives Scroll directly; the loop below only yields until it finishes.
			BaseTween<double> tween = (BaseTween<double>)Tween.Double().From(0).To(1).Duration(1.25).OnTick(v => {
				renderer.Scroll = Floor((Lerp(baseScroll, targetScroll, v)));
			}).Start();
			while (tween.State != TweenState.Finished) {
				yield return 1;
			}
			TimeSpan startTime = Time.Real;
			// wait for 2 seconds
			while (Time.Real - startTime < TimeSpan.FromSeconds(2)) {
				yield return 1;
			}
			TimeSpan frameStartTime = Time.Game;
			// Power-down frames follow game time since this point, passing elapsed game seconds
			// times 3 to GetPowerDown.
			cheeto.TextureOverride = () => {
				return cheeto.Sprite.GetPowerDown((Time.Game - frameStartTime).TotalSeconds * 3);
			};
			string presidentSpeech = "Please don't kick me out of the White House! How will I make money if I'm not president??";
			TimeSpan chatAccumulator = TimeSpan.Zero;
			TimeSpan timePerChar = TimeSpan.FromSeconds(1.0 / 30.0);
			game.CheetoDialogueLen = 0;
			game.CheetoDialogue = presidentSpeech;
			// Typewriter: each 1/30 s of real time reveals one character, so at 60 fps a character
			// appears every second frame; the voice plays at most once per frame, when the length
			// reaches a multiple of 3.
			while (game.CheetoDialogueLen < presidentSpeech.Length) {
				bool playedVoice = false;
				chatAccumulator += Time.RealElapsed;
				while (chatAccumulator >= timePerChar) {
					game.CheetoDialogueLen++;
					chatAccumulator -= timePerChar;
					if (!playedVoice && game.CheetoDialogueLen % 3 == 0) {
						Audio.PlaySound(AssetType.SfxChat, 1, 1.15);
						playedVoice = true;
					}
				}
				yield return 1;
			}
			// The inner loop can step past the text length in one frame, so the count is set back
			// to the exact length.
			game.CheetoDialogueLen = presidentSpeech.Length;
			startTime = Time.Real;
			// wait for 3 seconds
			while (Time.Real - startTime < TimeSpan.FromSeconds(3)) {
				yield return 1;
			}
			// Walks at half speed until the right edge of the player's collision box passes the
			// lever's column.
			player.SpeedScalar = 0.5;
			while (true) {
				player.Move(InputDirection.Right);
				player.GetCollisionInfo(out _, out _, out var collisionV);
				if (collisionV.Right > Floor(map.Lever.X)) {
					break;
				}
				yield return 1;
			}
			game.CheetoDialogue = null; // get rid of the message
		}
		public static IEnumerable<double> Routine(Bernie player, MapInstance map, Game game, IBoss boss, GameRenderer renderer) {
			player.StopBernieFist();
			Entity bossEnt = (Entity)boss;
			AIThrower bossAi = bossEnt?.AI as AIThrower;
			if (bossAi != null) {
				bossAi.BossDefeat = true;
			}
			Audio.Music.StopAllInstances();
			// One 60 Hz frame in ticks: 10,000,000 / 60 rounds to 166,667.
			TimeSpan frameTime = TimeSpan.FromTicks(Round(TimeSpan.TicksPerSecond / 60.0));
			player.CanBeKilled = false;
			if (boss != null && boss.IsFlamingHotCheeto) {
				// special cutscene for beating Cheeto 1 boss fight
				foreach (var step in TrumpCutscene(player, map, game, boss, renderer)) {
					yield return step;
				}
			} else {
				// make sure bernie is above the lever
				player.Y = Math.Min(player.Y, map.Lever.Y);
			}
			// Waits until the player has landed and the boss has finished jumping; the boss AI is
			// ticked by hand here, because entities are not updated while an end routine runs.
			while (!player.OnGround || bossAi != null && bossAi.Jumping) { // wait for jump to finish
				bossAi?.Tick();
				yield return 1;
			}
			TimeSpan startTime = Time.Real;
			// stop for a sec
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5)) {
				player.Face(Direction.Left);
				yield return 1;
			}
			map.Lever.FlipLever();
			// bounce boss
			Audio.PlaySound(AssetType.SfxBounce, 1, 2.5);
			boss?.TextureOverride = () => {
				return bossEnt.Sprite.GetFalling(0);
			};
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5)) {
				yield return 1;
			}
			// remove the drawbridge 1 tile per 8 frames
			Func<int, bool> RemoveDrawbridgeTile = (int x) => {
				if (x < 0) {
					return false;
				}
				var anyRemoved = false;
				foreach (var layer in map.Layers) {
					if (layer.Tiles != null && x >= layer.Area.Left && x < layer.Area.Right) {
						for (int y = 0; y < map.Height; y++) {
							var tile = layer.Tiles[x, y];
							if (tile.Tile == 133) { // hard coding is bad ok
								layer.Tiles[x, y] = new TileID();
								anyRemoved = true;
							} else if (tile.Tile == 101) {
								layer.Tiles[x, y] = new TileID();
							}
						}
					}
				}
				return anyRemoved;
			};
			// Starts one column left of the lever and moves left.
			int drawbridgeX = Floor(map.Lever.X) - 1;
			TimeSpan drawbridgeElapsed = TimeSpan.Zero;
			while (true) {
				drawbridgeElapsed += Time.GameElapsed;
				// Every 8 frame times of game time (about 0.133 s) one column goes, at most one
				// per yielded frame even if more time has built up.
				if (drawbridgeElapsed >= frameTime.Multiply(8)) {
					if (!RemoveDrawbridgeTile(drawbridgeX--)) {
						break;
					}
					Audio.PlaySound(AssetType.SfxBounce, 1, 0.67);
					drawbridgeElapsed -= frameTime.Multiply(8);
				}
				yield return 1;
			}
			// wait a little
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1)) {
				yield return 1;
			}
			// fall
			var fallSound = Audio.PlaySound(AssetType.SfxFlag, 1, 1);
			TimeSpan fallTime = TimeSpan.FromSeconds(1);
			double fallBaseY = bossEnt?.Y ?? 0;
			// Boss Y is tweened from its current value to 15 over one second; with no boss this
			// only waits the second out.
			BaseTween<double> tween = (BaseTween<double>)Tween.Double().From(0).To(1).Duration(fallTime).OnTick(v => {
				bossEnt?.Y = Lerp(fallBaseY, 15, v);
			}).Start();
			while (tween.State != TweenState.Finished) {
				yield return 1;
			}
			fallSound.Stop();
			Audio.PlaySound(AssetType.SfxBounce, 1, 0.33);
			if (boss != null && boss.IsFlamingHotCheeto) {
				boss.TextureOverride = () => {
					return bossEnt.Sprite.GetCrouching(0);
				};
				// The Cheeto boss's Points are added to the score only in this branch.
				Score.Value += bossEnt.Points;
			}
			// scroll the screen to the end
			int baseScroll = renderer.ClampScroll(renderer.Scroll, renderer.GetClampWidth(map));
			// The target ignores the lever limit, and Activate plus ScrollOverride let the tween
			// reach it; the override is dropped afterwards so normal player following resumes.
			int targetScroll = renderer.GetUnclampedScroll(player);
			renderer.ScrollOverride = true;
			map.Lever.Activate();
			tween = (BaseTween<double>)Tween.Double().From(0).To(1).Duration(1.25).OnTick(v => {
				renderer.Scroll = Floor((Lerp(baseScroll, targetScroll, v)));
			}).Start();
			while (tween.State != TweenState.Finished) {
				yield return 1;
			}
			renderer.ScrollOverride = false;
			// wait
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(0.5)) {
				yield return 1;
			}
			// walk to the castle
			player.SpeedScalar = 0.5;
			bool playedMusic = false;
			// Victory music starts once, when the player is one column past the lever.
			while (player.X < map.Lever.X + 10.5) { // so player is 2 blocks off of the castle door
				player.Move(InputDirection.Right);
				if (!playedMusic && player.X >= map.Lever.X + 1) {
					playedMusic = true;
					Audio.PlayMusic(AssetType.MusVictory, false);
				}
				yield return 1;
			}
			game.ShowEndText = true;
			game.ShowDefeatText = true;
			// wait 1.5 seconds
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1.5)) {
				yield return 1;
			}
			// show score
			TimeSpan accumulator = TimeSpan.Zero;
			ISoundInstance scoreSound = null;
			game.ShowEndVotes = true;
			while (Score.Votes > 0) {
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Votes > 0) {
					accumulator -= frameTime;
					Score.Votes--;
					game.LevelEndVotes++;
					scoreSound?.Stop();
					scoreSound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
				}
				yield return 1;
			}
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(1)) {
				yield return 1;
			}
			game.ShowEndScore = true;
			// Score drains 50 per frame time and stops at 0; the sound plays only while at least
			// 50 remain, so 120 goes to 70, 20, 0 with sounds on the first two steps.
			while (Score.Value > 0) {
				accumulator += Time.RealElapsed;
				while (accumulator >= frameTime && Score.Value > 0) {
					accumulator -= frameTime;
					if (Score.Value >= 50) { // prevent playing sound on possible .000000001
						game.LevelEndVotes++;
						scoreSound?.Stop();
						scoreSound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
					}
					Score.Value = Math.Max(0, Score.Value - 50);
				}
				yield return 1;
			}
			startTime = Time.Real;
			while (Time.Real - startTime < TimeSpan.FromSeconds(2)) {
				yield return 1;
			}
			// player goes off the screen
			startTime = Time.Real;
			TimeSpan fadeTime = TimeSpan.FromSeconds(2);
			// Yields the remaining fraction of the 2-second walk: after 0.5 s it yields 0.75.
			while (Time.Real - startTime < fadeTime) {
				player.Move(InputDirection.Right);
				yield return 1.0 - (Time.Real - startTime).TotalSeconds / fadeTime.TotalSeconds;
			}
			yield return 0; // kill immediately
		}
	}
}

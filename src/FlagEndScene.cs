/*
 * Coroutine for the end-of-level sequence at the flagpole. It lowers the flag, walks the player
 * off to the right, moves votes and score into the level-end total, waits for a frame-count
 * boundary, and then drives a bus across the screen. Each stage yields once per frame and writes
 * its progress to the map, the player or the Game's display fields. The yielded values stay 1.0
 * until the bus stage, where they fall toward 0, and the routine ends by yielding 0.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Franca;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;
using Franca.Audio;

namespace SuperBernieWorld
{
    public static class FlagEndScene
    {
        public static IEnumerable<double> Routine(Bernie player, MapInstance map, Game game)
        {
            player.StopBernieFist();

            Audio.Music.StopAllInstances();

            // The player stays unkillable for the rest of the scripted sequence.
            player.CanBeKilled = false;

            double flagStartY = map.FlagY;
            var startTime = Time.Real;
            // The drop takes 0.15 seconds per unit of distance between FlagY and FlagPoleBaseY, so
            // a gap of 80 takes 12 seconds.
            var flagDuration = TimeSpan.FromSeconds((map.FlagPoleBaseY - map.FlagY) * 0.15);
            ISoundInstance flagSound = Audio.PlaySound(AssetType.SfxFlag, 1.0, 1.0);

            while (Time.Real - startTime < flagDuration)
            {
                double multiplier = Calc.Clamp((Time.Real - startTime).TotalSeconds / flagDuration.TotalSeconds, 0.0, 1.0);
                map.FlagY = Calc.Lerp(flagStartY, map.FlagPoleBaseY, multiplier);

                yield return 1.0;
            }

            // Snaps the flag to the exact base, because the loop's last frame can stop short of
            // it.
            map.FlagY = map.FlagPoleBaseY;

            if (flagSound != null)
            {
                if (flagSound.State == AudioState.Playing)
                {
                    flagSound.Stop();
                }
            }

            // The player walks at half speed until 8.5 units past FlagX, and the victory track
            // starts once, when the player reaches FlagX + 1.
            player.SpeedScalar = 0.5;

            var playedMusic = false;
            while (player.X < map.FlagX + 8.5)
            {
                player.Move(InputDirection.Right);
                if (!playedMusic && player.X >= map.FlagX + 1.0)
                {
                    playedMusic = true;
                    Audio.PlayMusic(AssetType.MusVictory, loop: false);
                }

                yield return 1.0;
            }

            game.ShowEndText = true;

            startTime = Time.Real;
            while (Time.Real - startTime < TimeSpan.FromSeconds(1.5))
            {
                yield return 1.0;
            }

            TimeSpan accumulator = TimeSpan.Zero;
            // 166666.67 ticks is 1/60 second. The accumulator turns real time into whole steps, so
            // a 0.05-second frame moves 3 votes.
            var frameTime = TimeSpan.FromTicks((long)Calc.Round(166666.6666666666 /* 60fps */));
            ISoundInstance scoreSound = null;

            game.ShowEndVotes = true;
            // Each step moves one vote into LevelEndVotes and restarts the chat sound, stopping
            // the previous instance first so the sounds never overlap.
            while (Score.Votes > 0)
            {
                accumulator += Time.RealElapsed;
                while (accumulator >= frameTime && Score.Votes > 0)
                {
                    accumulator -= frameTime;
                    Score.Votes--;
                    game.LevelEndVotes++;
                    scoreSound?.Stop();
                    scoreSound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
                }
                yield return 1.0;
            }

            startTime = Time.Real;

            while (Time.Real - startTime < TimeSpan.FromSeconds(1.0))
            {
                yield return 1.0;
            }

            game.ShowEndScore = true;

            // Score drains by 50 per step, reusing the accumulator's leftover time. Each step that
            // starts with at least 50 also adds a vote, so a score of 420 gives 8 votes and then
            // one more step that clears the remaining 20.
            while (Score.Value > 0)
            {
                accumulator += Time.RealElapsed;
                while (accumulator >= frameTime && Score.Value > 0)
                {
                    accumulator -= frameTime;

                    if (Score.Value >= 50)
                    {
                        game.LevelEndVotes++;
                        scoreSound?.Stop();
                        scoreSound = Audio.PlaySound(AssetType.SfxChat, 0.75, 0.67);
                    }
                    Score.Value = Math.Max(0, Score.Value - 50);
                }
                yield return 1.0;
            }

            /* This sequence waits a moment and then waits until
               the frame rule frames have returned to the start of the cycle */

            startTime = Time.Real;
            while (Time.Real - startTime < TimeSpan.FromSeconds(1.825))
            {
                yield return 1.0;
            }

            int frameRuleFrames;
            do
            {
                // Polls every frame until FrameRuleTime, counted in 60ths of a second, is a
                // multiple of 21. At least one yield happens even if the first reading already is.
                frameRuleFrames = (game.FrameRuleTime.TotalSeconds * 60).Floor();
                yield return 1.0;
            } while (frameRuleFrames % 21 != 0);

            /* And then the bus comes by... */

            var busSprite = Assets.Get<Sprite>(AssetType.BusSprite);
            var busStart = Time.Game;
            var busDuration = TimeSpan.FromSeconds(3);

            // Over 3 seconds of game time, the bus moves from one sprite width off the left edge
            // to one sprite width past the right edge, and BusPickedUp is set from the halfway
            // point. The yield stays 1.0 until two thirds of the way, then falls; for example, it
            // is 0.5 at multiplier 5/6.
            while (Time.Game - busStart < busDuration)
            {
                double multiplier = (Time.Game - busStart).Divide(busDuration);
                game.BusX = (Calc.Lerp(-busSprite.SizeX * Core.TileSize, busSprite.SizeX * Core.TileSize + Core.ScreenWidth, multiplier)).Floor();
                if (multiplier >= 0.5) game.BusPickedUp = true;
                yield return Math.Min((1.0 - multiplier) * 3.0, 1.0);
            }

            yield return 0.0;
        }
    }
}

/*
 * Runs one playable level: the constructor derives world and level from a wrapped map index, seeds
 * the shared random generator, builds the map instance and picks the player. Start and Stop hook
 * and unhook the global spawn events, and Update then drives activation, AI, physics, cleanup, the
 * countdown timer, coin pickup and the checks that end the level. Input handlers route presses
 * either to the open menu or to the player, and only while PlayerControl holds. Once a level-end
 * coroutine is assigned it sets the fade alpha every frame, and when it finishes Update swaps in
 * the next mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Coroutines;
using Franca;
using Franca.Audio;
using Franca.Tweening;
using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld
{
	public class Game : Mode
	{
		/// <summary>
		/// levelEndRoutine is only ever assigned non-null here, so control is lost for good in this
		/// instance; a retry or the next level builds a new Game.
		/// </summary>
		public bool PlayerControl => levelEndRoutine == null;
		public override bool DoTransition => PlayerControl;
		
		private double alpha = 1;
		public override double Alpha => alpha;

		public bool ShowEndText { get; set; }
		public bool ShowDefeatText { get; set; }
		public bool ShowEndVotes { get; set; }
		public int LevelEndVotes { get; set; }
		public bool ShowEndScore { get; set; }

		public string CheetoDialogue { get; set; }
		public int CheetoDialogueLen { get; set; }

		public int? BusX { get; set; }
		public bool BusPickedUp { get; set; }

		private const string TutorialText = "Move {0}{1}{5}\r\nJump {2}\r\nRun/Fire {3}\r\nCrouch {4}{7}\r\n{6}";

		private GameRenderer renderer;
		private Bernie player;
		private MapInstance map;
		private Map background;
		private TimeSpan physicsAccumulator;
		private List<Entity> removeList = new List<Entity>();

		private int mapIndex;
		private MenuStack menu = new MenuStack();
		private bool paused;

		private TimeSpan timer;
		private bool playingMusic;
		private bool playingMusicFast;
		private ISoundInstance coinSound;
		private TimeSpan startedTime;
		/// <summary>
		/// While the timer is at or below this many seconds it runs at two-thirds speed, so the
		/// last 3 displayed seconds take 4.5 seconds of game time.
		/// </summary>
		private const int timerGraceSeconds = 3;
		public TimeSpan FrameRuleTime => Time.Game - startedTime;

		private Menu exitMenu;
		/// <summary>
		/// Set when a menu consumes a primary-button press, so that the same held press does not
		/// then jump or shoot once the menu closes; the next release clears it.
		/// </summary>
		private bool cancelButtonPress;

		private int world;
		private int level;
		private string name;
		private string shortName;
		private string gopName;
		private bool finishedLevel;

		private Coroutine<double> levelEndRoutine;
		private HashSet<Entity> spawnedEntities = new HashSet<Entity>();
		private List<Particle> particles = new List<Particle>();

		public Game(Container parent, int mapIndex) : base(parent)
		{
			Console.WriteLine("Creating 'Game' mode");
			// Map index n gives world n/3+1 and level n%3+1, so index 7 is world 3, level 2. The
			// name index ((world-1)*3+level-1) works out to the same wrapped index.
			this.mapIndex = Calc.Mod(mapIndex, Assets.Maps.Count);
			world = this.mapIndex / 3 + 1;
			level = this.mapIndex % 3 + 1;
			name = Assets.MapNames[((world - 1) * 3 + level - 1) % Assets.MapNames.Count];
			shortName = Assets.MapNamesShort[((world - 1) * 3 + level - 1) % Assets.MapNames.Count];
			gopName = Assets.GopNames[((world - 1) % Assets.GopNames.Count)];
			
			Core.Random = new RNG((world * 10847 | level * 10847 << 16) ^ (name ?? "missing state name").GetUniqueHash() ^ (gopName ?? "missing republican name").GetUniqueHash());
			
			map = Assets.Maps[this.mapIndex].MakeInstance();
			// The castle background is used on level 3 and the parallax one otherwise, offset by
			// world-1 within the asset enum.
			background = Assets.Get<Map>((level == 3 ? AssetType.World1CastleBg : AssetType.World1ParallaxBg) + (world - 1));
			renderer = new GameRenderer
			{
				Map = map,
				Background = background
			};

			// Picks the leftmost Bernie; First throws if the map has none.
			player = map.Entities.Where(e => e is Bernie).OrderBy(e => e.X).Select(e => (Bernie) e).First();

			switch (Core.BernieState)
			{
				case BernieState.Large:
					player.SetLarge();
					break;
				case BernieState.Rose:
					player.SetRose();
					break;
			}
			
			menu = new MenuStack();

			exitMenu = new Menu(new[]
			{
				new MenuOption("Exit to title?", 128, 104, HAlign.Center),
				new MenuOption("Yes", 96, 120, HAlign.Center, () =>
				{
					Parent.StartTitle();
				}),
				new MenuOption("No", 160, 120, HAlign.Center, () =>
				{
					menu.Cancel();
				}, null, null, false)
			})
			{
				Selected = 1
			};

			// Only the first boss found gets a difficulty, set to the zero-based world number.
			map.Entities.Where(e => e is IBoss).Select(e => (IBoss) e).FirstOrDefault()?.SetDifficulty(world - 1);
		}

		public override void Start()
		{
			Console.WriteLine("Starting 'Game' mode");
			Console.WriteLine($"World {world}, level {level}");

			// The time limit scales with map width, so a map 200 wide gets 180 seconds.
			timer = TimeSpan.FromSeconds(0.9 * map.Width);
			Score.Reset();
			Physics.Reset();

			// These handlers must be removed in Stop, or an old Game would keep collecting
			// entities spawned in later modes.
			Core.OnSpawnEntity += SpawnEntity;
			Core.OnSpawnParticle += SpawnParticle;

			startedTime = Time.Game;
		}

		public override void Stop()
		{
			Core.OnSpawnEntity -= SpawnEntity;
			Core.OnSpawnParticle -= SpawnParticle;
		}

		private void SpawnParticle(Particle p)
		{
			particles.Add(p);
		}

		private void SpawnEntity(Entity ent)
		{
			spawnedEntities.Add(ent);
		}

		public override void Move(InputDirection dir)
		{
			if (paused) return;
			if (menu.InMenu()) return;
			if (!PlayerControl) return;

			if (dir == InputDirection.Right) player.Move(InputDirection.Right);
			if (dir == InputDirection.Left) player.Move(InputDirection.Left);
			if (dir == InputDirection.Down) player.Crouch();
		}

		public override void MainButton(bool held)
		{
			if (paused) return;
			if (menu.InMenu()) return;
			if (!PlayerControl) return;

			// Input reports a release as held == false, which ends any suppression left over from
			// a menu press.
			if (!held) cancelButtonPress = false;
			if (cancelButtonPress) return;
			
			player.Jump(held);
		}

		public override void AltButton(bool held)
		{
			if (paused) return;
			if (menu.InMenu()) return;
			if (!PlayerControl) return;

			if (!held) cancelButtonPress = false;
			if (cancelButtonPress) return;

			// Holding the alternate button runs, and releasing it fires.
			if (held) player.Run();
			else player.Shoot();
		}

		public override void Navigate(InputDirection dir)
		{
			if (menu.InMenu())
			{
				menu.Move(dir);
			}
		}

		public override void Accept(bool primaryButton)
		{
			// The non-primary button pauses when no menu is open; the primary button only acts
			// inside a menu.
			if (!primaryButton)
			{
				if (menu.InMenu())
				{
					menu.Accept();
				}
				else
				{
					paused = !paused;
				}
			}
			else
			{
				if (menu.InMenu())
				{
					menu.Accept();
					cancelButtonPress = true;
				}
			}
		}

		public override void OpenUrl(InputDevice device)
		{
		}

		public override void Cancel(bool primaryButton)
		{
			if (!primaryButton)
			{
				if (menu.InMenu())
				{
					menu.Cancel();
				}
				else
				{
					// The first press from gameplay unpauses, and only an unpaused game opens the
					// exit prompt, whose "No" option is preselected.
					if (paused)
					{
						paused = false;
					}
					else
					{
						Menu.PlayCancelSound();
						menu.Open(exitMenu);
					}
				}
			}
			else
			{
				if (menu.InMenu())
				{
					menu.Cancel();
					cancelButtonPress = true;
				}
			}
		}

		public void Embiggen()
		{
			if (player == null) return;
			player.PowerUp();
		}
		
		public void Ensmallen()
		{
			if (player == null) return;
			player.PowerDown();
		}
		
		public void Emfisten()
		{
			if (player == null) return;
			player.BernieFist();
		}

		public override TimeSpan GetElapsedGameTime(TimeSpan elapsed)
		{
			// A zero elapsed time freezes timers and physics during pauses, menus, death and power
			// changes. Update still runs then.
			if (paused) return TimeSpan.Zero;
			if (menu.InMenu()) return TimeSpan.Zero;
			if (player.Dying) return TimeSpan.Zero;

			if (player.PoweringUpDown) return TimeSpan.Zero;
			return elapsed;
		}

		private void PlayMusic(bool fast)
		{
			var track = level == 3 ? AssetType.MusCastle : AssetType.MusOverworld;
			// The fast track is the asset right after the normal one in the enum.
			if (fast) track++;

			Console.WriteLine("Playing music " + fast);
			
			Audio.Music.StopAllInstances();
			Audio.PlayMusic(track, true);
			
			// The two flags keep Update from restarting the same track every frame.
			if (fast)
				playingMusicFast = true;
			else
				playingMusic = true;
		}

		public override void Update()
		{
			if (!playingMusic)
				PlayMusic(false);
			
			// Gets the visible tile span widened by a margin of 4, used for activation and
			// off-screen culling.
			renderer.GetScreenTiles(out int left, out int right, 4);

			// A paused game with the menu open keeps updating so the menu stays live, with its
			// game time held at zero.
			if (paused && !menu.InMenu())
				return;

			if (levelEndRoutine != null && levelEndRoutine.Status != CoStatus.Ended)
			{
				// Each frame the coroutine yields the fade value that Alpha exposes.
				alpha = levelEndRoutine.Resume().ReturnValue;
				if (levelEndRoutine.Status == CoStatus.Ended)
				{
					if (finishedLevel)
					{
						if (level == 3)
						{
							// After level 3 of world 4 comes the end screen; another world's level
							// 3 starts the next world, and any other level goes through PreLevel
							// to the next map index.
							if (world == 4)
							{
								Parent.ChangeMode(new EndScreen(Parent));
							}
							else
							{
								Parent.StartGame(world, 0);
							}
						}
						else
						{
							Parent.ChangeMode(new PreLevel(Parent, new Game(Parent, mapIndex + 1), world, level + 1));
						}
						
					}
					else
					{
						// A level-end routine without finishedLevel comes from death, so the same
						// map is rebuilt as a retry.
						Parent.ChangeMode(new Game(Parent, mapIndex));
					}
				}
			}

			if (!player.PoweringUpDown && !player.Dying)
			{
				if (PlayerControl)
				{
					foreach (var entity in map.Entities)
					{
						if (entity.X >= left && entity.X <= right - 1 && !entity.DoNotAutoActivate)
						{
							entity.Activate();
						}
						
						// AI ticks and auto-activation only happen while the player has control,
						// so entities freeze in place during end scenes.
						if (!entity.Dying)
							entity.TickAI();
					}
				}

				Physics.Resolve(map, ref physicsAccumulator);
				
				foreach (var entity in map.Entities)
				{
					entity.Update();
					// The stomp sound plays once per non-player death, and DeathAudioPlayed keeps
					// it from repeating on later frames.
					if (entity.Dying && !entity.Dead && !entity.DeathAudioPlayed && !(entity is Bernie))
					{
						Audio.PlaySound(AssetType.SfxStomp);
						entity.DeathAudioPlayed = true;
					}
				}
			}
			else
			{
				player.Update();
			}

			// Removals are collected first so map.Entities is not changed while it is being
			// iterated.
			removeList.Clear();
			for (var i = 0; i < map.Entities.Count; i++)
			{
				var entity = map.Entities[i];
				
				if (entity.Dead)
				{
					removeList.Add(entity);
				}

				// Bouncing shells and rose projectiles are dropped once they leave the visible
				// span.
				if (entity is IShellEntity sh && sh.ShellState.Bouncing && (entity.X < left || entity.X > right - 1))
				{
					removeList.Add(entity);
				}

				if (entity is RoseProjectile && (entity.X < left || entity.X > right - 1))
				{
					removeList.Add(entity);
				}

				if (entity.Y >= Core.KillPlaneY)
				{
					entity.Die();
					removeList.Add(entity);
				}
			}

			foreach (var entity in removeList)
			{
				map.Entities.Remove(entity);
			}

			// Entities spawned through Core.OnSpawnEntity during this frame were buffered and only
			// join the map here, after every loop over the entities; the Contains check skips any
			// already present.
			foreach (var e in spawnedEntities)
			{
				if (!map.Entities.Contains(e))
				{
					map.Entities.Add(e);
					e.Activate();
				}
			}
			
			spawnedEntities.Clear();

			if (PlayerControl)
			{
				// For example, at 2.5 seconds left a 60 ms frame takes only 40 ms off the clock.
				timer -= timer.TotalSeconds <= timerGraceSeconds ? Time.GameElapsed.Divide(1.5) : Time.GameElapsed;

				if (timer < TimeSpan.Zero)
				{
					timer = TimeSpan.Zero;
					player.Die();
				}

				if (timer < TimeSpan.FromSeconds(30) && !playingMusicFast)
				{
					PlayMusic(true);
				}
			}

			// The end checks run in order — flag, boss or lever, then death — and each requires
			// PlayerControl, so the first one that fires in a frame wins.
			if (player.X >= map.FlagX && PlayerControl)
			{
				finishedLevel = true;
				levelEndRoutine = Coroutine.Create(FlagEndScene.Routine(player, map, this), false);
				player.SpeedX = 0;
				// Height above the flagpole base earns 100 per unit plus a flat 1000, so touching
				// 4.5 units above it gives 1450.
				Score.Value += (int) ((Math.Max(0, map.FlagPoleBaseY - player.Y) * 100 + 1000).Floor());
			}

			player.GetCollisionInfo(out var bounds, out _, out var subBounds);
			var boss = map.Entities.Where(e => e is IBoss).OrderBy(e => Math.Abs(player.X - e.X)).Select(e => (IBoss) e)
				.FirstOrDefault();
			var bossEntity = boss as Entity;

			// The boss that ends the level is the one nearest the player, and it triggers on the
			// right edge of the player's sub-bounds passing 9 units left of it.
			if (boss != null && boss.IsFlamingHotCheeto && subBounds.Right > (bossEntity.X - 9).Floor() && PlayerControl)
			{
				finishedLevel = true;
				levelEndRoutine = Coroutine.Create(LeverEndScene.Routine(player, map, this, boss, renderer), false);
				player.SpeedX /= 2;
			}
			else if (map.Lever != null && subBounds.Right > map.Lever.X.Floor() && PlayerControl)
			{
				finishedLevel = true;
				levelEndRoutine = Coroutine.Create(LeverEndScene.Routine(player, map, this, boss, renderer), false);
				player.SpeedX /= 2;
				Score.Value += 5000;
			}

			if (player.Dying && PlayerControl)
			{
				levelEndRoutine = Coroutine.Create(Died(player.Y >= Core.KillPlaneY), false);
			}

			foreach (var layer in map.Layers)
			{
				// Reset per layer, so each coin layer can play at most one coin sound per frame.
				var coinSoundPlayed = false;
				
				if (layer.IsCoinLayer)
				{
					// Every non-empty coin tile under the player's bounds is cleared and gives 1
					// vote and 3 points; tile indices are made relative to the layer's area.
					for (var y = bounds.Top; y < bounds.Bottom; y++)
					{
						for (var x = bounds.Left; x < bounds.Right; x++)
						{
							if (!layer.Area.Contains(x, y)) continue;
							if (layer.Tiles[x - layer.Area.Left, y - layer.Area.Top] == TileID.EmptySpace) continue;

							Score.Votes++;
							Score.Value += 3;
							layer.Tiles[x - layer.Area.Left, y - layer.Area.Top] = TileID.EmptySpace;

							if (coinSoundPlayed) continue;

							coinSoundPlayed = true;

							// Stopping the previous instance keeps quick pickups from stacking
							// overlapping sounds.
							coinSound?.Stop();
							coinSound = Audio.PlaySound(AssetType.SfxCoin);
						}
					}
				}
			}
		}

		private void RenderUI(SpriteBatch batch)
		{
			var font = Core.MainFont;
			
			// Under 11 seconds the timer digits flash by scaling their colour with a clamped wave
			// of real time.
			font.DrawInto(Calc.Floor(timer.TotalSeconds).ToString("D3", CultureInfo.InvariantCulture),
				new Rectangle(212, 16, 25, 10), timer.TotalSeconds < 11 ? Color.White * Calc.Clamp(Calc.Wave(Time.Real.TotalSeconds * 7.5 * Math.PI) * 1.5, 0, 1) : Color.White, HAlign.Right);
			font.DrawInto(Calc.Floor(Score.Votes).ToString("D2", CultureInfo.InvariantCulture),
				new Rectangle(219, 5, 18, 10), Color.White, HAlign.Right);
			font.DrawInto(Calc.Floor(Score.Value).ToString("D7", CultureInfo.InvariantCulture),
				new Rectangle(95, 2, 80, 28), Color.White, HAlign.Center, VAlign.Center);
			font.DrawInto(world.ToStringInvariant() + "-" + level.ToStringInvariant(),
				new Rectangle(49, 5, 25, 10), Color.White, HAlign.Left);
			font.DrawInto(shortName,
				new Rectangle(13, 16, 62, 10), Color.White, HAlign.Center);
		}

		public override void Render(SpriteBatch batch)
		{
			var font = Core.MainFont;

			// The map renderer draws the world and calls RenderUI for the HUD.
			renderer.Render(batch, player, particles, false, RenderUI, BusPickedUp);

			if (BusX != null)
			{
				batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.ClampBoth, null);
				var busSprite = Assets.Get<Sprite>(AssetType.BusSprite);
				var busFrame = busSprite.GetStanding(Time.Game.TotalSeconds * 8);
				// The bus is centred on BusX with its bottom at y 208.
				batch.Draw(busFrame, new Vector2(BusX.Value - busFrame.Width / 2d, 208 - busFrame.Height));
				batch.End();
			}
			
			if (mapIndex == 0)
			{
				// The tutorial text is drawn at map x 48 minus the clamped scroll, so it scrolls
				// away with the level.
				var scroll = renderer.ClampScroll(renderer.Scroll, map.Width);
				var fullscreenText = Parent.DisableAltEnter ? "" : "Fullscreen " + Core.ChrFullscreen.ToStringInvariant();
				var keyboardMoveGlyphs = Core.ControllerType == ControllerType.Keyboard
					? " / " + Core.ChrLeft2.ToStringInvariant() + Core.ChrRight2.ToStringInvariant()
					: "";
				var keyboardCrouchGlyph = Core.ControllerType == ControllerType.Keyboard
					? " / " + Core.ChrDown2.ToStringInvariant()
					: "";
				
				// Keyboards get the second set of move and crouch glyphs, and other controllers
				// get the second set of jump and fire glyphs.
				font.Draw(string.Format(TutorialText, 
					Core.ChrLeft.ToStringInvariant(), Core.ChrRight.ToStringInvariant(), Core.ChrMainBtn.ToStringInvariant() + (Core.ControllerType != ControllerType.Keyboard ? Core.ChrMainBtn2.ToStringInvariant() : ""), Core.ChrAltBtn.ToStringInvariant() + (Core.ControllerType != ControllerType.Keyboard ? Core.ChrAltBtn2.ToStringInvariant() : ""), Core.ChrDown.ToStringInvariant(), keyboardMoveGlyphs, fullscreenText, keyboardCrouchGlyph), 
					48 - scroll, 80, bucket: true);
			}

			if (CheetoDialogue != null)
			{
				font.DrawInto(CheetoDialogue, Rectangle.FromLTRB(40, 64, 216, 240), Color.White, HAlign.Center, maxLength: CheetoDialogueLen, scale: 1, bucket: true);
			}

			if (ShowEndText)
			{
				font.DrawAligned(name + " complete!", new Vector2(128, 88), Color.White, bucket: true);
			}
			
			if (ShowDefeatText)
			{
				font.DrawAligned("You have defeated " + gopName + "!", new Vector2(128, 104), Color.White, bucket: true);
			}
			
			if (ShowEndVotes)
			{
				// The votes and score rows move down 16 pixels when the defeat line takes their
				// place.
				font.DrawAligned("Votes", new Vector2(080, 104 + (ShowDefeatText ? 16 : 0)), Color.White, HAlign.Left, bucket: true);
				font.DrawAligned(LevelEndVotes.ToStringInvariant(), new Vector2(176, 104 + (ShowDefeatText ? 16 : 0)), Color.White, HAlign.Right, bucket: true);
			}
			
			if (ShowEndScore)
			{
				font.DrawAligned("Score", new Vector2(080, 120 + (ShowDefeatText ? 16 : 0)), Color.White, HAlign.Left, bucket: true);
				font.DrawAligned(Score.Value.ToStringInvariant(), new Vector2(176, 120 + (ShowDefeatText ? 16 : 0)), Color.White, HAlign.Right, bucket: true);
			}

			if (menu.InMenu())
			{
				menu.Render(batch);
			}
		}

		private IEnumerable<double> Died(bool fellOffMap)
		{
			Audio.Music.StopAllInstances();

			if (fellOffMap)
			{
				Audio.PlayMusic(AssetType.MusDeath, false);
				var startTime = Time.Real;
				var duration = TimeSpan.FromSeconds(4.4);

				while (Time.Real - startTime < duration)
				{
					// Alpha stays at 1 until the last second of the 4.4, then falls linearly; at
					// 3.9 seconds it is 0.5.
					yield return 1d - Calc.Clamp((Time.Real - startTime).TotalSeconds - (duration.TotalSeconds - 1), 0, 1);
				}
			}
			else
			{
				Audio.PlayMusic(AssetType.MusDeath, false);

				var startTime = Time.Real;

				// The player holds still at full alpha for one second before the death hop.
				while (Time.Real - startTime < TimeSpan.FromSeconds(1))
				{
					yield return 1;
				}

				var baseY = player.Y;

				var alpha = 1d;

				// A 3-unit sine hop over 0.5 seconds, then a 20-unit drop over 0.8 seconds
				// alongside a 2.9-second fade that holds alpha at 1 until three quarters through
				// and reaches 0 at the end.
				var tween = Tween.Sequence(
						((BaseTween<double>)Tween.Double()).From(0).To(1).OnTick(v => { player.Y = baseY - Math.Sin(v * Math.PI) * 3; }).Duration(0.5),
						Tween.Parallel(
							((BaseTween<double>)Tween.Double()).From(0).To(1).OnTick(v => player.Y = baseY + v * 20).Duration(0.8),
							((BaseTween<double>)Tween.Double()).From(0).To(1).OnTick(v => { alpha = 1 - Math.Max(0, v - 0.75) * 4; }).Duration(2.9)
						))
					.Start();

				while (tween.State != TweenState.Completed)
				{
					// Yields the alpha that the fade tween updates until the sequence completes,
					// which ends the coroutine and triggers the retry in Update.
					yield return alpha;
				}
			}
		}
	}
}

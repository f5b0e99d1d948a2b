/*
 * Menu model: options with positions, alignment and callbacks, and a menu that tracks a selection
 * among only the selectable options, handling movement, accept and URL input. Selected counts
 * selectable options, not Options indices, so each handler walks Options skipping the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Franca;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld {
	/// <summary>
	/// An option is selectable only when it has an accept or URL callback; Left and Right handlers
	/// alone do not make it selectable.
	/// </summary>
	public class MenuOption {
		public string Text;
		public Point Location;
		public HAlign Align;
		public bool Selectable;
		public Action OnAccept;
		public Action<InputDevice> OnUrl;
		public Action OnLeft;
		public Action OnRight;
		public bool PlaySound;
		public AssetType AcceptSound;
		public double AcceptSoundPitch;
		public bool IsUrl;

		public MenuOption(string text, int x, int y, HAlign align = HAlign.Center, Action onAccept = null, Action onRight = null, Action onLeft = null, bool playSound = true, AssetType sound = AssetType.SfxChat, double acceptSoundPitch = 1, Action<InputDevice> openUrl = null) : this(text, new Point(x, y), align, onAccept, onRight, onLeft, playSound, sound, acceptSoundPitch, openUrl) {
		}
		public MenuOption(string text, Point location, HAlign align = HAlign.Center, Action onAccept = null, Action onRight = null, Action onLeft = null, bool playSound = true, AssetType sound = AssetType.SfxChat, double acceptSoundPitch = 1, Action<InputDevice> openUrl = null) {
			Text = text;
			Location = location;
			Align = align;
			Selectable = onAccept != null || openUrl != null;
			OnAccept = onAccept;
			OnLeft = onLeft;
			OnRight = onRight;
			PlaySound = playSound;
			AcceptSound = sound;
			AcceptSoundPitch = acceptSoundPitch;
			OnUrl = openUrl;
		}
	}
	public static class MenuStackExtensions {
		/// <summary>
		/// False when the stack itself is null as well as when no menu is open.
		/// </summary>
		public static bool InMenu(this MenuStack menu) {
			return menu != null && menu.Current != null;
		}
	}
	public class Menu {
		public const AssetType CancelSound = AssetType.SfxChat;
		public const double CancelSoundPitch = 0.8;

		public List<MenuOption> Options;
		public int Selected;
		public bool CanClose;
		/// <summary>
		/// Kept in step by the constructor and Add; options added to Options directly are not
		/// counted.
		/// </summary>
		public int SelectableCount;

		public static void PlayCancelSound() {
			Audio.PlaySound(CancelSound, 1, CancelSoundPitch);
		}

		public Menu(params MenuOption[] options) {
			// A null params array gives an empty menu.
			Options = (options ?? new MenuOption[0]).ToList();
			CanClose = true;
			for (int i = 0; i < Options.Count; i++) {
				if (Options[i].Selectable) {
					SelectableCount++;
				}
			}
		}

		public void Add(MenuOption opt) {
			Options.Add(opt);
			if (opt.Selectable) {
				SelectableCount++;
			}
		}
		/// <summary>
		/// A Left or Right handler on the selected option takes the press and the selection stays.
		/// Otherwise Left and Up step back and anything else steps forward, wrapping: Selected 2 of
		/// 3 plus Down gives Mod(3, 3) = 0. The move sound plays only when the index changes, so
		/// never with one selectable option.
		/// </summary>
		public void Move(InputDirection dir) {
			int selOn = 0;
			foreach (MenuOption option in Options) {
				if (!option.Selectable) {
					continue;
				}
				if (selOn == Selected) {
					if ((dir == InputDirection.Left && option.OnLeft != null) || (dir == InputDirection.Right && option.OnRight != null)) {
						if (dir == InputDirection.Left && option.OnLeft != null) {
							option.OnLeft();
						} else if (dir == InputDirection.Right && option.OnRight != null) {
							option.OnRight();
						}
						return;
					}
				}
				selOn++;
			}
			if (SelectableCount == 0) {
				return;
			}
			int oldSelected = Selected;
			int mod = dir != InputDirection.Left && dir != InputDirection.Up ? 1 : -1;
			Selected = Calc.Mod(Selected + mod, SelectableCount);
			if (Selected != oldSelected) {
				Audio.PlaySound(AssetType.SfxChat, 1, 1);
			}
		}
		/// <summary>
		/// The accept sound plays only when the option has an OnAccept; an option with only a URL
		/// callback does nothing here.
		/// </summary>
		public void Accept() {
			int selOn = 0;
			foreach (MenuOption option in Options) {
				if (!option.Selectable) {
					continue;
				}
				if (selOn == Selected) {
					if (option.OnAccept != null) {
						if (option.PlaySound) {
							Audio.PlaySound(option.AcceptSound, 1, option.AcceptSoundPitch);
						}
						option.OnAccept();
					}
					return;
				}
				selOn++;
			}
		}
		/// <summary>
		/// Same walk as Accept, passing the input device to the URL callback.
		/// </summary>
		public void OpenUrl(InputDevice device) {
			int selOn = 0;
			foreach (MenuOption option in Options) {
				if (!option.Selectable) {
					continue;
				}
				if (selOn == Selected) {
					if (option.OnUrl != null) {
						if (option.PlaySound) {
							Audio.PlaySound(option.AcceptSound, 1, option.AcceptSoundPitch);
						}
						option.OnUrl(device);
					}
					return;
				}
				selOn++;
			}
		}
	}
}

/*
 * Stack of open menus where only the top one is drawn and receives movement, accept, cancel and
 * URL input; every call does nothing when the stack is empty. Open pushes without sound, and
 * Cancel pops with the cancel sound unless the top menu has CanClose off.
 */
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld {
	public class MenuStack {
		Stack<Menu> menus;
		public Menu Current {
			get { return menus.Count > 0 ? menus.Peek() : null; }
		}
		public MenuStack() {
			menus = new Stack<Menu>();
		}

		public void Move(InputDirection dir) {
			if (menus.Count == 0) {
				return;
			}
			menus.Peek().Move(dir);
		}

		public void Open(Menu menu) {
			menus.Push(menu);
		}
		public void Cancel() {
			if (menus.Count == 0) {
				return;
			}
			if (Current != null && Current.CanClose) {
				Menu.PlayCancelSound();
				menus.Pop();
			}
		}
		public void Accept() {
			if (menus.Count == 0) {
				return;
			}
			menus.Peek().Accept();
		}
		public void OpenUrl(InputDevice device) {
			if (menus.Count == 0) {
				return;
			}
			menus.Peek().OpenUrl(device);
		}

		public void Render(SpriteBatch batch) {
			if (menus.Count == 0) {
				return;
			}
			var menu = menus.Peek();
			PixelFont font = Core.MainFont;
			int selectableOn = 0;
			for (int i = 0; i < menu.Options.Count; i++) {
				var option = menu.Options[i];
				font.DrawAligned(option.Text, option.Location, Color.White, option.Align);
				if (option.Selectable && menu.SelectableCount > 0) {
					// Selected is wrapped again with Mod before comparing, so an out-of-range
					// index still marks a selectable option.
					if (selectableOn == Calc.Mod(menu.Selected, menu.SelectableCount)) {
						// draw cursor
						Franca.Gui.Formatting formatting = new Franca.Gui.Formatting(1, false, false, false, true, null);
						Franca.Gui.WordSize size = font.Measure(option.Text, formatting, 1, false);
						Franca.Texture tex = Assets.Get<Franca.Texture>(AssetType.Cursor);
						// The cursor needs the text's left edge, so centre and right alignment
						// shift the location back by half or all of the measured width.
						var loc = option.Location;
						if (option.Align == HAlign.Center) {
							loc = new Point(Calc.Floor(loc.X - size.Width / 2.0), loc.Y);
						} else if (option.Align == HAlign.Right) {
							loc = new Point(Calc.Floor(loc.X - size.Width), loc.Y);
						}
						batch.Begin();
						// The cursor sits 2 pixels left of the text plus its own width, shifted
						// left by Calc.Wave(Time.Real, 7) times 3, and vertically centred on the
						// text.
						batch.Draw(tex, new Vector2(loc.X - 2 - tex.Width - (Calc.Wave(Time.Real, 7) * 3), loc.Y + size.Height / 2.0 - tex.Height / 2 - 1).Floor(), Color.White, SpriteEffects.None, 0);
						batch.End();
					}
					selectableOn++;
				}
			}
		}
	}
}

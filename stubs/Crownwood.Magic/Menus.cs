/*
 * Stand-in for the popup menus of the Crownwood Magic library (Crownwood.Magic.Menus), which
 * the text editors' right-click menus use. The real library is not available here, so this
 * gives the few members the callers use and hands the work on to a WinForms ContextMenu:
 * nested commands become submenus, and a click raises the command's handler with the command
 * as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Menus
{
	/// <summary>One entry of a popup menu; one with commands of its own opens a submenu.</summary>
	public class MenuCommand
	{
		private EventHandler mClick;
		private MenuCommands mMenuCommands = new MenuCommands();

		public MenuCommand(string text)
		{
			Text = text;
		}

		public MenuCommand(string text, EventHandler clickHandler)
		{
			Text = text;
			mClick = clickHandler;
		}

		public string Text { get; set; }

		public MenuCommands MenuCommands
		{
			get { return mMenuCommands; }
		}

		internal void RaiseClick()
		{
			if (mClick != null)
				mClick(this, EventArgs.Empty);
		}
	}

	public class MenuCommands : Collection<MenuCommand>
	{
		public void AddRange(MenuCommand[] commands)
		{
			foreach (MenuCommand command in commands)
				Add(command);
		}
	}

	public class PopupMenu
	{
		private MenuCommands mMenuCommands = new MenuCommands();
		private MenuCommand mChosen;

		public MenuCommands MenuCommands
		{
			get { return mMenuCommands; }
		}

		/// <summary>
		/// Shows the menu with its top left corner at the given screen point and waits until it
		/// closes. Returns the command chosen, or null when the menu was dismissed.
		/// </summary>
		public MenuCommand TrackPopup(Point screenPos)
		{
			Control owner = FindOwner(screenPos);
			if (owner == null || mMenuCommands.Count == 0)
				return null;
			mChosen = null;
			using (ContextMenu menu = new ContextMenu())
			{
				AddItems(menu.MenuItems, mMenuCommands);
				// The menu runs its own loop until it closes (ContextMenu.Show is modal).
				menu.Show(owner, owner.PointToClient(screenPos));
			}
			return mChosen;
		}

		private void AddItems(Menu.MenuItemCollection items, MenuCommands commands)
		{
			foreach (MenuCommand command in commands)
			{
				MenuItem item = new MenuItem(command.Text);
				if (command.MenuCommands.Count > 0)
					AddItems(item.MenuItems, command.MenuCommands);
				else
				{
					MenuCommand chosen = command;
					item.Click += delegate
					{
						mChosen = chosen;
						chosen.RaiseClick();
					};
				}
				items.Add(item);
			}
		}

		/// <summary>The form to show the menu from: the active one, else a shown one under the point, else any shown one.</summary>
		private static Control FindOwner(Point screenPos)
		{
			Form active = Form.ActiveForm;
			if (active != null && active.IsHandleCreated)
				return active;
			Form any = null;
			foreach (Form form in Application.OpenForms)
			{
				if (!form.Visible || !form.IsHandleCreated)
					continue;
				if (form.Bounds.Contains(screenPos))
					return form;
				if (any == null)
					any = form;
			}
			return any;
		}
	}
}

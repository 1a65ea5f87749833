using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace PriroRel.PopupDialogs
{
	/// <summary>
	/// The open popup dialogs and menus, oldest first. Back closes the top one; closing a dialog
	/// gives the focus back to the view that had it before the dialog opened.
	/// </summary>
	public static class PopupDialogsManager
	{
		static readonly List<PopupBaseDialog> _Dialogs = new List<PopupBaseDialog>();

		public static void OnOpen(PopupBaseDialog d)
		{
			lock (_Dialogs)
			{
				if (!_Dialogs.Contains(d))
					_Dialogs.Add(d);
			}
		}

		public static void OnClose(PopupBaseDialog d, View focusedBeforeDialog)
		{
			lock (_Dialogs)
			{
				if (!_Dialogs.Remove(d))
					return;
			}
			// The focus goes to the view that had it when the dialog took it (one may have taken it while the dialog
			// was open, e.g. the number search box), else to the one focused before the dialog; when neither is
			// shown any more (the panel behind was replaced), the left panel takes it, as a right panel hands it back.
			if (d.OwnerAppWindow is FtvAppWindows.AppWindowForms w && w.FocusManager != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
				{
					if (!w.FocusManager.IsReallyFocused() && w.FocusManager.FocusPrevious())
						return;
					if (w.FocusManager.IsShown(focusedBeforeDialog))
						w.FocusManager.DoRequestFocus(focusedBeforeDialog);
					else if (!w.FocusManager.IsReallyFocused() && !w.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.BackFocusToMenuPanel))
						w.FocusManager.FindFocus(w.Content);
				});
		}

		static PopupBaseDialog[] Snapshot()
		{
			lock (_Dialogs)
				return _Dialogs.ToArray();
		}

		/// <summary>True when a popup other than except is open.</summary>
		public static bool IsAnyPopupMenu(PopupBaseDialog except)
		{
			foreach (var d in Snapshot())
				if (d != except)
					return true;
			return false;
		}

		/// <summary>The top open dialog (only one with a text box when onlyIfTextBox), or null.</summary>
		public static PopupBaseDialog IsAnyDialogOpened(bool onlyIfTextBox)
		{
			var all = Snapshot();
			for (int i = all.Length - 1; i >= 0; i--)
				if (!onlyIfTextBox || all[i].IsTextBoxPresent())
					return all[i];
			return null;
		}

		public static PopupBaseDialog TopDialogOrNull()
		{
			var all = Snapshot();
			return all.Length > 0 ? all[all.Length - 1] : null;
		}

		public static bool TryCloseTopDialog()
		{
			var d = TopDialogOrNull();
			if (d == null)
				return false;
			d.Close();
			return true;
		}

		public static void CloseAll()
		{
			var all = Snapshot();
			for (int i = all.Length - 1; i >= 0; i--)
				all[i].Close();
		}

		public static void OnRotate()
		{
			OnDisplaySizeOrRotate();
		}

		public static void OnDisplaySizeOrRotate()
		{
			foreach (var d in Snapshot())
			{
				try { d.UpdateSize(); }
				catch (System.Exception ex) { TALSALIA.UILog.Log("Popup UpdateSize error " + ex.Message); }
			}
		}
	}
}

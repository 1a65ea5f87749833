using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using UIC.Actions;
using UIC.Helpers;

namespace PriroRel.Code
{
	/// <summary>
	/// The focus of one app window. It keeps the focused view (an IMyFocusable), tells views when
	/// they gain or lose the focus, hands them the keys first, and moves the focus with the arrow
	/// keys to the nearest focusable view in that direction, inside the top popup dialog when one
	/// is open.
	/// </summary>
	public class FocusManagerForms
	{
		readonly AppWindowForms _Owner;
		View _CurrentFocus, _PreviousFocus;
		public readonly object csCurrentFocus = new object();

		public FocusManagerForms(AppWindowForms owner)
		{
			_Owner = owner;
		}

		public View CurrentFocusRO => _CurrentFocus;

		public static bool DoRequestFocus(UIC.AppWindows.AppWindow w, View v)
		{
			var fm = (w as AppWindowForms)?.FocusManager;
			return fm != null && fm.DoRequestFocus(v);
		}

		public bool IsPossibleFocusable(View v)
		{
			if (!(v is IMyFocusable f) || !f.IMyFocusable_IsFocusable())
				return false;
			for (Element e = v; e != null; e = e.Parent)
				if (e is VisualElement ve && (!ve.IsVisible || !ve.IsEnabled))
					return false;
			return true;
		}

		public bool DoRequestFocus(View v)
		{
			if (v == null)
				return false;
			View old;
			lock (csCurrentFocus)
			{
				old = _CurrentFocus;
				if (old == v)
					return true;
				_PreviousFocus = old;
				_CurrentFocus = v;
			}
			(old as IMyFocusable)?.IMyFocusable_OnFocus(false);
			(v as IMyFocusable)?.IMyFocusable_OnFocus(true);
			if (v.Handler != null)
				v.Focus();
			return true;
		}

		public void DoAsyncRequestFocus(View v)
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => DoRequestFocus(v));
		}

		public void DoRequestFocusAndShowKeyboard(View v)
		{
			DoRequestFocus(v);
			object k = v is NativeEntry e ? e.GetKeybordObject() : v;
			UIC.PlatformDepended.API.VirtKeyboard?.ShowKeyboard(k);
		}

		void ClearFocus()
		{
			View old;
			lock (csCurrentFocus)
			{
				old = _CurrentFocus;
				_CurrentFocus = null;
			}
			(old as IMyFocusable)?.IMyFocusable_OnFocus(false);
		}

		static bool IsInside(Element v, Element parent)
		{
			for (Element e = v; e != null; e = e.Parent)
				if (e == parent)
					return true;
			return false;
		}

		/// <summary>True when a view has the focus and is still shown in the window.</summary>
		public bool IsReallyFocused()
		{
			View v = _CurrentFocus;
			return v != null && v.Parent != null && IsPossibleFocusable(v);
		}

		public bool IsTextInFocus()
		{
			return _CurrentFocus is InputView && IsReallyFocused();
		}

		public void OnClosingDialog(View dialogContent)
		{
			if (_CurrentFocus != null && IsInside(_CurrentFocus, dialogContent))
				ClearFocus();
		}

		/// <summary>
		/// A part of the window was removed: the focus leaves it and goes to newFocusOrNull, or,
		/// when findNew is set, to the first focusable view of the window.
		/// </summary>
		public void OnRemovedFocusedView(View removedParent, bool findNew, View newFocusOrNull)
		{
			if (_CurrentFocus == null || !IsInside(_CurrentFocus, removedParent))
				return;
			ClearFocus();
			if (newFocusOrNull != null)
				DoRequestFocus(newFocusOrNull);
			else if (findNew)
				FindFocus(SearchRoot());
		}

		/// <summary>True when the view is still in the window and can take the focus.</summary>
		public bool IsShown(View v) => v != null && IsInside(v, _Owner.Content) && IsPossibleFocusable(v);

		/// <summary>Back to the view focused before the current one while it is still shown (e.g. one that took the
		/// focus while a popup was open).</summary>
		public bool FocusPrevious() => IsShown(_PreviousFocus) && DoRequestFocus(_PreviousFocus);

		/// <summary>Focuses the first focusable view under root, unless the focus is already there.</summary>
		public bool FindFocus(View root)
		{
			if (IsReallyFocused() && IsInside(_CurrentFocus, root))
				return true;
			var all = new List<View>();
			Collect(root, all);
			return all.Count > 0 && DoRequestFocus(all[0]);
		}

		void Collect(Element e, List<View> list)
		{
			if (e is VisualElement ve && !ve.IsVisible)
				return;
			if (e is View v && IsPossibleFocusable(v))
				list.Add(v);
			if (e is ListView)
				return;
			if (e is IVisualTreeElement vt)
				foreach (var c in vt.GetVisualChildren())
					if (c is Element ce)
						Collect(ce, list);
		}

		View SearchRoot()
		{
			var d = PopupDialogs.PopupDialogsManager.TopDialogOrNull();
			if (d != null && d.OwnerAppWindow == _Owner)
				return d.Content;
			return _Owner.Content;
		}

		static Microsoft.Maui.Graphics.Rect AbsoluteBounds(View v)
		{
			double x = 0, y = 0;
			for (Element e = v; e is VisualElement ve; e = e.Parent)
			{
				x += ve.X + ve.TranslationX;
				y += ve.Y + ve.TranslationY;
			}
			return new Microsoft.Maui.Graphics.Rect(x, y, v.Width, v.Height);
		}

		/// <summary>
		/// Moves the focus to the nearest focusable view whose centre lies in the direction
		/// (dx, dy); the distance across the direction counts double.
		/// </summary>
		bool MoveFocus(int dx, int dy)
		{
			View root = SearchRoot();
			if (root == null)
				return false;
			var all = new List<View>();
			Collect(root, all);
			View cur = _CurrentFocus != null && IsInside(_CurrentFocus, root) ? _CurrentFocus : null;
			if (cur == null)
				return all.Count > 0 && DoRequestFocus(all[0]);
			var c = AbsoluteBounds(cur).Center;
			View best = null;
			double bestScore = double.MaxValue;
			foreach (var v in all)
			{
				if (v == cur)
					continue;
				var p = AbsoluteBounds(v).Center;
				double along = (p.X - c.X) * dx + (p.Y - c.Y) * dy;
				if (along <= 0)
					continue;
				double across = System.Math.Abs((p.X - c.X) * dy) + System.Math.Abs((p.Y - c.Y) * dx);
				double score = along + 2 * across;
				if (score < bestScore)
				{
					bestScore = score;
					best = v;
				}
			}
			// Views that have no size yet (nothing laid them out) keep their order in the tree.
			if (best == null && cur.Width <= 0 && cur.Height <= 0)
			{
				int i = all.IndexOf(cur) + (dx + dy > 0 ? 1 : -1);
				best = i >= 0 && i < all.Count ? all[i] : null;
			}
			return best != null && DoRequestFocus(best);
		}

		public bool DoFindLeft(bool fromKey) => MoveFocus(-1, 0);
		public bool DoFindRight(bool fromKey) => MoveFocus(1, 0);

		/// <summary>
		/// The focused view sees the key first; unhandled arrows then move the focus.
		/// focusMoved tells whether they did.
		/// </summary>
		public bool MyKeyProcessor(UICKeyEventArgs args, out bool focusMoved)
		{
			focusMoved = false;
			if (_CurrentFocus is IMyFocusable f && IsReallyFocused() && f.IMyFocusable_OnMyKeyCode(args))
				return true;
			MyKeycode k = args.UpdatedKey != MyKeycode.Unknown ? args.UpdatedKey : args.Key;
			int dx = 0, dy = 0;
			switch (k)
			{
				case MyKeycode.Left: dx = -1; break;
				case MyKeycode.Right: dx = 1; break;
				case MyKeycode.Up: dy = -1; break;
				case MyKeycode.Down: dy = 1; break;
				default: return false;
			}
			if (!args.bIsDown)
				return false;
			focusMoved = MoveFocus(dx, dy);
			return focusMoved;
		}
	}
}

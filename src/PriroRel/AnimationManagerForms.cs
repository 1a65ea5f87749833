using System;
using Microsoft.Maui.Controls;
using UIC.Managers;

namespace PriroRel
{
	/// <summary>
	/// Shows and hides the side panels and the OSD panels with a fade or a slide from their side
	/// of the window. Where animations are off, or the view has no platform handler to run them,
	/// the end state is applied at once and the end handler still runs.
	/// </summary>
	public class AnimationManagerForms
	{
		public const string ANIMATION_NAME = "FtvPanelAnimation";
		const uint DURATION_MS = 200;
		public static AnimationManagerForms _m = new AnimationManagerForms();

		static bool CanAnimate(View v, AnimationManager.EEffect effect)
		{
			return v != null && v.Handler != null && AnimationManager.IsEnabled && effect != AnimationManager.EEffect.NoAnimation;
		}

		static void GetOffset(View v, AnimationManager.EDirection dir, out double x, out double y)
		{
			x = 0; y = 0;
			double w = v.Width > 0 ? v.Width : 0, h = v.Height > 0 ? v.Height : 0;
			switch (dir)
			{
				case AnimationManager.EDirection.TopPanel: y = -h; break;
				case AnimationManager.EDirection.BottomPanel: y = h; break;
				case AnimationManager.EDirection.LeftPanel: x = -w; break;
				case AnimationManager.EDirection.RightPanel: x = w; break;
			}
		}

		/// <summary>Puts a view in its start state before a show animation.</summary>
		public void HideBeforeDo(UIC.AppWindows.AppWindow wnd, View v, AnimationManager.EDirection dir, AnimationManager.EEffect effect)
		{
			if (!CanAnimate(v, effect))
				return;
			if (effect == AnimationManager.EEffect.Fade)
				v.Opacity = 0;
			else
			{
				GetOffset(v, dir, out double x, out double y);
				v.TranslationX = x;
				v.TranslationY = y;
			}
		}

		public void Do(ViewContainer c, AnimationManager.EDirection dir, AnimationManager.EAction action, AnimationManager.EEffect effect, EventHandler onEnd)
		{
			View v = c?.View;
			void End()
			{
				if (c != null && c.IsDestroyed)
					return;
				onEnd?.Invoke(c, EventArgs.Empty);
			}
			if (!CanAnimate(v, effect))
			{
				if (v != null)
					RestoreParentViewAfterHide2(v);
				End();
				return;
			}
			GetOffset(v, dir, out double x, out double y);
			bool show = action == AnimationManager.EAction.Show;
			Animation a;
			if (effect == AnimationManager.EEffect.Fade)
				a = show ? new Animation(d => v.Opacity = d, v.Opacity, 1) : new Animation(d => v.Opacity = d, v.Opacity, 0);
			else
			{
				double fx = show ? 0 : x, fy = show ? 0 : y;
				double sx = v.TranslationX, sy = v.TranslationY;
				a = new Animation(d => { v.TranslationX = sx + (fx - sx) * d; v.TranslationY = sy + (fy - sy) * d; }, 0, 1);
			}
			try
			{
				a.Commit(v, ANIMATION_NAME, 16, DURATION_MS, Easing.CubicOut, (d, cancelled) => End());
			}
			catch
			{
				RestoreParentViewAfterHide2(v);
				End();
			}
		}

		/// <summary>Gives a view back its full opacity and its place after it was hidden.</summary>
		public static void RestoreParentViewAfterHide2(View v)
		{
			if (v == null)
				return;
			v.Opacity = 1;
			v.TranslationX = 0;
			v.TranslationY = 0;
		}
	}
}

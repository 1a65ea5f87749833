/*
 * Toggles the left-side auto-hide lock flag held by the owner window and keeps the pinned or
 * unpinned icon in step with it. The constructor marks the button as the lock variant, subscribes
 * to video-mode and lock-change events and attaches to the dispatcher. That dispatcher is kept in
 * a static field, so one is shared by every lock button. OnDestroy removes both handlers and, if
 * the header is hidden, clears the lock flag before running base cleanup. GetImageName records
 * whether it last picked the unpinned image, and the constructor reads that record to decide on an
 * initial image refresh.
 */
using static TALSALIA.PlatformDepended;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.UIElementModels.TopButtons
{
	public class TopButtonLock : TopButtonBaseLikeLock
	{
		/// <summary>
		/// Static, so every TopButtonLock instance reads and writes the same dispatcher through the
		/// _Dispacher override.
		/// </summary>
		private static TopButtonDispacher g_Dispacher;

		protected override TopButtonDispacher _Dispacher { get { return g_Dispacher; } set { g_Dispacher = value; } }

		public TopButtonLock(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
			isLockButton = true;
	
			if (!_bLastTimeDefaultImg)
			{
				_TopButtonView.ITopButtonView_UpdateImage(false);
			}
			_ButtonBaseParams.OwnerAppWindow.ChangedVideoMode += OnChangedVideoMode;
			_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.Changed += OnLockChanged;
			AttachToDispacher();
		}

		public override void OnDispacherActiveChanged(bool active)
		{
			if (active)
			{
				// Only an active dispatcher with a live window recomputes visibility from the
				// current side modes. In every other case the current _bEnabled is simply
				// reapplied.
				var w = (_ButtonBaseParams == null) ? null : _ButtonBaseParams.OwnerAppWindow;
				if (w != null)
				{
					OnUpdateVisible(w.LeftSideManager.LeftSideMode, w.RightSideManager.RightSideMode);
					return;
				}
			}
			ApplyVisible();
		}

		private void OnLockChanged(object sender, bool value)
		{
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}

		private void OnChangedVideoMode()
		{
			// Here only the Video2 right-side mode enables the button. The view is touched only
			// when the value changes, and only on the UI thread. _bWorking stops a queued update
			// from reaching the view after OnDestroy.
			bool bNewF = (_ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2);
			if (_bEnabled != bNewF)
			{
				_bEnabled = bNewF;
				Sync.UIRunAsync(delegate
				{
					try
					{
						if (_bWorking)
						{
							_TopButtonView.ITopButtonView_SetVisible(_bEnabled);
						}
					}
					catch
					{
					}
				});
			}
		}

		/// <summary>
		/// Starts true and is rewritten by every GetImageName call, so the constructor skips its
		/// refresh unless a pinned image was already chosen.
		/// </summary>
		private bool _bLastTimeDefaultImg = true;
		private bool _bWorking = true;

		public override void OnDestroy()
		{
			_bWorking = false;
			_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.Changed -= OnLockChanged;
			_ButtonBaseParams.OwnerAppWindow.ChangedVideoMode -= OnChangedVideoMode;
			// When the header is hidden, the lock flag is reset to false as the button is
			// destroyed.
			if (!_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible())
			{
				_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.bLockButtonValue = false;
			}
			base.OnDestroy();
		}

		public override string GetImageName()
		{
			_bLastTimeDefaultImg = !_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.bLockButtonValue;
			if (_bLastTimeDefaultImg)
				return "menu_unpined";
			return "menu_pined";
		}

		public override string GetToolTipText()
		{
			return "";
		}
		/// <summary>
		/// Sets the flag to the given value instead of toggling it, then refreshes the icon.
		/// </summary>
		public void DoLock(bool l)
		{
			_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.bLockButtonValue = l;
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}
		public override void OnClick()
		{
			_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.bLockButtonValue = !_ButtonBaseParams.OwnerAppWindow.AutoHideLeftSide.bLockButtonValue;
			_TopButtonView.ITopButtonView_UpdateImage(true);
		}
	}
}

/*
 * Lets the user drag the edge of the menu panel to resize it, following one touch through the
 * states None, Pushed and Moving. A down event inside a thin zone at the menu edge records the
 * start point and the offset from the finger to the edge. A move of more than 1 dip starts the
 * resize, and each later move turns the finger position into a menu size fraction stored through
 * DisplayState.SetMenuWidth. Up ends the drag and, if the panel was moving, tells the panels
 * layout that the resize has ended.
 */
namespace PriroRel.MainForm
{
	using PriroRel.FtvAppWindows;
	using System;
	using UIC;

	internal class ResizeMenuPanel
	{
		private ResizeMenuPanel.EState _State;
		private AppWindowForms OwnerAppWindow;
		private double _FirstX;
		private double _FirstY;
		/// <summary>
		/// Offset between the touch and the menu edge at press time, so the edge keeps that
		/// distance from the finger while dragging.
		/// </summary>
		private double _DeltaSize;
		private const int MinDelta = 1;
		/// <summary>
		/// Width of the resize zone as a fraction of the root width, or of its height in portrait;
		/// MIN is the smallest menu fraction allowed.
		/// </summary>
		private const float Zone = 0.02f;
		private const float MIN = 0.1f;

		public ResizeMenuPanel(AppWindowForms wnd) => this.OwnerAppWindow = wnd;

		/// <summary>
		/// Ends the resize and restores the cursor only if a drag actually started; a plain press
		/// is just cleared.
		/// </summary>
		private void Finish()
		{
			if (this._State == ResizeMenuPanel.EState.Moving && this.OwnerAppWindow.FtvPanelsLayout != null)
			{
				this.OwnerAppWindow.FtvPanelsLayout.OnEndResize();
				this.OwnerAppWindow.FtvPanelsLayout.OwnerAppWindow.MouseManager.SetResizeCursor(false, this.OwnerAppWindow.DisplayState.IsPortrait);
			}
			this._State = ResizeMenuPanel.EState.None;
		}

		public bool IsMoving => this._State == ResizeMenuPanel.EState.Moving;

		/// <summary>
		/// Acts only for the listed right-side modes; returns true when the touch was consumed.
		/// </summary>
		public bool OnTouchEventDipIfNeed(float x, float y, UIC.Actions.EMyTouchAction act, bool force)
		{
			if (this.OwnerAppWindow.RightSideManager == null)
				return false;
			switch (this.OwnerAppWindow.RightSideManager.RightSideMode)
			{
				case UIC.RightSide.ERightSideMode.Video2:
				case UIC.RightSide.ERightSideMode.EPG_List:
				case UIC.RightSide.ERightSideMode.Teletext:
				case UIC.RightSide.ERightSideMode.Scheduler:
				case UIC.RightSide.ERightSideMode.RadioOnRight:
				case UIC.RightSide.ERightSideMode.ChannelsRelations:
				case UIC.RightSide.ERightSideMode.VOD_Info:
					return this.OnTouchEventDip(x, y, act, force);
				default:
					return false;
			}
		}

		public bool OnTouchEventDip(float x, float y, UIC.Actions.EMyTouchAction act, bool force)
		{
			if (this.OwnerAppWindow.FtvPanelsLayout == null || !this.OwnerAppWindow.FtvPanelsLayout.IsResizePossible())
				return false;
			switch (act)
			{
				case UIC.Actions.EMyTouchAction.Down:
					if (this.IsResizeZone(x, y, force))
					{
						this._State = ResizeMenuPanel.EState.Pushed;
						this._FirstX = x;
						this._FirstY = y;
						return true;
					}
					return false;
				case UIC.Actions.EMyTouchAction.Move:
					if (this._State == ResizeMenuPanel.EState.Pushed)
					{
						bool flag = false;
						bool isPortrait = this.OwnerAppWindow.DisplayState.IsPortrait;
						// The drag direction follows the orientation: vertical in portrait,
						// horizontal otherwise.
						if (isPortrait)
							flag = Math.Abs(this._FirstY - (double)y) > MinDelta;
						else
							flag = Math.Abs(this._FirstX - (double)x) > MinDelta;
						if (flag)
						{
							this._State = ResizeMenuPanel.EState.Moving;
							this.OwnerAppWindow.MouseManager.SetResizeCursor(true, isPortrait);
							this.OwnerAppWindow.FtvPanelsLayout.OnBeginResize(true);
						}
					}
					if (this._State == ResizeMenuPanel.EState.Moving)
						this.Resize(x, y);
					return true;
				case UIC.Actions.EMyTouchAction.Up:
					this.Finish();
					return true;
				case UIC.Actions.EMyTouchAction.Cancel:
					// A cancel during a drag is consumed and keeps the state, so the drag goes on.
					if (this._State == ResizeMenuPanel.EState.Moving)
						return true;
					this.Finish();
					break;
				case UIC.Actions.EMyTouchAction.Pointer1Up:
					this.Finish();
					break;
			}
			return false;
		}

		private void Resize(double x, double y)
		{
			if (this.OwnerAppWindow.FtvPanelsLayout == null)
				return;
			Microsoft.Maui.Controls.View mainRootLayout = this.OwnerAppWindow.FtvPanelsLayout.MainRootLayout;
			double v = 0.0;
			if (this.OwnerAppWindow.DisplayState.IsPortrait)
			{
				// In portrait the menu sits below the edge, so its size is the space from the
				// finger, shifted by the offset, down to the bottom.
				v = mainRootLayout.Height - (y + this._DeltaSize);
				v = Math.Max(MIN, v / (float)mainRootLayout.Height);
			}
			else
			{
				if (Options.RightMenuMode)
					v = mainRootLayout.Width - (x - this._DeltaSize);
				else
					v = x + this._DeltaSize;
				v = Math.Max(MIN, v / (float)mainRootLayout.Width);
			}
			DisplayState.SetMenuWidth(this.OwnerAppWindow, this.OwnerAppWindow.FtvPanelsLayout._MenuWithMode, (float)v);
			this.OwnerAppWindow.FtvPanelsLayout.PanelUserResizing();
		}

		private bool IsResizeZone(double x, double y, bool force)
		{
			if (this.OwnerAppWindow.FtvPanelsLayout == null)
				return false;
			Microsoft.Maui.Controls.View mainRootLayout = this.OwnerAppWindow.FtvPanelsLayout.MainRootLayout;
			Microsoft.Maui.Controls.Grid obj = this.OwnerAppWindow.FtvPanelsLayout._LeftPanel.Root2;
			if (obj == null)
				return false;
			if (this.OwnerAppWindow.FtvPanelsLayout.OwnerAppWindow.DisplayState.IsPortrait)
			{
				// The portrait zone lies just below the panel top, within 2% of the root height;
				// force skips the zone test but still records the offset.
				if (!force && (y <= obj.Y || y - obj.Y >= mainRootLayout.Height * Zone))
					return false;
				this._DeltaSize = obj.Y - y;
				return true;
			}
			if (Options.RightMenuMode)
			{
				if (!force && Math.Abs(x - obj.X) >= mainRootLayout.Width * Zone)
					return false;
				this._DeltaSize = x - obj.X;
				return true;
			}
			if (!force && Math.Abs(x - obj.Width) >= mainRootLayout.Width * Zone)
				return false;
			this._DeltaSize = obj.Width - x;
			return true;
		}

		private enum EState
		{
			None,
			Pushed,
			Moving,
		}
	}
}

/*
 * TopButtonsParams carries the owning window and a copy of the toolbar button dimensions.
 * TopButtonBase is the shared model for toolbar buttons. It holds these params and a view created
 * by the factory. Subclasses supply the image, tooltip, click and visibility rules by setting
 * _bEnabled and calling ApplyVisible. The view is shown only when the button is enabled, not
 * replaced by another button and has room. ITopPanelItem_UpdateWidthPull hands out width by
 * subtracting each visible button's width from what remains.
 */
namespace UIC.UIElementModels.TopButtons
{
	public class TopButtonsParams
	{
		public double _LocalToolBarButtonSize;
		public double _LocalToolBarButtonDiv;

		public AppWindows.AppWindow OwnerAppWindow;

		public TopButtonsParams(AppWindows.AppWindow wnd)
		{
			OwnerAppWindow = wnd;
			Set();
		}

		/// <summary>
		/// Copies the current Dimentions values, so later changes show up only after another Set
		/// call.
		/// </summary>
		public void Set()
		{
			_LocalToolBarButtonSize = Dimentions.ToolBarButtonSize;
			_LocalToolBarButtonDiv = Dimentions.ToolBarButtonDiv;
		}
	}

	public abstract class TopButtonBase : ITopPanelItem
	{
		public TopButtonsParams _ButtonBaseParams;
		protected ITopButtonView _TopButtonView;
		public abstract string GetImageName();
		public abstract string GetToolTipText();
		public abstract void OnClick();
		public abstract void OnUpdateVisible(LeftSide.ELeftSideMode p, RightSide.ERightSideMode vmp);

		public bool bUsedOtherButton { get; set; }

		public delegate void VisibleChangedEventHandler(object sender, bool v);
		public event VisibleChangedEventHandler VisibleChangedEvent;

		protected bool _bEnabled = true;
		bool _IsGoodSpaceForImage = true;

		public TopButtonBase(IGroup group, TopButtonsParams prms)
		{
			_ButtonBaseParams = prms;
			// The view is created here, before subclass constructors run, so they can already use
			// _TopButtonView.
			_TopButtonView = UIElementModelsViewCreator.Factory.CreateTopButtonView(group, this);
		}

		public virtual void OnDestroy() { _Dispacher?.Detach(this); }
		/// <summary>
		/// The base property has no storage; subclasses that share a dispatcher override it.
		/// </summary>
		protected virtual TopButtonDispacher _Dispacher { get { return null; } set { } }

		/// <summary>
		/// Joins the dispatcher shared by the copies of this button (created on first use).
		/// </summary>
		protected void AttachToDispacher()
		{
			if (_Dispacher == null)
				_Dispacher = new TopButtonDispacher();
			_Dispacher.Attach(this);
		}

		public virtual void OnDispacherActiveChanged(bool active)
		{
			ApplyVisible();
		}
		protected virtual bool IsForceVisible() { return false; }
		public virtual bool IsNeedLongClick() { return false; }
		public virtual void OnLongClick(UIElementModels.List.EClickSource eClickSource) { }

		public virtual void OnKeyPress(System.Object sender, Helpers.UICKeyEventArgs args, ref bool handled)
		{
		}

		/// <summary>
		/// Reports only _bEnabled and ignores the space check and bUsedOtherButton.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _bEnabled;
			}
		}

		public bool ITopPanelItem_RequestFocusIfVisible()
		{
			if (!_bEnabled)
				return false;

			_TopButtonView.ITopButtonView_RequestFocus();
			return true;
		}

		public TopButtonBase SetFocusable(bool focusable)
		{
			_TopButtonView.ITopButtonView_SetFocusable(focusable);
			return this;
		}

		/// <summary>
		/// Enabled alone is not enough: the last width check must have found room, and no other
		/// button may have taken this role.
		/// </summary>
		protected bool bCalculatedVisible
		{
			get { return _IsGoodSpaceForImage && _bEnabled && !bUsedOtherButton; }
		}

		public virtual void ApplyVisible()
		{
			_TopButtonView.ITopButtonView_SetVisible(bCalculatedVisible);
		}

		/// <summary>
		/// Disabled buttons return false and leave both the space flag and parentWidth unchanged.
		/// Example: parentWidth 300 and a button 48 wide gives a visible button and 252 left. With
		/// parentWidth 40 the button is hidden and 40 stays.
		/// </summary>
		public virtual bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			if (!_bEnabled)
				return false;

			double s = _TopButtonView.ITopButtonView_GetWidth();
			_IsGoodSpaceForImage = parentWidth > s;

			bool b = bCalculatedVisible;
			_TopButtonView.ITopButtonView_SetVisible(b);

			if (b)
				parentWidth = parentWidth - s;

			return b;
		}

		public void ITopPanelItem_UpdateAfterScale()
		{
			_TopButtonView.ITopButtonView_SetSizeAndMargin();
		}

		public void OnViewVisibleChange(bool visible)
		{
			if (VisibleChangedEvent != null)
				VisibleChangedEvent(this, visible);
		}
	}
}

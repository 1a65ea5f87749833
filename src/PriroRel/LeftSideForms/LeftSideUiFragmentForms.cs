/*
 * Adapts a UICLeftMenuFormsWrapper to the left-side fragment contract, so LeftSideManagerForms can
 * create, focus, query and destroy a left menu without touching the wrapper directly. Most members
 * forward straight to the wrapper. Calls that reach its Model check for a null Model first, except
 * GetCaption. The ViewContainer field is set by the manager before animations and released in
 * ContainerOnDestroy.
 */
using UIC.AppWindows;
using UIC.Actions;
using UIC.DialogPanels;
using ChList;
using UIC.RightSide;
using UIC.LeftSide;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using Microsoft.Maui.Controls;
using UIC.UIElementModels;


namespace PriroRel.LeftSideForms
{
	internal class LeftSideUiFragmentForms : UicLeftSideUiFragment
	{
		UICLeftMenuFormsWrapper _UICLeftMenuFormsWrapper;

		/// <summary>
		/// Set by LeftSideManagerForms around show and hide animations; null until the first
		/// animation.
		/// </summary>
		public ViewContainer ViewContainer;

		public LeftSideUiFragmentForms(DlgPanelInitParams imps, ELeftSideMode mode, AppWindow wnd)
		{
			_UICLeftMenuFormsWrapper = new UICLeftMenuFormsWrapper(imps, mode, false, wnd);
		}

		/// <summary>
		/// dbgParent is the group the manager will fill, and a buttons row, if any, comes back
		/// through buttonsLayoutOrNull.
		/// </summary>
		public View CreateView(MyBundle state, IGroup dbgParent, ref View buttonsLayoutOrNull)
		{
			return _UICLeftMenuFormsWrapper.CreateView(state, dbgParent, ref buttonsLayoutOrNull);
		}

		public override void OnBeforeDestroy()
		{
			_UICLeftMenuFormsWrapper.OnBeforeDestroy();
		}

		public override void OnDestroy()
		{
			_UICLeftMenuFormsWrapper.OnDestroy();
		}

		public override void AfterAddView()
		{
			_UICLeftMenuFormsWrapper.TryAfterRealAddView();
		}

		protected override bool OnDialogButton(ELeftSideDialogButton btn, bool isHardwareKey)
		{
			return _UICLeftMenuFormsWrapper.OnDialogButton(btn, isHardwareKey);
		}

		public bool FindFocus()
		{
			return _UICLeftMenuFormsWrapper.FindFocus();
		}

		public bool IsChannelList()
		{
			return _UICLeftMenuFormsWrapper.IsChannelList();
		}


		public override void ContainerOnDestroy()
		{
			if (ViewContainer != null)
			{
				ViewContainer.OnDestroy();
			}
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			return _UICLeftMenuFormsWrapper.SendSimpleCommand(cmd);
		}

		public override string GetCaption()
		{
			return _UICLeftMenuFormsWrapper.Model.GetCaption();
		}

		protected override bool IsCancelBackButton()
		{
			// A missing Model counts as not having a cancel-style back button.
			return ((_UICLeftMenuFormsWrapper.Model != null) && _UICLeftMenuFormsWrapper.Model.IsCancelBackButton());
		}

		/// <summary>
		/// Returns null when the wrapper has no Model yet.
		/// </summary>
		public override Node GetCurrentNodeIfChannelList()
		{
			if (_UICLeftMenuFormsWrapper.Model == null)
			{
				return null;
			}

			return _UICLeftMenuFormsWrapper.Model.GetCurrentNodeIfChannelList();
		}

		public override void UpdateNodeIfChannelList(Node node)
		{
			if (_UICLeftMenuFormsWrapper.Model != null)
			{
				_UICLeftMenuFormsWrapper.Model.UpdateNodeIfChannelList(node);
			}
		}

		public override void OnSaveInstanceState(MyBundle state)
		{
			if (_UICLeftMenuFormsWrapper.Model != null)
			{
				_UICLeftMenuFormsWrapper.Model.OnSaveInstanceState(state);
			}
		}

		public override void OnUpdateOfParameter(DlgPanelInitParams imps)
		{
			_UICLeftMenuFormsWrapper.OnUpdateOfParameter(imps);
		}

		public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
		{
			// If there is no Model, or the Model does not handle the menu event, the base
			// fragment's handling is used.
			if ((_UICLeftMenuFormsWrapper.Model != null) &&  _UICLeftMenuFormsWrapper.Model.OnMenuButton(menuEventParams, ref result))
			{
				return true;
			}
			return base.OnMenuButton(menuEventParams, ref result);
		}
	}
}

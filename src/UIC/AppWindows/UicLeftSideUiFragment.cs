using UIC.DialogPanels;

namespace UIC.AppWindows
{
	using Actions;

	/// <summary>
	/// Base for panels shown in the side menu. Every hook defaults to no-op or false, so a subclass
	/// overrides only what it handles.
	/// </summary>
	public abstract class UicLeftSideUiFragment
	{
		public abstract string GetCaption();

		public virtual void OnSaveInstanceState(UIElementModels.MyBundle state) {}
		public virtual void OnUpdateOfParameter(UIC.DialogPanels.DlgPanelInitParams imps) {}
		public virtual void AfterAddView() {}
		public virtual void OnAfterShowAnimation() {}
		public virtual void OnBeforeDestroy() {}
		public virtual void OnDestroy() {}
		public virtual void ContainerOnDestroy() {}
		public virtual bool SendSimpleCommand(EUICSimpleCommands cmd)
			{ return false; }

		#region Button Events

		protected virtual bool OnDialogButton(ELeftSideDialogButton btn, bool isHardwareKey)
			{ return false; }
		/// <summary>
		/// Maps a back press (Unknow: no dialog button, as the back key, the back arrow and Left-as-back pass it) to
		/// Cancel or OK per IsCancelBackButton; a dialog button, which its panel has already offered, becomes Unknow.
		/// </summary>
		public virtual bool OnBackPressed(ELeftSideDialogButton btn, bool isHardwareKey)
			{
				if (btn == ELeftSideDialogButton.Unknow)
				{
					btn = IsCancelBackButton() ? ELeftSideDialogButton.Cancel : ELeftSideDialogButton.OK;
				}
				else
					btn = ELeftSideDialogButton.Unknow;

				return OnDialogButton(btn, isHardwareKey);
			}

		public virtual bool OnMenuButton(LeftSide.MenuEventParams menuEventParams, ref LeftSide.MenuListResult result)
			{ return false; }
		public virtual bool IsReserveThisKey(UIC.Actions.MyKeycode key)
			{ return false; }

		protected virtual bool IsCancelBackButton() { return false; }

		#endregion Button Events

		#region ChannelList

		public virtual ChList.Node GetCurrentNodeIfChannelList()
			{ return null; }
		public virtual void UpdateNodeIfChannelList(ChList.Node node)
			{}

		#endregion ChannelList

	}
}

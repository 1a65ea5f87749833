/*
 * Hosts the scheduler task list as a right-side panel. CreateView stacks a caption toolbar above a
 * SchedulerListView and subscribes the list to SchedulerProcessor.OnUpdateSchedulerList.
 * AfterCreatePanel fills the list once, and OnBeforeDestroyView removes the subscription.
 * Horizontal keys from the list send focus back to the menu panel, depending on which side that
 * panel is on.
 */
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
  class SchedulerTaskListPanel : BaseRightSideUiFragmentForms, UIC.AppWindows.IUIKeyEvent
  {
    StackLayout _MainLayout = new StackLayout();
    StackLayout _ToolBarLayout = new StackLayout();
    PriroRel.LeftSideForms.CaptionForms.LeftSideCaptionForms _Toolbar;
    SchedulerListView _SchedulerListView;
 

    public SchedulerTaskListPanel(UIC.AppWindows.AppWindow wnd) : base(wnd) { }

    public override bool OnBackPressed(EBackType bt, bool isHardwareKey)
    {
      // Before CreateView has made the toolbar, back is not handled.
      if (_Toolbar == null) return false;
      return _Toolbar.OnBackPressed();
    }   
    public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
    {
      // Every call reports that it handled the menu, with the EPG tools list menu.
      result = new MenuListResult(EMenuMode.EpgToolsMenu_List);

      result.TrySetCurrentChannelParams(this.OwnerAppWindow);
      var ch = this.OwnerAppWindow.ChannelListState.CurrentNode;
      if (ch != null) {
        var nodeType= ch.Type;
      }

      return true;
    }
    public override Microsoft.Maui.Controls.View CreateView(MyBundle state)
    {
      _MainLayout.VerticalOptions = LayoutOptions.FillAndExpand;

      _MainLayout.Children.Add(_ToolBarLayout);
      _Toolbar = new PriroRel.LeftSideForms.CaptionForms.LeftSideCaptionForms(_ToolBarLayout, this.OwnerAppWindow, false, false, ERightSideMode.Scheduler);

      _SchedulerListView = new SchedulerListView(this.OwnerAppWindow);
      var v=(View)_SchedulerListView.OnCreate(true, null);
      v.VerticalOptions = LayoutOptions.FillAndExpand;

      v.VerticalOptions = LayoutOptions.FillAndExpand;

      _MainLayout.Children.Add(v);

      // Routes the list's edge key events to IUIKeyEvent_OnLeft/OnRight of this panel.
      _SchedulerListView._ListView.UIKeyEvent = this;

      // The handler stays registered until OnBeforeDestroyView removes it, so both calls must stay
      // paired.
      TALSALIA.Scheduler.SchedulerProcessor.OnUpdateSchedulerList +=_SchedulerListView.OnUpdateList;

      return _MainLayout;
    }

    public override void AfterCreatePanel()
    {
      // Fills the list once at start, without waiting for a scheduler update.
      _SchedulerListView.OnUpdateList(null, null);
      base.AfterCreatePanel();
    }
    public override void OnBeforeDestroyView()
    {
      TALSALIA.Scheduler.SchedulerProcessor.OnUpdateSchedulerList -= _SchedulerListView.OnUpdateList;

      _SchedulerListView.OnBeforeDestoryView();

      if (_Toolbar != null) _Toolbar.Layout.OnDestroy();
    }

    public override void OnAfterDestroyView()
    {
      if (_MainLayout != null) _MainLayout = null;
    }

    public override bool SendSimpleCommand(EUICSimpleCommands cmd)
    {
      switch (cmd) {
        // Now and SearchMode are reported as handled but do nothing here.
        case EUICSimpleCommands.Now:
          return true;
        case EUICSimpleCommands.SearchMode:
          return true;
      }
      return false;
    }


    #region UIKeyEvent=>

    public void IUIKeyEvent_OnRight()
    {
      // Only the key pointing toward the menu panel side returns focus to it.
      if (UIC.Options.RightMenuMode)
        this.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
    }

    public void IUIKeyEvent_OnLeft()
    {
      if (!UIC.Options.RightMenuMode)
        this.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
    }

    public void IUIKeyEvent_OnFocus()
    {

    }
    #endregion

  }
}

/*
 * Models for option-dialog elements. BaseListKeyImp turns key presses into list moves: a key maps
 * to a signed step count, and DoUp or DoDown walk from the current index over enabled items,
 * asking the owner for counts, enabled state and selection and playing a sound for each outcome.
 * BindKeyItemModel keeps a working copy of an action's user, OS and remote-control keys, lets a
 * learn-key popup change them, and writes them back to the action on OK. ButtonModel wraps a
 * button view and a click handler; its subclasses disable a TV source after confirmation or open a
 * web address.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace UIC.UIElementModels
{
  public class BaseListKeyImp
  {
    public const int PageUpDownSteps = 10;
    protected IBaseListKeyImpOwner _Owner;
    bool _IsBackButtonPresent;
    bool _bLeftRightAsPages;
    public AppWindows.AppWindow OwnerAppWindow;

    public BaseListKeyImp(AppWindows.AppWindow w,IBaseListKeyImpOwner o,bool isBackPresent,bool isLeftRightAsPage)
    {
      OwnerAppWindow  = w;
      _Owner          = o;
      _IsBackButtonPresent = isBackPresent;
      _bLeftRightAsPages   = isLeftRightAsPage;
    }

    public interface IBaseListKeyImpOwner
    {
      void IBaseListKeyImpOwner_SelectItem(int index, Helpers.EEnsureVisibleMode evm);
      bool IBaseListKeyImpOwner_IsEnabled(int index);
      bool IBaseListKeyImpOwner_IsBackButtonEnabled();
      void IBaseListKeyImpOwner_ToBackButton();
      int IBaseListKeyImpOwner_GetItemCount();
      int IBaseListKeyImpOwner_GetCurrentItemIndex();
      int IBaseListKeyImpOwner_GetPageUpDownCount();
    }

    public bool IsLeftRightAsPages()
    {
      return _bLeftRightAsPages;
    }
    /// <summary>
    /// Returns false only for keys that map to no step, so the caller can handle them. Mapped keys
    /// are consumed on both key-down and key-up, but the move happens only on key-down.
    /// </summary>
    public bool OnKeyPress(Helpers.UICKeyEventArgs args, int current, int count)
    {
      int steps = GetStepsForUpdatedKeyCode(args.UpdatedKey, _bLeftRightAsPages);
      if (steps == 0)
      {
        return false;
      }

      if (args.bIsDown)
      {
        if (steps < 0)
        {
          DoUp(-steps, current, count);
        }
        else
        {
          DoDown(steps, current, count);
        }
      }
      return true;
    }
    /// <summary>
    /// Same move as a key press, with the current index and count taken from the owner. A zero step
    /// goes to DoDown, whose fallback pass still moves to the next enabled item below.
    /// </summary>
    public void DoSteps(int step)
    {
      if (step < 0)
      {
        DoUp(-step, _Owner.IBaseListKeyImpOwner_GetCurrentItemIndex(), _Owner.IBaseListKeyImpOwner_GetItemCount());
      }
      else
      {
        DoDown( step, _Owner.IBaseListKeyImpOwner_GetCurrentItemIndex(), _Owner.IBaseListKeyImpOwner_GetItemCount());
      }
    }
    /// <summary>
    /// Checks up to step positions above current and keeps the furthest enabled one, and disabled
    /// items use up steps too. Example: current 5, step 3, item 3 disabled: indices 4, 3 and 2 are
    /// checked and 2 is selected. A step above 1 centres the selection, otherwise it is only made
    /// visible.
    /// </summary>
    public void DoUp(int step,  int current, int  count)
    { 
      int selecdteIndex = current;
      bool pageUpDown = step > 1;
      for (int i = current - 1; step > 0 && i >= 0 ; i--, step--)
      {
        if (_Owner.IBaseListKeyImpOwner_IsEnabled(i))
        {
          selecdteIndex = i;
        }
      }

      // If no enabled item lay within the step range, the nearest enabled item further up is
      // taken.
      for (int i = current - 1; selecdteIndex == current && i >= 0; i--)
      {
        if (_Owner.IBaseListKeyImpOwner_IsEnabled(i))
        {
          selecdteIndex = i;
        }
      }
      // At the top the focus goes to the back button if it is present and enabled and no popup is
      // open. Otherwise the selection wraps to the last item when cyclic moving is on and there
      // are at least two items, or an impossible-move sound plays.
      if (selecdteIndex != current)
      {
        PlatformDepended.API.UiSounds.PlayUp();
        _Owner.IBaseListKeyImpOwner_SelectItem(selecdteIndex, pageUpDown ? Helpers.EEnsureVisibleMode.Center : Helpers.EEnsureVisibleMode.MakeVisible);
      }
      else
      {
        if (_IsBackButtonPresent && _Owner.IBaseListKeyImpOwner_IsBackButtonEnabled() && !OwnerAppWindow.DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(false))
        {
          PlatformDepended.API.UiSounds.PlayUp();
          _Owner.IBaseListKeyImpOwner_ToBackButton();
        }
        else
        {
          if (Options.bCyclicMoving && count > 1)
          {
            PlatformDepended.API.UiSounds.PlayUp();
            _Owner.IBaseListKeyImpOwner_SelectItem(count - 1, Helpers.EEnsureVisibleMode.MakeVisible);
          }
          else
          {
            PlatformDepended.API.UiSounds.ImpossibleMove();
          }
        }
      }
    }
    /// <summary>
    /// Here a disabled item does not use up a step, so the move covers step enabled items where
    /// they exist. Example: current 0, step 2, item 1 disabled: items 1, 2 and 3 are checked and 3
    /// is selected.
    /// </summary>
    public void DoDown(int step, int current, int  count)
    {
      int selecdteIndex = current;
      bool pageUpDown = step > 1;
      for (int i = current + 1; step > 0 && i < count; i++, step--)
      {
        if (_Owner.IBaseListKeyImpOwner_IsEnabled(i))
        {
          selecdteIndex = i;
        }
        else
        {
          ++step;
        }
      }

      // Fallback pass: takes the nearest enabled item below when the first pass found none within
      // range.
      for (int i = current + 1; selecdteIndex == current && i < count; i++)
      {
        if (_Owner.IBaseListKeyImpOwner_IsEnabled(i))
        {
          selecdteIndex = i;
        }
        else
        {
          ++step;
        }
      }
      if (selecdteIndex != current)
      {
        PlatformDepended.API.UiSounds.PlayDown();
        _Owner.IBaseListKeyImpOwner_SelectItem(selecdteIndex, pageUpDown ? Helpers.EEnsureVisibleMode.Center : Helpers.EEnsureVisibleMode.MakeVisible);
      }
      else
      {
        // At the bottom the back button is reached only when cyclic moving is on. Otherwise the
        // selection wraps to item 0, keeping Center for page moves, or an impossible-move sound
        // plays.
        if (Options.bCyclicMoving && _IsBackButtonPresent && _Owner.IBaseListKeyImpOwner_IsBackButtonEnabled())
        {
          PlatformDepended.API.UiSounds.PlayDown();
          _Owner.IBaseListKeyImpOwner_ToBackButton();
        }
        else
        {
          if (Options.bCyclicMoving && count > 1)
          {
            PlatformDepended.API.UiSounds.PlayDown();
            _Owner.IBaseListKeyImpOwner_SelectItem(0, pageUpDown ? Helpers.EEnsureVisibleMode.Center :Helpers.EEnsureVisibleMode.MakeVisible);
          }
          else
          {
            PlatformDepended.API.UiSounds.ImpossibleMove();
          }
        }
      }
    }

    /// <summary>
    /// Page and media skip keys give plus or minus the owner's page count, and D-pad up or down
    /// gives -1 or 1. Left and right give a page only when isLeftAsPages is set and the left key is
    /// not used for back. Every other key gives 0, which OnKeyPress treats as unhandled.
    /// </summary>
    public int GetStepsForUpdatedKeyCode(Actions.MyKeycode updatedKey, bool isLeftAsPages)
    {
      switch (updatedKey)
      {
      case Actions.MyKeycode.MediaNext:
      case Actions.MyKeycode.MediaFastForward:
      case Actions.MyKeycode.PageDown:
      case Actions.MyKeycode.MediaStepForward:
        return _Owner.IBaseListKeyImpOwner_GetPageUpDownCount();

      case Actions.MyKeycode.DpadDown:
        return 1;
      case Actions.MyKeycode.DpadRight:
        if (isLeftAsPages && !Options.bLeftKeyForBack)
        {
          return _Owner.IBaseListKeyImpOwner_GetPageUpDownCount();
        }
        return 0;

      case Actions.MyKeycode.MediaPrevious:
      case Actions.MyKeycode.MediaRewind:
      case Actions.MyKeycode.PageUp:
      case Actions.MyKeycode.MediaSkipBackward:
      case Actions.MyKeycode.MediaStepBackward:
        return -_Owner.IBaseListKeyImpOwner_GetPageUpDownCount();

      case Actions.MyKeycode.DpadUp:
        return -1;
      case Actions.MyKeycode.DpadLeft:
        if (isLeftAsPages && !Options.bLeftKeyForBack)
        {
          return -_Owner.IBaseListKeyImpOwner_GetPageUpDownCount();
        }
        return 0;
      }
      return 0;
    }

  }
  /// <summary>
  /// Editable copy of one action's three bindings; the action changes only through OnOK or
  /// SetBindUserKeyAndUpdateCodes.
  /// </summary>
  public class BindKeyItemModel : UIElementBaseModel
  {
    private IBindKeyItemView _View;

    public delegate void TextChangedEventHandler(TextBoxModel sender);
    public TextChangedEventHandler TextChanged;

    internal Actions.BaseAction _Action;
    internal Actions.MyKeycode _UserKey;
    internal Actions.MyKeycode _OsKey;
    internal string _RcKey;

    private IBindKeyItemModelOwner _Owner;

    public BindKeyItemModel(DialogPanels.BaseDlgPanel context, IGroup group, Actions.BaseAction act, IBindKeyItemModelOwner own)
      : base(context)
    {
      // Without a dialog context no view is created, and UpdateValuesInView then does nothing.
      _View = context != null ? UIElementModelsViewCreator.Factory.CreateBindKeyView(group,this,act) : null;

      _Action = act;
      _Owner  = own;

      _UserKey = act.BindUserKey;
      _OsKey   = act.BindKey_OS;
      _RcKey   = act.RcKey;

      UpdateValuesInView();
    }

    /// <summary>
    /// Writes the working keys into the given action, which need not be the one this model was
    /// built from.
    /// </summary>
    public void SetBindUserKeyAndUpdateCodes(Actions.BaseAction a)
    {
      a.SetBindUserKeyAndUpdateCodes(_UserKey, _OsKey, _RcKey);
    }

    public void UpdateValuesInView()
    {
      if (_View != null)
      {
        // View slots: 0 holds the user key text, 1 the OS key text and 2 the remote-control code.
        _View.SetValue(0, Actions.MyKeycodes.KeyCode2String(_UserKey));
        _View.SetValue(1, Actions.MyKeycodes.KeyCode2String(_OsKey));
        _View.SetValue(2, _RcKey);
      }
    }
    public override void OnSaveInstanceState(MyBundle state)
    {
    }

    /// <summary>
    /// Raises the learn-key popup, passing this model as its object parameter.
    /// </summary>
    public void OnClick()
    {
      DialogPanels.DlgPanelInitParams p = new DialogPanels.DlgPanelInitParams();
      p.ObjectParam = this;
      _Context.OwnerAppWindow.RaisePopupDlgPanel(LeftSide.ELeftSideMode.LearnKey, p);
    }
    public override DialogPanels.EApplyDialogResult OnOK()
    {
      _Action.SetBindUserKeyAndUpdateCodes(_UserKey, _OsKey, _RcKey);
      return DialogPanels.EApplyDialogResult.Changed;
    }

    /// <summary>
    /// Stores the learned remote code and, if there is an owner, asks it to clear conflicts for
    /// that code, with Unknown as the key.
    /// </summary>
    public void OnLearnRcKey(string rckey)
    {
      _RcKey = rckey;
      if (_Owner != null)
      {
        _Owner.ClearForConflicts(_Action, Actions.MyKeycode.Unknown, rckey);
      }

      UpdateValuesInView();
    }
    /// <summary>
    /// A key already bound in either slot is ignored. The first learned key fills the user slot and
    /// later keys overwrite the OS slot. Example: user Unknown, learn A gives user A, learn B gives
    /// OS B, then learn C gives OS C.
    /// </summary>
    public void OnLearnKey(Actions.MyKeycode key)
    {
      if (key == _UserKey || key == _OsKey)
      {
        return;
      }

      if (_UserKey == Actions.MyKeycode.Unknown)
      {
        _UserKey = key;
      }
      else
      {
        _OsKey = key;
      }
      if (_Owner != null)
      {
        _Owner.ClearForConflicts(_Action, key, "");
      }

      UpdateValuesInView();
    }
    /// <summary>
    /// Clears both key slots but keeps the remote-control code.
    /// </summary>
    public void OnClear()
    {
      _UserKey    = Actions.MyKeycode.Unknown;
      _OsKey      = Actions.MyKeycode.Unknown;
      UpdateValuesInView();
    }
  }

  public class ButtonModel : UIElementBaseModel
  {
    IOptionsButtonView _View;

    EventHandler  _EventHandler;
    string        _SpecialCustomCaption;
    public bool   _IsRightSideIfNeeded;
    /// <summary>
    /// isRightSide is only stored in _IsRightSideIfNeeded, and the caption and tooltip go to the
    /// view only when one is created.
    /// </summary>
    public ButtonModel(DialogPanels.BaseDlgPanel context, IGroup group, string caption, string tooltip, EventHandler ev, bool isSpecialCustom = false, bool isRightSide = false)
      : base(context)
    {
      _IsRightSideIfNeeded  = isRightSide;
      _EventHandler = ev;
      // On the Windows_MeldaTra platform a special custom button gets no view. The panel holds it
      // as its single special button, so the setters do nothing and RequestFocus would fail on a
      // null view.
      if (isSpecialCustom && TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
      {
        _SpecialCustomCaption = caption;
        context._SpecialCustomButton = this;
      }
      else
      {
        _View = UIElementModelsViewCreator.Factory.CreateButtonView(group, this);
        _View.IOptionsButtonView_SetCaption(caption);
        _View.IOptionsButtonView_SetTooltip(tooltip);
      }
    }
    /// <summary>
    /// Null unless the button was built as the special custom button on that platform.
    /// </summary>
    public virtual string GetSpecialCapion()
    {
      return _SpecialCustomCaption;
    }
    public override void SetVisible(bool v)
    {
      if (_View != null)
      {
        _View.IOptionsButtonView_SetVisible(v);
      }
    }
    public override void SetEnabled(bool v)
    {
      if (_View != null)
      {
        _View.IOptionsButtonView_SetEnabled(v);
      }
    }

    public void SetToolTip(string s)
    {
      if (_View != null)
      {
        _View.IOptionsButtonView_SetTooltip(s);
      }
    }
    public void SetCaption(string s)
    {
      if (_View != null)
      {
        _View.IOptionsButtonView_SetCaption(s);
      }
    }

    public virtual void OnClick()
    {
      if (_EventHandler != null)
      {
        _EventHandler(this, null);
      }
    }

    public void RequestFocus()
    {
      _View.IOptionsButtonView_RequestFocus();
    }
  }
  /// <summary>
  /// Button that disables a TV source after confirmation; it is built as a special custom button
  /// with no click handler of its own.
  /// </summary>
  class OptionsDisableTvSourceButton2 : ButtonModel
  {
    Providers.Devices.DeviceInfoWrapper _DeviceWrapper;
    ProvidersEngine.DialogResultAction  _ResultAction;
    public OptionsDisableTvSourceButton2(DialogPanels.BaseDlgPanel context, Providers.Devices.DeviceInfoWrapper devWrapper, ProvidersEngine.DialogResultAction ra)
       : base(context, context.Creator.RootGroup, TALSALIA.Loc.g.GetString("Disable of a source") , null, null, true)
    {
      _ResultAction = ra;
      // Hidden when there is no device, or when the device is disabled and no provider matches its
      // ID.
      if (devWrapper == null)
      {
        _DeviceWrapper = null;
        SetVisible(false);
      }
      else
      {
        _DeviceWrapper = devWrapper;
        if (!_DeviceWrapper.Enabled)
        {
          if (Providers.ProvidersManager._m.StrictFindProviderForDeviceID(devWrapper.m_ID.m_ID) == null)
          {
              SetVisible(false);
          }
        }
      }
    }
    public override void OnClick()
    {
      PopupDialogs.MessageBox.ShowMessageBox(TALSALIA.Loc.g.GetString("Caption_Confirmation"), TALSALIA.Loc.g.GetString("Do you want to disable of source"), OnDisableOk, _Context.OwnerAppWindow);
    }

    /// <summary>
    /// Confirmation callback: the actual work is queued on the UI thread.
    /// </summary>
    void OnDisableOk()
    {
      TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate ()
        {
          OnDisableOkAsync();
        });
    }
    /// <summary>
    /// Disables the device and reports false to the result action. After a 200 ms pause on a worker
    /// thread, a normal Back with Cancel is queued on the UI thread.
    /// </summary>
    void OnDisableOkAsync()
    {
      DisableDevice(_Context.OwnerAppWindow, _DeviceWrapper);

      if (_ResultAction != null)
      {
        _ResultAction.Action(false);
      }
      System.Threading.Tasks.Task.Run(delegate ()  {

        System.Threading.Thread.Sleep(200);

        TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate ()
        {
          _Context.OwnerAppWindow.IUIMainApi_Back(AppWindows.EBackType.Normal, AppWindows.ELeftSideDialogButton.Cancel, false);
        });

      });

    }

    /// <summary>
    /// Marks the wrapper disabled and asks the TV sources dialog state to disable the device by ID,
    /// with a wait cursor shown during that call. Returns false only for a null wrapper.
    /// </summary>
    public static bool DisableDevice(AppWindows.AppWindow w, Providers.Devices.DeviceInfoWrapper devInfo)
    {
      if (devInfo != null)
      {
        devInfo.Enabled = false;

        w.MouseManager.SetWaitingCursor(true);
        DialogPanels.TVSourcesDlgPanel.TvSourcesDialogState._m.DisableDevice(devInfo.m_ID.m_ID);
        w.MouseManager.SetWaitingCursor(false);
        return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Button whose caption is the address itself; a click opens the address with an HTTP scheme
  /// prefixed.
  /// </summary>
  class OptionsUrl : ButtonModel
  {
    string _Url;
    public OptionsUrl(DialogPanels.BaseDlgPanel context, string url)
       : base(context, context.Creator.RootGroup, url,"" ,null)
    {
      _Url = url;
    }
    public override void OnClick()
    {
      TALSALIA.PlatformDepended.SystemFunctions.OpenURL("http://" + _Url);
    }
  }
}

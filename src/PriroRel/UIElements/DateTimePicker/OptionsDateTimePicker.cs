using Microsoft.Maui;
using Microsoft.Maui.Controls;

using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.Actions;
using UIC.UIElementModels;
using UIC.UIElementModels.DateTimePicker;
using UIC;
using static UIC.PlatformDepended.API;
using UIC.Helpers;
using System;
using ProgSharedRes;
using System.Collections.Generic;
using PriroRel.FtvAppWindows;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static TALSALIA.PlatformDepended;
using System.Timers;

namespace PriroRel.UIElements.DateTimePicker
{
  //https://stackoverflow.com/questions/59360735/custom-time-picker-in-xamarin-forms
  //https://github.com/dotnet/maui/blob/main/src/Controls/src/Core/DatePicker/DatePickerHandler.cs.
  //https://github.com/dotnet/maui/blob/main/src/Controls/src/Core/TimePicker/TimePicker.cs
  //https://github.com/dotnet/maui/blob/main/src/Controls/src/Core/TimePicker/TimePickerHandler.iOS.cs
  //https://github.com/dotnet/maui/blob/main/src/Controls/src/Core/TimePicker/TimePickerHandler.cs

  // так как в Maui pickers это слишт не удобно сделан, то делаем свои
  internal class MyNumberPickerView : IMyNumberPicker
  {
    protected NativeEntry _EditText;
    private MyNumberPicker _Model;
    private OptionsDateTimePickerView _ParentView;

    // основной контрол
    FocusableStackLayout _Layout = new FocusableStackLayout(true) { HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill };


    /// <summary>
    /// One spinner consists of an up button, an entry and a down button. It is added into the
    /// parent picker's PickerLayout, so that layout must be non-null when this runs.
    /// </summary>
    internal MyNumberPickerView(IDateTimePickerView parent, MyNumberPicker panel, EMyNumberPickerType type, int maxChars)
    {
      _Model = panel;
      _ParentView = (OptionsDateTimePickerView)parent;

      _EditText = new NativeEntry(_Model.OwnerAppWindow);


      _Layout._FormsMyControlHelper.IsFocusable = true;
      _Layout._FormsMyControlHelper.IsFocusEffect = true;
      _Layout.InputTransparent = false;

      FocusableStackLayout PickerLayout = _ParentView.PickerLayout;
      ImageButtonView btn_Up = CreateArrowButton("dlg_plus_arrow_up");
      // Focus moves to this spinner before the value changes, so the focus check in the parent
      // timer still sees focus inside the picker.
      btn_Up._FormsMyControlHelper.Click += () =>
      {
        ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_Layout);
        _Model.Up_Click(null, null);
      };

      _Layout.Children.Add(btn_Up);

      // Three-digit fields get 1.5 times the two-digit width.
      _EditText.MinimumWidthRequest = (maxChars > 2) ? Dimentions.TextBox2NumberWidth * 1.5 : Dimentions.TextBox2NumberWidth; // если 3 цифры, то шире
      _EditText.HorizontalOptions = LayoutOptions.Center;
      _EditText.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;

      _Layout.Children.Add(_EditText);

      ImageButtonView btn_Down = CreateArrowButton("dlg_minus_arrow_down");
      btn_Down._FormsMyControlHelper.Click += () =>
      {
        ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_Layout);
        _Model.Down_Click(null, null);
      };

      _Layout.Children.Add(btn_Down);

      PickerLayout.Children.Add(_Layout);

      // добавим обработчик нажатия клавиш в панель
      _Layout._FormsMyControlHelper.MyKeyPress += MainKeyPress;

      _EditText.MyKeyPress += (object sender, MyExtKeyPressEventArgs args) =>
      {
        // The model decides whether a key typed in the entry is consumed.
        args.Handled = _Model.Text_KeyPress2(args.UicArgs);
      };
      _EditText.TextChanged += (object sender, TextChangedEventArgs ar) =>
      {
        _Model._EditText_AfterTextChanged(_EditText.Text);
      };

      // The Back key reaches the entry's handler so it can close the picker instead of leaving the
      // screen.
      _EditText.bNeedBackKey = true; // чтобы оно обработало кнопку назад

    }


    ImageButtonView CreateArrowButton(string img)
    {
      ImageButtonView btn = new(false)
      {
        _FormsMyControlHelper = { IsPressEffect = true },
        InputTransparent = false,
        WidthRequest = Dimentions.MenuCaptionButtonWidth,
        HeightRequest = Dimentions.MenuCaptionButtonWidth,
        Source = UIImagesManager.MyImageFromResource(img)
      };
      return btn;
    }


    /// <summary>
    /// Back and Enter close the whole picker, not just this field. Up and Down step the value.
    /// Key-up events are also marked handled, so no other handler sees either half of the press.
    /// </summary>
    private void MainKeyPress(object sender, UICKeyEventArgs args, ref bool handled)
    {
      switch (args.UpdatedKey)
      {
        case MyKeycode.Back:
        case MyKeycode.Enter:
          {
            if (args.bIsDown)
            {
              _ParentView.OnFinish(null, null);
              UiSounds.PlayClick();
            }
            handled = true;
          }
          break;

        case MyKeycode.DpadUp:
          {
            if (args.bIsDown)
            {
              _Model.Up_Click(null, null);
            }
            handled = true;
          }
          break;

        case MyKeycode.DpadDown:
          {
            if (args.bIsDown)
            {
              _Model.Down_Click(null, null);
            }
            handled = true;
          }
          break;
      }
    }


    public void IMyNumberPicker_SetValue(string s)
    {
      this._EditText.Text = s;
    }

    /// <summary>
    /// The keyboard is hidden before focus is requested, so focusing the entry does not bring it
    /// straight back.
    /// </summary>
    public void IMyNumberPicker_HideKeyboardRequestFocus()
    {
      VirtKeyboard.HideKeyboard(_EditText.GetKeybordObject());
      ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_EditText);
    }


  }

  #region  самое сложное тут




  /**
   * выбор даты и времени нужен не только в диалоге, но и в элементе типа "опционса" которая не modal Dialog,
   * поэтому давайте его запилим здесь
   * */
  internal class OptionsDateTimePickerView : IDateTimePickerView, TextBoxLayoutHelper.ICreateTextView
  {
    protected TextBoxLayoutHelper _Helper;

    #region параметры
    protected PriroRel.MyViews.CaptionLabel _Text;

    private Grid _TextParent = new Grid();

    private FocusableStackLayout _PickerLayout;
    #endregion
    private DateTimePickerModel _Model;

    #region  реализация интерфейса
    public FocusableStackLayout PickerLayout { get => _PickerLayout; set => _PickerLayout = value; }
    System.Timers.Timer _Timer;
    #endregion


    #region  конструктор

    /// <summary>
    /// The line that sets _Text.InputTransparent relies on the helper having called CreateTextView
    /// while it was being constructed.
    /// </summary>
    public OptionsDateTimePickerView(IGroup parentFrame, DateTimePickerModel panel)
    {
      _Model = panel;

      _Helper = new TextBoxLayoutHelper(this, _MainView_Click, null, false);
      _Helper._MainLayout._FormsMyControlHelper.Click += _MainView_Click;
      _Text.InputTransparent = true;

      // The text row and the picker both go into cell 0,0 of _TextParent. The picker replaces the
      // text on screen by hiding _Text.
      FrameworkConverter.GridAdd(_TextParent, _Helper._MainLayout, 0, 0);
      parentFrame.AddChild(_TextParent);
    }

    #endregion

    public View CreateBeforeCaptionIfNeed()
    {
      return null;
    }

    public View CreateTextView(IGroup place)
    {
      _Text = new CaptionLabel();
      _Text.InputTransparent = true;
      // загоним,если получится его вправо
      _Text.MinimumWidthRequest = Dimentions.TextBoxWidth;
      _Text.TextColor = MyColors.EditorTextColor;
      _Text.BackgroundColor = MyColors.EditorBackColor;

      place.AddChild(_Text);
      return _Text;
    }

    public void SetCaption(String caption)
    {
      _Helper._Caption.Text = caption;
    }
    public void SetValue(string s, DateTime value)
    {
      _Text.Text = s;
    }
    public string GetValue()
    {
      return _Text.Text;
    }

    /// <summary>
    /// This always returns MinValue. This view carries its value only as text.
    /// </summary>
    public DateTime GetDateTimeValue()
    {
      return DateTime.MinValue;
    }

    public void SetTooltip(string tt)
    {
      _Helper.SetToolTip(tt);
    }

    public void SetEnabled(bool en)
    {
      _Helper.SetEnabled(en);
    }
    public void SetVisible(bool v)
    {
      _Helper._MainLayout.IsVisible = v;
    }


    /// <summary>
    /// When the minimum width reaches half the screen, the value moves below the caption. For
    /// example, 500 dip on a 900 dip screen gives 1000 ≥ 900, so the value moves.
    /// </summary>
    public void SetMinWidthID(ESetMinWidthIDParam param)
    {
      double dimen = UIElementModelsViewCreator.MinWidthIDParam2Dimen(_Model.OwnerAppWindow, param);
      if (dimen * 2 >= _Model.OwnerAppWindow.DisplayState.ScreenWidthDip)
      {
        DefaultFrameworkGrid.MoveSecondColumn2SecondRow(_Helper._MainLayout);
      }
      _Helper._Text.MinimumWidthRequest = dimen;

    }


    private void _MainView_Click()
    {
      // A second click while the picker is open is ignored, so the spinners are never built twice.
      if (_PickerLayout != null) return;// уже показана менюшка, не будем повторно.


      _PickerLayout = new FocusableStackLayout(false);
      _PickerLayout.Orientation = StackOrientation.Horizontal;
      _PickerLayout.Spacing = Dimentions.ButtonsDiv;
      _PickerLayout.HorizontalOptions = LayoutOptions.End;
      FrameworkConverter.GridAdd(_TextParent, _PickerLayout, 0, 0);

      _Text.IsVisible = false;
      _Helper._Caption.VerticalOptions = LayoutOptions.Center;


      // The model builds the spinners into _PickerLayout, so that layout must be assigned before
      // this call.
      _Model.SetupPicker();


      // The first spinner is focused through the 25 ms timer rather than directly here.
      _FocusState = EFocusState.NeedRequest;
      _Timer = new();
      _Timer.Interval = 25;
      _Timer.Elapsed += OnTimer;
      _Timer.Start();

    }

    enum EFocusState
    {
      NeedRequest,
      WaitFocus,
      NeedCheck
    }

    EFocusState _FocusState;

    /// <summary>
    /// Walks up the parent chain from the focused view. It returns true only if _PickerLayout is an
    /// ancestor.
    /// </summary>
    private bool IsFocusedInThisPanel()
    {
      View focused = ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.CurrentFocusRO;
      if (focused != null)
      {
        for (; focused != null; focused = focused.Parent as View)
        {
          if (focused == _PickerLayout)
          {
            return true;
          }
        }
      }
      return false;
    }
    int _focusCounter;

    /// <summary>
    /// Runs on a timer thread, and the lock pairs it with Leave. The state moves from NeedRequest
    /// to WaitFocus (the request is posted to the UI thread) and then to NeedCheck. While checking,
    /// each tick with focus outside the picker is counted. More than 3 such ticks in a row (about
    /// 100 ms at 25 ms per tick) closes the picker. Any tick with focus inside resets the count.
    /// </summary>
    void OnTimer(object sender, ElapsedEventArgs e)
    {
      lock (this)
      {
        if (_Timer != null)
        {
          if (_FocusState == EFocusState.NeedRequest)
          {
            _FocusState = EFocusState.WaitFocus;
            // If the picker is already gone when this runs, the state stays at WaitFocus and no
            // check follows.
            Sync.UIRunAsync(() =>
            {
              if (_PickerLayout != null)
              {
                ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_PickerLayout.Children[0] as FocusableStackLayout);
                _FocusState = EFocusState.NeedCheck;
              }
            });
          }
          if (_FocusState == EFocusState.NeedCheck)
          {
            if (IsFocusedInThisPanel())
            {
              _focusCounter = 0;
            }
            else
            {
              _focusCounter++;
              if (_focusCounter > 3)
              {
                // Ticks that arrive before the timer stops can post Leave more than once. Leave
                // tolerates a timer that is already null.
                Sync.UIRunAsync(() => { Leave(); });

              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Stops the timer under the same lock as OnTimer. The picker is removed only when UpdateValue
    /// returns true. Otherwise _PickerLayout stays set, and the guard in _MainView_Click keeps
    /// blocking new clicks.
    /// </summary>
    public void Leave()
    {
      lock (this)
      {
        if (_Timer != null)
        {
          _Timer.Stop();
          _Timer.Dispose();
          _Timer = null;
        }
      }

      if (_Model.UpdateValue())
      {

        FocusableStackLayout PickerLayout = _PickerLayout;
        _PickerLayout = null;
        if (PickerLayout != null)
          _TextParent.Children.Remove(PickerLayout);
        PickerLayout = null;
        _Model.SetText();
      }


      _Helper._Caption.VerticalOptions = LayoutOptions.Start;
      _Text.IsVisible = true;

      // Focus returns to the row once the current UI work has finished.
      Sync.UIRunAsync(() =>
      {
        if (_Helper._MainLayout != null)
        {
          ((AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_Helper._MainLayout);
        }
      });

    }

    #region реализация интрфейса IDialogsListener

    /// <summary>
    /// Posted to the UI thread because key handlers call this method.
    /// </summary>
    public void OnFinish(Object sender, System.EventArgs ev)
    {
      Sync.UIRunAsync(() =>
      {
        Leave();
      });
    }
    #endregion

  }
  #endregion

  /// <summary>
  /// This variant uses the platform DatePicker and TimePicker instead of spinners.
  /// </summary>
  internal class OptionsDateTimePickerMauiView : IDateTimePickerView
  {
    #region параметры
    private View _PickerView;

    protected PriroRel.MyViews.CaptionLabel _Caption = new CaptionLabel();

    protected PriroRel.MyViews.DescriptionLabel _Tooltip;

    #endregion
    private DateTimePickerModel _Model;

    bool _bInited;
    #region  конструктор

    bool bDateMode
    {
      get
      {
        return _Model.Type == DateTimePickerModel.EType.Date;
      }
    }

    PriroRel.MyViews.FocusableGrid _MainLayout = new MyViews.FocusableGrid(true);

    // https://learn.microsoft.com/en-us/dotnet/api/microsoft.maui.controls.datepicker?view=net-maui-7.0
    public OptionsDateTimePickerMauiView(IGroup parentFrame, DateTimePickerModel model)
    {
      _Model = model;

      if (bDateMode)
      {
        _PickerView = new DatePicker() { TextColor = ProgSharedRes.MyColors.MainColor };
      }
      else
      {
        TimePicker tp = new TimePicker() { TextColor = ProgSharedRes.MyColors.MainColor };
        if (model.Type == DateTimePickerModel.EType.Duration)
        {
          // A TimePicker holds a TimeSpan. "H" shows the hour without a leading zero.
          tp.Format = "H:mm:ss";// устанавливаем длинный формат с возможностью отображать длительности больше 24 часов, но возможен битый формат
                                // https://learn.microsoft.com/en-us/dotnet/standard/base-types/custom-time-format-strings#the-h-custom-format-specifier
        }
        _PickerView = tp;
      }
      _PickerView.VerticalOptions = LayoutOptions.Center;


      _MainLayout._FormsMyControlHelper.IsFocusable = true;

      _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
      _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
      _MainLayout.ColumnSpacing = Dimentions.TextEditLeft;
      _MainLayout.RowSpacing = Dimentions.TextEditLeft;

      _MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, 0);
      _MainLayout.GridAdd(_Caption, 0, 0);
      _MainLayout.GridAdd(_PickerView, 1, 0);

      parentFrame.AddChild(_MainLayout);

      // установим недоступный стиль картинки
      _MainLayout.SizeChanged += _MainLayout_SizeChanged;
    }

    /// <summary>
    /// Runs only on the first size change, by which point the handler and its platform view exist.
    /// The WinUI style sets both focus-visual borders to zero thickness.
    /// </summary>
    private void _MainLayout_SizeChanged(object sender, EventArgs e)
    {
      if (_bInited)
        return;
      _bInited = true;

      //  https://learn.microsoft.com/en-us/windows/apps/desktop/modernize/ui/apply-style-to-control
#if WINDOWS
      Microsoft.UI.Xaml.Style notfocusable = new(typeof(Microsoft.UI.Xaml.Controls.Control));
      notfocusable.Setters.Add(new Microsoft.UI.Xaml.Setter { Property = Microsoft.UI.Xaml.FrameworkElement.FocusVisualPrimaryThicknessProperty, Value = new Microsoft.UI.Xaml.Thickness(0) });
      notfocusable.Setters.Add(new Microsoft.UI.Xaml.Setter { Property = Microsoft.UI.Xaml.FrameworkElement.FocusVisualSecondaryThicknessProperty, Value = new Microsoft.UI.Xaml.Thickness(0) });

      (_PickerView.Handler.PlatformView as Microsoft.UI.Xaml.Controls.Control).Style = notfocusable;
#endif

    }

    #endregion

    #region  виз интерфейс

    public void SetCaption(String caption)
    {
      _Caption.Text = caption;
    }
    public void SetValue(string s, DateTime value)
    {
      if (bDateMode)
      {
        (_PickerView as DatePicker).Date = value;
      }
      else
      {
        (_PickerView as TimePicker).Time = value.TimeOfDay;
      }
    }
    public string GetValue()
    {
      return "";
    }

    /// <summary>
    /// In time mode, today's UTC date is combined with the picked time, and any earlier date part
    /// is dropped. For example, picking 14:30 gives today 14:30 UTC.
    /// </summary>
    public DateTime GetDateTimeValue()
    {
      if (bDateMode)
      {
        return (_PickerView as DatePicker).Date ?? DateTime.Today;
      }
      else
      {
        return DateTime.UtcNow.Date + ((_PickerView as TimePicker).Time ?? TimeSpan.Zero);
      }
    }

    /// <summary>
    /// The tooltip goes in column 0, row 1, below the caption, spanning two rows. Each call adds
    /// another label.
    /// </summary>
    public void SetTooltip(string tt)
    {
      _Tooltip = new PriroRel.MyViews.DescriptionLabel();
      _Tooltip.Text = tt;

      _MainLayout.GridAdd(_Tooltip, 0, 1);
      Microsoft.Maui.Controls.Grid.SetRowSpan(_Tooltip, 2);
    }


    public void SetEnabled(bool en)
    {
      _MainLayout.IsEnabled = en;
      _PickerView.IsEnabled = en;
    }
    public void SetVisible(bool v)
    {
      _MainLayout.IsVisible = v;
    }




    public void SetMinWidthID(ESetMinWidthIDParam param)
    {
      double dimen = UIElementModelsViewCreator.MinWidthIDParam2Dimen(_Model.OwnerAppWindow, param);
      if (dimen * 2 >= _Model.OwnerAppWindow.DisplayState.ScreenWidthDip)
      {
        DefaultFrameworkGrid.MoveSecondColumn2SecondRow(_MainLayout);
      }
      _PickerView.MinimumWidthRequest = dimen;
    }


    public void Leave()
    {
      if (bDateMode)
      {
        _Model.SetDateTimeValue((_PickerView as Microsoft.Maui.Controls.DatePicker).Date ?? DateTime.Today);
      }
      else
      {
        _Model.SetDateTimeValue(DateTime.UtcNow.Date + ((_PickerView as Microsoft.Maui.Controls.TimePicker).Time ?? TimeSpan.Zero));
      }
    }

    #endregion

  }
}

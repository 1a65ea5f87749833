/*
 * Builds form fields whose text comes from a TextBoxBaseModel, plus one row of a TV sources menu
 * list. TextBoxBaseView hands itself to TextBoxLayoutHelper, which holds the main layout, caption
 * and text view; the model then drives value, caption, enabled state, focus and width through this
 * view. Subclasses choose the text view through the virtual CreateTextView: an editable entry, a
 * masked entry with a show/hide button, or a read-only label with an optional options button.
 * Edits and taps go back to the model, while the back key and the IME Done/Next/Previous actions
 * move focus out of the editor or run a handler the model supplies. TvSourcesItemView is separate:
 * it lays out a checkbox, caption and description, and reports clicks to its panel item.
 */
using PriroRel.MyViews;
using static TALSALIA.PlatformDepended;
using Microsoft.Maui.Controls;
using NoPCL;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews.Helpers;
using ProgSharedRes;
using System;
using UIC;
using UIC.Actions;
using UIC.DialogPanels.TVSourcesDlgPanel;
using UIC.Managers;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
    /// <summary>
    /// Single-line editable field backed by a NativeEntry, with an optional menu button when the
    /// model needs a combo-box style choice.
    /// </summary>
    public class TextBoxView : TextBoxBaseView
    {
        /// <summary>
        /// Assigned in CreateTextView; PasswordTextBoxView reads it in its constructor and in its
        /// own CreateTextView.
        /// </summary>
        protected MyViews.NativeEntry _Text;
        public TextBoxView(IGroup parentFrame, TextBoxBaseModel panel) : base(parentFrame, panel)
        {
        }
        
        /// <summary>
        /// The menu button is wired to OnMainViewClick, the same handler a tap on the field
        /// triggers, so either one opens the model's popup.
        /// </summary>
        public override View CreateTextView(IGroup place)
        {
            _Text = new MyViews.NativeEntry(_Model.OwnerAppWindow);
            _Text.MinimumWidthRequest = Dimentions.TextBoxWidth;
            _Text.HorizontalOptions = LayoutOptions.Fill;
            _Text.TextChanged += _Text_TextChanged;
            place.AddChild(_Text);
            if (_Model.IsComboBoxNeeded())
            {
                var btn = new MyViews.ImageButtonView(false);
                btn.WidthRequest = btn.HeightRequest = Dimentions.PosswordVisibleImageWidth;
                btn.Source = UIImagesManager.MyImageFromResource("toolbar_menu");
                btn._FormsMyControlHelper.Click += OnMainViewClick;
                place.AddChild(btn);
            }
            return _Text;
        }
        
        private void _Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            _Model.OnTextChanged();
        }

        /// <summary>
        /// Replaces the base behaviour of focusing the editor and showing the keyboard: while the
        /// main layout is enabled, a tap asks the model for its popup dialog, and a disabled field
        /// ignores the tap.
        /// </summary>
        protected override void OnMainViewClick()
        {
            if (_Helper._MainLayout.IsEnabled)
            {
                _Model.OnShowPopupDialog();
            }
        }

        /// <summary>
        /// Null is stored as an empty string, so Text stays non-null for GetValue and for the caret
        /// code that reads Text.Length.
        /// </summary>
        public override void SetValue(string s)
        {
            ((MyViews.NativeEntry)_Helper._Text).Text = s==null ? "" : s;
        }
        public override string GetValue()
        {
            return ((MyViews.NativeEntry)_Helper._Text).Text;
        }
       
    }

    public class PasswordTextBoxView : TextBoxView
    {
        /// <summary>
        /// _Text is set inside CreateTextView, so this line requires the base constructor to have
        /// already built the text view.
        /// </summary>
        public PasswordTextBoxView(IGroup parentFrame, TextBoxBaseModel panel) : base(parentFrame, panel)
        {
            _Text.IsPassword = true;
        }
        /// <summary>
        /// Masks the entry and adds a button after any menu button the base added; each click flips
        /// IsPassword, switching between hidden and plain text.
        /// </summary>
        public override View CreateTextView(IGroup place)
        {
            var r = base.CreateTextView(place);
            _Text.IsPassword = true;
            MyViews.ImageButtonView btn = new MyViews.ImageButtonView(false);
            btn.WidthRequest = btn.HeightRequest = Dimentions.PosswordVisibleImageWidth;
            btn.Source = UIImagesManager.MyImageFromResource(UIImages.dlg_password);
            btn._FormsMyControlHelper.Click += () => _Text.IsPassword = !_Text.IsPassword;
            place.AddChild(btn);

            return r;
        }
    }

    /// <summary>
    /// Shows the value in a disabled single-line Label, so the user cannot type into it; changes go
    /// through the model's popup or its options button.
    /// </summary>
    public class ComboBoxView : TextBoxBaseView
    {
        Label _Label;
        MyViews.ImageButtonView _Button;

        public ComboBoxView(IGroup parentFrame, TextBoxBaseModel panel) : base(parentFrame, panel)
        {
        }

        /// <summary>
        /// Reapplies fonts, colours, widths and the button image so they match the current skin
        /// values, then forces a layout pass.
        /// </summary>
        public override void ISkinUpdate_Update()
        {
            base.ISkinUpdate_Update();
            _Label.FontSize = Dimentions.Font_Large;
            _Label.TextColor = MyColors.EditorTextColor;
            _Label.BackgroundColor = MyColors.EditorBackColor;
            _Label.MinimumWidthRequest = Dimentions.TextBoxShortWidth;
            // The button exists only when the model asked for a properties button in
            // CreateTextView.
            if (_Button != null)
            { 
                _Button.WidthRequest = _Button.HeightRequest = Dimentions.PosswordVisibleImageWidth;
                _Button.Margin = new Thickness(Dimentions.ButtonsDiv, 0, 0, 0);
                _Button.Source = UIImagesManager.MyImageFromResource("toolbar_menu");
            }

            _Helper._MainLayout.ForceLayout();
        }
        public override View CreateTextView(IGroup place)
        {
            var label = new Label();
            label.FontSize = Dimentions.Font_Large;
            label.TextColor = MyColors.EditorTextColor;
            label.BackgroundColor = MyColors.EditorBackColor;
            label.MinimumWidthRequest = Dimentions.TextBoxShortWidth;;
            label.HorizontalOptions = LayoutOptions.End;
            label.VerticalOptions = LayoutOptions.Center;
            label.IsEnabled = false;
            label.MaxLines = 1;
            _Label = label;
            Grid grid =null;
            // With the caption on top, the label goes into the parent Grid rather than into place.
            // GridAdd takes the column before the row, as the TV source item uses it, so the label
            // sits in column 0 of row 1, below the caption. Two auto-height rows are added each
            // time this runs.
            if (_Model.IsCaptionOnTop())
            {
                grid = (place.IGroup_GetParent() as Grid);
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                grid.GridAdd(label, 0, 1);
            }
            else
            { 
                place.AddChild(label);
            }

            if (((UIC.UIElementModels.ComboBox.BaseModel)_Model).IsNeedPropertiesButton())
            {
                var btn = new MyViews.ImageButtonView(false);
                btn.WidthRequest = btn.HeightRequest = Dimentions.PosswordVisibleImageWidth;
                btn.Source = UIImagesManager.MyImageFromResource("toolbar_menu");
                btn._FormsMyControlHelper.Click += () => ((UIC.UIElementModels.ComboBox.BaseModel)_Model).OnOptionsButtonClick();
                btn.Margin = new Thickness(Dimentions.ButtonsDiv, 0, 0, 0);
                _Button = btn;
                // A star column and a fixed column let the label take the remaining width, while
                // the button, in column 1 of the same row, gets exactly PosswordVisibleImageWidth.
                if(grid != null)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star});
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = Dimentions.PosswordVisibleImageWidth });
                    grid.GridAdd(btn, 1, 1);
                }
                else
                {
                    place.AddChild(btn);
                }
            }

            return label;
        }


        protected override void OnMainViewClick()
        {
            if (_Helper._MainLayout.IsEnabled)
            {
                _Model.OnShowPopupDialog();
            }
        }
        
        /// <summary>
        /// Unlike TextBoxView, null is passed straight to the label.
        /// </summary>
        public override void SetValue(string s)
        {
            ((Label)_Helper._Text).Text = s;
        }
        
        public override string GetValue()
        {
            return ((Label)_Helper._Text).Text;
        }
    }

    /// <summary>
    /// Shared base for the text fields. It implements the model-facing interface by forwarding to
    /// the helper, and it supplies the text view through the virtual CreateTextView.
    /// </summary>
    public class TextBoxBaseView : ITextBoxBaseView, TextBoxLayoutHelper.ICreateTextView
    {
        internal TextBoxLayoutHelper _Helper;
        protected TextBoxBaseModel _Model;

        /// <summary>
        /// Handler run when the IME reports Done, Next or Previous; it stays null until the model
        /// sets it.
        /// </summary>
        private SimpleEventHandler _DoneAndNextEvent;

        /// <summary>
        /// _Helper._Text is read as soon as the helper is constructed, so the text view must exist
        /// by then. The keyboard hooks below are added only when it is a NativeEntry, so
        /// label-based fields get none.
        /// </summary>
        public TextBoxBaseView(IGroup parentFrame, TextBoxBaseModel model)
        {
            _Model = model;
            _Helper = new TextBoxLayoutHelper(this, OnMainViewClick, this, _Model.IsCaptionOnTop());
            parentFrame.AddChild(_Helper._MainLayout);

            if(_Helper._Text is MyViews.NativeEntry)
            { 
                var editText = _Helper._Text as MyViews.NativeEntry;
                editText.MyKeyPress += _EditText_KeyPress;
                // On gaining focus, the caret moves to the end of the existing text.
                editText.MyFocusChange += (f) => {
                    if (f)
                    {
                        editText.SetSelection(editText.Text.Length);
                    }
                };
                // In virtual-keyboard mode, the on-screen keyboard is hidden whenever the entry
                // loses focus.
                if (InputTypeManager.RcKeyboardMode == InputTypeManager.ETextInputType.VirtualKeyboard)
                {
                    editText.MyFocusChange += (f) => {
                        if (f == false)
                        {
                            VirtKeyboard.HideKeyboard(editText.GetKeybordObject());
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Calls SetEnabled with the layout's current state, so the enabled or disabled colours are
        /// picked again from the current MyColors values.
        /// </summary>
        public virtual void ISkinUpdate_Update()
        {
            this.SetEnabled(_Helper._MainLayout.IsEnabled);
            _Helper._Caption.ISkinUpdate_Update();
        }
        #region TextBoxLayoutHelper.ICreateTextView

        /// <summary>
        /// Returns null, meaning no view is placed before the caption.
        /// </summary>
        public View CreateBeforeCaptionIfNeed()
        {
            return null;
        }

        public virtual View CreateTextView(IGroup place)
        {
            return null;
        }
        #endregion
        #region ITextBoxBaseView
        /// <summary>
        /// Subscribes to TextChanged on an Editor or a NativeEntry so that text edits reach the
        /// model; any other text view is left unhooked.
        /// </summary>
        public void ITextBox_EnableChangedEvent()
        {
            if (_Helper._Text is Editor)
            { 
                (_Helper._Text as Editor).TextChanged += TextBoxBaseView_TextChanged;
            }
            else if (_Helper._Text is MyViews.NativeEntry)
            {
                (_Helper._Text as MyViews.NativeEntry).TextChanged += TextBoxBaseView_TextChanged;
            }
        }
        private void TextBoxBaseView_TextChanged(object sender, TextChangedEventArgs e)
        {
            _Model.OnTextChanged();
        }
        public void SetCaption(string s)
        {
            _Helper._Caption.Text = s;
        }
        public virtual void SetValue(string s)
        {
        }
        public virtual string GetValue()
        {
            return "";
        }
        public void SetTooltip(string tt)
        {
            _Helper.SetToolTip(tt);
        }
        /// <summary>
        /// Colours follow the state: the enabled or disabled background always, and the text colour
        /// only when the text view is a Label or an Entry.
        /// </summary>
        public void SetEnabled(bool en)
        {
            _Helper.SetEnabled(en);
            _Helper._Text.IsEnabled = en;
            _Helper._Text.BackgroundColor = en? MyColors.EditorBackColor: MyColors.EditorDisabledBackColor;
            var label = _Helper._Text as Label;
            if (label != null)
                label.TextColor = en? MyColors.EditorTextColor : MyColors.EditorDisabledTextColor; ;
            var editor = _Helper._Text as Entry;
            if (editor != null)
                editor.TextColor = en ? MyColors.EditorTextColor : MyColors.EditorDisabledTextColor; ;

        }
        public void SetVisible(bool v)
        {
            _Helper._MainLayout.IsVisible = v;
        }
        public void OnSkinChanged()
        {
            this.ISkinUpdate_Update();
        }
        /// <summary>
        /// Not applied when the caption is on top. If twice the field width reaches the screen
        /// width, the field moves under the caption. For example, on an 800 dip screen a 400 dip
        /// field gives 800 &gt;= 800 and is moved, while a 350 dip field gives 700 and stays beside
        /// the caption.
        /// </summary>
        public void SetMinWidthID(ESetMinWidthIDParam param)
        {
            if (_Helper._bTopCaption ) return;
            double w = UIElementModelsViewCreator.MinWidthIDParam2Dimen(_Model.OwnerAppWindow, param);
            if (w * 2 >= _Model.OwnerAppWindow.DisplayState.ScreenWidthDip)
            {
DefaultFrameworkGrid.MoveSecondColumn2SecondRow(_Helper._MainLayout);

            }
            _Helper.SetFieldWidth(w);
        }
        #endregion
        #region keyboard events

        /// <summary>
        /// Only keys counted as "back from text editor" are handled here; all others pass through
        /// untouched.
        /// </summary>
        private void _EditText_KeyPress(object sender, MyExtKeyPressEventArgs args)
        {
            if (!MyKeycodes.IsBackFromTextEditor(args.UicArgs.Key)) return;
            if (args.UicArgs.bIsDown)
            {
                UiSounds.PlayClick();
                var ed = sender as MyViews.NativeEntry;
                if (ed != null)
                {
                    VirtKeyboard.HideKeyboard(ed.GetKeybordObject());
                }
                (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_Helper._MainLayout);
            }
            // Marked handled on both key down and key up, so the back key never reaches other
            // handlers; the work itself happens only on key down.
            args.Handled = true;
        }
        #endregion keyboard events
        /// <summary>
        /// Default tap behaviour: focus the entry, put the caret at the end and show the on-screen
        /// keyboard. TextBoxView and ComboBoxView override it.
        /// </summary>
        protected virtual void OnMainViewClick()
        {
            var ed = _Helper._Text as MyViews.NativeEntry;
            if (ed != null)
            {
                (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(ed);
                ed.SetSelection(ed.Text.Length);
                UIC.PlatformDepended.API.VirtKeyboard.ShowKeyboard(ed.GetKeybordObject());
            }
        }

        #region keyboards
        /// <summary>
        /// Queued through Sync.UIRunAsync, so focus moves to the layout on the UI thread after the
        /// current call returns.
        /// </summary>
        public void ITextBox_RequestFocusInMainLayout()
        {
            Sync.UIRunAsync(() => (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_Helper._MainLayout));
        }
        public void ITextBox_RequestFocusOnEditor()
        {
            var ed = _Helper._Text as MyViews.NativeEntry;
            if (ed != null)
            {
                (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocusAndShowKeyboard(ed);
                ed.SetSelection(ed.Text.Length);
            }
        }
        /// <summary>
        /// The cast assumes the text view is a NativeEntry.
        /// </summary>
        public void ITextBox_SetDoneAndNextEventFromKeybaord(SimpleEventHandler ev)
        {
            _DoneAndNextEvent = ev;
            ((MyViews.NativeEntry)_Helper._Text).MyEditAction += MyEditActionProc;
        }

        /// <summary>
        /// Returning true consumes the IME action. When a handler is set, both key down and key up
        /// are consumed, but the handler runs only on key down, so it fires once per press. Without
        /// a handler, or for any other action, false leaves the default IME behaviour in place.
        /// </summary>
        private bool MyEditActionProc(MyViews.NativeEntry.EImeAction act, bool isDown)
        {
            switch (act)
            {
                case MyViews.NativeEntry.EImeAction.Done:
                case MyViews.NativeEntry.EImeAction.Next:
                case MyViews.NativeEntry.EImeAction.Previous:
                    if (_DoneAndNextEvent != null)
                    {
                        if (isDown)
                            _DoneAndNextEvent();
                        return true;
                    }
                    break;
            }
            return false;
        }

        #endregion
    }



    /// <summary>
    /// One row of the TV sources menu: a check image, a caption and a description beneath it.
    /// Tapping the row or its caption calls caption_Click(false) on the panel item.
    /// </summary>
    class TvSourcesItemView : ITvSourcesMenuPanelItemView
    {
        private TvSourcesMenuPanelItem _Panel;
        private MyViews.FocusableGrid _MainLayout = new MyViews.FocusableGrid(true);
        private MyViews.CheckImageView _CheckBox;
        private MyViews.FocusableCaptionLabel _Caption = new MyViews.FocusableCaptionLabel();
        private MyViews.DescriptionLabel _Description = new MyViews.DescriptionLabel();
  
        public TvSourcesItemView(IGroup parentFrame, TvSourcesMenuPanelItem panel)
        {
            _Panel = panel;
            _CheckBox = new MyViews.CheckImageView();
            // A 2x2 grid: column 0 is exactly as wide as the check image, and column 1 takes the
            // rest. The caption sits in row 0 and the description below it in row 1.
            _MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            _MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = _CheckBox.WidthRequest});
            _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star});
            // Half the element gap goes above and half below, so two stacked rows together show
            // one full gap between them.
            double dd = Dimentions.VerticalDivForElements / 2;
            _MainLayout.Margin = new Thickness(0);
            // The side border goes on the right in right-menu mode and on the left otherwise,
            // keeping it on the same side as the menu.
            _MainLayout.Padding = UIC.Options.RightMenuMode? new Thickness(0, dd, Dimentions.LeftRightBorder, dd) : new Thickness(Dimentions.LeftRightBorder, dd, 0, dd);
            _MainLayout.ColumnSpacing = dd;
            _Caption._FormsMyControlHelper.Click += view_Click;
            _MainLayout.GridAdd(_CheckBox, 0, 0);
            _MainLayout.GridAdd(_Caption, 1, 0);
            _Description.Margin = new Thickness(0, Dimentions.CaptionAndDescriptionMinusDiv, 0, 0);
            _Description.HorizontalOptions = LayoutOptions.FillAndExpand;
            _MainLayout.GridAdd(_Description, 1, 1);
            _MainLayout._FormsMyControlHelper.Click += view_Click;
            _MainLayout._FormsMyControlHelper.bLeftToBack = true;
            _MainLayout._FormsMyControlHelper.IsFocusable = true;
            _MainLayout._FormsMyControlHelper.IsPressEffect = true;
            parentFrame.AddChild(_MainLayout);
        }


        private void _CheckBox_Click(object sender, EventArgs e)
        {
            _Panel.caption_Click(false);
        }
        private void view_Click()
        {
            _Panel.caption_Click(false);
        }


        public void ITvSourcesMenuPanelItemView_SetCaption(string s)
        {
            _Caption.Text = s;
        }
        public void ITvSourcesMenuPanelItemView_SetDesription(string s)
        {
            // An empty description hides its label, so the row then shows only the caption line.
            _Description.SetTextAndHideIfEmpty(s);
        }
        public void ITvSourcesMenuPanelItemView_SetChecked(bool v)
        {
            _CheckBox.Checked = v;
        }
        public void ITvSourcesMenuPanelItemView_SetTextColor(bool isError)
        {
            // The caption turns to the error colour when the source reports an error, and back to
            // the main colour otherwise.
            _Caption.TextColor = isError ? MyColors.ErrorColor : MyColors.MainColor;
        }
    }
}

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using ProgSharedRes;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.NumberUpDownPanel;

namespace PriroRel.UIElements
{
	/// <summary>
	/// A number option: minus and plus arrows around the caption and the value beside it (a model
	/// with no caption shows the value as the caption). Left and Right change it when the row is
	/// active (OK toggles that, unless the model keeps it always active); the arrows light up while
	/// it is. Typed digits give a new value.
	/// </summary>
	public class NumberUpDownView : INumberUpDownPanelView
	{
		readonly BaseModel _Model;
		readonly FocusableGrid _MainLayout = new FocusableGrid(true);
		readonly CaptionLabel _Caption = new CaptionLabel() { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill };
		readonly CaptionLabel _ValueLabel = new CaptionLabel() { VerticalOptions = LayoutOptions.Center };
		readonly ImageButtonView _Left = new ImageButtonView(false);
		readonly ImageButtonView _Right = new ImageButtonView(false);
		int _Value;

		public NumberUpDownView(IGroup group, BaseModel model)
		{
			_Model = model;
			_MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, Dimentions.ButtonTBPadding);
			_MainLayout.ColumnSpacing = Dimentions.TextEditLeft;
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			_MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			_MainLayout._FormsMyControlHelper.IsFocusEffect = true;
			_MainLayout._FormsMyControlHelper.bLeftToBack = false;
			_MainLayout._FormsMyControlHelper.MyKeyPress += (object s, UIC.Helpers.UICKeyEventArgs a, ref bool handled) => handled = _Model.row_KeyPress2(a) || TypeDigit(a);
			_MainLayout._FormsMyControlHelper.FocusChanged += f => _Model.OnFocus(f);
			foreach (var b in new[] { _Left, _Right })
			{
				b._FormsMyControlHelper.IsFocusable = false;
				b.WidthRequest = b.HeightRequest = Dimentions.ToolBarButtonSize / 2;
				b.VerticalOptions = LayoutOptions.Center;
			}
			_Left.Source = UIImagesManager.MyImageFromResource(UIImages.dlg_minus_arrow_left);
			_Right.Source = UIImagesManager.MyImageFromResource(UIImages.dlg_plus_arrow_right);
			_Left._FormsMyControlHelper.Click += () => _Model.Left_Click(this, System.EventArgs.Empty);
			_Right._FormsMyControlHelper.Click += () => _Model.Right_Click(this, System.EventArgs.Empty);
			_MainLayout.GridAdd(_Left, 0, 0);
			_MainLayout.GridAdd(_Caption, 1, 0);
			_MainLayout.GridAdd(_ValueLabel, 2, 0);
			_MainLayout.GridAdd(_Right, 3, 0);
			OnChangeActive(false);
			group.AddChild(_MainLayout);
		}

		public void SetCaption(string s)
		{
			_Typed = "";
			_CaptionIsValue = s == null;
			_Caption.Text = s ?? "" + _Value;
			_ValueLabel.Text = s == null ? "" : "" + _Value;
		}

		/// <summary>The digits typed since the value was last set from elsewhere.</summary>
		string _Typed = "";
		/// <summary>The model gives no caption: the row shows its value as its text (the teletext page box).</summary>
		bool _CaptionIsValue;

		/// <summary>
		/// Digits typed on a row that shows its value as its text are its text, handed to the model as
		/// a text box hands on what is typed; on other rows they are the new value, which the model
		/// takes once it is within its range. A number longer than the maximum's starts anew.
		/// </summary>
		bool TypeDigit(UIC.Helpers.UICKeyEventArgs a)
		{
			if (a.UpdatedKey < UIC.Actions.MyKeycode.Num0 || a.UpdatedKey > UIC.Actions.MyKeycode.Num9)
				return false;
			if (!a.bIsDown)
				return true;
			string d = "" + (a.UpdatedKey - UIC.Actions.MyKeycode.Num0);
			string t = (_Typed.Length < _Model.MaxValue.ToString().Length ? _Typed : "") + d;
			if (_CaptionIsValue)
			{
				_Model.OnTextChanged(_Caption.Text = _Typed = t);
				return true;
			}
			if (long.Parse(t) > _Model.MaxValue)
				t = d;
			_Value = int.Parse(t);
			if (_Value >= _Model.MinValue)
				_Model.SetValueAndOnChange(_Value);
			_ValueLabel.Text = _Typed = t;
			return true;
		}
		public void SetToolTip(string s) => ToolTipProperties.SetText(_MainLayout, s);

		/// <summary>The caption shows the value, so it is renewed with it.</summary>
		public void SetValue(int v)
		{
			bool changed = _Value != v;
			_Value = v;
			if (changed)
				_Model.UpdateCaption();
		}

		public int GetValue() => _Value;

		public void SetEnabled(bool en)
		{
			_MainLayout.IsEnabled = en;
			var c = en ? MyColors.MainColor : MyColors.DisabledMainColor;
			if (c != null)
				_Caption.TextColor = c;
		}

		public void SetMinWidthID(ESetMinWidthIDParam param)
		{
			_Caption.MinimumWidthRequest = UIElementModelsViewCreator.MinWidthIDParam2Dimen(_Model.OwnerAppWindow, param);
		}

		public void RequestFocus()
		{
			(_Model.OwnerAppWindow as AppWindowForms)?.FocusManager?.DoRequestFocus(_MainLayout);
		}

		public void OnChangeMaxValue()
		{
			_Model.UpdateCaption();
		}

		public void OnChangeActive(bool active)
		{
			_Left.Opacity = _Right.Opacity = active ? 1 : 0.5;
		}

		public void SetVisible(bool v) => _MainLayout.IsVisible = v;
		public void OnSkinChanged() => _Caption.ISkinUpdate_Update();
	}
}

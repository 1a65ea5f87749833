using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PriroRel.MyViews.Helpers;
using PriroRel.RightSideForms.Equalizer;
using ProgSharedRes;
using UIC;
using UIC.Actions;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// One equalizer band: a vertical level bar over the band's frequency. Dragging or the Up and
	/// Down keys change the level, which goes to the equalizer at once and is kept as the user's
	/// preset; OK is passed to the equalizer panel.
	/// </summary>
	internal class EqBandView : Grid, IMyFocusable, IDrawable
	{
		const int KEY_STEPS = 20;
		readonly IEqualizerIternalApi _Owner;
		readonly short _Index;
		readonly GraphicsView _Bar = new GraphicsView();
		public readonly FormsMyControlHelper _FormsMyControlHelper;
		short _Value;
		float _Min = -1, _Max = 1;

		public EqBandView(int freq, IEqualizerIternalApi own, short index, UIC.AppWindows.AppWindow wnd)
		{
			_Owner = own;
			_Index = index;
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true, IsFocusEffect = true };
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			_Bar.Drawable = this;
			_Bar.HorizontalOptions = LayoutOptions.Fill;
			_Bar.VerticalOptions = LayoutOptions.Fill;
			_Bar.StartInteraction += (s, e) => OnTouch(e);
			_Bar.DragInteraction += (s, e) => OnTouch(e);
			this.GridAdd(_Bar, 0, 0);
			var caption = new DescriptionLabel()
			{
				Text = freq >= 1000 ? (freq / 1000.0).ToString("0.#") + "k" : freq.ToString(),
				HorizontalOptions = LayoutOptions.Center,
				MaxLines = 1,
			};
			this.GridAdd(caption, 0, 1);
		}

		public void SetValue(short v, float min, float max)
		{
			_Value = v;
			_Min = min;
			_Max = max > min ? max : min + 1;
			_Bar.Invalidate();
		}

		public short GetValue() => _Value;

		void ChangeValue(float v)
		{
			short nv = (short)System.Math.Round(System.Math.Clamp(v, _Min, _Max));
			if (nv == _Value)
				return;
			_Value = nv;
			_Bar.Invalidate();
			_Owner.IEqualizerIternalApi_SetEqualizervalue(_Index, _Value);
			_Owner.IEqualizerIternalApi_OnBandValueChange(_Index);
		}

		void OnTouch(TouchEventArgs e)
		{
			if (e.Touches == null || e.Touches.Length == 0 || _Bar.Height <= 0)
				return;
			float part = 1f - (float)(e.Touches[0].Y / _Bar.Height);
			ChangeValue(_Min + part * (_Max - _Min));
		}

		public void Draw(ICanvas canvas, RectF r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			float w = System.Math.Min(r.Width / 3, (float)Dimentions.ToolBarButtonSize / 3);
			float x = r.Center.X - w / 2;
			canvas.FillColor = MyColors.VolumeBackground ?? Colors.DarkGray;
			canvas.FillRectangle(x, r.Top, w, r.Height);
			float part = (_Value - _Min) / (_Max - _Min);
			float zero = _Min < 0 && _Max > 0 ? r.Bottom - (-_Min / (_Max - _Min)) * r.Height : r.Bottom;
			float y = r.Bottom - part * r.Height;
			canvas.FillColor = (_FormsMyControlHelper.HasFocus ? MyColors.FocusedColor : MyColors.VolumeValueBackground) ?? Colors.White;
			canvas.FillRectangle(x, System.Math.Min(y, zero), w, System.Math.Abs(zero - y));
			canvas.StrokeColor = MyColors.VolumeFrame ?? Colors.White;
			canvas.DrawRectangle(x, r.Top, w, r.Height);
		}

		public bool IMyFocusable_IsFocusable() => IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus)
		{
			_FormsMyControlHelper.OnFocus(hasFocus);
			_Bar.Invalidate();
		}
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;

		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
		{
			if (_FormsMyControlHelper.CallKeyPress(args))
				return true;
			float step = (_Max - _Min) / KEY_STEPS;
			switch (args.UpdatedKey)
			{
				case MyKeycode.Up:
					if (args.bIsDown) ChangeValue(_Value + System.Math.Max(1, step));
					return true;
				case MyKeycode.Down:
					if (args.bIsDown) ChangeValue(_Value - System.Math.Max(1, step));
					return true;
			}
			if (MyKeycodes.IsOKKey(args.UpdatedKey))
				return !args.bIsDown || _Owner.IEqualizerIternalApi_OnOkInBand();
			return false;
		}
	}
}

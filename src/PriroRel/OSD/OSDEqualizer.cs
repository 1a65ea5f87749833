/*
 * Shows an EqualizerPanel as a bottom on-screen panel. CreateView builds the equalizer view,
 * places it directly into the supplied parent layout and returns it. AfterCreate and OnDestroy are
 * forwarded to the equalizer. Every key is left unhandled here and marked for the regular GUI
 * handling.
 */
using PriroRel.RightSideForms.Equalizer;
using UIC.AppWindows;
using UIC.Actions;
using PriroRel.MyViews;

namespace PriroRel.OSD
{
	class OSDEqualizer : BaseUIBottomPanel
	{
		EqualizerPanel _Equalizer;
		SimpleGradientSingleLayout _Parent;
		public OSDEqualizer(AppWindow o, SimpleGradientSingleLayout p) : base(o)
		{
			_Parent = p;
		}
		public override Microsoft.Maui.Controls.View CreateView()
		{
			_Equalizer = new EqualizerPanel(OwnerAppWindow);
			Microsoft.Maui.Controls.View v = _Equalizer.CreateView4(null);
			v.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
			_Parent.Content = v;
			return v;
		}
		public override void AfterCreate()
		{
			_Equalizer.AfterCreate();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (_Equalizer != null)
				_Equalizer.OnDestroy();
		}
		public override void UpdateInformation(object param)
		{
		}

		public override bool OsdOnKeypress(UIC.Helpers.UICKeyEventArgs args, ref bool ProcessByGui)
		{
			ProcessByGui = true;
			return false;
		}
	}
}

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;

namespace PriroRel.Code
{
	/// <summary>
	/// Applies the skin to the MAUI views: every view that keeps skin values (ISkinUpdate) takes
	/// them again, and the window backgrounds are redrawn.
	/// </summary>
	class SkinManagerForms : ProgSharedRes.WFSkinManager
	{
		public static SkinManagerForms _m = new SkinManagerForms();

		public void ApplySkinsToView(Element root)
		{
			if (root == null)
				return;
			(root as ISkinUpdate)?.ISkinUpdate_Update();
			if (root is IVisualTreeElement vt)
				foreach (var c in vt.GetVisualChildren())
					if (c is Element e)
						ApplySkinsToView(e);
		}

		public override void UpdateAppBackgroudColor()
		{
			if (UIC.AppWindows.AppWindowsManager.MainWindow is FtvAppWindows.AppWindowForms w && w.BackgroudManager != null)
				w.BackgroudManager.ApplyTheme(true);
		}
	}
}

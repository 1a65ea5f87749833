/*
 * Binds a spin control to the proxy port in the engine's other settings. The port is limited to 1
 * through 65535, uses the base step and is stored as read.
 */
using System.Text;

using TALSALIA.Engines.Settings;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class ProxyPort : BaseModel
	{
		public ProxyPort(BaseDlgPanel context, IGroup group) : base(context, group) {
		}

		public override EApplyDialogResult OnOK()
		{
			// Both sides are plain ints, so no conversion is needed before the comparison or the
			// write.
			int value = GetValueFromUI();
			if (EnginesSettings.Other.m_Proxy.m_Port == value)
				return EApplyDialogResult.NoChanged;
			EnginesSettings.Other.m_Proxy.m_Port = value;
			return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return EnginesSettings.Other.m_Proxy.m_Port; }
		protected override int GetMaxValue() { return 65535; }
		protected override int GetMinValue() { return 1; }
		protected override string GetValueName() { return "ProxyPort"; }
		/// <summary>
		/// The caption ignores the value and shows only the localized label.
		/// </summary>
		protected override string GetCaption(int p) { return TALSALIA.Loc.g.GetString("Port"); }
	}
}

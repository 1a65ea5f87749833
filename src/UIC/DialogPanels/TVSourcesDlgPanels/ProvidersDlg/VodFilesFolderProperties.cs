/*
 * Settings panel for a VOD source that reads files from a folder. It edits the folder path and the
 * caption, and adds a button that disables the source. There is no custom button, and
 * ApplyProviderParams writes both values back, always reporting a change.
 */
using TALSALIA;
using Providers;
using UIC.UIElementModels;
using VOD.VodSources.VodFilesFolder;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
	public class VodFilesFolderProperties : BaseProviderProperties
	{
		private UIElementModels.Folder.SimplePath _FolderPanel = null;
		private UIElementModels.TextBoxModel _CaptionTextBox = null;

		public VodFilesFolderProperties(BaseDlgPanel.ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
		{
			VodFilesFolderProvider ip = _Provider as VodFilesFolderProvider;

			_FolderPanel = new UIElementModels.Folder.SimplePath(this, "Folder", ip.m_Folder, "path");

			_CaptionTextBox = new UIElementModels.TextBox.CaptionTextBox(this, Creator.RootGroup, _Provider.GetCaption());

			UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
			new OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
		}

		public override string GetCustomButtonCaptionOrNull()
		{
			return null;
		}

		protected override bool ApplyProviderParams()
		{
			VodFilesFolderProvider ip = _Provider as VodFilesFolderProvider;
			ip.m_Folder = _FolderPanel.GetValueFromUI();
			// The typed text is stored as the user caption, so it replaces the caption shown for
			// the provider.
			ip.SetUserCaption(_CaptionTextBox.GetValueFromUI());
			return true;
		}
	}
}

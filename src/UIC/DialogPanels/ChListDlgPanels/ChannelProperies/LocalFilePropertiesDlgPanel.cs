/*
 * Shows the properties of a local-file channel: an editable caption, the URL as a label and, when
 * present, performer, album and genre metadata. The caption box is only created when a provider
 * exists for the channel's device ID; otherwise the panel is empty and ApplyOptions reports no
 * change. On OK, a changed channel is saved with all fields.
 */
using System;
using System.Text;
using static TALSALIA.Loc;
using UIC.UIElementModels;
using UIC.LeftSide;
using BaseTypes;
using TALSALIA.Engines.Storage;
using UIC.PopupDialogs;
using Providers.LocalFiles;
using UIC.UIElementModels.TextBox;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies
{
    internal class LocalFilePropertiesDlgPanel: BaseDlgPanel, IOnChangeSelectedChannel
    {
        Channel _Channel;
        CaptionTextBox _ChannelCaption;
        UrlPanelModel _UrlPanel;
        ChList.Node _Node;

		public LocalFilePropertiesDlgPanel(ContextParams p, DlgPanelInitParams pip)
            : base(p)
		{
			// ObjectParam may be a Channel or a Node; for a channel node, the node's channel wins.
			_Channel = pip.ObjectParam as Channel;
            _Node = pip.ObjectParam as ChList.Node;
            if(this._Node != null && this._Node.Type == ChList.Node.EType.Channel)
            {
                this._Channel = this._Node.Channel;
            }
            // With no provider, the constructor stops here and leaves every control null, so the
            // null checks later make apply and refresh do nothing.
            if(Providers.ProvidersManager._m.FindProviderForDeviceID(this._Channel.m_ID.m_DevID) == null) return;

			_ChannelCaption = new CaptionTextBox(this, Creator.RootGroup, _Channel.m_Caption);

            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            new LabelModel(this,Creator.RootGroup, _Channel.m_Url, false, true, false);

            // Метаданные
            if (this._Channel.FileMetaData != null)
            {
                UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

                new LabelModel(this, Creator.RootGroup, g.GetString("Performers") + ": " + this._Channel.FileMetaData.m_Performers, false, false, false);
                new LabelModel(this, Creator.RootGroup, g.GetString("Album") + ": " + this._Channel.FileMetaData.m_Album, false, false, false);
                new LabelModel(this, Creator.RootGroup, g.GetString("Genres") + ": " + this._Channel.FileMetaData.m_Genres, false, false, false);
            }
		}

		//Override Methods
		public override string GetCaption()
		{
            return g.GetString("Properties");
		}

		public override void BeforeDestroy()
		{
			base.BeforeDestroy();
		}

        private void State_SelectedChannelChangedFirst(bool IsSameFolder)
        {
            ChList.Node n = OwnerAppWindow.ChannelListState.CurrentNode;
            this.OnChangeSelectedChannel(n, false);
        }

        /// <summary>
        /// Null and non-channel nodes are ignored; otherwise the new channel's caption is shown.
        /// </summary>
        public void OnChangeSelectedChannel(ChList.Node node, bool before_close)
        {
            if (node == null) return;
            if (node.Type != ChList.Node.EType.Channel) return;

            this._Channel = node.Channel;
            this._Node = node;
            this.FromChannelToUi();
        }
        private void FromChannelToUi()
        {
            if (this._ChannelCaption != null)
                this._ChannelCaption.SetUIText(this._Channel.m_Caption);

            if (this._UrlPanel != null)
                this._UrlPanel.SetUIValue(this._Channel.m_Url);
        }
        public override EApplyDialogResult ApplyOptions()
        {
            EApplyDialogResult eres = EApplyDialogResult.NoChanged;

            bool bSetSyncUserFlag = false;
            if (this._ChannelCaption != null && this._ChannelCaption.GetValueFromUI() != this._Channel.m_Caption)
            {
                bool bDefaultRename = true;
                // For LocalFiles channels, FileSyncModifier gets the new caption first and decides
                // through bDefaultRename whether the caption is still set here. When it returns
                // false, nothing is marked changed and no caption update is sent.
                if (this._Channel.m_TunerType == BaseTypes.ETunerType.LocalFiles)
                {
                    FileSyncModifier.OnRename(this._Channel, this._ChannelCaption.GetValueFromUI(), out bDefaultRename);
                }

                if (bDefaultRename)
                {
                    this._Channel.m_Caption = this._ChannelCaption.GetValueFromUI();
                    this._Channel.SetUserChangedFlag(EUserChangedFlags.Caption, true);
                    eres |= EApplyDialogResult.Changed;
                    bSetSyncUserFlag = true;
                }
            }

            
            if (this._UrlPanel != null && this._Channel.m_Url != this._UrlPanel.GetValueFromUI())
            {
                eres = EApplyDialogResult.ChangedNeedRefreshChannel;
                this._Channel.m_Url = this._UrlPanel.GetValueFromUI();

                TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.QuickLine, this._Channel.m_Url);
            }

            if (bSetSyncUserFlag)
                ChList.ChannelList._m.OnCaptionUpdate(this._Channel.m_ID);

            return eres;
        }
        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            EApplyDialogResult res = this.ApplyOptions();
            if (res != EApplyDialogResult.NoChanged)
            {
                ChList.ChannelList._m.TrySaveSingleChannelFromBase(this._Channel, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
            }

            return EResult.Normal;
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return g.GetString("Button_OK");
        }
    }
}

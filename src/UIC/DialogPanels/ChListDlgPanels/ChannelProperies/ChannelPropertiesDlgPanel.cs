/*
 * Shows and edits the properties of one channel, or of several channels at once when the panel is
 * opened with a list of nodes. The constructor works out the target channel or channels from the
 * init parameter, and InitElements then builds the controls. Groups of fields are handed to four
 * helper objects, each driven by the same three calls: OnChangeSelectedChannel to reload,
 * DisableDifferentFields for multi-selection, and SetCommonPropertiesToChannel to write back. With
 * several channels, fields whose values differ are disabled for good, and only enabled fields are
 * copied to every channel on apply. OK, Apply and Update all run ApplyOptions first; OK then
 * either imports a new channel or saves the changed ones.
 */
using System;
using System.Collections.Generic;
using ChList;
using TALSALIA.Customization;
using TALSALIA.Engines;
using TALSALIA.Engines.MultiChannel;
using static TALSALIA.Loc;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;
using UIC.DialogPanels.ChListDlgPanels.ChannelProperies.Helpers;
using UIC.LeftSide;
using UIC.PopupDialogs;
using Providers.LocalFiles;
using BaseTypes;
using TALSALIA.Engines.Storage;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies
{
    internal class ChannelPropertiesDlgPanel : BaseDlgPanel, IOnChangeSelectedChannel
    {
        /// <summary>
        /// Channel the controls display; in multi-selection this is the first channel node of the
        /// list, and the other channels are compared against it.
        /// </summary>
        private Channel _Channel;
        private Node _Node;
        /// <summary>
        /// Non-null only when the panel was opened with a list of nodes, which switches the panel
        /// into multi-selection mode.
        /// </summary>
        private List<Channel> _AllChannels;
        /// <summary>
        /// Set from the init parameter's BoolParam; when true, OK imports the channel through its
        /// provider instead of saving it.
        /// </summary>
        private bool _bIsNew;

        public bool bIsDVB;

        private UIElementModels.TextBox.CaptionTextBox _ChannelCaption;
        private UIElementModels.NumberUpDownPanel.BaseModel2 _Number;
        private ChannelPropertiesFlagsHelpers _ChannelPropertiesFlagsHelpers;
        private UIElementModels.TextBoxModel _CW;
        private ChannelPropertiesTransponderHelpers _ChannelPropertiesTransponderHelpers;
        private ChannelPropertiesPidsHelpers _ChannelPropertiesPidsHelpers;
        private ChannelPropertiesGuideLogoHelpers _ChannelPropertiesGuideLogoHelpers;
        private UIElementModels.TextBoxModel _Folder;
        private ChannelContextPlaybackWayCombobox _PlaybackWayCombobox;
        private UIElementModels.LabelModel _Provider;

        /// <summary>
        /// These flags start true and are only ever cleared, so once two selected channels differ
        /// in a field, that field is neither shown as editable nor written on apply.
        /// </summary>
        private bool _bNumberEnabled = true;
        private bool _bFolderEnabled = true;
        private bool _bCwEnabled = true;

        /// <summary>
        /// ObjectParam may be a Channel, a Node or a List&lt;Node&gt;, so each cast is tried in
        /// turn and only the one that matches takes effect.
        /// </summary>
        public ChannelPropertiesDlgPanel(ContextParams p, DlgPanelInitParams pip)
            : base(p)
        {
            _Channel = pip.ObjectParam as Channel;
            _bIsNew = pip.BoolParam;

            this._Node = pip.ObjectParam as Node;
            if (this._Node != null && this._Node.Type == Node.EType.Channel)
            {
                this._Channel = this._Node.Channel;
            }

            // Only channel nodes are collected; for example, a list of two folder nodes and three
            // channel nodes gives three channels, and the first of them becomes _Channel.
            List<Node> nodes = pip.ObjectParam as List<Node>;
            if (nodes != null)
            {
                _AllChannels = new List<Channel>();
                foreach(Node n in nodes)
                {
                    if (n.Type == Node.EType.Channel)
                    {
                        _AllChannels.Add(n.Channel);
                        if (_Channel == null) _Channel = n.Channel;
                    }
                }
            }

            InitElements(p.Creator);
        }



        public override string GetCaption()
        {
            // In multi-selection the channel count is appended in parentheses after the localized
            // "Properties" text, for example three channels give "Properties (3 …)".
            return g.GetString("Properties") + (this._AllChannels == null ? "" : $" ({ _AllChannels.Count } { g.GetString("FolderInfo_channels") })");
        }

        private void InitElements(UIElementModels.UIElementModelsViewCreator cr)
        {
            // When this customization option is on, the flags and guide/logo helpers are not
            // created, so those two fields stay null and are null-checked everywhere they are
            // used.
            bool bUsinigCpc101Properties = TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.Vostok_SpecialChannelProperties);

            // First guess from the tuner type alone; it can be raised to true just below but never
            // lowered.
            this.bIsDVB = BaseTypes.TunerTypes.IsHwTuner(this._Channel.m_TunerType);

            // возможно, отключили трансляцию по тюнерам, но поиск их еще возможен
            Providers.Provider p = Providers.TvSourcesManager._m.FlexyFindProviderForChannelID(this._Channel.m_ID, this._Channel.m_TunerType, Providers.TvSourceItem.EObjectFindMode.Full2);
            if (p != null && (p.GetAvailableFunctions() & Providers.AvailableFunctions.DvbScan) != 0)
                this.bIsDVB = true;

            // Caption and number are per-channel values, so they get controls only when a single
            // channel is edited.
            if (this._AllChannels == null)
            {
                _ChannelCaption = new UIElementModels.TextBox.CaptionTextBox(this, Creator.RootGroup, this._Channel.m_Caption);
                
                this._Number = new UIElementModels.NumberUpDownPanel.BaseModel2(this, cr.RootGroup, g.GetString("Number"), this._Channel.m_ChannelNumber, 0, int.MaxValue);
                this._Number.SetMinWidthID( ESetMinWidthIDParam.TextBox2ShortNumber);
            }

            // Non-DVB channels get an editable folder and a read-only label; DVB channels instead
            // get the provider label (single channel only).
            if (!this.bIsDVB)
            {
                this._Folder = new UIElementModels.TextBoxModel(this, cr.RootGroup, g.GetString("Folder"), this._Channel.m_FolderName, "folder");
            
                // Collects the caption of every channel tree that contains the channel, joined by
                // "; ", for example trees "A" and "B" give "A; B". The label is built once here
                // and is not updated by FromChannelToUi.
                string s = "";
                foreach (ChannelTree ct in ChList.ChannelList._m.GetTreesList())
                {
                    if (ct.FindChannel(this._Channel) != null)
                    {
                        if (s != "") s += "; ";
                        s += ct.GetTreeCaption();
                    }
                }

                new UIElementModels.LabelModel(this, this.Creator.RootGroup, g.GetString("ListName") + ": " + s, false, false, false);
            }
            else
            {
                if (this._AllChannels == null)
                {
                    this._Provider = new UIElementModels.LabelModel(this, cr.RootGroup, GetProviderName(this._Channel), false, false, false);
                }
            }
   
            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.RootGroup);

       
            if (!bUsinigCpc101Properties)
            {
                this._ChannelPropertiesFlagsHelpers = new ChannelPropertiesFlagsHelpers(this, this._Channel);

                UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.RootGroup);
            }

            // The CW box is created only when the customization's IsHide(ShowCW) returns true. It
            // shows the value in hex, for example 255 as "FF", and starts empty when the channel
            // has no text description.
            if(TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.ShowCW))
            {
                this._CW = new UIElementModels.TextBoxModel(this, cr.RootGroup, "CW", this._Channel.m_TextDescription != null ? String.Format("{0:X}", this._Channel.m_TextDescription.m_CW) : null, "cw");
            }

            if (!bUsinigCpc101Properties)
            {
                this._ChannelPropertiesGuideLogoHelpers = new ChannelPropertiesGuideLogoHelpers(this, this._Channel);

                UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.RootGroup);
            }

            // Transponder and PIDs helpers are always created, which is why later calls on them
            // need no null check.
            this._ChannelPropertiesTransponderHelpers = new ChannelPropertiesTransponderHelpers(this, this._Channel, bUsinigCpc101Properties);

            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.RootGroup);

            this._ChannelPropertiesPidsHelpers = new ChannelPropertiesPidsHelpers(this, this._Channel);

            // In the special-properties mode the PIDs section is expanded straight away by calling
            // its show handler.
            if (bUsinigCpc101Properties)
                this._ChannelPropertiesPidsHelpers.ShowProc(null, null);

            if (this._Channel != null && !TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform)
            {
                UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.RootGroup);

                this._PlaybackWayCombobox = new ChannelContextPlaybackWayCombobox(this, this._Channel, g.GetString("Options_Playback"), "");
            }

            // Must run last, after every control and helper exists, because it disables their
            // fields.
            this.DisableDifferentFields();
        }

        /// <summary>
        /// Builds the provider label from the folder name and the network name. Examples: folder ""
        /// gives the network name (or "" when there is no DVB data); folder "Sat" with network ""
        /// or "Sat" gives "Sat"; folder "Sat" with network "NetX" gives "Sat(NetX)".
        /// </summary>
        private string GetProviderName(Channel ch)
        {
            string provider_name = ch.m_FolderName;
            string nit_provider_name = ch.DVB != null ? ch.DVB.m_NetworkName : "";
            if (provider_name == "") return nit_provider_name;
            if (nit_provider_name == "" || nit_provider_name == provider_name) return provider_name;
            else return String.Format("{0}({1})", provider_name, nit_provider_name);
        }
        /// <summary>
        /// Does nothing for a single channel. Otherwise every other channel is compared with
        /// _Channel, and a differing folder or CW disables that control. A missing text description
        /// counts as CW 0. After that, each helper does the same for its own fields.
        /// </summary>
        private void DisableDifferentFields()
        {
            if (this._AllChannels == null) return;

            foreach (Channel ch in this._AllChannels)
            {
                if (ch == this._Channel)
                    continue;

                if (this._Folder != null && this._bFolderEnabled && ch.m_FolderName != this._Channel.m_FolderName)
                    this._Folder.SetEnabled(this._bFolderEnabled = false);

                if (this._CW != null && this._bCwEnabled)
                {
                    if ((ch.m_TextDescription != null ? ch.m_TextDescription.m_CW : 0) != (this._Channel.m_TextDescription != null ? this._Channel.m_TextDescription.m_CW : 0))
                        this._CW.SetEnabled(this._bCwEnabled = false);
                }
            }

            if(this._ChannelPropertiesFlagsHelpers != null)
                this._ChannelPropertiesFlagsHelpers.DisableDifferentFields(this._AllChannels, this._Channel);
            this._ChannelPropertiesTransponderHelpers.DisableDifferentFields(this._AllChannels, this._Channel);
            this._ChannelPropertiesPidsHelpers.DisableDifferentFields(this._AllChannels, this._Channel);
            if(this._ChannelPropertiesGuideLogoHelpers != null)
                this._ChannelPropertiesGuideLogoHelpers.DisableDifferentFields(this._AllChannels, this._Channel);
        }

        public override void BeforeDestroy()
        {
            base.BeforeDestroy();
        }

        private void State_SelectedChannelChangedFirst(bool IsSameFolder)
        {
            Node n = OwnerAppWindow.ChannelListState.CurrentNode;
            this.OnChangeSelectedChannel(n, false);
        }

        /// <summary>
        /// Null and non-channel nodes are ignored. The channel list built for multi-selection is
        /// not changed here; only the displayed channel is replaced.
        /// </summary>
        public void OnChangeSelectedChannel(Node node, bool before_close)
        {
            if (node == null) return;
            if (node.Type != Node.EType.Channel) return;

            this._Channel = node.Channel;
            this._Node = node;
            this.FromChannelToUi();
        }
        /// <summary>
        /// Pushes the current channel's values into each control that exists, then lets each helper
        /// reload its own fields. Here a missing CW shows as "", whereas at construction it is
        /// null.
        /// </summary>
        private void FromChannelToUi()
        {
            if(this._ChannelCaption != null)
                this._ChannelCaption.SetUIText(this._Channel.m_Caption);

            if (this._Provider != null)
                this._Provider.SetText(GetProviderName(this._Channel));

            if (this._Number != null)
                this._Number.SetValue(this._Channel.m_ChannelNumber);

            if (this._Folder != null)
                this._Folder.SetUIText(this._Channel.m_FolderName);

            if (this._CW != null)
                this._CW.SetUIText(this._Channel.m_TextDescription != null ? String.Format("{0:X}", this._Channel.m_TextDescription.m_CW) : "");

            if(this._ChannelPropertiesFlagsHelpers != null)
                this._ChannelPropertiesFlagsHelpers.OnChangeSelectedChannel(this._Channel);
            this._ChannelPropertiesTransponderHelpers.OnChangeSelectedChannel(this._Channel);
            this._ChannelPropertiesPidsHelpers.OnChangeSelectedChannel(this._Channel);
            if(this._ChannelPropertiesGuideLogoHelpers != null)
                this._ChannelPropertiesGuideLogoHelpers.OnChangeSelectedChannel(this._Channel);
        }
        /// <summary>
        /// Combines flag values with |, so the result reflects every kind of change any step
        /// reported.
        /// </summary>
        public override EApplyDialogResult ApplyOptions()
        {
            EApplyDialogResult eres = EApplyDialogResult.NoChanged;

            bool bSetSyncUserFlag = false;
            // Only a single channel has a caption box, so a caption change is written to _Channel
            // alone and marked as a user change.
            if (this._ChannelCaption != null && this._ChannelCaption.GetValueFromUI() != this._Channel.m_Caption)
            {
                this._Channel.m_Caption = this._ChannelCaption.GetValueFromUI();
                this._Channel.SetUserChangedFlag(EUserChangedFlags.Caption, true);
                eres |= EApplyDialogResult.Changed;
                bSetSyncUserFlag = true;
            }

            if(this._PlaybackWayCombobox != null)
                eres = this._PlaybackWayCombobox.OnOK() | EApplyDialogResult.Changed;

            // Folder, CW, number and helper fields are written to every selected channel, but each
            // one only when its control exists and is still enabled.
            if (this._AllChannels != null)
            {
                foreach (Channel ch in this._AllChannels)
                {
                    eres = this.SetCommonPropertiesToChannel(ch) | eres;
                }
            }
            else
            {
                eres = this.SetCommonPropertiesToChannel(this._Channel) | eres;
            }

            // Runs after all writes so the caption update sees the final state.
            if (bSetSyncUserFlag)
                ChList.ChannelList._m.OnCaptionUpdate(this._Channel.m_ID);

            return eres;
        }

        /// <summary>
        /// Writes the enabled shared fields into one channel and reports what changed; ApplyOptions
        /// calls it once per selected channel.
        /// </summary>
        private EApplyDialogResult SetCommonPropertiesToChannel(Channel ch)
        {
            EApplyDialogResult eres = EApplyDialogResult.NoChanged;

            if (this._Folder != null && this._bFolderEnabled && this._Folder.GetValueFromUI() != ch.m_FolderName)
            {
                ch.m_FolderName = this._Folder.GetValueFromUI();
                eres |= EApplyDialogResult.Changed;
            }

            if (this._CW != null && this._bCwEnabled)
            {
                // Spaces are stripped before parsing as hex, so "1A 2B" becomes "1A2B", which is
                // 0x1A2B = 6699.
                string s = _CW.GetValueFromUI().Replace(" ", "").Trim();
                // An empty box is skipped unless the channel already has a non-zero CW. In that
                // case TryParse fails on "" and leaves 0, which clears the CW. Non-hex input also
                // ends as 0. This block reports Changed whenever it runs.
                if (s != "" || (ch.m_TextDescription != null && ch.m_TextDescription.m_CW != 0))
                {
                    if (ch.m_TextDescription == null)
                        ch.m_TextDescription = new ChannelDescription();
                    UInt64.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out ch.m_TextDescription.m_CW);
                    eres |= EApplyDialogResult.Changed;
                }
            }

            if (this._bNumberEnabled && this._Number != null && this._Number.GetValueFromUI() != ch.m_ChannelNumber)
            {
                // The Number user-changed flag is added before the value is written; only the
                // single-channel number box can reach this.
                ch.m_UserChangedFlags = ch.m_UserChangedFlags | EUserChangedFlags.Number;
                ch.m_ChannelNumber = this._Number.GetValueFromUI();
                eres |= EApplyDialogResult.Changed;
            }

            if(this._ChannelPropertiesFlagsHelpers != null)
                eres = this._ChannelPropertiesFlagsHelpers.SetCommonPropertiesToChannel(ch) | eres;
            eres = this._ChannelPropertiesTransponderHelpers.SetCommonPropertiesToChannel(ch) | eres;
            eres = this._ChannelPropertiesPidsHelpers.SetCommonPropertiesToChannel(ch) | eres;
            if(this._ChannelPropertiesGuideLogoHelpers != null)
                eres = this._ChannelPropertiesGuideLogoHelpers.SetCommonPropertiesToChannel(ch) | eres;

            return eres;
        }

        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            // Applies the edits first, so a new channel is imported with the edited values.
            EApplyDialogResult res = this.ApplyOptionsAndSetChannelIfNeed();

            // A new channel is not saved directly: it is wrapped in a one-item list and imported
            // through the provider that owns its device ID, adding only new channels. If no
            // provider is found, only an error sound is played.
            if (this._bIsNew)
            {
                List<Channel> newlist = new List<Channel>();
                newlist.Add(_Channel);
                Providers.Provider p = Providers.ProvidersManager._m.FindProviderForDeviceID(this._Channel.m_ID.m_DevID);
                if(p != null)
                {
                    ImportChannelsParams ip = new ImportChannelsParams(p, newlist, EUpdateChannelsMode.OnlyAddNew, false);
                    ChList.ChannelList._m.ImportChannelsFromOneProvider(ip, true);
                }
                else
                {
                    UiSounds.PlayError();
                }
            }
            else if (res != EApplyDialogResult.NoChanged)
            {
                // Each selected channel is saved with all fields, not only the ones that changed.
                if (this._AllChannels != null)
                {
                    foreach(Channel ch in this._AllChannels)
                    {
                        ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
                    }
                }
                else
                {
                    ChList.ChannelList._m.TrySaveSingleChannelFromBase(_Channel, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
                }
            }


            return EResult.Normal;
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return g.GetString("Button_Apply");
        }
        public override string GetSecondCustomButtonCaptionOrNull()
        {
            // The second (Update) button is offered only on the Windows_ProgDVB platform; on every
            // other platform this returns null.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
                return null;
            return g.GetString("Update");
        }

        /// <summary>
        /// Shared by OK, Apply and Update. If something changed and a graph is stored for this
        /// channel ID, the channel is set as current again, so that the change takes effect.
        /// </summary>
        private EApplyDialogResult ApplyOptionsAndSetChannelIfNeed()
        {
            EApplyDialogResult res = this.ApplyOptions();
            if (res >= EApplyDialogResult.Changed
                && GraphDescriptionListStorage._m.IsPresentGraphForChannel(this._Channel.m_ID, false))
            {
                Main.SetCurrentChannel(new SetChannelParams(_Channel, false));
            }

            return res;
        }

        public override bool DoCustomButton()
        {
            this.ApplyOptionsAndSetChannelIfNeed();

            return true;
        }

        public override bool DoSecondCustomButton()
        {
            this.ApplyOptionsAndSetChannelIfNeed();

            // Edits are applied before cloning, so the scanner starts from the edited values. Only
            // when the scanner reports success are the scanned parameters copied back and the
            // controls refreshed.
            Channel0 scan = _Channel.CloneMe();

            if (Main.Engines.Current.Engine_GetScannerAPI().UpdateChannel(_Channel, ref scan))
            {
                ((Channel0)_Channel).UpdateParametersFromScannedOrImporterChannel(scan, false, ELogoSourceOfProvider.IGNORE);
                this.FromChannelToUi();
            }

            return true;
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return g.GetString("Button_OK");
        }
    }
}

/*
 * Drop-down models for settings dialogs, each binding one choice to a TV source port, a provider
 * or OTT session settings. Each class follows the same round trip. GetValue turns the held state
 * into the caption shown, and OpenPopupMenuHelper fills the menu with captions and marks the entry
 * matching the shown text. OnOK reads the shown text back through GetValueFromUI, maps it to a
 * value by comparing captions, and writes that value into the target object. Its result tells the
 * caller whether anything changed and whether channels need refreshing; the three OTT models hide
 * themselves when their settings offer no options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;
using static UIC.UIElementModels.ComboBox.DiseqDeviceType;

namespace UIC.UIElementModels.ComboBox
{
    /// <summary>
    /// Chooses what sits on one port of a satellite source: nothing, a switch of a given type, or a
    /// positioner. Applying a choice inserts, retypes or removes a device in the port chain of the
    /// source.
    /// </summary>
    public class DiseqDeviceType : BaseModel
    {
        Providers.TvSourceItem _Parent;
        int _PortIndex;
        /// <summary>
        /// Type last read from the port or last applied; OnOK compares the UI choice against it to
        /// decide whether anything must change.
        /// </summary>
        BaseTypes.EDiseqTypes _Current;
        public BaseTypes.EDiseqTypes Current => _Current;

        /// <summary>
        /// Menu order. Lookup by caption walks this array, so if two types shared a caption the
        /// earlier one would win.
        /// </summary>
        BaseTypes.EDiseqTypes[] _Types = { BaseTypes.EDiseqTypes.DT_NONE, BaseTypes.EDiseqTypes.DT_10, BaseTypes.EDiseqTypes.DT_11, BaseTypes.EDiseqTypes.DT_MutltiSwitch, BaseTypes.EDiseqTypes.DT_TONE_BUST, BaseTypes.EDiseqTypes.DT_22KHZ, BaseTypes.EDiseqTypes.DT_Positioner };

        public DiseqDeviceType(BaseDlgPanel context, Providers.TvSourceItem parent, int portIndex) : base(context)
        {
            _Parent = parent;
            _PortIndex = portIndex;
            // Port 0 of the source and the port at portIndex may be the same object only when
            // portIndex is 0. The constructor reads the port at portIndex, and OnOK rewires that
            // same port of the source.
            var cur = _Parent.GetPort(portIndex);
            // An empty port, or a port holding any object other than a switch or positioner, is
            // shown as None.
            _Current = BaseTypes.EDiseqTypes.DT_NONE;
            if (cur != null)
            {
                switch (cur.GetID())
                {
                    case Providers.TvSourceItem.EObjID.Switch:
                        // A switch reports its own type, so the combo shows that type's caption.
                        _Current = ((Providers.Satellite.Objects.Switch)cur).GetSwitchType();
                        break;
                    case Providers.TvSourceItem.EObjID.Positioner:
                        _Current = BaseTypes.EDiseqTypes.DT_Positioner;
                        break;
                    default:
                        _Current = BaseTypes.EDiseqTypes.DT_NONE;
                        break;
                }
            }
            CreateView(context);
        }

        protected override string GetValue()
        {
            // The shown value is the localized caption, and OnOK later matches against that same
            // text.
            return GetCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "DiseqDeviceType";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("DiseqDevice");
        }

        public override void OnChanged(string v)
        {
            // A change applies at once through OnOK, and listeners then get 0 and the raw selected
            // text, whatever OnOK returned.
            OnOK();
            OnChangeEvent?.Invoke(0, v);
        }

        BaseTypes.EDiseqTypes GetLnbTypeFromUI()
        {
            var str = GetValueFromUI();
            foreach (var t in _Types)
                if (str == GetCaption(t))
                    return t;
            // Text that matches no caption is treated as removing the device.
            return BaseTypes.EDiseqTypes.DT_NONE;
        }

        public override EApplyDialogResult OnOK()
        {
            // Example: the port holds a DT_10 switch and the user picks the positioner caption.
            // form is DT_Positioner, which differs from _Current, so the chain below is rebuilt.
            var form = GetLnbTypeFromUI();
            if (_Current == form)
                return EApplyDialogResult.NoChanged;

            // If this check fails, the display snaps back to the None caption, an error sound
            // plays and the port chain is left untouched.
            if (!TALSALIA.PlatformDepended.AppBilling.CheckAndShowLimitMessage())
            {
                _Current = BaseTypes.EDiseqTypes.DT_NONE;
                SetValue(GetValue());
                UiSounds.PlayError();
                return EApplyDialogResult.Error;
            }

            var thisSource = _Parent;
            // oldInstall is whatever currently occupies the port; oldDevice is the object on its
            // port 0, one level further down.
            var oldInstall = _Parent.GetPort(_PortIndex);
            var oldDevice = oldInstall == null ? null : oldInstall.GetPort(0);
            if (form != BaseTypes.EDiseqTypes.DT_NONE)
            {
                // This second check runs only for non-None choices. On failure the display resets
                // to None and the result is Changed, though the port is not rewired.
                if (!TALSALIA.PlatformDepended.AppBilling.CheckAndShowLimitMessage())
                {
                    _Current = BaseTypes.EDiseqTypes.DT_NONE;
                    SetValue(GetValue());
                    return EApplyDialogResult.Changed;
                }
            }
            // The device on the chosen port of the source is the installed switch or positioner, and that
            // device's own port 0 is the next device down. Each relinking below sets both the port
            // and the parent, so the chain stays consistent in both directions.
            if (form == BaseTypes.EDiseqTypes.DT_Positioner)
            {
                var newInstall = new Providers.Satellite.Objects.Positioner(thisSource);
                // Coming from None, the object that sat directly on the port moves under the new
                // positioner, so the positioner is inserted between the source and it.
                if (_Current == BaseTypes.EDiseqTypes.DT_NONE)
                {
                    thisSource.SetPort(_PortIndex, newInstall);
                    newInstall.SetParent(thisSource);
                    newInstall.SetPort(0, oldInstall);
                    oldInstall.SetParent(newInstall);
                }
                else
                {
                    // Replacing an installed switch or positioner: that device is dropped and what
                    // hung beneath it moves under the positioner. Example: source, Switch, Lnb
                    // becomes source, Positioner, Lnb.
                    if (oldDevice != null)
                        oldDevice.SetParent(newInstall);
                    newInstall.SetPort(0, oldDevice);
                    newInstall.SetParent(thisSource);
                    thisSource.SetPort(_PortIndex, newInstall);
                }
            }
            else if (form == BaseTypes.EDiseqTypes.DT_NONE)
            {
                // Removal: the device below the installed one moves up onto the source port, and
                // overwriting the port takes the installed device out of the chain.
                var inst_0 = oldInstall.GetPort(0);
                thisSource.SetPort(_PortIndex, inst_0);
                if (inst_0 != null)
                    inst_0.SetParent(thisSource);
            }
            else
            {
                // An existing switch is only retyped, so its ports and whatever hangs on them stay
                // as they are.
                if (oldInstall is Providers.Satellite.Objects.Switch)
                {
                    ((Providers.Satellite.Objects.Switch)oldInstall).SetSwitchType(form);
                }
                else
                {
                    var newInstall = new Providers.Satellite.Objects.Switch(thisSource);
                    newInstall.SetSwitchType(form);
                    thisSource.SetPort(_PortIndex, newInstall);
                    newInstall.SetParent(thisSource);
                    // Replacing a positioner: the device that was under it moves to port 0 of the
                    // new switch.
                    if (oldInstall is Providers.Satellite.Objects.Positioner)
                    {
                        if (oldDevice != null)
                        {
                            newInstall.SetPort(0, oldDevice);
                            oldDevice.SetParent(newInstall);
                        }
                    }
                    else
                    {
                        // Coming from nothing installed, the former occupant goes on port 0.
                        // Unless the customization flag is set, ports 1 to count-1 get fresh Lnb
                        // objects; a 4-port switch gets them on ports 1, 2 and 3.
                        newInstall.SetPort(0, oldInstall);
                        if (!TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.Vostok_RequestSatelitteForLNB))
                            for (var i = 1; i < newInstall.GetPortCount(); i++)
                                newInstall.SetPort(i, new Providers.Satellite.Objects.Lnb(newInstall));
                        oldInstall.SetParent(newInstall);
                    }
                }
            }
            // Set only after the chain is rewired, so applying the same choice again returns
            // NoChanged.
            _Current = form;
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var t in _Types)
            {
                var caption = GetCaption(t);
                // current gets the index the caption is about to take, so any items already in the
                // list offset it. If no caption matches, current keeps the value passed in.
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }

        /// <summary>
        /// Static so any code can map a type to its menu text; a type not listed here yields an
        /// empty string.
        /// </summary>
        public static string GetCaption(BaseTypes.EDiseqTypes type)
        {
            switch (type)
            {
                case BaseTypes.EDiseqTypes.DT_NONE: return TALSALIA.Loc.g.GetString("None");
                case BaseTypes.EDiseqTypes.DT_TONE_BUST: return TALSALIA.Loc.g.GetString("Switch_Bust");
                case BaseTypes.EDiseqTypes.DT_22KHZ: return TALSALIA.Loc.g.GetString("Switch_22");
                case BaseTypes.EDiseqTypes.DT_MutltiSwitch: return TALSALIA.Loc.g.GetString("Switch_Multiswitch");
                case BaseTypes.EDiseqTypes.DT_Positioner: return TALSALIA.Loc.g.GetString("Positioner");
                case BaseTypes.EDiseqTypes.DT_10: return TALSALIA.Loc.g.GetString("Switch_10");
                case BaseTypes.EDiseqTypes.DT_11: return TALSALIA.Loc.g.GetString("Switch_11");
            }
            return "";
        }
    }

    /// <summary>
    /// Picks one entry of the BDA options' mode list; the mode strings double as captions, and the
    /// choice is stored as an index.
    /// </summary>
    class BdaApiMode : BaseModel
    {
        BaseEngine.BDAOptions _BDA;

        public BdaApiMode(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda) : base(context)
        {
            _BDA = bda;
            CreateView(context, group);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            // Missing options or an empty mode list show an empty value.
            if (_BDA == null || _BDA.m_Modes.Count <= 0)
                return "";
            return _BDA.m_Modes[_BDA.m_ModeIndex];
        }

        protected override string GetValueName()
        {
            return "BDA_Mode";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Additional API");
        }

        protected override string GetToolTip()
        {
            return TALSALIA.Loc.g.GetString("AddAPI tooltip");
        }

        public override EApplyDialogResult OnOK()
        {
            // IndexOf yields -1 when the shown text is not in the list; the result is Changed in
            // every case.
            _BDA.m_ModeIndex = _BDA.m_Modes.IndexOf(GetValueFromUI());
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            if (_BDA != null)
            {
                list.AddRange(_BDA.m_Modes);
                // Index within m_Modes, or -1 when the shown text is not among them.
                current = _BDA.m_Modes.IndexOf(currentValue);
            }
        }
    }

    /// <summary>
    /// Picks which local IPv4 address the provider's network ID is derived from. Entry 0 stands for
    /// all interfaces and pairs with IPAddress.Any.
    /// </summary>
    class NetworkInterface : BaseModel
    {
        /// <summary>
        /// The two lists are parallel, so the same index gives an address and its caption.
        /// </summary>
        List<System.Net.IPAddress> m_NetworkInterfaces = new List<System.Net.IPAddress>();
        List<string> m_NetworkInterfacesCaptions = new List<string>();
        Providers.CustomListProvider _Provider;

        /// <summary>
        /// Index into both lists and the entry shown when the dialog opens.
        /// </summary>
        int _Current = 0;

        public NetworkInterface(BaseDlgPanel context, Providers.CustomListProvider prov) : base(context)
        {
            _Provider = prov;
            GetList();
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            if (m_NetworkInterfacesCaptions.Count <= 0)
                return "";
            return m_NetworkInterfacesCaptions[_Current];
        }

        protected override string GetValueName()
        {
            return "NetworkInterface";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Network interface");
        }

        public override EApplyDialogResult OnOK()
        {
            var t = GetValueFromUI();
            // The caption found in the UI is mapped back by position into the address list.
            var index = m_NetworkInterfacesCaptions.IndexOf(t);
            _Provider.ProviderParams.SetNetworkIDFromNetInterfaceIP( m_NetworkInterfaces[index]);
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            list.AddRange(m_NetworkInterfacesCaptions);
            current = _Current;
        }

        void GetList()
        {
            m_NetworkInterfaces.Clear();
            // The "all" entry always comes first, so index 0 is the fallback.
            m_NetworkInterfacesCaptions.Add(TALSALIA.Loc.g.GetString("VOD_All"));
            m_NetworkInterfaces.Add(System.Net.IPAddress.Any);
            _Current = 0;
            try
            {

            foreach (System.Net.NetworkInformation.NetworkInterface netInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                var ipProp = netInterface.GetIPProperties();
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation item in ipProp.UnicastAddresses)
                {
                    // Only IPv4 addresses are listed; IPv6 entries are skipped.
                    if (item.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        // Loopback addresses are shown bare, while others carry the adapter
                        // description after the address.
                        if (System.Net.IPAddress.IsLoopback(item.Address))
                        {
                            m_NetworkInterfacesCaptions.Add(item.Address.ToString());
                        }
                        else
                        {
                            m_NetworkInterfacesCaptions.Add(string.Format("{0} - {1}", item.Address, netInterface.Description));
                        }
                        m_NetworkInterfaces.Add(item.Address);

                        // If several addresses match the provider's network ID, the last one wins;
                        // if none match, the choice stays on "all".
                        if( _Provider.ProviderParams.IsSameNetworkIDFromNetInterfaceIP(item.Address))
                            _Current = m_NetworkInterfaces.Count - 1;
                    }
                }
            }
            }
            catch( Exception e )
            {
                // Enumeration failures are logged, and the lists keep the entries added before the
                // failure.
                TALSALIA.UILog.Log("enum nets crash " + e);
            }
        }
    }

    /// <summary>
    /// Selects how the provider groups its channels; the mode names themselves serve as captions.
    /// </summary>
    class IptvOrgMode : BaseModel
    {
        Providers.IptvOrgM3uProvider.EGroupMode _Current;
        Providers.IptvOrgM3uProvider.EGroupMode[] _Modes = { Providers.IptvOrgM3uProvider.EGroupMode.Main, Providers.IptvOrgM3uProvider.EGroupMode.Category, Providers.IptvOrgM3uProvider.EGroupMode.Country, Providers.IptvOrgM3uProvider.EGroupMode.Region, Providers.IptvOrgM3uProvider.EGroupMode.Language, };
        Providers.IptvOrgM3uProvider _Provider;
        public IptvOrgMode(BaseDlgPanel context, Providers.IptvOrgM3uProvider prov) : base(context)
        {
            _Provider = prov;
            // Read once from the provider; OnOK compares the UI choice against this value.
            _Current = prov.Mode;
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            return GetCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "Mode";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("GroupBy");
        }

        Providers.IptvOrgM3uProvider.EGroupMode GetArchiveType()
        {
            var str = GetValueFromUI();
            foreach (var t in _Modes)
                if (str == GetCaption(t))
                    return t;
            // Unmatched text falls back to Main.
            return Providers.IptvOrgM3uProvider.EGroupMode.Main;
        }

        public override EApplyDialogResult OnOK()
        {
            var form = GetArchiveType();
            if (_Current == form)
                return EApplyDialogResult.NoChanged;
            // The provider receives the new mode only when it differs from the mode read at
            // construction.
            _Provider.SetMode(form);

            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var t in _Modes)
            {
                var caption = GetCaption(t);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }

        public static string GetCaption(Providers.IptvOrgM3uProvider.EGroupMode mode)
        {
            // Captions are the enum names, not localized text, so matching compares those names
            // exactly.
            return mode.ToString();
        }
    }

    /// <summary>
    /// Selects which source the provider prefers for channel logos.
    /// </summary>
    class ProviderLogoSourceType : BaseModel
    {
        BaseTypes.ELogoSourceOfProvider _Current;
        Providers.CustomListProvider _Provider;
        BaseTypes.ELogoSourceOfProvider[] _Types = { BaseTypes.ELogoSourceOfProvider.None, BaseTypes.ELogoSourceOfProvider.Local, BaseTypes.ELogoSourceOfProvider.ChannelList, BaseTypes.ELogoSourceOfProvider.Guide, };
        public ProviderLogoSourceType(BaseDlgPanel context, Providers.CustomListProvider prov) : base(context)
        {
            _Provider = prov;
            _Current = prov.GetLogoSourceOfProvider();
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            return GetCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "LogoSource";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Priority source of the logos");
        }

        BaseTypes.ELogoSourceOfProvider GetArchiveType()
        {
            var str = GetValueFromUI();
            foreach (var t in _Types)
                if (str == GetCaption(t))
                    return t;
            // Unmatched text falls back to None.
            return BaseTypes.ELogoSourceOfProvider.None;
        }

        public override EApplyDialogResult OnOK()
        {
            var form = GetArchiveType();
            if (_Current == form)
                return EApplyDialogResult.NoChanged;
            _Provider.SetLogoSourceOfProvider(form);
            // The shared logo cache is reset after the source changes, so logos are not served
            // from the previous source.
            ChList.ChannelList._m.ResetLogoCache();
            _Current = form;
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var t in _Types)
            {
                var caption = GetCaption(t);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }

        public static string GetCaption(BaseTypes.ELogoSourceOfProvider type)
        {
            switch (type)
            {
                case BaseTypes.ELogoSourceOfProvider.None: return TALSALIA.Loc.g.GetString("None");
                case BaseTypes.ELogoSourceOfProvider.Local: return TALSALIA.Loc.g.GetString("Local folder");
                case BaseTypes.ELogoSourceOfProvider.ChannelList: return TALSALIA.Loc.g.GetString("Channel list");
                case BaseTypes.ELogoSourceOfProvider.Guide: return TALSALIA.Loc.g.GetString("Guide");
            }
            return "";
        }
    }

    /// <summary>
    /// Selects whether the provider's import keeps all entries, only channels or only VOD, writing
    /// straight to the provider's filter field.
    /// </summary>
    class ProviderChannelsFilter : BaseModel
    {
        ChList.Import.ImportParams.EFilter _Current;
        Providers.CustomListProvider _Provider;
        ChList.Import.ImportParams.EFilter[] _Filters = { ChList.Import.ImportParams.EFilter.All, ChList.Import.ImportParams.EFilter.Channel, ChList.Import.ImportParams.EFilter.VOD };
        public ProviderChannelsFilter(BaseDlgPanel context, Providers.CustomListProvider prov) : base(context)
        {
            _Provider = prov;
            _Current = prov.m_Filter;
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            return GetCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "Filter";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Filter");
        }

        ChList.Import.ImportParams.EFilter GetFilterTypeFromUI()
        {
            var str = GetValueFromUI();
            foreach (var t in _Filters)
                if(str == GetCaption(t))
                    return t;
            // Unmatched text falls back to All.
            return ChList.Import.ImportParams.EFilter.All;
        }

        public override EApplyDialogResult OnOK()
        {
            var form = GetFilterTypeFromUI();

            if (_Current == form)
                return EApplyDialogResult.NoChanged;
            _Provider.m_Filter = form;
            _Current = form;
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var t in _Filters)
            {
                // Same capture of the index as the other models: current becomes the list position
                // before the matching caption is added.
                var caption = GetCaption( t);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }

        public static string GetCaption(ChList.Import.ImportParams.EFilter f)
        {
            switch (f)
            {
                case ChList.Import.ImportParams.EFilter.Channel: return TALSALIA.Loc.g.GetString("Channels");
                case ChList.Import.ImportParams.EFilter.VOD: return TALSALIA.Loc.g.GetString("VOD");
                case ChList.Import.ImportParams.EFilter.All: return TALSALIA.Loc.g.GetString("VOD_All");
            }
            return "";
        }
    }

    /// <summary>
    /// Selects the catch-up (archive) URL scheme of the provider.
    /// </summary>
    class ArchiveApiType : BaseModel
    {
        BaseTypes.ECatchupType _Current;
        Providers.CustomListProvider _Provider;
        BaseTypes.ECatchupType[] _Types = { BaseTypes.ECatchupType.None, BaseTypes.ECatchupType.Shift, BaseTypes.ECatchupType.Planeta_tc, BaseTypes.ECatchupType.Siptv_TvClub, BaseTypes.ECatchupType.XtreamCodes, BaseTypes.ECatchupType.Flussonic, };

        public ArchiveApiType(BaseDlgPanel context, Providers.CustomListProvider prov) : base(context)
        {
            _Provider = prov;
            // Only the schemes offered in _Types are kept. Any other stored value, Flussonic_TS
            // among them, is shown as None.
            switch( prov.m_CatchupType )
            {
                case BaseTypes.ECatchupType.Shift: _Current = BaseTypes.ECatchupType.Shift; break;
                case BaseTypes.ECatchupType.Planeta_tc: _Current = BaseTypes.ECatchupType.Planeta_tc; break;
                case BaseTypes.ECatchupType.XtreamCodes: _Current = BaseTypes.ECatchupType.XtreamCodes; break;
                case BaseTypes.ECatchupType.Flussonic: _Current = BaseTypes.ECatchupType.Flussonic; break;
                case BaseTypes.ECatchupType.Siptv_TvClub: _Current = BaseTypes.ECatchupType.Siptv_TvClub; break;
                default:
                    _Current = BaseTypes.ECatchupType.None;
                    break;
            }
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        protected override string GetValue()
        {
            return GetCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "ArchiveType";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Archive API");
        }

        BaseTypes.ECatchupType GetArchiveType()
        {
            var str = GetValueFromUI();
            foreach (var t in _Types)
                if (str == GetCaption(t))
                    return t;
            // Unmatched text falls back to None.
            return BaseTypes.ECatchupType.None;
        }

        public override EApplyDialogResult OnOK()
        {
            var form = GetArchiveType();
            if (_Current == form)
                return EApplyDialogResult.NoChanged;
            
            // Parsed as (old != None) != (form != None), so it is true only when archive support
            // switches on or off. From None to Shift, false != true notifies the channel list.
            // From Shift to XtreamCodes, true != true skips it.
            if( _Provider.m_CatchupType != BaseTypes.ECatchupType.None != (form != BaseTypes.ECatchupType.None))
            {
                ChList.ChannelList._m.ApplyUpdateProviderArchiveAPI(_Provider.GetDeviceID(), form);
            }
            _Provider.m_CatchupType = form;
            _Current = form;
            // Unlike the other models, this reports that channels need refreshing, since archive
            // URLs depend on the scheme.
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var t in _Types)
            {
                var caption = GetCaption(t);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }

        public static string GetCaption(BaseTypes.ECatchupType type)
        {
            switch (type)
            {
                case BaseTypes.ECatchupType.None: return TALSALIA.Loc.g.GetString("None");
                // These captions are fixed, non-localized text and are matched verbatim by
                // GetArchiveType.
                case BaseTypes.ECatchupType.Shift: return "?utc=xxxx&lutc=yyyy";
                case BaseTypes.ECatchupType.Planeta_tc: return "planeta.tc (-${offset}-master.m3u8)";
                case BaseTypes.ECatchupType.Siptv_TvClub: return "?utc=xxxx (clubtv,siptv)";
                case BaseTypes.ECatchupType.XtreamCodes: return "XtreamCodes";
                case BaseTypes.ECatchupType.Flussonic: return "Flussonic";
                // Flussonic_TS has a caption but is absent from _Types, so the menu never lists
                // it.
                case BaseTypes.ECatchupType.Flussonic_TS: return "Flussonic-TS";
            }
            return "";
        }
    }

    /// <summary>
    /// Chooses the server address from the OTT session settings and stays hidden when the session
    /// lists no servers.
    /// </summary>
    public class OttServer : BaseModel
    {
        int _Current = 0;
        /// <summary>
        /// True only when settings exist and the server list is non-empty; every list access below
        /// checks it first.
        /// </summary>
        bool _bPossible = false;
        Providers.OTTBase.SessionSettings _SS; 

        public OttServer(BaseDlgPanel context, Providers.OTTBase.SessionSettings ss) : base(context)
        {
            _SS = ss;
            CreateView(context);
            UpdateCurrent();
            UpdateVisible();
        }

        void UpdateCurrent()
        {
            _bPossible = ((_SS != null) && (_SS.m_SourceServerValues != null) && (_SS.m_SourceServerValues.Count != 0));
            _Current = 0;
            if (_bPossible)
            {
                // The last entry whose address equals the stored server becomes current; with no
                // match, the first entry is shown.
                for (var index = 0; index < _SS.m_SourceServerValues.Count; ++index)
                    if (_SS.m_SourceServer == _SS.m_SourceServerValues[index].Addr)
                        _Current = index;
            }
            // Pushes the recomputed caption to the view, so after UpdateSettings the shown text
            // follows the new settings.
            SetValue(GetValue());
        }

        void UpdateVisible()
        {
            SetVisible( _bPossible);
        }

        /// <summary>
        /// Rebinds to new settings and recomputes both the shown value and the visibility.
        /// </summary>
        public void UpdateSettings( Providers.OTTBase.SessionSettings ss)
        {
            _SS = ss;
            _Current = 0;
            UpdateCurrent();
            UpdateVisible();
        }

        protected override string GetValue()
        {
            // The extra bound check returns an empty value if _Current ever falls outside the
            // list.
            if (!_bPossible || _Current >= _SS.m_SourceServerValues.Count)
                return "";
            return _SS.m_SourceServerValues[_Current].Caption;
        }

        protected override string GetValueName()
        {
            return "Options_OTT_Server";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Server"); ;
        }

        /// <summary>
        /// Searches the list of the settings passed in, while _bPossible reflects the bound _SS.
        /// The first caption match writes its address; with no match, nothing is written and the
        /// result is NoChanged.
        /// </summary>
        public EApplyDialogResult OnOK(Providers.OTTBase.SessionSettings ss)
        {
            var t = GetValueFromUI();
            if( _bPossible)
            {
                for (int index = 0; index < ss.m_SourceServerValues.Count; index++)
                {
                    if (t == ss.m_SourceServerValues[index].Caption)
                    {
                        ss.m_SourceServer = ss.m_SourceServerValues[index].Addr;
                        return EApplyDialogResult.Changed;
                    }
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // current stays -1 when the shown text matches no server; the index counts from 0
            // within this loop, not from the list's prior length.
            current = -1;
            if (_bPossible)
            {
                for (var index = 0; index < _SS.m_SourceServerValues.Count; ++index)
                {
                    list.Add(_SS.m_SourceServerValues[index].Caption);
                    if (currentValue == _SS.m_SourceServerValues[index].Caption)
                        current = index;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the stream bitrate from the OTT session settings and stays hidden when the session
    /// lists no bitrates.
    /// </summary>
    public class OttBitrate : BaseModel
    {
        int _Current = 0;
        bool _bPossible = false;
        Providers.OTTBase.SessionSettings _SS;

        public OttBitrate(BaseDlgPanel context, Providers.OTTBase.SessionSettings ss) : base(context)
        {
            _SS = ss;
            CreateView(context);
            UpdateCurrent();
            UpdateVisible();
        }

        void UpdateCurrent()
        {
            // Same guard as the server model: settings and a non-empty bitrate list are both
            // required.
            _bPossible = ((_SS != null) && (_SS.m_Bitrates != null) && (_SS.m_Bitrates.Count != 0));
            _Current = 0;
            if (_bPossible)
            {
                // Matched by stored value; the last matching entry wins, and with no match the
                // first is shown.
                for (var index = 0; index < _SS.m_Bitrates.Count; ++index)
                    if (_SS.m_Bitrate == _SS.m_Bitrates[index].m_Value)
                        _Current = index;
            }
            SetValue(GetValue());
        }

        void UpdateVisible()
        {
            SetVisible(_bPossible);
        }

        public void UpdateSettings(Providers.OTTBase.SessionSettings ss)
        {
            _SS = ss;
            _Current = 0;
            UpdateCurrent();
            UpdateVisible();
        }

        protected override string GetValue()
        {
            if (!_bPossible || _Current >= _SS.m_Bitrates.Count)
                return "";
            return _SS.m_Bitrates[_Current].Caption;
        }

        protected override string GetValueName()
        {
            return "Options_OTT_Bitrate";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Bitrate");
        }

        public EApplyDialogResult OnOK(Providers.OTTBase.SessionSettings ss)
        {
            var t = GetValueFromUI();
            if (_bPossible)
            {
                for (int index = 0; index < ss.m_Bitrates.Count; index++)
                {
                    // Writes only when the caption matches and the value actually differs from the
                    // stored bitrate.
                    if (t == ss.m_Bitrates[index].Caption && ss.m_Bitrate != ss.m_Bitrates[index].m_Value)
                    {
                        ss.m_Bitrate = ss.m_Bitrates[index].m_Value;
                        return EApplyDialogResult.ChangedNeedRefreshChannel;
                    }
                }
            }
            // Both paths return ChangedNeedRefreshChannel, including when nothing was written.
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // current stays -1 when the shown text matches no bitrate.
            current = -1;
            if (_bPossible)
            {
                for (var index = 0; index < _SS.m_Bitrates.Count; ++index)
                {
                    list.Add(_SS.m_Bitrates[index].Caption);
                    if (currentValue == _SS.m_Bitrates[index].Caption)
                        current = index;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the stream standard from the OTT session settings by ID and stays hidden when none
    /// are offered.
    /// </summary>
    class OttStreamStandart : BaseModel
    {
        int _Current = 0;
        bool _bPossible = false;
        Providers.OTTBase.SessionSettings _SS;

        public OttStreamStandart(BaseDlgPanel context, Providers.OTTBase.SessionSettings ss) : base(context)
        {
            _SS = ss;
            CreateView(context);
            UpdateCurrent();
            UpdateVisible();
        }

        void UpdateCurrent()
        {
            // Same guard as the other OTT models: settings and a non-empty standards list.
            _bPossible = ((_SS != null) && (_SS.m_StreamStandarts != null) && (_SS.m_StreamStandarts.Count != 0));
            _Current = 0;
            if (_bPossible)
            {
                // Matched by ID; the last matching entry wins, and with no match the first is
                // shown.
                for (var index = 0; index < _SS.m_StreamStandarts.Count; ++index)
                    if (_SS.m_StreamStandartID == _SS.m_StreamStandarts[index].ID)
                        _Current = index;
            }
            SetValue(GetValue());
        }

        void UpdateVisible()
        {
            SetVisible(_bPossible);
        }

        public void UpdateSettings(Providers.OTTBase.SessionSettings ss)
        {
            _SS = ss;
            _Current = 0;
            UpdateCurrent();
            UpdateVisible();
        }

        protected override string GetValue()
        {
            if (!_bPossible || _Current >= _SS.m_StreamStandarts.Count)
                return "";
            return _SS.m_StreamStandarts[_Current].Caption;
        }

        protected override string GetValueName()
        {
            return "Options_OTT_StreamStandart";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("StreamStandart");
        }

        public EApplyDialogResult OnOK(Providers.OTTBase.SessionSettings ss)
        {
            var t = GetValueFromUI();
            if (_bPossible)
            {
                for (int index = 0; index < ss.m_StreamStandarts.Count; index++)
                {
                    // The first caption match stores its ID; if nothing matches, the result is
                    // NoChanged.
                    if (t == ss.m_StreamStandarts[index].Caption)
                    {
                        ss.m_StreamStandartID = ss.m_StreamStandarts[index].ID;
                        return EApplyDialogResult.Changed;
                    }
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // current stays -1 when the shown text matches no standard.
            current = -1;
            if (_bPossible)
            {
                for (var index = 0; index < _SS.m_StreamStandarts.Count; ++index)
                {
                    list.Add(_SS.m_StreamStandarts[index].Caption);
                    if (currentValue == _SS.m_StreamStandarts[index].Caption)
                        current = index;
                }
            }
        }
    }
}

/*
 * Implements the EPG filter search across all channels: queries of at least three characters
 * collect, per channel, every event whose caption or description contains the text, with each
 * channel's hits under one header row. Entering search hides the left side panel. Dropping below
 * three characters leaves search mode on the UI thread, brings back the channel list and reloads
 * the current channel's events. The channel list is scanned once into a cache that OnSetChannel
 * discards.
 */
using static UIC.RightSide.UicEpg.EpgEventItemModel;

namespace UIC.RightSide.UicEpg;


class EpgListSearcher_Mask : EpgListBaseSearcher
{
    private const int MIN_CHARS = 3;
    private const bool bHideChannelListInSearchMode = true;
    private List<EPG.Data.EpgChannel> _EpgChannelsCache;
    private Dictionary<EPG.Data.EpgChannel, ChList.Node> _NodesMapCache;
    private BaseTypes.ChannelID _CurrentChannelID;
    private EpgListModel _ListMode;
    public override bool IsFilterMode => true;
    public EpgListSearcher_Mask(EpgListModel model) : base(model)
    {
        _ListMode = model;
    }
    public override void DoSearch(string text, bool fromBegin)
    {
        // разрешены поиски >= 3 символов или при выходе, чтобы восстановить режим
        if (string.IsNullOrEmpty(text) || text.Length < MIN_CHARS)
        {
            // Only the first short query after a search restores the view; later short queries
            // just return.
            if (_bSearchMode)
            {
                _bSearchMode = false;
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    // The channel list comes back only if the left side is still empty, leaving
                    // any other left-side mode in place.
                    if (_Owner.IEpgListBaseSearcherOwner_OwnerAppWindow.LeftSideManager.LeftSideMode == LeftSide.ELeftSideMode.None)
                        _Owner.IEpgListBaseSearcherOwner_OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.ChannelList_TvRadio, ERightSideMode.EPG_List
                            , new DialogPanels.DlgPanelInitParams()
                            );
                    // возвращается список событий текущего канала
                    _ListMode.SetEventsList(_Owner.IEpgListBaseSearcherOwner_CurrentEpgChannel);
                });
            }
            return;
        }
        _bSearchMode = true;
        // The mode is switched only when the left side is not already empty, so later keystrokes
        // skip the switch.
        if (_Owner.IEpgListBaseSearcherOwner_OwnerAppWindow.LeftSideManager.LeftSideMode != LeftSide.ELeftSideMode.None)
            _Owner.IEpgListBaseSearcherOwner_OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, ERightSideMode.EPG_List
                , new DialogPanels.DlgPanelInitParams()
                );
        List<EpgEventItemModel> resultsItems = new List<EpgEventItemModel>();
        // One params object serves every channel; CreateListForEpgChannel sets its EpgChannel
        // before creating that channel's items.
        EpgEventItemModelParams prms = new EpgEventItemModelParams(_ListMode.ListStateAndBackground, _ListMode, _ListMode.LanguageID, _ListMode);
        // создаем кэш для поиска только раз при открытии 1-го символа
        if (_EpgChannelsCache == null)
        {
            _EpgChannelsCache = [];
            _NodesMapCache = [];
            // Only channel nodes with EPG data enter the cache; the map links each EpgChannel back
            // to its tree node for the list model.
            foreach (ChList.Node ch in ChList.ChannelList._m.GetCurrentTree().Enums_GetAllChannelsNodes())
            {
                if (ch.Type == ChList.Node.EType.Channel)
                {
                    EPG.Data.EpgChannel egpCh = EPG.EpgInstance.MainStorage.FindGlobal(ch.Channel.m_ID);
                    if (egpCh != null)
                    {
                        _NodesMapCache[egpCh] = ch;
                        // текущий канал в начал, чтобы видеть его 1-м
                        if (egpCh.OrigenalChannel.m_ID.CompareIDes(_CurrentChannelID) == 0)
                            _EpgChannelsCache.Insert(0, egpCh);
                        else
                            _EpgChannelsCache.Add(egpCh);
                    }
                }
            }
        }
        foreach (var elt in _EpgChannelsCache)
        {
            CreateListForEpgChannel(elt, prms, resultsItems, text);
        }
        // Results are rebuilt from scratch for each query and handed over together with the node
        // map.
        _ListMode.ApplyList(resultsItems, _NodesMapCache);
    }
    void CreateListForEpgChannel(EPG.Data.EpgChannel epgChannel, EpgEventItemModelParams prms, List<EpgEventItemModel> items, string text)
    {
        EpgListItemModelsList.IItemFactory fact = _ListMode.ItemsList.ItemFactory;
        EPG.Data.EpgEventList evL = epgChannel?.Events;
        prms.EpgChannel = epgChannel;
        if (evL != null)
            lock (evL.csEvents)
                if (evL.Events.Count > 0)
                {
                    // The header is added only once a match is found, so channels without hits
                    // produce no rows.
                    bool bInsertHeader = true;
                    foreach (EPG.Data.EpgEvent ev in evL.Events)
                    {
                        EPG.Data.EpgEventText et = ev.GetDefaultEpgText(prms.LanguageID);
                        // Case-insensitive substring match on caption or description, e.g. "news"
                        // matches "Evening News".
                        if (et.Caption.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            et.Description.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // заголовок в начале
                            if (bInsertHeader)
                            {
                                bInsertHeader = false;
                                // This header row carries the channel caption instead of a date.
                                items.Add(fact.CreateItem(prms, EPG.Data.EpgEvent.CreateFakeEventForDayHeader(epgChannel.OrigenalChannel.m_Caption)));
                            }
                            items.Add(fact.CreateItem(prms, ev));
                        }
                    }
                }
    }
    public override void OnSetChannel(ChList.Node node)
    {
        // Dropping the cache makes the next search rescan the tree, placing the newly set current
        // channel first.
        _EpgChannelsCache = null;
        if (node != null && node.Type == ChList.Node.EType.Channel)
            _CurrentChannelID = node.Channel.m_ID;
        else
            _CurrentChannelID = default;
    }
}

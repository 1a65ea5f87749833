/*
 * Manages one right-side description panel for a channel. The owner window creates the panel
 * lazily; the manager then fills it with the channel, its guide data and its list node, and
 * discards it on hide or back. The panel counts as visible exactly while _Panel is non-null.
 * OnVisibleChanged fires with false when the panel is created and with the caller's flag when it
 * is hidden. While the panel exists, the manager listens to
 * CurrentChannelStore.CurrentChannelChanged and refreshes the panel for each new current channel.
 * Creation, update and removal of the panel happen under the _CsPanel lock.
 */
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines;
using EPG;
using EPG.Data;
using UIC.AppWindows;
using UIC.LeftSide;

namespace UIC.RightSide
{
    public abstract class ChRightDescriptionPanelBase
    {
        public abstract bool IsVisible();
        public abstract void Hide();
        /// <summary>
        /// Callers pass all three arguments null when no channel node is selected, and a null node
        /// when the update comes from a current-channel change.
        /// </summary>
        public abstract void Update(Channel ch, EpgChannel epgChannel, ChList.Node chnode);
        public abstract void RequestFocus();
    }

    public class ChRightDescriptionPanelManager
    {
        /// <summary>
        /// The flag is true only when OnBackPressed hides the panel; Show raises the event with
        /// false.
        /// </summary>
        public delegate void BoolEventHandler(bool HideFromBack);

        public event BoolEventHandler OnVisibleChanged;

        private ChRightDescriptionPanelBase _Panel = null;
        private AppWindow OwnerAppWindow;


        /// <summary>
        /// The panel is not offered in portrait layout or while the channel list is in EPG mode.
        /// </summary>
        public bool IsPossible()
        {
            if (OwnerAppWindow.DisplayState.IsPortrait)
                return false;

            if (OwnerAppWindow.ChannelListState.bEpgMode)
                return false;

            return true;
        }

        public bool IsVisible()
        {
            return _Panel != null;
        }

        /// <summary>
        /// Returns through epgChannel the guide to show and decides whether the panel is worth
        /// showing. A channel without a guide gets an empty EpgChannel when
        /// ForceRightDescriptionWithoutGuide is set. A guide with no events is dropped unless that
        /// setting is on. If no guide remains, a description longer than 100 characters is still
        /// enough. Otherwise the answer is true only if the panel is already visible. Example: no
        /// guide, setting off, 150-character description gives true with epgChannel null.
        /// </summary>
        private bool IsNeed(Channel ch, ref EpgChannel epgChannel)
        {
            if (ch == null)
                return false;

            var customSettings = TALSALIA.Customization.Manager.Current;
            bool forceWithoutGuide = customSettings.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.ForceRightDescriptionWithoutGuide);

            epgChannel = EpgInstance.MainStorage.FindGlobal(ch.m_ID);
            if (epgChannel == null & forceWithoutGuide)
                epgChannel = new EpgChannel(ch, (EpgMagazineDevGroup)null);
            if (epgChannel != null && epgChannel.Events.Events.Count == 0 && !forceWithoutGuide)
                epgChannel = null;

            if (epgChannel != null)
                return true;
            if (ch.m_Description == null)
                return false;
            if (ch.m_Description.Length > 100)
                return true;

            if (_Panel != null && _Panel.IsVisible())
                return true;

            return false;
        }

        /// <summary>
        /// Used only as the lock object for panel state; its boxed value is never read.
        /// </summary>
        private object _CsPanel = 1;

        public ChRightDescriptionPanelManager(AppWindow o)
        {
            OwnerAppWindow = o;
        }

        /// <summary>
        /// Toggles the panel: closes it if open, otherwise opens it and fills it from the left
        /// side's current node. Any exception is swallowed, so a failed toggle leaves no error for
        /// the caller.
        /// </summary>
        public void Switch()
        {
            try {
                lock (_CsPanel) {
                    if (_Panel != null) {
                        Hide(false);
                        return;
                    }

                    Show();
                    if (_Panel != null) {
                        var chnode = OwnerAppWindow.LeftSideManager.GetCurrentNodeIfChannelList();
                        // With no channel node selected, the panel still opens but is given empty
                        // content.
                        if (chnode == null || chnode.Type != ChList.Node.EType.Channel) {
                            _Panel.Update(null, null, null);
                            return;
                        }

                        var epgChannel = EpgInstance.MainStorage.FindGlobal(chnode.Channel.m_ID);
                        // Here a guide with no events is dropped whatever the
                        // ForceRightDescriptionWithoutGuide setting says.
                        if (epgChannel != null && epgChannel.Events.Events.Count == 0)
                            epgChannel = null;
                        _Panel.Update(chnode.Channel, epgChannel, chnode);
                    }
                }
            } catch { }
        }

        /// <summary>
        /// A null channel closes the panel. Otherwise, only the first call (isFirst) may open the
        /// panel; later calls only refresh a panel that is already open, and only when IsPossible
        /// and IsNeed allow it.
        /// </summary>
        public void OnSetChannel(Channel ch, bool isFirst, ChList.Node node)
        {
            if (ch == null) {
                Hide(false);
                return;
            }

            EpgChannel epgChannel = null;
            if (IsPossible() == false || IsNeed(ch, ref epgChannel) == false)
                return;

            lock (_CsPanel) {
                if (isFirst)
                    Show();
                if (_Panel != null)
                    _Panel.Update(ch, epgChannel, node);
            }
        }

        /// <summary>
        /// Expects the caller to hold _CsPanel. The subscription is added only when the panel is
        /// created, so repeated calls don't stack handlers; an existing panel just gets focus.
        /// </summary>
        private void Show()
        {
            if (_Panel == null) {
                _Panel = OwnerAppWindow.CreateChRightDescriptionPanel();
                if(OnVisibleChanged != null){
                    OnVisibleChanged( false);
                }
                CurrentChannelStore.CurrentChannelChanged += CurrentChannelChanged;
            } else
                _Panel.RequestFocus();
        }

        /// <summary>
        /// Returns true when the back press was consumed by closing the panel.
        /// </summary>
        public bool OnBackPressed()
        {
            lock (_CsPanel) {
                if (_Panel != null) {
                    Hide(true);
                    return true;
                }
            }

            return false;
        }

        public void Hide(bool fromBack)
        {
            lock (_CsPanel) {
                if (_Panel != null) {
                    // Unsubscribes before clearing _Panel, so no channel-change refresh is
                    // delivered to a discarded panel.
                    CurrentChannelStore.CurrentChannelChanged -= CurrentChannelChanged;
                    _Panel.Hide();
                    _Panel = null;
                    if (OnVisibleChanged != null) {
                        OnVisibleChanged(fromBack);
                    }
                }
            }
        }

        /// <summary>
        /// The event carries no list node, so the panel is updated with a null node.
        /// </summary>
        void CurrentChannelChanged(SetChannelParams scp)
        {
            lock (_CsPanel) {
                if (_Panel != null) {
                    EpgChannel epgChannel = null;
                    Channel ch = scp.Channel;
                    if (ch != null) {
                        epgChannel = EpgInstance.MainStorage.FindGlobal(ch.m_ID);
                        if (epgChannel != null && epgChannel.Events.Events.Count == 0)
                            epgChannel = null;
                    }
                    _Panel.Update(scp.Channel, epgChannel, null);
                }
            }
        }
    }
}

/*
 * Holds the per-window options that choose how channel list rows are laid out, and provides static
 * checks over a node list that help make that choice. IsLogoPresentInList and
 * IsDescriptionPresentInList each scan nodes until they find the first channel with a logo link,
 * or with any description or guide text. SelectChannelItemLayoutMode then picks a row mode from
 * the logo style, logo state and description flag of the set-nodes parameters. OnChangeLauout
 * records a logo state and a description flag, together with the window's global search state. The
 * EPG mode flag is copied from the window's channel list state only once, at construction.
 */
using System;
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using VOD;
using static TALSALIA.Loc;

namespace UIC.ChannelList
{
    public class ChListLayoutCreatorParams2
    {
        //ESizingMode
        public enum ESizingMode
        {
            Fixed,
            NeedDetect,
            Detected
        }

        public UIC.AppWindows.AppWindow OwnerAppWindow;
        public ESizingMode _SizingMode = ESizingMode.NeedDetect;

        public bool _bShowDescriptionPresent; //подгруженные описания для каналов
        public ChannelListViewSetNodesParams.ELogoPresent _LogoPresentInList;
        public bool _IsRootSearchingMode = false;
        public bool _bNoDescription = false;
        public bool _bEpgMode;

        public ChListLayoutCreatorParams2(UIC.AppWindows.AppWindow w)
        {
            OwnerAppWindow = w;
            // Read once here, so later EPG mode changes in the window's state are not reflected in
            // this object.
            _bEpgMode = w.ChannelListState.bEpgMode;
        }

        public void OnChangeLauout(ChannelListViewSetNodesParams.ELogoPresent logoPresent, bool bShowDescriptionPresent)
        {
            _LogoPresentInList = logoPresent;
            _bShowDescriptionPresent = bShowDescriptionPresent;
            // The global search state is re-read on every layout change, unlike the EPG flag taken
            // in the constructor.
            _IsRootSearchingMode = OwnerAppWindow.ChannelListState.IsGlobalSearching;
        }

        /// <summary>
        /// Checks run in priority order and the first match wins. NotUseChannelLogos gives
        /// NoLogoWithDescription even when no description exists, and Grid is used unless the
        /// column mode is AlwaysOne. Example: Grid style with AlwaysOne and logos present falls
        /// through to WithLogo2, while LargeNormal style with logos present gives LargeLogo.
        /// </summary>
        public static ChannelItemBaseModel.EMode
            SelectChannelItemLayoutMode(ChannelListViewSetNodesParams setNodesParams, ChannelListModel.EColumnMode cm)
        {
            if (setNodesParams.LogoStyle == ChList.Tree.ETreeLayoutStyle.NotUseChannelLogos)
            {
                return ChannelItemBaseModel.EMode.NoLogoWithDescription;
            }

            if (setNodesParams.LogoStyle == ChList.Tree.ETreeLayoutStyle.Grid &&
                cm != ChannelListModel.EColumnMode.AlwaysOne)
            {
                return ChannelItemBaseModel.EMode.Grid;
            }

            if (setNodesParams.LogoPresent == ChannelListViewSetNodesParams.ELogoPresent.Present)
            {
                if (setNodesParams.LogoStyle != ChList.Tree.ETreeLayoutStyle.LargeNormal)
                {
                    return ChannelItemBaseModel.EMode.WithLogo2;
                }
                else
                {
                    return ChannelItemBaseModel.EMode.LargeLogo;
                }
            }

            // Reached only when there are no logos, so rows then differ only by whether a
            // description line exists.
            if (!setNodesParams.IsDescrPresent)
            {
                return ChannelItemBaseModel.EMode.NoLogoNoDescr;
            }

            return ChannelItemBaseModel.EMode.NoLogoWithDescription;
        }


        /// <summary>
        /// Returns true at the first channel node whose channel has a logo link; other node types
        /// are skipped. An empty list, a list without such channels, or an exception during the
        /// scan (which is logged) gives false.
        /// </summary>
        public static bool IsLogoPresentInList(List<ChList.Node> nodes)
        {
            try
            {
                foreach (var node in nodes)
                {
                    if (node.Type == ChList.Node.EType.Channel)
                    {
                        if (Tools.ChLogos.ChannelLogosManager.IsChannelHaveLinkToLogo(node.Channel))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                TALSALIA.UILog.Log("IsLogoPresentInList crash " + err);
            }

            return false;
        }

        public static bool IsDescriptionPresentInList(UIC.AppWindows.AppWindow wnd, List<ChList.Node> nodes,
            out bool progressNeed)
        {
            progressNeed = false;
            var rsMode = wnd.IUIMainApi_VideoPanel_GetMode();
            // In compact style, descriptions are shown only with the NoneExt2 or RadioOnTop2 right
            // side modes. Otherwise the scan is skipped and progressNeed stays false.
            if (Options.bChListCompactStyle &&
                rsMode != ERightSideMode.NoneExt2 &&
                rsMode != ERightSideMode.RadioOnTop2)
                return false;

            try
            {
                // Passed by reference to every node and never reset, so a flag set by one node
                // carries into the checks for later nodes.
                bool nonCanceledOrEpg = false;
                foreach (var node in nodes)
                {
                    // Menu nodes always report a description this way, so a list holding any of
                    // them counts as described.
                    if (node.IsHaveCustomDescription(ref nonCanceledOrEpg) && nonCanceledOrEpg)
                    {
                        return true;
                    }

                    if (node.Type == ChList.Node.EType.Channel)
                    {
                        // May set progressNeed when a guide state exists. The scan stops at the
                        // first described channel, so progressNeed reflects only the nodes checked
                        // up to that point.
                        if (ChListRenderFunctions.IsChannelDescriptionOrEpg(node.Channel,
                                Options.bShowGuideDescriptionInChannelList, ref progressNeed))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            // Any exception during the scan is swallowed and yields false, but progressNeed keeps
            // whatever value it had already been given.
            return false;
        }
    }
}

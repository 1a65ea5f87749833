/*
 * Provides one shared instance, MuxTablesManager._m, for the transponder table lists of each tuner
 * type. Each type's ListInfo list is loaded from m_TransponderList on first access and cached
 * until Refresh drops every cache. Creating and resetting the caches happens under the _cs lock.
 * Lookup methods scan these cached lists to translate between captions, satellite positions, IDs
 * and M3U item IDs. The remaining methods pass path, load and save requests straight to
 * m_TransponderList.
 */
using System.Collections.Generic;
using NoPCL;
using BaseTypes;
using static ChList.Import.M3uFormat;
using Providers.IPTV;
using Tools;

namespace Providers.Satellite.TranspondersBase
{
    public class MuxTablesManager
    {
        /// <summary>
        /// A boxed object used only as the lock for the five cached lists.
        /// </summary>
        object _cs = 1;
        TransponderList m_TransponderList = new MeldaTraTransponderList();

        private List<ListInfo> m_SatInfoListInst = null;
        private List<ListInfo> m_CabInfoListInst = null;
        private List<ListInfo> m_TerInfoListInst = null;
        private List<ListInfo> m_IPTVInfoListInst = null;
        private List<ListInfo> m_ATSCInfoListInst = null;

        /// <summary>
        /// TransponderList subclass whose helpers take the root folder from
        /// PEMain.st.InitParameters and parse integers with Tools.MyStrings.SafeToInt.
        /// </summary>
        class MeldaTraTransponderList : TransponderList
        {
            public MeldaTraTransponderList()
            {
            }

            protected PclFolder GetRootPath()
            {
                return PEMain.st.InitParameters.ApplicationRootPath;
            }

            protected int SafeToInt(string s)
            {
                return Tools.MyStrings.SafeToInt(s);
            }

        }

        /// <summary>
        /// The backing field is passed by ref, so the first call stores the new list in it before
        /// filling it; later calls return that same instance until Refresh. Because the list is
        /// assigned before loading, an exception from the loader leaves a partly filled list
        /// cached. Callers use the returned list outside the lock.
        /// </summary>
        private List<ListInfo> GetTrListHelper(ref List<ListInfo> list, ETunerType type)
        {
            lock (_cs)
            {
                if (list == null)
                {
                    list = new List<ListInfo>();
                    m_TransponderList.LoadTranspondersListInfoLists(type, list);
                }
                return list;
            }
        }

        private List<ListInfo> m_SatInfoList { get { return GetTrListHelper(ref m_SatInfoListInst, ETunerType.DVB_S); } }
        private List<ListInfo> m_CabInfoList { get { return GetTrListHelper(ref m_CabInfoListInst, ETunerType.DVB_C); } }
        private List<ListInfo> m_TerInfoList { get { return GetTrListHelper(ref m_TerInfoListInst, ETunerType.DVB_T); } }
        private List<ListInfo> m_IPTVInfoList { get { return GetTrListHelper(ref m_IPTVInfoListInst, ETunerType.IPTV); } }
        private List<ListInfo> m_ATSCInfoList { get { return GetTrListHelper(ref m_ATSCInfoListInst, ETunerType.ATSC); } }

        public void Refresh()
        {
            lock (_cs)
            {
                // Only the references are dropped, so lists already handed out keep their
                // contents; each type reloads on its next access.
                m_SatInfoListInst = null;
                m_CabInfoListInst = null;
                m_TerInfoListInst = null;
                m_IPTVInfoListInst = null;
                m_ATSCInfoListInst = null;
            }
        }

        /// <summary>
        /// ISDB_T shares the terrestrial list, which is loaded as DVB_T, and Internet shares the
        /// IPTV list; any other type gives null.
        /// </summary>
        public List<ListInfo> GetListByType(ETunerType type)
        {
            switch (type)
            {
                case ETunerType.DVB_C: return m_CabInfoList;
                case ETunerType.DVB_S: return m_SatInfoList;
                case ETunerType.DVB_T: return m_TerInfoList;
                case ETunerType.ISDB_T: return m_TerInfoList;
                case ETunerType.IPTV:
                case ETunerType.Internet: return m_IPTVInfoList;
                case ETunerType.ATSC: return m_ATSCInfoList;
                default: return null;
            }
        }

        public Dictionary<int, string> GetSatNames()
        {
            Dictionary<int, string> dict = new Dictionary<int, string>();
            // If a position appears more than once, the caption of the last entry wins. Each
            // m_SatInfoList access goes through the locking getter.
            for (int i = 0; i < m_SatInfoList.Count; i++)
            {
                int pos = m_SatInfoList[i].m_ID.SatPosition;
                dict[pos] = m_SatInfoList[i].Caption;
            }
            return dict;
        }

        /// <summary>
        /// For DVB_S, positions is filled in step with the "position : caption" strings. For other
        /// types, positions stays empty and only captions are returned, and a type without a list
        /// gives two empty lists.
        /// </summary>
        public List<string> GetSatNames(ETunerType type, out List<int> positions)
        {
            List<string> res = new List<string>();
            positions = new List<int>();
			if (type == ETunerType.DVB_S)
            {
                for (int i = 0; i < m_SatInfoList.Count; i++)
                {
                    int pos = m_SatInfoList[i].m_ID.SatPosition;
                    positions.Add(pos);
                    string spos = SatelliteTunerProvider.GetPositionTextFixed(pos);
                    res.Add(spos + " : " + m_SatInfoList[i].Caption);
                }
			}
            else
            {
                List<ListInfo> list = this.GetListByType(type);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        res.Add(list[i].Caption);
                    }
                }
            }
            return res;
        }

        public CTransponderListID GetUriBySatelliteName(ETunerType type, string caption)
        {
            List<ListInfo> list = this.GetListByType(type);
            if (list != null)
            {
                foreach (ListInfo info in list)
                {
                    // The first entry whose caption is exactly equal wins.
                    // CTransponderListID.Empty means no match, or no list for the type.
                    if (info.Caption == caption)
                        return info.m_ID;
                }
            }
            return CTransponderListID.Empty;
        }

        public string GetCaptionByUri(ETunerType type, string ID)
        {
            List<ListInfo> list = this.GetListByType(type);
            if (list != null)
            {
                foreach (ListInfo info in list)
                {
                    // ID is compared with each entry's "~region##city##provider" form; if nothing
                    // matches, the ID itself is returned as the caption.
                    if (info.GetM3uBaseItemID() == ID)
                        return info.Caption;
                }
            }
            return ID;
        }

        /// <summary>
        /// Builds a DVB_S ID from position and compares entries with IsSame. With with_position
        /// set, the position text and " :" are prefixed, and the fallback text gets the same
        /// prefix.
        /// </summary>
        public string GetSatelliteName(int position, bool with_position)
        {
            string res = "";
            if (with_position)
                res = SatelliteTunerProvider.GetPositionText(position) + " :";
            CTransponderListID uri = new CTransponderListID(ETunerType.DVB_S, position);
            foreach (ListInfo info in (m_SatInfoList))
            {
                if (info.m_ID.IsSame(uri))
                    return res + info.Caption;
            }
            return res + "satellite name not founded";
        }
        

        /// <summary>
        /// The shared instance, which M3uFormatMuxTables, for example, uses to find the IPTV
        /// folders.
        /// </summary>
        public static MuxTablesManager _m = new MuxTablesManager();

//TransponderList
        public PclFolder GetTranspondersPath2(ETunerType type, bool user)
        {
            // This method and the three after it pass requests straight to m_TransponderList
            // without taking _cs or reading the cached lists.
            return m_TransponderList.GetTranspondersPath2(type, user);
        }

        public void LoadTranspondersList(LoadTranspondersListParams p)
        {
            m_TransponderList.LoadTranspondersList(p);
        }

        public void SaveTranspondersList(List<BaseTypes.TransponderInfo> list, CTransponderListID _id)
        {
            m_TransponderList.SaveTranspondersList(list, _id);
        }

        public PclFile GetM3uFileForID(string id)
        {
            return m_TransponderList.GetM3uFileForID(id);
        }

        
    }
}

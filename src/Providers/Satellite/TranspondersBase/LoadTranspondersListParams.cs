/*
 * Carries the inputs and the output list for one transponder-table load passed to
 * MuxTablesManager.LoadTranspondersList; the tuner type is always read from m_ID.
 */
using System;
using System.Collections.Generic;
using static ChList.Import.M3uFormat;
using BaseTypes;

namespace Providers.Satellite.TranspondersBase
{
    public class LoadTranspondersListParams
    {
        public DeviceID m_DeviceID;
        public CTransponderListID m_ID;
        public ETunerType m_TunerType { get { return m_ID.Type; } }
        public bool m_bForceOrigenal;

        public M3uFileInfo m_M3uFileInfo;
        public List<BaseTypes.TransponderInfo> m_ResultList;

        /// <summary>
        /// m_M3uFileInfo and m_bForceOrigenal are not set here and keep their defaults unless
        /// assigned afterwards.
        /// </summary>
        public LoadTranspondersListParams(DeviceID dev, CTransponderListID id, List<BaseTypes.TransponderInfo> list)
        {
            m_DeviceID = dev;
            m_ID = id;
            m_ResultList = list;
        }
    }
}

/*
 * Tuner-level type for satellite sources, whose providers hang off a port tree of LNB objects. The
 * constructor and GetProvidersOfTuner both make sure a default LNB with two zero positions exists,
 * so an emptied tree is rebuilt. Setup is requested while port 0 is still empty.
 */
using System.Collections.Generic;
using BaseEngine;
using ProvidersEngine;
using BaseTypes;
using ExchangeHub;
using Tools;
using NoPCL;
using Providers.Satellite.Objects;

namespace Providers
{
    public class SatelliteTunerProviderType : DvbTunerProviderType
    {
        // construct
        public SatelliteTunerProviderType(DeviceIDWT devID):base(devID)
        {
			m_SingleProvider = new DvbTunerProvider(devID, this); // only for compatibility with old functions
			var lnb = new Lnb(this);
			lnb.SetPositionsList( new List<int>(){0, 0} );
			AddDefaultLnb();
		}

		public override bool IsNeedSubItemsInTree()
		{
			return true;
		}

		public override bool ShowBasicDialog(ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.ProviderPropertiesDlg( new ProvidersEngine.ProviderPropertiesDlgParams(p, null, this.GetDeviceID()) ); // without provider!

			return true;
		}

		/// <summary>
		/// If the tree yields no providers, a default LNB is inserted and the query runs once more.
		/// </summary>
		public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			List<Provider> ret = new List<Provider>();
			GetProviders(ret, type);
			if( ret.Count == 0 )
			{
				AddDefaultLnb(); // if user clean setting - we add them
				GetProviders(ret, type);
			}
			return ret;
		}

        /// <summary>
        /// Depth-first, starting at this type: an empty port 0 gets a new LNB with two zero
        /// positions; otherwise each non-null port is searched in turn, stopping at the first
        /// insertion. An item with no ports returns false.
        /// </summary>
        private bool AddDefaultLnb(TvSourceItem item = null)
        {
            if (item == null)
                item = this;

            for( int n = 0; n < item.GetPortCount(); n++ )
				if(item.GetPort(0) == null)
				{
					var lnb = new Lnb(item); // for clear tree - need back link
					lnb.SetPositionsList(new List<int>() { 0, 0 });
					item.SetPort(0, lnb);
					return true;
				}else
				if(item.GetPort(n) != null && AddDefaultLnb(item.GetPort(n)))
                    return true;

			return false;
        }

        public override bool IsStoreProvidersInDiseqTreeManager()
		{
			return true;
		}

		/// <summary>
		/// No ports or an empty port 0 forces setup; otherwise the base decides.
		/// </summary>
		public override bool IsRequestSetup()
		{
			if( GetPortCount() < 1 || GetPort(0)==null )
				return true; // for reset port options
			return base.IsRequestSetup();
		}
	}
}

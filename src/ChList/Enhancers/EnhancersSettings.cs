/*
 * Holds the channel-list enhancer switches as bits of one int, so they can be stored and restored
 * together through PackedSettings. Each bool setter sets or clears its own mask bit. Three getters
 * read their bit back, but bSkipCrypted returns the global
 * ChListOptions._m.m_bSkipCryptedChannels, and bSkipNoTVandNoRadio returns true on any platform
 * other than Windows_ProgDVB. For those two, the stored bit is seen only through PackedSettings.
 */
using TALSALIA.Customization;

namespace ChList.Enhancers
{
    public class EnhancersSettings
    {
        int PackedValue = 0;

        public bool bMergeChannelsWithSameName
        {
            set
            {
                // Clears the mask bit, then ORs it back in when value is true, and keeps all other
                // bits. Example: with PackedValue 6, false gives 6 & ~1 = 6 and true gives 7.
                PackedValue = (PackedValue & ~Mask_MergeChannelsWithSameName) |
                    (value ? Mask_MergeChannelsWithSameName : 0); 
            }
            get
            {
                return (PackedValue & Mask_MergeChannelsWithSameName) != 0;
            }
        }
        public bool b3HashAsFolder
        {
            set
            {
                PackedValue = (PackedValue & ~Mask_3HashAsFolder) |
                    (value ? Mask_3HashAsFolder : 0);
            }
            get
            {
                return (PackedValue & Mask_3HashAsFolder) != 0;
            }
        }

        public bool bCutVertDiv
        {
            set
            {
                PackedValue = (PackedValue & ~Mask_CutVertDiv) |
                    (value ? Mask_CutVertDiv: 0);
            }
            get
            {
                return (PackedValue & Mask_CutVertDiv) != 0;
            }
        }

        public bool bSkipCrypted
        {
            set
            {
                PackedValue = (PackedValue & ~Mask_SkipCrypted) | (value ? Mask_SkipCrypted : 0);
            }
            get
            {
                return ChList.ChListOptions._m.m_bSkipCryptedChannels;
            }
        }
		
		public bool bSkipNoTVandNoRadio
        {
            set
            {
                PackedValue = (PackedValue & ~Mask_SkipNoTVandNoRadio)| (value ? Mask_SkipNoTVandNoRadio : 0); 
            }
            get
            {
                return GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB;
            }
        }
		
		public int PackedSettings
		{
			get { return PackedValue; }
			set { PackedValue = value; }
		}
		public int DefaultPackedSettings
		{
			// int.MaxValue has bits 0 to 30 set, so the default turns on every mask, including
			// 4096 and 8192.
			get { return int.MaxValue; }
		}

		//----------------------------------------------------------------
		const int Mask_MergeChannelsWithSameName = 1;
		const int Mask_3HashAsFolder = 2;
		const int Mask_CutVertDiv = 4;
		const int Mask_SkipCrypted = 4096;
		const int Mask_SkipNoTVandNoRadio= 8192;
		// если добавить новый бит-параметр, нужно раздвигать для совместимости DefaultValue
		
    }
}

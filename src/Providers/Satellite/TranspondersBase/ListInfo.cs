/*
 * Holds the display fields and table ID of one transponder list and composes its caption. It also
 * builds and splits the lowercased "region##city" IDs used by region-based lists.
 */
using System;
using NoPCL;
using BaseTypes;

namespace Providers.Satellite.TranspondersBase
{
    public class ListInfo
    {
        public CTransponderListID m_ID;
        public string m_Provider;

        public string Caption
        {
            // With both city and provider set, the caption is "Region - City - Provider"; with
            // only a city, it is "Region - City". Otherwise it is just the region, even when a
            // provider is set.
            get
            {
                if (string.IsNullOrEmpty(m_Provider) || string.IsNullOrEmpty(m_City))
                {
                    if (!string.IsNullOrEmpty(m_City))
                        return m_Region + " - " + m_City;
                    else
                        return m_Region;
                }
                else
                {
                    return string.Format("{0} - {1} - {2}", m_Region, m_City, m_Provider);
                }
            }
            // Setting a caption stores the whole text as the region and clears the city; the
            // provider is left unchanged.
            set
            {
                m_Region = value;
                m_City = "";
            }
        }

        public string m_Region = "";
        public string m_City = "";

        public static string GetRegionStringID(string region, string city)
        {
            return Tools.CfgString.ToLower(region + "##" + city);
        }

        public static CTransponderListID GetRegionID(ETunerType type, string region, string city)
        {
            return new CTransponderListID(type, Tools.CfgString.ToLower(region + "##" + city));
        }

        /// <summary>
        /// Splits at the first "##", so "bavaria##munich" gives "bavaria" and "munich". An ID
        /// without "##" becomes the region with an empty city. The result is true in every case.
        /// </summary>
        public static bool ExtractRegionID(string regID, out string region, out string city)
        {
            region = "";
            city = "";
            int ind = regID.IndexOf("##");
            if (ind >= 0)
            {
                region = regID.Substring(0, ind);
                city = regID.Substring(ind + 2, regID.Length - ind - 2);
            }
            else
            {
                region = regID;
            }
            return true;
        }

        /// <summary>
        /// Unlike GetRegionID, this keeps the original case and adds the provider, giving
        /// "~Alps##North##" when m_Provider is null or empty. GetCaptionByUri compares IDs against
        /// this form.
        /// </summary>
        internal string GetM3uBaseItemID()
        {
            return string.Format("~{0}##{1}##{2}", m_Region, m_City, m_Provider);
        }
    }

}

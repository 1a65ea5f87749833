/*
 * Reads a satellite and transponder list from an XML file into caller-supplied lists.
 * LoadTranspondersList opens the file, wraps it in an encoding-aware stream reader and an XML
 * reader, then hands the XML reader to ParseXML. ParseXML walks nodes in document order and reads
 * only element attributes: each "sat" element becomes a ListInfo, and each "transponder" element
 * that follows a selected sat becomes a TransponderInfo. The flags feedThisPos and currentPosition
 * carry over from one element to the next, so a transponder belongs to the most recent sat before
 * it.
 */
using BaseTypes;
using EPG.Data.Xml;
using ExchangeHub;
using NoPCL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Tools;

namespace Providers.Satellite.TranspondersBase
{


    public class XmlTransponderBaseReader
    {
        /// <summary>
        /// Fills list with every satellite and trListOrNull with the transponders of the satellite
        /// at position, or of all satellites when position is negative. Any exception is swallowed,
        /// so the lists keep whatever was added before the failure.
        /// </summary>
        public static void LoadTranspondersList(List<ListInfo> list, PclFile file, int position, List<TransponderInfo> trListOrNull)
        {
            Stream stream = null;
            try
            {
                //доступ к файлу 
                stream = new FileStream(file.GetLongFileName(), FileMode.Open, FileAccess.Read);
                // Both stream and inf are passed by ref, so the factory can replace them; this is
                // why the finally block disposes whatever stream holds at that point.
                Encoding inf = null;
                using (var stream_r = MySafeStreamReaderForXml.FromStream(ref stream, ref inf))
                {

                    using (var xml = Tools.MyFileFunctions.CreateXmlReader(stream_r))
                    {
                        // The first reading does not force a collection, but the second does, so
                        // the difference roughly measures memory kept by the parsed lists. The >>
                        // 10 shifts turn bytes into KB, for example 3145728 becomes 3072.
                        var preMem = GC.GetTotalMemory(false);
                        ParseXML(list, xml, position, trListOrNull);
                        var postMem = GC.GetTotalMemory(true); ;
                        TaskManager._m.m_Log.WriteLine(string.Format("mem after readXml {0} KB file size {1}KB", (postMem - preMem) >> 10, stream_r.ReadedCouinter >> 10));
                    }
                }
                stream.Dispose();
                return;

            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs on success, failure and the early return alike.
                if (stream != null) stream.Dispose();
            }
        }

        /// <summary>
        /// Either list may be null; a null satellite list skips only the Add, while a null
        /// transponder list skips transponder parsing entirely.
        /// </summary>
        private static void ParseXML(List<ListInfo> listOrNull,
            System.Xml.XmlReader xml, int position, List<TransponderInfo> trListOrNull)
        {


            // The loop ends when Read returns false or after 100 nodes of type None; an exception
            // from Read is ignored and the current node is examined again.
            int ERROR_COUTER = 100;
            // Starts false, so transponders that appear before any sat element are ignored.
            bool feedThisPos = false;
            int ToInt;
            // Holds the position parsed from a sat name in tenths of a degree, for example "13.0E
            // XXXX" gives 130, and serves as the fallback when the position attribute is 0.
            int currentPosition = 0;
            while (ERROR_COUTER > 0)
            {
                try
                {
                    if (!xml.Read())
                        break;
                }
                catch
                {
                }
                switch (xml.NodeType)
                {
                    // Moves back to the element before retrying the read so that parsing does not
                    // stay on an attribute.
                    case System.Xml.XmlNodeType.None: ERROR_COUTER--; xml.MoveToElement(); continue;
                    case System.Xml.XmlNodeType.Element:
                        switch (xml.Name.ToLower())
                        {
                            case "sat":
                                ListInfo info = new ListInfo();
                                // The first pass sees the element itself, named "sat", which
                                // matches no case; each later pass sees one attribute.
                                while (true)
                                {
                                    switch (xml.Name.ToLower())
                                    {
                                        case "position":
                                            // The fallback only works when the name attribute
                                            // comes before position; reading position resets the
                                            // fallback to 0. A negative value wraps around, so -50
                                            // becomes 3550.
                                            ToInt = Tools.MyStrings.SafeToInt(xml.Value);
                                            if (ToInt == 0)
                                                ToInt = currentPosition;
                                            currentPosition = 0;
                                            if (ToInt < 0)
                                                ToInt = 3600 + ToInt;//для совместимости lyngsat
                                            info.m_ID = new CTransponderListID(ETunerType.DVB_S, ToInt);
                                            break;
                                        case "name":
                                            string value = xml.Value.Trim();
                                            //фигня типа "19.2Е XXXX" 
                                            int SpaceIndex = value.IndexOf(' ');
                                            // Only a letter right before the first space counts:
                                            // "30.0W XXXX" gives -300 and the caption "XXXX",
                                            // while "XXXX 13E" is kept unchanged.
                                            if (SpaceIndex > 0)
                                            {
                                                char Let = char.ToLower(value[SpaceIndex - 1]);
                                                if (Let == 'w' || Let == 'e')
                                                {
                                                    currentPosition = (int)((MyStrings.SafeToDoubleWithPoint(value.Substring(0, SpaceIndex - 1))) * 10);
                                                    if (Let == 'w')
                                                        currentPosition = -currentPosition;
                                                    value = value.Substring(SpaceIndex + 1).Trim();
                                                }
                                            }
                                            info.Caption = value;
                                            break;
                                    }
                                    if (!xml.MoveToNextAttribute())
                                        break;
                                }
                                // The satellite is added whether or not it is the requested one.
                                if (listOrNull != null) listOrNull.Add(info);

                                //ответвляемся
                                feedThisPos = position == info.m_ID.SatPosition || position < 0;
                                xml.MoveToElement();
                                break;
                            case "transponder":
                                // The attribute loop below works the same way as the one for sat:
                                // the element name matches no case, then each attribute is read in
                                // turn.
                                if (trListOrNull != null && feedThisPos)
                                {
                                    TransponderInfo transponder = new TransponderInfo();
                                    while (true)
                                    {
                                        switch (xml.Name.ToLower())
                                        {
                                            case "frequency":
                                                transponder.m_Frequency = (MyStrings.SafeToInt(xml.Value));
                                                break;
                                            case "symbol_rate":
                                                transponder.m_SymbolRate = (MyStrings.SafeToInt(xml.Value));
                                                break;
                                            case "polarization":
                                                // Only "1" means vertical; any other value means
                                                // horizontal.
                                                transponder.m_IsVertPol = (xml.Value == "1");
                                                break;
                                            case "fec_inner":
                                                switch (xml.Value)
                                                {
                                                    // Codes 0 and 9 map to automatic FEC; any other code
                                                    // leaves the default.
                                                    case "0": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_AUTO; break;
                                                    case "1": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_1_2; break;
                                                    case "2": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_2_3; break;
                                                    case "3": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_3_4; break;
                                                    case "4": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_5_6; break;
                                                    case "5": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_7_8; break;
                                                    case "6": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_8_9; break;
                                                    case "7": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_3_5; break;
                                                    case "8": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_4_5; break;
                                                    case "9": transponder.m_DvbModulationPack.FEC = EFecValues.FEC_AUTO; break;
                                                }
                                                break;
                                            // Both system and modulation set the same Modulation
                                            // field, so whichever of the two attributes comes
                                            // later wins; unknown codes keep the default.
                                            case "system":
                                                switch (xml.Value)
                                                {
                                                    case "0": transponder.m_DvbModulationPack.Modulation = EModulationValues.mQPSK; break;
                                                    case "1": transponder.m_DvbModulationPack.Modulation = EModulationValues.mNBC_8PSK; break;
                                                }
                                                break;
                                            case "modulation":
                                                switch (xml.Value)
                                                {
                                                    case "1": transponder.m_DvbModulationPack.Modulation = EModulationValues.mQPSK; break;
                                                    case "2": transponder.m_DvbModulationPack.Modulation = EModulationValues.mNBC_8PSK; break;
                                                }
                                                break;
                                        }
                                        if (!xml.MoveToNextAttribute())
                                            break;
                                    }
                                    trListOrNull.Add(transponder);
                                }
                                // Returns from the last attribute to the element, so the next Read
                                // continues past this element's attributes.
                                xml.MoveToElement();
                                break;
                        }
                        break;
                }
            }
        }

    }
}

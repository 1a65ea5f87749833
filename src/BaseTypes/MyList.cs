using System;
using System.Collections.Generic;

namespace BaseTypes
{
    #region Language

    /// <summary>
    /// A language code of 2 or 3 characters packed into a uint with one byte per character, first
    /// character in the lowest byte. 0 means unknown.
    /// </summary>
    public struct LanguageID
    {
        uint m_ID;

        public static LanguageID Default()
        {
            return new(0);   //unknown
        }

        /// <summary>
        /// Inputs shorter than 3 characters are translated to the 3-character form first. Longer
        /// inputs are stored as given, and anything other than 2 or 3 characters ends as 0.
        /// </summary>
        public static LanguageID From2Chars(String id)
        {
            if (id.Length < 3)
            {
                if (!m_bInited)
                    InitTables();
                // TryGetValue sets id to null when the 2-character code is unknown.
                // SetLanguageID3(null) then returns false and leaves m_ID at 0, so an unknown or
                // empty code gives the same value as Default(). A null argument throws on Length
                // before this point.
                m_2To3.TryGetValue(id, out id);
            }
            LanguageID lang = new LanguageID();
            lang.SetLanguageID3(id);
            return lang;
        }

        static uint GenU32From2Chars(String s)
        {
            // This packs the first character into the high byte, the opposite order to m_ID. "en"
            // gives 0x656E here, but 0x6E65 as a LanguageID. The two packings must not be mixed.
            return (uint)(s[0] << 8) | s[1];
        }

        public static uint U32From2Chars(string id)
        {
            uint val = 0;
            if (id.Length == 2)
            {
                // The table is filled lazily on first use and independently of InitTables, which
                // uses m_bInited.
                if (m_2ToU32.Count == 0)
                    Init2CharsToU32Table();
                // val stays 0 when the code is not in the table. 0 is also the result for any
                // length other than 2.
                m_2ToU32.TryGetValue(GenU32From2Chars(id), out val);
            }
            return val;
        }

        public LanguageID(uint id)
        {
            m_ID = id;
            
        }

        public uint UIntValue
        {
            get{ return m_ID; }
            set { m_ID = value; }
        }
        
        /// <summary>
        /// Compares packed codes only, so "ger" and "deu" are not the same even though both are
        /// German.
        /// </summary>
        public bool IsSame(LanguageID v)
        {
            return m_ID == v.m_ID;
        }

        public String GetLanguageID3() //3 char language code
        {
            String s3 = GetLanguageID();
            if (!String.IsNullOrEmpty(s3) && s3.Length < 3)
            {
                if (!m_bInited)
                {
                    InitTables();
                }
                // TryGetValue replaces s3 with null when the stored 2-character code is not in the
                // table, so callers can receive null as well as "".
                m_2To3.TryGetValue(s3, out s3);
            }

            return s3;
        }

        public String GetLanguageID3WithAlias()       //3 char language code
        {                                             //some languages has multiple 3rd char codes
            String name = GetLanguageID3();
            // Returns the full ';' alias list for the language's name, e.g. "cze;czh;ces" for any
            // Czech code. It returns the plain code when the code or its name is not found.
            if (name == null || !m_3ToName.TryGetValue(name, out String nameOfLanguage))
                return name;
            if (!m_NameTo3_.TryGetValue(nameOfLanguage, out String id))
                return name;
            return id;
        }

        public String GetLanguageID() //id of language as 2 or 3 chars
        {

            // A nonzero third byte means a 3-character code. Otherwise a nonzero second byte means
            // a 2-character code. A value with only the low byte set therefore reads as "", the
            // same as 0.
            byte B2 = (byte)((m_ID >> 16) & 0xFF);
            if (B2 != 0)
                return new String(new char[] { (char)(m_ID & 0xFF), (char)((m_ID >> 8) & 0xFF), (char)B2 });

            B2 = (byte)((m_ID >> 8) & 0xFF);
            if (B2 != 0)
                return new String(new char[] { (char)(m_ID & 0xFF), (char)B2 });

            return ""; //no language id
        }

        public String GetLanguageID2() //2 char language code
        {
            String id3 = GetLanguageID();
            if (id3.Length == 3)
            {
                if (!m_bInited)
                {
                    InitTables();
                }
                
                // The indexer throws KeyNotFoundException for a 3-character code that has no
                // 2-character form, such as "ace". 2-character and empty IDs are returned as they
                // are.
                return m_3To2[id3];
            }

            return id3;
        }

        public String GetName(int streamIndex)
        {
            // Initialises when the name table is empty, not by checking m_bInited.
            if (m_3ToName.Count == 0)
                InitTables();
            
            // Lowercased so that IDs stored in upper case still match the lowercase keys of the
            // table.
            String s = GetLanguageID().ToLower();  //language ID
            if (m_3ToName.TryGetValue(s, out String langName) && langName != "")
                return langName;

            langName = "";

            // An unnamed code is shown as "[xyz]". With no code at all the text depends on whether
            // a stream index was given.
            if (!String.IsNullOrEmpty(s))
                langName += "[" + s + "]";
            else
            {
                if (streamIndex >= 0)
                    langName += UnknowStream;
                else
                    langName += UnknowLanguage;
            }

            // streamIndex is 0-based and shown 1-based. Index 0 with no code gives "Stream #1",
            // index 2 with code "xyz" gives "[xyz] #3", and -1 with no code gives "Unknow".
            if (streamIndex >= 0)
                langName = langName + " #" + (streamIndex + 1).ToString(); //multiple stream can have unknow names. give names to stream #N

            return langName;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may modify it.
        /// </summary>
        public static List<String> GetSortedLanguagesList() //return sorted list of unique names from 3 char codes
        {
            List<string> list = [];
            if (m_3ToName.Count == 0)
                InitTables();
            foreach (var item in m_NameTo3_.Keys)
            {
                list.Add(item);
            }
            // Ordinal sort puts uppercase before lowercase and does not follow culture rules.
            // Names are unique because they are the dictionary keys.
            list.Sort(StringComparer.Ordinal);
            return list;
        }

        public bool IsRTL() 
        {
            // Compares the packed m_ID value, so only 3-character codes match. A language stored
            // as a 2-character code does not.
            return (UIntValue == 0x626568 || UIntValue == 0x617261); //heb = Hebrew, ara = Arabic
        }

        public bool IsUnknowLanguage()
        {
            // 0 is the value from Default(), from a failed SetLanguageID3 and from an unknown
            // 2-character code passed to From2Chars.
            return (UIntValue == 0);
        }

        public bool SetFromLanguageName(String name)
        {
            if (m_NameTo3_.Count == 0)
            {
                InitTables();
            }
            // The lookup is an exact, case-sensitive match against the display names in
            // m_IsoTable. On a miss, false is returned and m_ID is left unchanged.
            if (!m_NameTo3_.TryGetValue(name, out String id))
                return false;
            // The name maps to the first row with that name. "English" gives "enm", because that
            // row comes before "eng" in the table.
            id = GetDefaultID3fromID3List(id);
            return SetLanguageID3(id);
        }

        public bool SetLanguageID3(String s)
        {
            // Despite the name, 2-character codes are accepted too. Any other length clears the ID
            // to 0 and returns false, while null leaves the ID untouched.
            switch (s?.Length)
            {
                case null:
                    return false;
                case 2:
                    // The first character goes into the low byte and later characters into higher
                    // bytes, so "eng" ('e'=0x65, 'n'=0x6E, 'g'=0x67) packs to 0x676E65.
                    // GetLanguageID reads the bytes back in the same order, so the two methods
                    // must change together.
                    m_ID = s[0] + ((uint)s[1] << 8);
                    return true;
                case 3:
                    m_ID = s[0] + ((uint)s[1] << 8) + ((uint)s[2] << 16);
                    return true;
                default:
                    m_ID = 0;
                    return false;
            }
        }

        /// <summary>
        /// Separates alias codes in m_NameTo3_ values, e.g. "cze;czh;ces".
        /// </summary>
        private const char DIV = ';';

        /// <summary>
        /// Flat list of triples: 3-character code, 2-character code or "", display name. The length
        /// must stay a multiple of 3, or the loops reading i + 2 go past the end. Row order is
        /// significant for duplicate names and duplicate 2-character codes.
        /// </summary>
        static private String[] m_IsoTable = {
                    //aar       aa          Afar
                        "aar",  "aa",       "Afar",
                    //abk       ab          Abkhazian
                        "abk",  "ab",       "Abkhazian",
                    //ace                   Achinese
                        "ace",  "",         "Achinese",
                    //ach                   Acoli
                        "ach",  "",         "Acoli",
                    //ada                   Adangme
                        "ada",  "",         "Adangme",
                    //afa                   Afro-Asiatic (Other)
                        "afa",  "",         "Afro-Asiatic",
                    //afh                   Afrihili
                        "afh",  "",         "Afrihili",
                    //afr       af          Afrikaans
                        "afr",  "af",       "Afrikaans",
                    //aka                   Akan
                        "aka",  "",         "Akan",
                    //akk                   Akkadian
                        "akk",  "",         "Akkadian",
                    //alb       sq          Albanian
                        "alb",  "sq",       "Albanian",
                    //ale                   Aleut
                        "ale",  "",         "Aleut",
                    //alg                   Algonquian languages
                        "alg",  "",         "Algonquian languages",
                    //amh       am          Amharic
                        "amh",  "am",       "Amharic",
                    //apa                   Apache languages
                        "apa",  "",         "Apache languages",
                    //ara       ar          Arabic
                        "ara",  "ar",       "Arabic",
                    //arc                   Aramaic
                        "arc",  "",         "Aramaic",
                    //hye       hy          Armenian
                        "hye",  "hy",       "Armenian",
                        "arm",  "hy",       "Armenian",
                    //arn                   Araucanian
                        "arn",  "",         "Araucanian",
                    //arp                   Arapaho
                        "arp",  "",         "Arapaho",
                    //art                   Artificial (Other)
                        "art",  "",         "Artificial",
                    //arw                   Arawak
                        "arw",  "",         "Arawak",
                    //asm       as          Assamese
                        "asm",  "as",       "Assamese",
                    //ath                   Athapascan languages
                        "ath",  "",         "Athapascan languages",
                    //ava                   Avaric
                        "ava",  "",         "Avaric",
                    //ave                   Avestan
                        "ave",  "",         "Avestan",
                    //awa                   Awadhi
                        "awa",  "",         "Awadhi",
                    //aym       ay          Aymara
                        "aym",  "ay",       "Aymara",
                    //aze       az          Azerbaijani
                        "aze",  "az",       "Azerbaijani",
                    //bad                   Banda
                        "bad",  "",         "Banda",
                    //bai                   Bamileke languages
                        "bai",  "",         "Bamileke languages",
                    //bak       ba          Bashkir
                        "bak",  "ba",       "Bashkir",
                    //bal                   Baluchi
                        "bal",  "",         "Baluchi",
                    //bam                   Bambara
                        "bam",  "",         "Bambara",
                    //ban                   Balinese
                        "ban",  "",         "Balinese",
                    //baq       eu          Basque
                        "baq",  "eu",       "Basque",
                    //bas                   Basa
                        "bas",  "",         "Basa",
                    //bat                   Baltic (Other)
                        "bat",  "",         "Baltic",
                    //bej                   Beja
                        "bej",  "",         "Beja",
                    //bel       be          Belarusian
                        "bel",  "be",       "Belarusian",
                    //bem                   Bemba
                        "bem",  "",         "Bemba",
                    //ben       bn          Bengali
                        "ben",  "bn",       "Bengali",
                    //ber                   Berber (Other)
                        "ber",  "",         "Berber",
                    //bho                   Bhojpuri
                        "bho",  "",         "Bhojpuri",
                    //bih       bh          Bihari
                        "bih",  "bh",       "Bihari",
                    //bik                   Bikol
                        "bik",  "",         "Bikol",
                    //bin                   Bini
                        "bin",  "",         "Bini",
                    //bis       bi          Bislama
                        "bis",  "bi",       "Bislama",
                    //bla                   Siksika
                        "bla",  "",         "Siksika",
                    //bnt                   Bantu (Other)
                        "bnt",  "",         "Bantu",
                    //bod       bo          Tibetan
                        "bod",  "bo",       "Tibetan",
                    //bra                   Braj
                        "bra",  "",         "Braj",
                    //bre       br          Breton
                        "bre",  "br",       "Breton",
                    //bua                   Buriat
                        "bua",  "",         "Buriat",
                    //bug                   Buginese
                        "bug",  "",         "Buginese",
                    //bul       bg          Bulgarian
                        "bul",  "bg",       "Bulgarian",
                    //bur       my          Burmese
                        "bur",  "my",       "Burmese",
                    //cad                   Caddo
                        "cad",  "",         "Caddo",
                    //cai                   Central American Indian (Other)
                        "cai",  "",         "Central American Indian",
                    //car                   Carib
                        "car",  "",         "Carib",
                    //cat       ca          Catalan
                        "cat",  "ca",       "Catalan",
                    //cau                   Caucasian (Other)
                        "cau",  "",         "Caucasian (Other)",
                    //ceb                   Cebuano
                        "ceb",  "",         "Cebuano",
                    //cel                   Celtic (Other)
                        "cel",  "",         "Celtic (Other)",
                    //ces       cs          Czech
                        "cze",  "cs",       "Czech",
                        "czh",  "cs",       "Czech",
                        "ces",  "cs",       "Czech",
                    //cha                   Chamorro
                        "cha",  "",         "Chamorro",
                    //chb                   Chibcha
                        "chb",  "",         "Chibcha",
                    //che                   Chechen
                        "che",  "",         "Chechen",
                    //chg                   Chagatai
                        "chg",  "",         "Chagatai",
                    //chi       zh          Chinese
                        "chi",  "zh",       "Chinese",
                    //chm                   Mari
                        "chm",  "",         "Mari",
                    //chn                   Chinook jargon
                        "chn",  "",         "Chinook jargon",
                    //cho                   Choctaw
                        "cho",  "",         "Choctaw",
                    //chr                   Cherokee
                        "chr",  "",         "Cherokee",
                    //chu                   Church Slavic
                        "chu",  "",         "Church Slavic",
                    //chv                   Chuvash
                        "chv",  "",         "Chuvash",
                    //chy                   Cheyenne
                        "chy",  "",         "Cheyenne",
                    //cop                   Coptic
                        "cop",  "",         "Coptic",
                    //cor                   Cornish
                        "cor",  "",         "Cornish",
                    //cos       co          Corsican
                        "cos",  "co",       "Corsican",
                    //cpe                   Creoles and Pidgins, English-based (Other)
                        "cpe",  "",         "Creoles and Pidgins",
                    //cpf                   Creoles and Pidgins, French-based (Other)
                        "cpf",  "",         "Creoles and Pidgins",
                    //cpp                   Creoles and Pidgins, Portuguese-based (Other)
                        "cpp",  "",         "Creoles and Pidgins",
                    //cre                   Cree
                        "cre",  "",         "Cree",
                    //crp                   Creoles and Pidgins (Other)
                        "crp",  "",         "Creoles and Pidgins",
                    //cus                   Cushitic (Other)
                        "cus",  "",         "Cushitic",
                    //cym       cy          Welsh
                        "cym",  "cy",       "Welsh",
                    //dak                   Dakota
                        "dak",  "",         "Dakota",
                    //dan       da          Danish
                        "dan",  "da",       "Danish",
                    //del                   Delaware
                        "del",  "",         "Delaware",
                    //deu       de          German
                        "deu",  "de",       "German",
                    //din                   Dinka
                        "din",  "",         "Dinka",
                    //div                   Divehi
                        "div",  "",         "Divehi",
                    //doi                   Dogri
                        "doi",  "",         "Dogri",
                    //dos                   Dogose
                        "dos",  "",         "Dogose",
                    //dra                   Dravidian (Other)
                        "dra",  "",         "Dravidian",
                    //dua                   Duala
                        "dua",  "",         "Duala",
                    //dum                   Dutch, Middle (ca. 1050-1350)
                        "dum",  "",         "Dutch",
                    //dut       nl          Dutch
                        "dut",  "nl",       "Dutch",
                    //dyu                   Dyula
                        "dyu",  "",         "Dyula",
                    //dzo       dz          Dzongkha (Bhutani)
                        "dzo",  "dz",       "Dzongkha",
                    //efi                   Efik
                        "efi",  "",         "Efik",
                    //egy                   Egyptian (Ancient)
                        "egy",  "",         "Egyptian",
                    //eka                   Ekajuk
                        "eka",  "",         "Ekajuk",
                    //ell       el          Greek, Modern (1453-)
                        "ell",  "el",       "Greek",
                    //elx                   Elamite
                        "elx",  "",         "Elamite",
                    //eng       en          English
                        "enm",  "",         "English",
                        "ang",  "",         "English",
                        "eng",  "en",       "English",
                    //epo       eo          Esperanto
                        "epo",  "eo",       "Esperanto",
                    //esk                   Eskimo (Other)
                        "esk",  "",         "Eskimo",
                    //esl       es          Spanish
                        "esl",  "es",       "Spanish",
                    //est       et          Estonian
                        "est",  "et",       "Estonian",
                    //eus       eu          Basque
                        "eus",  "eu",       "Basque",
                    //ewe                   Ewe
                        "ewe",  "",         "Ewe",
                    //ewo                   Ewondo
                        "ewo",  "",         "Ewondo",
                    //fan                   Fang
                        "fan",  "",         "Fang",
                    //fao       fo          Faroese
                        "fao",  "fo",       "Faroese",
                    //fas       fa          Persian
                        "fas",  "fa",       "Persian",
                    //fat                   Fanti
                        "fat",  "",         "Fanti",
                    //fij       fj          Fijian
                        "fij",  "fj",       "Fijian",
                    //fin       fi          Finnish
                        "fin",  "fi",       "Finnish",
                    //fiu                   Finno-Ugrian (Other)
                        "fiu",  "",         "Finno-Ugrian",
                    //fon                   Fon
                        "fon",  "",         "Fon",
                    //frm                   French, Middle (ca. 1400-1800)
                        "frm",  "",         "French",
                    //fro                   French, Old (842-ca. 1400)
                        "fro",  "",         "French",
                    //fra       fr          French
                        "fra",  "fr",       "French",
                        "fre",  "fr",       "French",
                    //fry       fy          Frisian
                        "fry",  "fy",       "Frisian",
                    //ful                   Fulah
                        "ful",  "",         "Fulah",
                    //gaa                   Ga
                        "gaa",  "",         "Ga",
                    //gae                   Gaelic (Scots)
                        "gae",  "",         "gdh  Gaelic (Scots)",
                    //gai       ga          Irish
                        "gai",  "ga",       "Irish",
                    //gay                   Gayo
                        "gay",  "",         "Gayo",
                    //gdh                   Gaelic (Scots)
                        "gdh",  "",         "Gaelic (Scots)",
                    //gem                   Germanic
                        "gem",  "",         "Germanic",
                    //kat       ka          Georgian
                        "kat",  "ka",       "Georgian",
                        "geo",  "ka",       "Georgian",
                    //gmh                   German, Middle High (ca. 1050-1500)
                        "gmh",  "",         "German",
                    //goh                   German, Old High (ca. 750-1050)
                        "goh",  "",         "German",
                    //ger       de          German
                        "ger",  "de",       "German",
                    //gez                   Geez
                        "gez",  "",         "Geez",
                    //gil                   Gilbertese
                        "gil",  "",         "Gilbertese",
                    //glg       gl          Gallegan
                        "glg",  "gl",       "Gallegan",
                    //gon                   Gondi
                        "gon",  "",         "Gondi",
                    //got                   Gothic
                        "got",  "",         "Gothic",
                    //grb                   Grebo
                        "grb",  "",         "Grebo",
                    //grc                   Greek, Ancient (to 1453)
                        "grc",  "",         "Greek",
                    //gre       el          Greek
                        "gre",  "el",       "Greek",
                    //grn       gn          Guarani
                        "grn",  "gn",       "Guarani",
                    //guj       gu          Gujarati
                        "guj",  "gu",       "Gujarati",
                    //hai                   Haida
                        "hai",  "",         "Haida",
                    //hau       ha          Hausa
                        "hau",  "ha",       "Hausa",
                    //haw                   Hawaiian
                        "haw",  "",         "Hawaiian",
                    //heb       he          Hebrew
                        "heb",  "he",       "Hebrew",
                    //her                   Herero
                        "her",  "",         "Herero",
                    //hil                   Hiligaynon
                        "hil",  "",         "Hiligaynon",
                    //him                   Himachali
                        "him",  "",         "Himachali",
                    //hin       hi          Hindi
                        "hin",  "hi",       "Hindi",
                    //hmo                   Hiri Motu
                        "hmo",  "",         "Hiri Motu",
                    //hrv       hr          Croatian
                        "hr_",  "hr",       "Croatian",
                        "hrv",  "hr",       "Croatian",
                    //hun       hu          Hungarian
                        "hun",  "hu",       "Hungarian",
                    //hup                   Hupa
                        "hup",  "",         "Hupa",
                    //iba                   Iban
                        "iba",  "",         "Iban",
                    //ibo                   Igbo
                        "ibo",  "",         "Igbo",
                    //ice       is          Icelandic
                        "ice",  "is",       "Icelandic",
                    //ijo                   Ijo
                        "ijo",  "",         "Ijo",
                    //iku       iu          Inuktitut
                        "iku",  "iu",       "Inuktitut",
                    //ilo                   Iloko
                        "ilo",  "",         "Iloko",
                    //ina       ia          Interlingua
                        "ina",  "ia",       "Interlingua",
                    //inc                   Indic (Other)
                        "inc",  "",         "Indic",
                    //ind       id          Indonesian
                        "ind",  "id",       "Indonesian",
                    //ine                   Indo-European (Other)
                        "ine",  "",         "Interlingue",
                    //ipk       ik          Inupiak
                        "ipk",  "ik",       "Inupiak",
                    //ira                   Iranian (Other)
                        "ira",  "",         "Iranian",
                    //iri       ga          Irish
                        "iri",  "ga",       "Irish",
                    //iro                   Iroquoian (Other)
                        "iro",  "",         "Iroquoian languages",
                    //isl       is          Icelandic
                        "isl",  "is",       "Icelandic",
                    //ita       it          Italian
                        "ita",  "it",       "Italian",
                    //jav       jw          Javanese
                        "jav",  "jw",       "Javanese",
                        "jaw",  "jv",       "Javanese",
                    //jpn       ja          Japanese
                        "jpn",  "ja",       "Japanese",
                    //jpr                   Judeo-Persian
                        "jpr",  "",         "Judeo-Persian",
                    //jrb                   Judeo-Arabic
                        "jrb",  "",         "Judeo-Arabic",
                    //kaa                   Kara-Kalpak
                        "kaa",  "",         "Kara-Kalpak",
                    //kab                   Kabyle
                        "kab",  "",         "Kabyle",
                    //kac                   Kachin
                        "kac",  "",         "Kachin",
                    //kal       kl          Greenlandic (actually Kalaallisut)
                        "kal",  "kl",       "Greenlandic",
                    //kam                   Kamba
                        "kam",  "",         "Kamba",
                    //kan       kn          Kannada
                        "kan",  "kn",       "Kannada",
                    //kar                   Karen
                        "kar",  "",         "Karen",
                    //kas       ks          Kashmiri
                        "kas",  "ks",       "Kashmiri",
                    //kau                   Kanuri
                        "kau",  "",         "Kanuri",
                    //kaw                   Kawi
                        "kaw",  "",         "Kawi",
                    //kaz       kk          Kazakh
                        "kaz",  "kk",       "Kazakh",
                    //kha                   Khasi
                        "kha",  "",         "Khasi",
                    //khi                   Khoisan (Other)
                        "khi",  "",         "Khoisan",
                    //khm       km          Khmer
                        "khm",  "km",       "Khmer",
                    //kho                   Khotanese
                        "kho",  "",         "Khotanese",
                    //kik                   Kikuyu
                        "kik",  "",         "Kikuyu",
                    //kin       rw          Kinyarwanda
                        "kin",  "rw",       "Kinyarwanda",
                    //kir       ky          Kirghiz
                        "kir",  "ky",       "Kirghiz",
                    //kok                   Konkani
                        "kok",  "",         "Konkani",
                    //kom                   Komi
                        "kom",  "",         "Komi",
                    //kon                   Kongo
                        "kon",  "",         "Kongo",
                    //kor       ko          Korean
                        "kor",  "ko",       "Korean",
                    //kpe                   Kpelle
                        "kpe",  "",         "Kpelle",
                    //kro                   Kru
                        "kro",  "",         "Kru",
                    //kru                   Kurukh
                        "kru",  "",         "Kurukh",
                    //kua                   Kuanyama
                        "kua",  "",         "Kuanyama",
                    //kum                   Kumyk
                        "kum",  "",         "Kumyk",
                    //kur       ku          Kurdish
                        "kur",  "ku",       "Kurdish",
                    //kus                   Kusaie
                        "kus",  "",         "Kusaie",
                    //kut                   Kutenai
                        "kut",  "",         "Kutenai",
                    //lad                   Ladino
                        "lad",  "",         "Ladino",
                    //lah                   Lahnda
                        "lah",  "",         "Lahnda",
                    //lam                   Lamba
                        "lam",  "",         "Lamba",
                    //lao       lo          Laothian
                        "lao",  "lo",       "Lao",
                    //lat       la          Latin
                        "lat",  "la",       "Latin",
                    //lav       lv          Latvian
                        "lav",  "lv",       "Latvian",
                    //lez                   Lezghian
                        "lez",  "",         "Lezghian",
                    //lin       ln          Lingala
                        "lin",  "ln",       "Lingala",
                    //lit       lt          Lithuanian
                        "lit",  "lt",       "Lithuanian",
                    //lol                   Mongo
                        "lol",  "",         "Mongo",
                    //loz                   Lozi
                        "loz",  "",         "Lozi",
                    //ltz                   Letzeburgesch
                        "ltz",  "",         "Letzeburgesch",
                    //lub                   Luba-Katanga
                        "lub",  "",         "Luba-Katanga",
                    //lug                   Ganda
                        "lug",  "",         "Ganda",
                    //lui                   Luiseno
                        "lui",  "",         "Luiseno",
                    //lun                   Lunda
                        "lun",  "",         "Lunda",
                    //luo                   Luo (Kenya and Tanzania)
                        "luo",  "",         "Luo",
                    //mac       mk          Macedonian
                        "mac",  "mk",       "Macedonian",
                    //mad                   Madurese
                        "mad",  "",         "Madurese",
                    //mag                   Magahi
                        "mag",  "",         "Magahi",
                    //mah                   Marshall
                        "mah",  "",         "Marshall",
                    //mai                   Maithili
                        "mai",  "",         "Maithili",
                    //mak       mk          Macedonian
                        "mak",  "mk",       "Macedonian",
                    //mal                   Malayalam
                        "mal",  "",         "Malayalam",
                    //man                   Mandingo
                        "man",  "",         "Mandingo",
                    //mao       mi          Maori
                        "mao",  "mi",       "Maori",
                    //map                   Austronesian (Other)
                        "map",  "",         "Austronesian",
                    //mar       mr          Marathi
                        "mar",  "mr",       "Marathi",
                    //mas                   Masai
                        "mas",  "",         "Masai",
                    //max                   Manx Gaelic (Isle of Man)
                        "max",  "",         "Manx",
                    //may       ms          Malay
                        "may",  "ms",       "Malay",
                    //men                   Mende
                        "men",  "",         "Mende",
                    //mga                   Irish, Middle (ca. 1100-1550)
                        "mga",  "",         "Irish",
                    //mic                   Micmac
                        "mic",  "",         "Micmac",
                    //min                   Minangkabau
                        "min",  "",         "Minangkabau",
                    //mis                   Miscellaneous (No designated language)
                        "mis",  "",         "Miscellaneous",
                    //mkh                   Mon-Khmer (Other)
                        "mkh",  "",         "Mon-Kmer",
                    //mlg       mg          Malagasy
                        "mlg",  "mg",       "Malagasy",
                    //mlt       ml          Maltese
                        "mlt",  "ml",       "Maltese",
                    //mni                   Manipuri
                        "mni",  "",         "Manipuri",
                    //mno                   Manobo Languages
                        "mno",  "",         "Manobo languages",
                    //moh                   Mohawk
                        "moh",  "",         "Mohawk",
                    //mol       mo          Moldavian
                        "mol",  "mo",       "Moldavian",
                    //mon       mn          Mongolian
                        "mon",  "mn",       "Mongolian",
                    //mos                   Mossi
                        "mos",  "",         "Mossi",
                    //mri       mi          Maori
                        "mri",  "mi",       "Maori",
                    //msa       ms          Malay
                        "msa",  "ms",       "Malay",
                    //mul                   Multiple languages
                        "mul",  "",         "Multiple languages",
                    //mun                   Munda Languages
                        "mun",  "",         "Munda languages",
                    //mus                   Creek
                        "mus",  "",         "Creek",
                    //mwr                   Marwari
                        "mwr",  "",         "Marwari",
                    //mya       my          Burmese
                        "mya",  "my",       "Burmese",
                    //myn                   Mayan Languages
                        "myn",  "",         "Mayan languages",
                    //nah                   Aztec
                        "nah",  "",         "Aztec",
                    //nai                   North American Indian (Other)
                        "nai",  "",         "North American Indian",
                    //nau       na          Nauru
                        "nau",  "na",       "Nauru",
                    //nav                   Navajo
                        "nav",  "",         "Navajo",
                    //nbl                   Ndebele, South
                        "nbl",  "",         "Ndebele, South",
                    //nde                   Ndebele, North
                        "nde",  "",         "Ndebele, North",
                    //ndo                   Ndonga
                        "ndo",  "",         "Ndongo",
                    //nep       ne          Nepali
                        "nep",  "ne",       "Nepali",
                    //new                   Newari
                        "new",  "",         "Newari",
                    //nic                   Niger-Kordofanian (Other)
                        "nic",  "",         "Niger-Kordofanian",
                    //niu                   Niuean
                        "niu",  "",         "Niuean",
                    //nla       nl          Dutch
                        "nla",  "nl",       "Dutch",
                    //nno                   Norwegian Nynorsk
                        "nno",  "",         "Norwegian",
                    //non                   Norse, Old
                        "non",  "",         "Norse, Old",
                    //nor       no          Norwegian
                        "nor",  "no",       "Norwegian",
                    //nso                   Sotho, Northern
                        "nso",  "",         "Sotho, Northern",
                    //nub                   Nubian Languages
                        "nub",  "",         "Nubian languages",
                    //nya                   Nyanja, Chichewa, Chewa
                        "nya",  "",         "Nyanja",
                    //nym                   Nyamwezi
                        "nym",  "",         "Nyamwezi",
                    //nyn                   Nyankole (Ankole)
                        "nyn",  "",         "Nyankole",
                    //nyo                   Nyoro
                        "nyo",  "",         "Nyoro",
                    //nzi                   Nzima
                        "nzi",  "",         "Nzima",
                    //oci       oc          Langue d'Oc (post 1500)
                        "oci",  "oc",       "Langue d'Oc",
                    //oji                   Ojibwa
                        "oji",  "",         "Ojibwa",
                    //ori       or          Oriya
                        "ori",  "or",       "Oriya",
                    //orm       om          Oromo (Afan)
                        "orm",  "om",       "Oromo",
                    //osa                   Osage
                        "osa",  "",         "Osage",
                    //oss                   Ossetic (Ossetian)
                        "oss",  "",         "Ossetic",
                    //tur       tr          Turkish
                        "tur",  "tr",       "Turkish",
                    //ota                   Turkish, Ottoman (1500-1928)
                        "ota",  "",         "Turkish",
                    //oto                   Otomian Languages
                        "oto",  "",         "Otomian languages",
                    //paa                   Papuan-Australian (Other)
                        "paa",  "",         "Papuan-Australian",
                    //pag                   Pangasinan
                        "pag",  "",         "Pangasinan",
                    //pal                   Pahlavi
                        "pal",  "",         "Pahlavi",
                    //pam                   Pampanga
                        "pam",  "",         "Pampanga",
                    //pan       pa          Panjabi
                        "pan",  "pa",       "Panjabi",
                    //pap                   Papiamento
                        "pap",  "",         "Papiamento",
                    //pau                   Palauan
                        "pau",  "",         "Palauan",
                    //peo                   Persian, Old (ca 600-400 B.C.)
                        "peo",  "",         "Persian",
                    //per       fa          Persian
                        "per",  "fa",       "Persian",
                    //phn                   Phoenician
                        "phn",  "",         "Phoenician",
                    //pli                   Pali
                        "pli",  "",         "Pali",
                    //pol       pl          Polish
                        "pol",  "pl",       "Polish",
                    //pon                   Ponape
                        "pon",  "",         "Ponape",
                    //por       pt          Portuguese
                        "por",  "pt",       "Portuguese",
                    //pra                   Prakrit Languages
                        "pra",  "",         "Prakrit languages",
                    //pro                   Provencal (to 1500)
                        "pro",  "",         "Provencal",
                    //pus       ps          Pushto
                        "pus",  "ps",       "Pushto",
                    //que       qu          Quechua
                        "que",  "qu",       "Quechua",
                    //raj                   Rajasthani
                        "raj",  "",         "Rajasthani",
                    //rar                   Rarotongan
                        "rar",  "",         "Rarotongan",
                    //roa                   Romance (Other)
                        "roa",  "",         "Romance",
                    //roh       rm          Rhaeto-Romance
                        "roh",  "rm",       "Rhaeto-Romance",
                    //rom                   Romany
                        "rom",  "",         "Romany",
                    //ron       ro          Romanian
                        "ron",  "ro",       "Romanian",
                        "rum",  "ro",       "Romanian",
                    //run       rn          Rundi
                        "run",  "rn",       "Rundi",
                    //rus       ru          Russian
                        "rus",  "ru",       "Russian",
                    //sad                   Sandawe
                        "sad",  "",         "Sandawe",
                    //sag       sg          Sango
                        "sag",  "sg",       "Sango",
                    //sah                   Yakut
                        "sah",  "",         "Yakut",
                    //sai                   South American Indian (Other)
                        "sai",  "",         "South American Indian",
                    //sal                   Salishan Languages
                        "sal",  "",         "Salishan languages",
                    //sam                   Samaritan Aramaic
                        "sam",  "",         "Samaritan Aramaic",
                    //san       sa          Sanskrit
                        "san",  "sa",       "Sanskrit",
                    //sco                   Scots
                        "sco",  "",         "Scots",
                    //scr       sh          Serbo-Croatian
                        "scr",  "sh",       "Serbo-Croatian",
                    //sel                   Selkup
                        "sel",  "",         "Selkup",
                    //sem                   Semitic (Other)
                        "sem",  "",         "Semitic",
                    //sga                   Irish, Old (to 1100)
                        "sga",  "",         "Irish",
                    //shn                   Shan
                        "shn",  "",         "Shan",
                    //sid                   Sidamo
                        "sid",  "",         "Sidamo",
                    //sin       si          Singhalese
                        "sin",  "si",       "Singhalese",
                    //sio                   Siouan Languages
                        "sio",  "",         "Siouan languages",
                    //sit                   Sino-Tibetan (Other)
                        "sit",  "-",        "Sino-Tibetan",
                    //sla                   Slavic (Other)
                        "sla",  "",         "Slavic",
                    //slk       sk          Slovak
                        "slk",  "sk",       "Slovak",
                        "slo",  "sk",       "Slovak",
                    //slv       sl          Slovenian
                        "slv",  "sl",       "Slovenian",
                    //smi                   Sami Languages (Other)
                        "smi",  "",         "Sami languages",
                    //smo       sm          Samoan
                        "smo",  "sm",       "Samoan",
                    //sna       sn          Shona
                        "sna",  "sn",       "Shona",
                    //snd       sd          Sindhi
                        "snd",  "sd",       "Sindhi",
                    //sog                   Sogdian
                        "sog",  "",         "Sogdian",
                    //som       so          Somali
                        "som",  "so",       "Somali",
                    //son                   Songhai
                        "son",  "",         "Songhai",
                    //sot       st          Sotho, Southern
                        "sot",  "st",       "Sotho, Southern",
                    //spa       es          Spanish
                        "spa",  "es",       "Spanish",
                    //sqi       sq          Albanian
                        "sqi",  "sq",       "Albanian",
                    //srp       sr          Serbian
                        "sr_",  "sr",       "Serbian",
                        "srp",  "sr",       "Serbian",
                        "sep",  "sr",       "Serbian",
                        "scc",  "sr",       "Serbian",
                    //srd                   Sardinian
                        "srd",  "",         "Sardinian",
                    //srr                   Serer
                        "srr",  "",         "Serer",
                    //ssa                   Nilo-Saharan (Other)
                        "ssa",  "",         "Nilo-Saharan",
                    //ssw       ss          Siswant
                        "ssw",  "ss",       "Siswant",
                    //suk                   Sukuma
                        "suk",  "",         "Sukuma",
                    //sun       su          Sudanese
                        "sun",  "su",       "Sudanese",
                    //sus                   Susu
                        "sus",  "",         "Susu",
                    //sux                   Sumerian
                        "sux",  "",         "Sumerian",
                    //swe       sv          Swedish
                        "sve",  "sv",       "Swedish",
                    //swa       sw          Swahili
                        "swa",  "sw",       "Swahili",
                        "swe",  "sv",       "Swedish",
                    //syr                   Syriac
                        "syr",  "",         "Syriac",
                    //tah                   Tahitian
                        "tah",  "",         "Tahitian",
                    //tam       ta          Tamil
                        "tam",  "ta",       "Tamil",
                    //tat       tt          Tatar
                        "tat",  "tt",       "Tatar",
                    //tel       te          Telugu
                        "tel",  "te",       "Telugu",
                    //tem                   Timne
                        "tem",  "",         "Timne",
                    //ter                   Tereno
                        "ter",  "",         "Tereno",
                    //tgk       tg          Tajik
                        "tgk",  "tg",       "Tajik",
                    //tgl       tl          Tagalog
                        "tgl",  "tl",       "Tagalog",
                    //tha       th          Thai
                        "tha",  "th",       "Thai",
                    //tib       bo          Tibetan
                        "tib",  "bo",       "Tibetan",
                    //tig                   Tigre
                        "tig",  "",         "Tigre",
                    //tir       ti          Tigrinya
                        "tir",  "ti",       "Tigrinya",
                    //tiv                   Tivi
                        "tiv",  "",         "Tivi",
                    //tli                   Tlingit
                        "tli",  "",         "Tlingit",
                    //tmh                   Tamashek
                        "tmh",  "",         "Tamashek",
                    //tog       to          Tonga (nyasa)
                        "tog",  "to",       "Tonga",
                    //ton                   Tonga (Tonga Islands)
                        "ton",  "",         "Tonga",
                    //tru                   Truk
                        "tru",  "",         "Truk",
                    //tsi                   Tsimshian
                        "tsi",  "",         "Tsimshian",
                    //tsn       tn          Tswana
                        "tsn",  "tn",       "Tswana",
                    //tso       ts          Tsonga
                        "tso",  "ts",       "Tsonga",
                    //tuk       tk          Turkmen
                        "tuk",  "tk",       "Turkmen",
                    //tum                   Tumbuka
                        "tum",  "",         "Tumbuka",
                    //tut                   Altaic (Other)
                        "tut",  "",         "Altaic",
                    //twi       tw          Twi
                        "twi",  "tw",       "Twi",
                    //tyv                   Tuvinian
                        "tyv",  "",         "Tuvinian",
                    //uga                   Ugaritic
                        "uga",  "",         "Ugaritic",
                    //uig       ug          Uighur
                        "uig",  "ug",       "Uighur",
                    //ukr       uk          Ukrainian
                        "ukr",  "uk",       "Ukrainian",
                    //umb                   Umbundu
                        "umb",  "",         "Umbundu",
                    //und                   Undetermined
                        "und",  "",         "Undetermined",
                    //urd       ur          Urdu
                        "urd",  "ur",       "Urdu",
                    //uzb       uz          Uzbek
                        "uzb",  "uz",       "Uzbek",
                    //vai                   Vai
                        "vai",  "",         "Vai",
                    //ven                   Venda
                        "ven",  "",         "Venda",
                    //vie       vi          Vietnamese
                        "vie",  "vi",       "Vietnamese",
                    //vol       vo          Volapuk
                        "vol",  "vo",       "Volapuk",
                    //vot                   Votic
                        "vot",  "",         "Votic",
                    //wak                   Wakashan Languages
                        "wak",  "",         "Wakashan languages",
                    //wal                   Walamo
                        "wal",  "",         "Walamo",
                    //war                   Waray
                        "war",  "",         "Waray",
                    //was                   Washo
                        "was",  "",         "Washo",
                    //wel       cy          Welsh
                        "wel",  "cy",       "Welsh",
                    //wen                   Sorbian (Other)
                        "wen",  "",         "Sorbian languages",
                    //wol       wo          Wolof
                        "wol",  "wo",       "Wolof",
                    //xho       xh          Xhosa
                        "xho",  "xh",       "Xhosa",
                    //yao                   Yao (Africa)
                        "yao",  "",         "Yao",
                    //yap                   Yap
                        "yap",  "",         "Yap",
                    //yid       yi          Yiddish
                        "yid",  "yi",       "Yiddish",
                    //yor       yo          Yoruba
                        "yor",  "yo",       "Yoruba",
                    //zap                   Zapotec
                        "zap",  "",         "Zapotec",
                    //zen                   Zenaga
                        "zen",  "",         "Zenaga",
                    //zha       za          Zhuang
                        "zha",  "za",       "Zhuang",
                    //zho       zh          Chinese
                        "zho",  "zh",       "Chinese",
                    //zul       zu          Zulu
                        "zul",  "zu",       "Zulu",
                    //zun                   Zuni
                        "zun",  "",         "Zuni",
                    //nar                   Narrative
                        "nar",  "",         "Narrative",
	            };

        /// <summary>
        /// Set only at the end of InitTables. Some callers test this flag and others test a table's
        /// Count, so both must reflect a completed fill.
        /// </summary>
        private static bool m_bInited = false;

        private static SortedDictionary<String, String> m_3ToName = [];
        private static SortedDictionary<String, String> m_3To2 = [];
        private static SortedDictionary<String, String> m_2To3 = [];
        /// <summary>
        /// Display name to one or more 3-character codes joined by DIV, in table order.
        /// </summary>
        private static SortedDictionary<String, String> m_NameTo3_ = [];
        /// <summary>
        /// Uses different byte orders for key and value, see GenU32From2Chars and SetLanguageID3.
        /// </summary>
        private static SortedDictionary<uint, uint> m_2ToU32 = [];

        /// <summary>
        /// m_IsoTable is read as triples of 3-character code, optional 2-character code and display
        /// name. An empty 2-character field leaves the code out of the 2/3 maps but keeps it in the
        /// name maps.
        /// </summary>
        private static void InitTables()
        {
            for(int i = 0; i < m_IsoTable.Length; i += 3)
            {
                String id = m_IsoTable[i];
                String slang = m_IsoTable[i + 1];
                String name = m_IsoTable[i + 2];

                // Rows with the same display name are joined with ';' in table order. "Czech"
                // becomes "cze;czh;ces". The first entry is the one SetFromLanguageName uses, so
                // row order decides the default 3-character code for a name.
                if (m_NameTo3_.TryGetValue(name, out String prev)) //add aliase - id1;id2. Ex:  prev = "rus" -> "rus;ru1"
                    m_NameTo3_[name] = prev + DIV + id;
                else
                    m_NameTo3_[name] = id;

                m_3ToName[id] = name;
                if (!String.IsNullOrEmpty(slang))
                {
                    m_3To2[id] = slang;
                    // Later rows overwrite earlier ones, so the last row in the table wins for a
                    // 2-character code. For "cs" that is "ces" after "cze" and "czh", and for "de"
                    // it is "ger" after "deu". Moving rows changes what From2Chars and
                    // GetLanguageID3 return.
                    m_2To3[slang] = id;
                }
            }
            m_bInited = true;
        }

        static String GetDefaultID3fromID3List(String id3list) 
        {
            // Takes the first alias of a ';' list, e.g. "cze;czh;ces" gives "cze". This relies on
            // every code in the table being exactly 3 characters long.
            return (id3list.Length <= 3) ? id3list : id3list.Substring(0, 3); //just id
        }

        /// <summary>
        /// Public and not readonly, so the text can be replaced, e.g. for localisation. GetName
        /// reads it at call time.
        /// </summary>
        public static String UnknowLanguage = "Unknow"; //constant for no stream index
        /// <summary>
        /// Used by GetName instead of UnknowLanguage whenever a stream index is given.
        /// </summary>
        public static String UnknowStream = "Stream"; 

        private static void Init2CharsToU32Table()
        {
            for (int i = 0; i < m_IsoTable.Length; i += 3)
            {
                String id3 = m_IsoTable[i];
                String id2 = m_IsoTable[i + 1];
                // The name column is not needed here. Reading it keeps the same triple stride as
                // InitTables.
                _ = m_IsoTable[i + 2];

                // This skips rows without a 2-character code, and also the "-" entry. Later rows
                // overwrite earlier ones, the same rule as m_2To3.
                if (id2.Length == 2)
                {
                    LanguageID lang = new LanguageID();
                    lang.SetLanguageID3(id3);
                    // Key: the 2-character code in GenU32From2Chars order. Value: the 3-character
                    // code in m_ID order.
                    m_2ToU32[GenU32From2Chars(id2)] = lang.UIntValue;
                }
            }
        }

        /// <summary>
        /// Partical some names
        /// </summary>
        public class SomeNames
        {
            public const String French = "French";
            public const String Czech = "Czech";
            public const String Danish = "Danish";
            public const String Estonian = "Estonian";
            public const String German = "German";
            public const String Italian = "Italian";
            public const String Lithuanian = "Lithuanian";
            public const String Polish = "Polish";
            public const String Portuguese = "Portuguese";
            public const String Russian = "Russian";
            public const String Romanian = "Romanian";
            public const String Swedish = "Swedish";
            public const String Finnish = "Finnish";
            public const String Norwegian = "Norwegian";
            public const String Turkish = "Turkish";
            public const String Arabic = "Arabic";
            public const String Slovak = "Slovak";
        }
    }

    #endregion

    #region IDs

    /// <summary>
    /// A 64-bit ID whose top 2 bits hold an EOttIdType and whose low 62 bits hold the numeric id.
    /// </summary>
    public struct OttID
    {
        internal OttID(UInt64 v)
        {
            m_Value = v;
        }

        internal UInt64 m_Value;

        /// <summary>
        /// The top 2 bits hold the type and the low 62 bits hold the id.
        /// </summary>
        const int m_UnicleIDBits = 64 - 2;     //62 bits for unique id, 2 bits for id type

        public static OttID Empty()
        {
            return new OttID(0);
        }

        public int Compare(OttID v)
        {
            // The type is in the top bits, so IDs sort by type first and by id second.
            return m_Value.CompareTo(v.m_Value);
        }

        public OttID(EOttIdType type, UInt64 v)
        {
            // The type must be 0–3, because higher bits are shifted out of the 64-bit value. v
            // must stay below 2^62, or its upper bits merge into the type. Example: type 1 with v
            // = 42 gives 0x400000000000002A.
            m_Value = v | ((UInt64)type << m_UnicleIDBits);
        }
        

        public OttID(EOttIdType type, String id)
        {
            // When parsing fails, v is 0, so the value holds only the type bits.
            UInt64.TryParse(id, out ulong v);
            m_Value = v | ((UInt64)type << m_UnicleIDBits);
        }

        public void GenIDByName(EOttIdType type, String name)
        {
            ChannelID id = new();
            id.GenTransponderID(name);
            // This replaces the whole value, type bits included, with the ID produced by
            // ChannelID.
            m_Value = id.m_TransponderID;
        }

        public bool IsEmpty
        {
            get
            {
                // True only when both the type and the id are 0. A type-0 id of 0 built from an
                // unparsable string is also empty.
                return m_Value == 0;
            }
        }

        public EOttIdType Type
        {
            get
            {
                // Shifting by 62 leaves only the 2 type bits, so the result is 0–3.
                return (EOttIdType)(m_Value >> m_UnicleIDBits);
            }
        }

        public String AsString()
        {
            // The shifts clear the 2 type bits. For 0x400000000000002A this gives "42", so OttIDs
            // of different types can produce the same string.
            return ((m_Value << 2) >> 2).ToString();
        }
    }

    /// <summary>
    /// Identifies a tuner source by device. For DVB-S it also uses the LNB and the rotor position.
    /// </summary>
    public class ShortProviderID
    {
        /// <summary>
        /// Left at 0 except for DVB-S.
        /// </summary>
        public UInt16 m_Position; //some satellite tuners has for tuning use this address in rotor. values and structure different for all manufacturers
        public byte m_Lnb;        //lnbid - enabled lnb
        public DeviceID m_DeviceID; //local profile device id
        public ETunerType m_TunerType;

        public bool IsSameShortProviderID(ShortProviderID v)
        {
            // The tuner type is not compared. LNB and position are compared for every tuner type,
            // and they are 0 unless the ID was built from a DVB-S channel.
            if (m_DeviceID.All != v.m_DeviceID.All)
                return false;

            if (m_Lnb != v.m_Lnb)
                return false;

            if (m_Position != v.m_Position)
                return false;

            return true;
        }

        public ShortProviderID(DeviceID devID, ETunerType tunerType) 
        {
            m_DeviceID = devID;
            m_TunerType = tunerType;
            m_Lnb = 0;
            m_Position = 0;
        }

        public ShortProviderID(Channel ch)
        {
            m_DeviceID = ch.m_ID.m_DevID;
            m_TunerType = ch.m_TunerType;
            // Only DVB-S channels carry an LNB and a position. Others get 0, so IDs of the same
            // device compare and hash alike.
            if (m_TunerType == ETunerType.DVB_S)
            {
                m_Lnb = ch.m_ID.LnbPort;
                m_Position = ch.m_ID.Position;
            }
            else
            {
                m_Lnb = 0;
                m_Position = 0;
            }
        }

        public bool IsSameProviderID(Channel ch)
        {
            if (m_DeviceID.All != ch.m_ID.m_DevID.All)
                return false;

            // LNB and position are checked only for DVB-S channels. For other channels a match on
            // the device ID is enough.
            if (ch.m_TunerType == ETunerType.DVB_S)
            {
                if (m_Lnb != ch.m_ID.LnbPort)
                    return false;

                if (m_Position != ch.m_ID.Position)
                    return false;
            }

            return true;
        }

        public UInt64 GetSimpleIDValue()
        {
            UInt64 v = m_DeviceID.All;
            // LNB and position take part only for DVB-S. Other tuner types reduce to the device ID
            // alone.
            if (m_TunerType == ETunerType.DVB_S)
            {
                // Layout: DeviceID.All in the low bits, LNB in bits 32–39, position in bits 40–55.
                // With LNB 1 and position 3 the added part is 0x30100000000. The fields stay
                // separate only while All is below 2^32.
                v |= ((ulong)m_Lnb << 32) | ((ulong)m_Position << (32 + 8));
            }
            return v;
        }

        public static UInt64 GetSimpleIDForChannel(Channel ch)
        {
            UInt64 v = ch.m_ID.m_DevID.All;
            if (ch.m_TunerType == ETunerType.DVB_S)
            {
                // This must produce the same layout as GetSimpleIDValue, so that a ShortProviderID
                // built from a channel and the channel itself give equal values.
                v |= ((ulong)ch.m_ID.LnbPort << 32) | ((ulong)ch.m_ID.Position << (32 + 8));
            }
            return v;
        }
    }
    #endregion

    /// <summary>
    /// An aspect ratio packed into 16 bits, with X in the low byte and Y in the high byte. Two
    /// values have special meaning: 0 is auto or unknown, and 0xFFFF is free.
    /// </summary>
    public struct Ratio
    {
	    public UInt16 Value;

        public byte X
        {
            get { return (byte)(Value & 0xFF); }
            // Only the low byte is replaced. Y in the high byte is kept.
            set { Value = (UInt16)((Value & 0xFF00) | value); }
        }

        public byte Y
        {
            get { return (byte)(Value >> 8); }
            // Only the high byte is replaced, so the X in the low byte is kept.
            set { Value = (UInt16)((Value & 0xFF) | (value << 8)); }
        }

        public float FloatValue
        {
            get
            {
                // The ratio is X / Y. 16:9 gives 1.777. When Y is 0, the result is 0 to avoid a
                // division by zero, which also covers Unknow. FreeRatio (255:255) gives 1.
                if ((Value >> 8) > 0)
                    return (float)(Value & 0xFF) / (float)(Value >> 8);
                else
                    return 0;
            }
        }

        public bool IsAutoOrUnknow
        {
            get
            {
                // Only the all-zero value counts as auto or unknown. 0:255 does not.
                return (Value == 0); //see AspectValueFromString()
            }
        }

        public bool IsFree
        {
            get
            {
                // 0xFFFF is reserved as the free value, so a real 255:255 ratio cannot be told
                // apart from it.
                return (Value == 0xFFFF); //see AspectValueFromString()
            }
        }


        public Ratio(byte x, byte y) 
        {
            // X goes in the low byte and Y in the high byte. Ratio(16, 9) gives 0x0910.
            Value = (UInt16)((y << 8) + (x));
        }

        public Ratio(UInt16 v)
        {
            Value = v;
        }

        public static Ratio FromFloat(float f)
        {
            // Values up to 1 scale X against Y = 255, e.g. 0.75 gives 191:255. Larger values fix X
            // = 255, e.g. 16/9 gives 255:143. f = 0 gives 0:255, which is not the Unknow value.
            if (!(f > 1f))
                return new Ratio((byte)(int)(255 * f), 255);
            else
                return new Ratio(255, (byte)(int)(255 / f));
        }

        public static Ratio Unknow()
        {
            return new Ratio(0);
        }

        /// <summary>
        /// X and Y are both 255, so FloatValue returns 1 for this value.
        /// </summary>
        public static Ratio FreeRatio()
        {
            return new Ratio(0xFFFF);
        }
    }
}

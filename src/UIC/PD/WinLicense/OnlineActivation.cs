/*
 * Talks to the online activation server and remembers the registration data last entered.
 * ServerRequest first saves the user's fields, builds one of three XML requests through getRequest
 * and posts it as a form field. processResponse then turns the reply into an error string, a
 * result code and, on success, a key, all written back into the same ServerRequestParams object.
 * Last settings go into both a shared ini under the common application data folder and
 * Options.OsIni, and are read back preferring the shared file. Static helpers check input formats
 * and map engine registration states to display text.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Mail;
using System.Xml;

using Tools;
using System.Xml.XPath;
using BaseEngine;

namespace UIC.PD.WinLicense
{
    public class OnlineActivation
    {
        /// <summary>
        /// Created lazily by whichever of SaveLastSettings or LoadLastSettings runs first, then
        /// reused for the rest of the process.
        /// </summary>
        static Tools.NetIniFile g_Ini = null;

        /// <summary>
        /// Subfolder of the common application data folder that holds ActivationData.ini.
        /// </summary>
        public static string RegFolder = "ProgDVB";

        /// <summary>
        /// Numeric codes found in an activation-error/code reply; processResponse maps each one to
        /// a message.
        /// </summary>
        private const int AI_XML_EMPTY = 1;	//Server has received empty XML.
        private const int AI_XML_BAD = 2;	//Server has received bad XML.
        private const int AI_XML_UNKNOWN_ACTION = 3;	//unknow action element in XML
        private const int AI_XML_UNKNOWN_PRODUCT = 4;	//unknow product ID number
        private const int AI_XML_HID_INVALID = 5;	//HID field format incorrect
        private const int AI_XML_HID_BLOCKED = 6;	//HID is blocked
        private const int AI_XML_HID_DUPLICATE = 7;	//HID duplicate
        private const int AI_XML_UNKNOWN_USER = 8;	//Unknow user.
        private const int AI_XML_CDCODE_INVALID = 9;	//CD_CODE is invalid
        private const int AI_XML_INNER_ERROR = 10;	//Server detect inner error - read server's log.
        private const int AI_XML_TOO_MANY_ACTIVATIONS = 11;


        /// <summary>
        /// A failure to create the folder is swallowed, and the ini object is still built on that
        /// path.
        /// </summary>
        private static Tools.NetIniFile GetSharedIniDetect()
        {
            string progDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string fn = progDataPath + System.IO.Path.DirectorySeparatorChar + RegFolder;
            try
            {
                if (!System.IO.Directory.Exists(fn))
                {
                    System.IO.Directory.CreateDirectory(fn);
                }
            }
            catch
            {
            }

            Tools.NetIniFile ini = new NetIniFile(new NoPCLImp.PclFileImp(System.IO.Path.Combine(fn, "ActivationData.ini")), false, null);
            return ini;
        }

        /// <summary>
        /// Writes the same keys to both ini files so either one can be read back later.
        /// ServerRequest passes save_hid false, so a request itself leaves LastHID untouched.
        /// </summary>
        public static void SaveLastSettings(ServerRequestParams p, bool save_hid)
        {
            if (g_Ini == null)
                g_Ini = GetSharedIniDetect();
            
            foreach (NetIniFile ini in new NetIniFile[] { g_Ini, Options.OsIni })
            {
                if (save_hid)
                {
                    ini.WriteString("Registration", "LastHID", p.HID);
                }
                ini.WriteString("Registration", "LastUserID", p.CDID);
                ini.WriteString("Registration", "LastName", p.Owner);
                ini.WriteString("Registration", "Email", p.Email);
                // FileTime counts 100 ns units, and TimeSpan ticks are also 100 ns, so dividing by
                // the ticks of 10 seconds (100,000,000) stores the time as an int count of
                // 10-second steps.
                ini.WriteInt("Registration", "LastTime", (int)(DateTime.Now.ToFileTime() / (TimeSpan.FromSeconds(10).Ticks)));
                ini.Save();
            }

        }

        /// <summary>
        /// If the shared ini's LastName is empty, every field is taken from OsIni, not just the
        /// name. A stored LastTime of 0 gives DateTime.MinValue; otherwise the 10-second count is
        /// multiplied back into a FileTime.
        /// </summary>
        public static void LoadLastSettings(ref ServerRequestParams p,out DateTime lastTime)
        {
            if (g_Ini == null)
                g_Ini = GetSharedIniDetect();

            NetIniFile use_ini = g_Ini;
            string name = g_Ini.ReadString("Registration", "LastName", "");

            if (string.IsNullOrEmpty(name)) // это для обратной совместимости
            {
                name = Options.OsIni.ReadString("Registration", "LastName", "");
                use_ini = Options.OsIni;
            }

            p.OldHID = use_ini.ReadString("Registration", "LastHID", "");
            p.CDID = use_ini.ReadString("Registration", "LastUserID", ""); 
            p.Owner = name;
            p.Email = use_ini.ReadString("Registration", "Email","");


            int l = use_ini.ReadInt("Registration", "LastTime", (int)0);

            lastTime = DateTime.MinValue;
            if (l != 0)
                lastTime = DateTime.FromFileTime(l * TimeSpan.FromSeconds(10).Ticks);
        }

        /// <summary>
        /// Accepts 6 to 9 characters, since the length is compared against the constant 10, and
        /// each character must be a digit or '#'. For example "123456" passes, while "12345" and
        /// "1234567890" fail.
        /// </summary>
        public static bool IsShareit(string s)
        {
            s = s.ToUpper().Trim();
            if (s.Length < AI_XML_INNER_ERROR)
            {
                if (s.Length < 6)
                    return false;

                foreach (char c in s)
                {
                    if (!char.IsDigit(c) && c != '#')
                        return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Requires exactly 34 characters with dashes at indexes 6, 13, 20 and 27, which gives five
        /// six-character groups. Every other character must satisfy char.IsLetterOrDigit, and that
        /// also accepts non-ASCII letters and digits.
        /// </summary>
        public static bool IsCDID(string s)
        {
            s = s.ToUpper().Trim();
            if (s.Length != 34)
                return false;

            if (s[6] != '-' ||
                s[13] != '-' ||
                s[20] != '-' ||
                s[27] != '-')
                return false;

            foreach (char c in s)
            {
                if (!char.IsLetterOrDigit(c) && c != '-')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Cast to int and sent as the sid element of register, validate and old-style update
        /// requests.
        /// </summary>
        public enum EProductIDs
        {
            /// <summary>
            /// ProgDVB 4
            /// </summary>
            MeldaTra = 1,
            /// <summary>
            /// ProgDVB 7
            /// </summary>
            MeldaTraNet = 7,

            NDI = 10,
        };

        /// <summary>
        /// Mode selection: bOnlyCheck sends a validation request, IsFirstActivation a registration,
        /// and neither an update. ResultKey and ResultCode are outputs that ServerRequest fills.
        /// </summary>
        public class ServerRequestParams
        {
            public bool bOnlyCheck, IsFirstActivation;
            public string Owner = "", Email = "", CDID = "", HID = "";
            public string OldHID = "";
            public string ResultKey = "";
            public EActivationResult ResultCode;
        }

        public enum EActivationResult
        {
            Unknow, OK, Blocked, NotFoundInBase
        }

        /// <summary>
        /// Placeholders are product id, HID, owner, e-mail and CDID. Check mode swaps the quoted
        /// action value for validate.
        /// </summary>
        static string newRequestTpl =
@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<register action=""register"">
	<sid>{0}</sid>
	<hid>{1}</hid><username>{2}</username>
	<email>{3}</email>
	<cdkey>{4}</cdkey>
</register>";

        /// <summary>
        /// Update request used when the new-style conditions in getRequest are not met.
        /// </summary>
        static string updateRequestTplOld =
@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<register action=""update"">
	<sid>{0}</sid>
	<newhid>{2}</newhid>
	<oldhid>{1}</oldhid>
	<userid>{3}</userid>
</register>";


        /// <summary>
        /// Update request used when the CDID is 34 characters and an e-mail is present; the CDID
        /// goes into cdkey instead of a product id.
        /// </summary>
        static string updateRequestTplNew =
@"<?xml version=""1.0"" encoding=""utf-8"" ?> 
<register action=""update2"">
<cdkey>{0}</cdkey>
<oldhid>{1}</oldhid>
<newhid>{2}</newhid>
<userid>{3}</userid>";

        static string activationServerUrl = "http://reg2.activation.example/direct.php" ;

        /// <summary>
        /// Shared instance for calling the instance method ServerRequest; the class itself holds
        /// only static state.
        /// </summary>
        public static OnlineActivation _m = new OnlineActivation();

        /// <summary>
        /// Blocks on the request and on the response. Returns an empty string on success, and
        /// otherwise a message for the user. On an exception, ResultCode keeps whatever value it
        /// had before.
        /// </summary>
        public string ServerRequest(ServerRequestParams requestParams, EProductIDs id)
        {
            SaveLastSettings(requestParams, false);

            string errstr = "";
            try
            {
                HttpWebRequest req = WebRequest.Create(activationServerUrl) as HttpWebRequest;

                string s = getRequest(requestParams, id);
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

                // The server reads the XML from the request form field.
                string strPostData = "request=" + s;

                byte[] data = encoding.GetBytes(strPostData);
                req.Method = "POST";
                req.ContentLength = data.Length;
                req.ContentType = "application/x-www-form-urlencoded";
                req.KeepAlive = false;
                // Sends the body at once instead of waiting for a 100 Continue reply.
                req.ServicePoint.Expect100Continue = false;
                req.Proxy = NoPCLImp.ProxySettings.Get();

                using (System.IO.Stream outputStream = req.GetRequestStream())
                {
                    outputStream.Write(data, 0, data.Length);
                    outputStream.Close();
                }
                
                HttpWebResponse response = req.GetResponse() as HttpWebResponse;

                string PageContent = "";
                using (System.IO.Stream s1 = response.GetResponseStream())
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(s1))
                    {
                        PageContent = sr.ReadToEnd();
                    }
                }
                
                // The out arguments write straight into requestParams fields, so the caller reads
                // the key and result code from the object it passed in.
                errstr = processResponse(PageContent, out requestParams.ResultKey, out requestParams.ResultCode, requestParams.bOnlyCheck);
            }
            catch (Exception x)
            {
                errstr = "Exception!\n" + x.Message;
            }

            TALSALIA.UILog.Log("regc: " + errstr + " -- " + requestParams.ResultCode.ToString());

            return errstr;
        }

        /// <summary>
        /// bOnlyCheck wins over IsFirstActivation when both are set.
        /// </summary>
        private string getRequest(ServerRequestParams p, EProductIDs id)
        {
            int pid = (int)id;
            string src = "";

            if (p.bOnlyCheck)
            {
                // Only the quoted attribute value matches; the element name has no quotes, so it
                // stays unchanged.
                src = newRequestTpl.Replace("\"register\"", "\"validate\"");
                src = string.Format(src, pid, p.HID, p.Owner, p.Email, p.CDID);
            }
            else if (p.IsFirstActivation)
            {
                src = string.Format(newRequestTpl, pid, p.HID, p.Owner, p.Email, p.CDID);
            }
            else
            {
                // 34 is the CDID length IsCDID checks; in the new template the e-mail fills the
                // userid element.
                if (p.CDID.Trim().Length == 34 && !string.IsNullOrEmpty(p.Email))
                {
                    src = string.Format(updateRequestTplNew, p.CDID, p.OldHID, p.HID,p.Email);
                }
                else
                {
                    src = string.Format(updateRequestTplOld, pid, p.HID, p.OldHID, p.CDID);
                }
            }

            return src;
        }

        /// <summary>
        /// Used in check mode: code "0" means OK, "1" unknown user and "2" blocked. Any other text
        /// gives Unknow with the literal text "unknow".
        /// </summary>
        private EActivationResult CheckIfOnlyCheck(string value, out string errstr)
        {
            switch (value)
            {
                case "0":
                    errstr = "";
                    return EActivationResult.OK;

                case "1":
                    errstr = TALSALIA.Loc.g.GetString("Activation_Unknown_User");
                    return EActivationResult.NotFoundInBase;

                case "2":
                    errstr = TALSALIA.Loc.g.GetString("Activation_HID_Is_Blocked");
                    return EActivationResult.Blocked;

                default:
                    errstr = "unknow";
                    return EActivationResult.Unknow;
            }
        }

        /// <summary>
        /// key is set only by a non-check success; result starts at Unknow and changes only in the
        /// cases handled below.
        /// </summary>
        private string processResponse(string response, out string key, out EActivationResult result, bool onlyCheck)
        {
            // A plain-text reply that would fail XML parsing is treated in check mode as not
            // found, with no error text.
            if (onlyCheck && response == "Internal Error")
            {
                key = "";
                result = EActivationResult.NotFoundInBase;
                return "";
            }


            result = EActivationResult.Unknow;
            string errstr = "";
            key = "";
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(response);
                XPathNavigator ret = xDoc.CreateNavigator();
                // Success is tested first, so a reply containing both elements counts as success.
                XPathNodeIterator answer = (XPathNodeIterator)ret.Evaluate("//activation-success/code");
                if (answer.MoveNext())
                {
                    result = EActivationResult.OK;
                    if (onlyCheck)
                    {
                        result = CheckIfOnlyCheck(answer.Current.InnerXml.Trim(), out errstr);
                    }
                    else
                    {
                        //<activation-success>
                        // <code>527007408-526773204</code> 
                        // </activation-success> 
                        key = answer.Current.InnerXml;
                    }
                    return "";
                }
                answer = (XPathNodeIterator)ret.Evaluate("//activation-error/code");
                if (answer.MoveNext())
                {
                    if (onlyCheck)
                    {
                        result = CheckIfOnlyCheck(answer.Current.InnerXml.Trim(), out errstr);
                    }
                    else
                    {
                        
                        // A non-numeric code throws here and ends in the catch below as an XML
                        // parsing error.
                        int errnum = int.Parse(answer.Current.InnerXml);
                        {
                            errstr = "Unknown server answer.";
                            // Only the blocked and invalid-CD-code cases change the result; every
                            // other error, including unlisted numbers, leaves Unknow.
                            switch (errnum)
                            {
                                case AI_XML_EMPTY: errstr = "Server has received empty XML."; break;
                                case AI_XML_HID_DUPLICATE: errstr = "Server has received bad XML. Hid Dublicate"; break;

                                case AI_XML_BAD: errstr = "Server has received bad XML."; break;
                                case AI_XML_UNKNOWN_ACTION: errstr = "Unknow XML format."; break;
                                case AI_XML_UNKNOWN_PRODUCT: errstr = "Unknow product ID number."; break;
                                case AI_XML_HID_INVALID: errstr = TALSALIA.Loc.g.GetString("Activation_Invalid_HID_format"); break;
                                case AI_XML_HID_BLOCKED: result = EActivationResult.Blocked; errstr = TALSALIA.Loc.g.GetString("Activation_HID_Is_Blocked"); break;
                                case AI_XML_UNKNOWN_USER: errstr = TALSALIA.Loc.g.GetString("Activation_Unknown_User"); break;
                                case AI_XML_CDCODE_INVALID: result = EActivationResult.NotFoundInBase; errstr = TALSALIA.Loc.g.GetString("Activation_CDID_not_founded_in_base"); break;
                                case AI_XML_INNER_ERROR: errstr = "Internal error of server."; break;
                                case AI_XML_TOO_MANY_ACTIVATIONS:
                                    // The next-action text fills the placeholder of the localized
                                    // limit message; when it is missing, an internal error is
                                    // reported.
                                    answer = (XPathNodeIterator)ret.Evaluate("//activation-error/next-action");
                                    if (answer.MoveNext())
                                    {
                                        string tstr = answer.Current.InnerXml;
                                        errstr = string.Format(TALSALIA.Loc.g.GetString("Activation_The_limit_of_activation_is_exceeded"), tstr);
                                    }
                                    else
                                        errstr = "Internal error of server.";
                                    break;
                            }
                        }
                    }
                    return errstr;
                }
                //<activation-success>
                //    <code>527007408-526773204</code>
                //</activation-success>

                //<activation-error>
                //  <code>5</code> 
                //</activation-error>
                return "Error in answer format";
            }
            catch (Exception x)
            {
                result = EActivationResult.Unknow;
                return "XML Parsing error: " + x.Message;
            }
        }

        /// <summary>
        /// A PublicUser license returns the freeware text whatever the state. A registered state
        /// reports an invalid license when the current app is not activated. Any state not listed
        /// returns an empty string.
        /// </summary>
        public static string GetRegistrationStatusString(ELicenseType lt, EngineRegistrationState.ELongRegistrationState state, int days, bool isCurrentAppActived)
        {
            if (lt == ELicenseType.PublicUser)
                return "Freeware version";

            switch (state)
            {
                case EngineRegistrationState.ELongRegistrationState.sIsTrial:
                    return string.Format(TALSALIA.Loc.g.GetString("Registration_Trial"),days);

                case EngineRegistrationState.ELongRegistrationState.sIsRegistered:
                    if (isCurrentAppActived)
                        return TALSALIA.Loc.g.GetString("Registration_Registered");
                    else
                        return TALSALIA.Loc.g.GetString("Registration_InvalidLicense");



                case EngineRegistrationState.ELongRegistrationState.sInvalidLicense:
                    return TALSALIA.Loc.g.GetString("Registration_InvalidLicense");

                case EngineRegistrationState.ELongRegistrationState.sInvalidHardwareLicense:
                    return TALSALIA.Loc.g.GetString("Registration_InvalidLicense");

                case EngineRegistrationState.ELongRegistrationState.sNoMoreHwdChanges:
                    return TALSALIA.Loc.g.GetString("RegistrationNoMoreHW_IdChangesAllowed");

                case EngineRegistrationState.ELongRegistrationState.sLicenseExpired:
                    return TALSALIA.Loc.g.GetString("Registration_LicenseKeyExpired");
            }


            return "";
        }


    }
}

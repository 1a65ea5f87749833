/*
 * Logs in with the configured username and password by sending a form-encoded POST to the auth
 * endpoint, then pulls a session token out of the JSON reply. ParseResult starts from the token
 * the manager already holds. It overwrites that token, both in the session and on the manager,
 * when the reply carries "token" or "access_token". Error text can come from "error" or
 * "block_msg" properties, or from inside a "text" property that itself holds JSON. A reply that
 * yields no success marker fails only when a login name is set.
 */
using Providers.OTTBase;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Tools;

namespace Providers.FendeVel.API
{
    class LoginCommand : LoginBaseCommand
    {
        FendeVelApiManager ApiManager { get { return ((FendeVelApiManager)ApiManagerBase); } }
        internal LoginCommand(ApiManagerBase manager)
            : base(manager)
        {
        }

        protected override String MakeUrl()
        {
            String url = ApiManager.GetApiBaseURL();
            url = String.Format("{0}/api/auth/", url);
            return url;
        }

        /// <summary>
        /// Login is always a POST; the form below is its body, sent with the content type declared
        /// further down.
        /// </summary>
        public override bool IsPostRequest() { return true; }

        public override NameValueCollection GetPostRequestText()
        {
            // The password grant type is sent together with the username and password read from
            // the manager.
            NameValueCollection postText = new NameValueCollection()
            {
                { "grant_type", "password" },
            };

            String login = ApiManagerBase.GetLogin();
            String pass = ApiManagerBase.GetPassword();
            postText["username"] = login;
            postText["password"] = pass;

            return postText;
        }

        public override String GetPostRequestContextType() { return "application/x-www-form-urlencoded"; }

        public override Dictionary<string,string> GetExtHeaders()
        {
            return new Dictionary<string, string>()
            {
                { "Accept" , "application/json" },
                { "Accept-Language" , "en" },
            };
        }

        /// <summary>
        /// An empty debug text means there is no canned response for this command.
        /// </summary>
        protected override String GetDebugXmlText()
        {
            return "";
        }

        protected virtual String ErrorXmlHelper(System.Xml.XmlReader reader)
        {
            return "";
        }

        protected override Session ParseResult(string text, out string err)
        {
            err = "";

            Session Session = new Session();
            // The session starts with the token already stored on the manager, which is kept when
            // the reply has no token but is still accepted.
            Session.m_SID = ApiManager.m_Token;

            if (String.IsNullOrEmpty(text))
            {
                err = "Error!";
                return null;
            }

            bool bok = false;
            try
            {
                JsonReader j = new JsonReader(text);
                while (j.Read())
                {
                    switch (j.Token)
                    {
                        // Only string tokens are examined, so numeric or boolean values are
                        // ignored even under the names below.
                        case JsonReader.EToken.String:
                            switch (CfgString.ToLower(j.PropertyName))
                            {
                                case "text":
                                    // The "text" value is raw JSON text and is scanned by hand for
                                    // an "error" key. For example, with the value {"error":"bad"}
                                    // the key is found at index 1. Adding 8 gives 9, the quote
                                    // that opens the message; the closing quote is at 13, and
                                    // Substring(10, 3) yields "bad". A value without the key
                                    // counts as success.
                                    int key = j.Value.IndexOf(@"""error""");
                                    if (key>0)
                                    {
                                        bok = false;
                                        key += 8; //err:   "error":

                                        key = j.Value.IndexOf('"', key);
                                        if (key > 0)
                                        {
                                            int end = j.Value.IndexOf('"', key + 1);
                                            if (end > 0)
                                            {
                                                err = j.Value.Substring(key + 1, end - key - 1).Trim();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bok = true;
                                    }
                                    ApiManagerBase.m_Log.WriteLine("Login " + bok.ToString());
                                    ApiManagerBase.m_Log.WriteLine(j.Value);
                                    break;
                                case "block_msg":
                                case "error":
                                    // A non-empty error or block message ends parsing at once with
                                    // a null session, and HTML line breaks become CRLF for
                                    // display. An empty value falls through to break and is
                                    // ignored.
                                    if (j.Value != "")
                                    {
                                        err = j.Value.Replace(@"<br>", "\r\n");
                                        return null;
                                    }
                                break;
                                case "token":
                                case "access_token":
                                    bok = true;
                                    Session.m_SID = j.Value;
                                    // The new token is copied onto the manager so it outlives this
                                    // session object.
                                    ApiManager.m_Token = Session.m_SID;
                                    break;

                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                err = "Crash in LoginCommand Xml parser";
                ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser " + e.ToString());
                return null;
            }

            // With an empty login, the session is returned even without a success marker, carrying
            // whatever token the manager had.
            if (!bok && ApiManagerBase.GetLogin() != "") return null;
            return Session;
        }
    }
}

/*
 * Fetches the video library's categories, or the genres inside one category, for films or series,
 * and turns the JSON reply into VodGenre records. MakeUrl picks the request from _Category and the
 * series flag. ParseText reads the reply token by token, filling one record per JSON object and
 * committing it when the object closes. Unless parsing fails, a non-empty result always contains
 * an entry from VodGenre.All2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Tools;
using NoPCL;

namespace Providers.Stalker.API
{
    class VodRequestGenresCommand : Providers.OTTBase.VodRequestGenresBaseCommand
    {
        private StalkerApiManager ApiManager { get { return (StalkerApiManager)ApiManagerBase; } }

        /// <summary>
        /// Level given to every parsed record; fixed at Second.
        /// </summary>
        private VOD.VodGenre.ELevel _Level = VOD.VodGenre.ELevel.Second;
        private bool _IsSerieal;

        internal VodRequestGenresCommand(Providers.OTTBase.ApiManagerBase manager, OnReceiveGenresEventHandler proc, bool isSerial, VOD.VodGenre category)
            : base(manager, proc)
        {
            _Category = category;
            _IsSerieal = isSerial;
        }

        protected override string MakeUrl()
        {
            string baseurl = Tools.MyUrl.CombineUrl(ApiManager.GetStalkerAPIUrl(), ApiManager.PHP_FILE);
            // Without a category the top-level categories are listed. With one, the genres for its
            // alias are listed, with "*" standing in when the category's ID is empty.
            if (_Category == null)
                return string.Format("{0}?type={1}&action=get_categories&JsHttpRequest=1-xml", baseurl, _IsSerieal ? "series" : "vod");
            else
                return string.Format("{0}?type={1}&action=get_genres_by_category_alias&cat_alias={2}&JsHttpRequest=1-xml", baseurl, _IsSerieal ? "series" : "vod", _Category.ID == "" ? "*" : HttpUtility.UrlEncode(_Category.Alias2));
        }

        public override Dictionary<string, string> GetExtHeaders()
        {
            return ((StalkerApiManager)ApiManagerBase).GetExtHeaders(false);
        }

        protected override List<VOD.VodGenre> ParseText(string text, out string err)
        {
            // With logging on, the raw reply is saved to a timestamped file in the logs folder.
            if (ApiManagerBase.m_Log.IsLogEnabled)
                File.WriteAllText(Path.Combine(PEMain.st.InitParameters.LogsPath.GetPath(), string.Format("vod categories {0}.json", DateTime.UtcNow.Ticks)), text);

            err = "";
            List<VOD.VodGenre> list = new List<VOD.VodGenre>();
            try
            {
                VOD.VodGenre r = new VOD.VodGenre("", "", _Level);
                JsonReader reader = new JsonReader(text);
                bool bContinue = true;
                // An Undefined token ends the loop.
                while (reader.Read() && bContinue)
                {
                    switch (reader.Token)
                    {
                        case JsonReader.EToken.Undefined:
                            bContinue = false;
                            break;
                        case JsonReader.EToken.EndObject:
                            // Each closing object commits the record only if it received an ID; an
                            // ID of "*" becomes the shared all entry.
                            if (r.ID != "")
                                list.Add((r.ID == "*") ? VOD.VodGenre.All2(_Level) : r);
                            r = new VOD.VodGenre("", "", _Level);
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            {
                                // Properties are matched by name at any depth, and the category
                                // names and genre names fill the same fields.
                                switch (CfgString.ToLower(reader.PropertyName))
                                {
                                    case "id":
                                        r.ID = reader.Value;
                                        break;

                                    case "category_alias":
                                    case "alias":
                                        r.Alias2 = reader.Value;
                                        break;

                                    case "category_name":
                                    case "title":
                                        r.Caption = reader.Value;
                                        break;
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {
                err = "Crash in VodRequestGenresCommand Xml parser";
                ApiManagerBase.m_Log.WriteLine(err);
            }

            // Adds an all entry at the front only when none came from the server.
            if (list.Count > 0)
            {
                bool bAll = true;
                foreach (VOD.VodGenre r in list)
                {
                    if (r.IsAll)
                    {
                        bAll = false;
                        break;
                    }
                }
                if (bAll)
                    list.Insert(0, VOD.VodGenre.All2(_Level));
            }

            // A parse exception returns null, discarding any genres already read.
            if (!string.IsNullOrEmpty(err))
                return null;

            return list;
        }
    }
}

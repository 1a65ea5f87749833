/*
 * Checks for a newer application version by querying several sources in parallel and keeping the
 * highest version reported. Create2 adds one download task per mirror path plus one extra source
 * URL, and sets a counter to the number of tasks. Each BridadexHistoryDownloaderTask parses its
 * JSON reply into a VersionParams, or passes an empty one on failure, to OnNewVersion on the
 * creator held in VersionCheckerCreator._m. When the counter reaches zero, the best version is
 * filtered against the last ignored version, then handed to the notificator, the callback or the
 * report manager.
 */
using ExchangeHub;
using ExchangeHub.AppUpdate;
using System;
using System.Collections.Generic;
using System.Text;
using Tools;
using Task = ExchangeHub.Task;

namespace ProgXTV.Code.Customization.Bridadex
{
    internal class BridadexVersionCheckerCreator : VersionCheckerCreator
    {
        /// <summary>
        /// Path appended to each mirror domain to form that mirror's request URL.
        /// </summary>
        private string g_OffserUrl = "/config/update.json";
        private string g_Url_pastebin = "https://pastebin.com/raw/PASTE_ID";
        /// <summary>
        /// Mirror hosts; each one yields one task in Create2.
        /// </summary>
        private string[] g_Domains = new string[]
        {
            "http://fra-1.mirror.tvupdate.example",
            "http://spb-1.mirror.tvupdate.example",
            "http://bak-1.mirror.tvupdate.example",
        };
        /// <summary>
        /// Highest version reported so far in the current round; Create2 resets it to an empty
        /// VersionParams.
        /// </summary>
        private VersionParams g_LastVersion;
        /// <summary>
        /// Number of tasks still to report; while it is nonzero a round is in progress and Create2
        /// adds nothing.
        /// </summary>
        private int g_Count;
        private HistoryBaseDownloaderTask.NewVersionEventHandler _Ev;
        private Task.EForceMode m_ForceMode;


        /// <summary>
        /// With three mirrors plus the extra URL, four tasks are added and g_Count becomes 4; each
        /// task gets its position in the URL list as its index.
        /// </summary>
        public override void Create2(List<Task> list, Task.EForceMode mode, HistoryBaseDownloaderTask.NewVersionEventHandler ev)
        {
            if (g_Count > 0)
                return;

            List<string> urls = new List<string>();
            foreach (var domain in g_Domains)
                urls.Add(domain + g_OffserUrl);
            urls.Add(g_Url_pastebin);

            _Ev = ev;
            g_Count = urls.Count;
            m_ForceMode = mode;
            g_LastVersion = new VersionParams();
            Int32 index = 0;
            foreach (string one in urls)
                list.Add(new BridadexHistoryDownloaderTask(mode, OnNewVersion, one, index++));
        }

        public void OnNewVersion(VersionParams vp)
        {
            lock (this)
            {
                g_Count--;

                // Reports "no new version" only on the last reply, when no source found a version,
                // the caller asked for ShowNoResult and no callback will receive the result.
                if (string.IsNullOrEmpty(vp.LastVersionOnSite) && g_Count == 0 &&
                    string.IsNullOrEmpty(g_LastVersion.LastVersionOnSite) && (m_ForceMode & Task.EForceMode.ShowNoResult) != 0 && _Ev == null)
                {
                    TaskReportManager._m.AddItem(TaskReport.EType.Result, "", TALSALIA.Loc.g.GetString("Update_NoNewVerion"), null, null);
                }
            }

            // Keeps this reply as the best if its version is higher than the best so far.
            if (new VersionInfo(vp.LastVersionOnSite) > new VersionInfo(g_LastVersion.LastVersionOnSite))
                g_LastVersion = vp;

            if (g_Count == 0)
            {
                bool b = false;
                VersionInfo vCompare = TaskManager._m.NewVersionNotificator.GetLastNotInterestingVersion(b);

                VersionInfo v = new VersionInfo(g_LastVersion.LastVersionOnSite);
                // If the best version is not newer than the last version marked as not
                // interesting, it is blanked, so the rest of this block treats the round as having
                // found nothing.
                if (vCompare.ComapareTo(v) >= 0)
                    g_LastVersion.LastVersionOnSite = "";

                if (!string.IsNullOrEmpty(g_LastVersion.LastVersionOnSite))
                {
                    TaskManager._m.NewVersionNotificator.AfterReceiveNewVersionData(g_LastVersion);
                }

                // With a callback, a found version goes to it on the UI thread and the report
                // manager gets an empty result; without one, the report manager is called only
                // when no version was found.
                if (_Ev != null)
                {
                    if (!string.IsNullOrEmpty(g_LastVersion.LastVersionOnSite))
                    {
                        TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                        {
                            _Ev(g_LastVersion);
                        });
                    }

                    TaskReportManager._m.OnReceiveNewVersionData(new VersionParams());
                }
                else if (g_Count == 0 && string.IsNullOrEmpty(g_LastVersion.LastVersionOnSite))
                {
                    TaskReportManager._m.OnReceiveNewVersionData(g_LastVersion);
                }
            }
        }
    }

    internal class BridadexHistoryDownloaderTask : HistoryBaseDownloaderTask
    {
        public BridadexHistoryDownloaderTask(Task.EForceMode mode, NewVersionEventHandler ev, string url, Int32 index) : base(mode, url, ev)
        {
            // Appends the index to the ID set by the base class, so each task from one Create2
            // call, indexed 0 to 3, has its own ID.
            m_UniqClassID += index.ToString();
        }

        public override void OnFinish(Task.EResult result, List<Task> newTasks)
        {
            base.OnFinish(result, newTasks);

            // A failed download still reports an empty result, so the counter in OnNewVersion
            // keeps moving toward zero.
            if (result != Task.EResult.Success)
                ((BridadexVersionCheckerCreator)VersionCheckerCreator._m).OnNewVersion(new VersionParams());
        }

        protected override void ParseHistoryText(string[] text)
        {
            // Missing text is reported as an empty result.
            if (text == null)
            {
                ((BridadexVersionCheckerCreator)VersionCheckerCreator._m).OnNewVersion(new VersionParams());
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string s in text)
                sb.AppendLine(s);

            VersionInfo vCompare = TaskManager._m.NewVersionNotificator.GetLastNotInterestingVersion(false);
            JsonReader jr = new JsonReader(sb.ToString());
            VersionParams vp = new VersionParams();
            Int32 limit;

            try
            {
                string name = null;
                bool read_changes_now = true;
                // Reads at most 1000 tokens. A property name is remembered and applied to the next
                // string or number value, so other value tokens such as objects, arrays or
                // booleans are skipped.
                for (limit = 1000; jr.Read() && (read_changes_now == true) && limit > 0;limit--)
                {
                    var type = jr.Token;
                    if (type == JsonReader.EToken.PropertyName)
                    {
                        name = jr.PropertyName;
                        continue;
                    }

                    if ((type != JsonReader.EToken.String) && (type != JsonReader.EToken.Number))
                        continue;
                    // value
                    if (name != null)
                    {
                        // Keys are matched case-insensitively and unknown keys are ignored; a
                        // repeated key overwrites the earlier value, and description replaces
                        // Comments with a single entry.
                        switch (CfgString.ToLower(name))
                        {
                            case "version":
                                vp.LastVersionOnSite = jr.Value;
                                break;
                            case "date":
                                vp.Date = jr.Value;
                                break;
                            case "description":
                                vp.Comments = new List<string>();
                                vp.Comments.Add(jr.Value);
                                break;
                            case "url":
                                vp.InstallerUrl = jr.Value;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // A parse error is logged, and the fields read before it are still reported below.
                TaskManager._m.m_Log.WriteLine("BridadexHistoryDownloaderTask crash: " + ex.ToString()); 
            }

            if (!string.IsNullOrEmpty(vp.InstallerUrl) && vp.InstallerUrl.IndexOf("://") < 0)
            {
                int offset = m_Url.IndexOf("://");
                if (offset > 0)
                {
                    offset = m_Url.IndexOf("/", offset + 3);
                    if (offset > 0)
                        vp.InstallerUrl = m_Url.Substring(0, offset) + vp.InstallerUrl;
                    else
                        vp.InstallerUrl = m_Url + vp.InstallerUrl;
                }
            }

            ((BridadexVersionCheckerCreator)VersionCheckerCreator._m).OnNewVersion(vp);
        }
    }
}

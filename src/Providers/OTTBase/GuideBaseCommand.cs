/*
 * Downloads program guide data for a provider in one or more steps and imports it into the EPG
 * storage. It runs as a custom update process: a task owner sets m_Task, and Start hands the
 * command to the manager's router. Each reply goes through ParseXml, which subclasses override to
 * fill m_Result. m_Step counts finished steps, successful or failed, against GetStepCount. Until
 * that count is reached the command asks to be repeated; on the last step the gathered result is
 * imported and the owning task is told it has finished.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using static ExchangeHub.Task;

namespace Providers.OTTBase
{
    class GuideBaseCommand : ApiCommand, ICustomUpdateProcess
    {
        protected OTTBaseProvider _Provider;
        public ICustomByProviderTask m_Task;
        /// <summary>
        /// Steps finished so far. It is raised by every reply and every error.
        /// </summary>
        protected int m_Step;
        bool m_bAborted = false;
        /// <summary>
        /// Overall progress from 0 to 100. OnProgress computes it and
        /// ICustomUpdateProcess_GetProgress100 returns it.
        /// </summary>
        int m_Progress100 = 0;

        internal override bool IsForFastStack() { return false; }
        /// <summary>
        /// Guide items gathered across steps. The import sets this field to null.
        /// </summary>
        protected EPG.Data.EpgImportResult m_Result = new EPG.Data.EpgImportResult();

        internal GuideBaseCommand(ApiManagerBase m, OTTBaseProvider p)
            : base(m)
        {
            _Provider = p;
        }
        protected virtual string MakeUrl() { return ""; }
        protected virtual int GetStepCount() { return 0; }

        public override bool Do()
        {
            if (!ApiManagerBase.IsSessionReady)
            {
                ApiManagerBase.m_Log.WriteLine("GuideBaseCommand skiped. No Session");
                OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
                return false;
            }

            ApiManagerBase.DownloadRouter(MakeUrl(), this);
            return true;
        }
        internal override string GetApiCommandCaption() { return "Guide"; }

        internal override void OnProgress(int ProgressPercentage, string progress)
        {
            int StepCount = GetStepCount();
            // A step count below 1 is treated as 1, which avoids dividing by zero.
            if (StepCount < 1) StepCount = 1;

            // Each step owns an equal share of the 100. Example: with 4 steps, 1 step done and the
            // current download at 50 percent, 100*1/4 + 50/4 = 25 + 12.5, stored as 37.
            m_Progress100 = (int)(100f * m_Step / StepCount + ((float)ProgressPercentage / StepCount));
            if (m_Progress100 > 100)
                m_Progress100 = 100;
        }

        public override void OnError(ApiCommandErrorArgs args)
        {
            // A failed step still counts as done, so the count reaches GetStepCount even when
            // steps fail.
            m_Step += 1;
            if (m_Step >= GetStepCount())
            {
                // Guide data gathered by earlier steps is still imported when the last step fails.
                if (m_Result != null && m_Result.Count > 0)
                {
                    BaseTypes.EpgAliasFileID source = ((OTTBase.OTTBaseProviderType)_Provider.GetProviderType()).GetEpgSourceFileID();
                    EPG.EpgInstance.PreImportAndInportItems(m_Result, source.ID, source, _Provider, false);
                    ApiManagerBase.m_Log.WriteLine(string.Format("Guide imported for {0} channels", m_Result.Count));
                    EPG.Data.EpgDataStorage.DisposeEpgListAndSetNull(ref m_Result);
                }

                if (m_Task != null)
                    m_Task.ICustomByProviderTask_OnFinish();

                base.OnError(args);
            }
            else
            {
                base.OnError(args);
                // Before the last step, the error is marked for a repeat with m_Step already
                // advanced, so the run goes on.
                args.bNeedRepeat = true;
            }
        }

        public override bool ApplyResult(string text, out bool repeat)
        {
            base.ApplyResult(text, out repeat);
            if (ApiManagerBase.bOfflineMode)
                text = GetDebugXmlText();
            else
                SaveForDebug("Guide", text);

            ParseXml(text);
            text = null;

            // Because this local is fixed at 1, the end of the run is decided by the step count
            // alone.
            int GuideNextDaysAfter = 1;
            m_Step += 1;
            // Example: with 3 steps, the first two replies set repeat and only the third is last.
            bool bLast = GuideNextDaysAfter == 0 || m_Step >= GetStepCount();
            if (!bLast)
                repeat = true;

            if (m_bAborted)
                ApiManagerBase.m_Log.WriteLine("Canceled!!");

            try
            {
                // Import waits for the reply that ends the run; earlier replies only add to
                // m_Result.
                if (m_Result.Count > 0 && !repeat)
                {
                    BaseTypes.EpgAliasFileID source = ((OTTBase.OTTBaseProviderType)_Provider.GetProviderType()).GetEpgSourceFileID();
                    EPG.EpgInstance.PreImportAndInportItems(m_Result, source.ID, source, _Provider, false);
                    ApiManagerBase.m_Log.WriteLine(string.Format("Guide imported for {0} channels", m_Result.Count));
                    EPG.Data.EpgDataStorage.DisposeEpgListAndSetNull(ref m_Result);
                }
            }
            finally
            {
                // The owning task is told the run is over only after the import: its end (and the guide
                // save that follows it) must find the guide in the storage.
                if (bLast && m_Task != null)
                    m_Task.ICustomByProviderTask_OnFinish();
            }
            return true;
        }

        protected virtual bool ParseXml(string text)
        {
            return false;
        }

        public ESortIndex ICustomUpdateProcess_GetSortIndex() { return ESortIndex.PerChannelGuide; }
        public void ICustomUpdateProcess_SetCustomByProviderTask(ICustomByProviderTask owner) { m_Task = owner; }
        /// <summary>
        /// Start hands the command to the manager's router and always reports success.
        /// </summary>
        public bool ICustomUpdateProcess_Start()
        {
            ApiManagerBase.PushAndStepRouter(this);
            return true;
        }
        /// <summary>
        /// Abort sets the flag, asks the router to stop this command, and finishes the owning task
        /// at once. ApplyResult only logs the flag.
        /// </summary>
        public void ICustomUpdateProcess_Abort()
        {
            m_bAborted = true;
            ApiManagerBase.AboutStackCurrentTaskRouter(this);
            if (m_Task != null)
                m_Task.ICustomByProviderTask_OnFinish();
        }
        public int ICustomUpdateProcess_GetProgress100() { return m_Progress100; }

        public virtual string ICustomUpdateProcess_UiGetCaption()
        {
            return GetUiCaption();
        }
        /// <summary>
        /// The ID is the UI caption, an underscore, and the provider's device ID, or "null" without
        /// a provider. This gives one ID per caption and device.
        /// </summary>
        public virtual string ICustomUpdateProcess_GetUniqClassID()
        {
            string str1 = GetUiCaption();
            string str2 = "_";
            string str3;
            if (_Provider == null)
                str3 = "null";
            else
            {
                DeviceID dID = _Provider.GetDeviceID();
                str3 = dID.All.ToString();
            }
            return str1 + str2 + str3;
        }

        public Provider ICustomUpdateProcess_GetProviderForGuide() { return _Provider; }
        public bool ICustomUpdateProcess_IsGuide() { return true; }
        public bool ICustomUpdateProcess_IsBeforeChannelList() { return false; }

        /// <summary>
        /// Pairs a provider channel with its stored guide and that guide's last time, so channels
        /// can be ranked by guide age.
        /// </summary>
        protected class EpgChannelItem
        {
            internal string ID;
            internal EPG.Data.EpgChannel EpgChannel;
            internal DateTime LastTime;
            internal Channel Channel;

            internal EpgChannelItem(string id, EPG.Data.EpgChannel epg)
            {
                ID = id;
                EpgChannel = epg;
                // A channel without a stored guide gets DateTime.MinValue, so it sorts ahead of
                // every channel that has one.
                LastTime = epg != null ? epg.GetLastTime() : DateTime.MinValue;
            }

            static int EpgChannelItemCompare(EpgChannelItem a, EpgChannelItem b)
            {
                return DateTime.Compare(a.LastTime, b.LastTime);
            }

            /// <summary>
            /// Clears the list, then fills it with this device's channels, each paired with its
            /// guide from the main EPG storage. The list is sorted by last guide time, oldest
            /// first.
            /// </summary>
            internal static void GetOldChannelsFromBase(ApiManagerBase ApiManagerBase, DeviceID devID, List<EpgChannelItem> OldEpgChannels)
            {
                OldEpgChannels.Clear();

                // A blank channel that carries only the device ID serves as the key for the
                // per-device sub-list.
                Channel Ch1 = new Channel();
                Ch1.m_ID.m_DevID = devID;
                foreach (Channel Ch in ChList.ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.ForDeviceID, Ch1, null))
                {
                    // The device ID is compared again, so only exact matches are kept.
                    if (Ch.m_ID.m_DevID.Compare(devID) == 0)
                    {
                        EPG.Data.EpgChannel epg = EPG.EpgInstance.MainStorage.FindGlobal(Ch.m_ID);
                        EpgChannelItem item = new EpgChannelItem(Ch.m_ID.OttID.AsString(), epg);
                        item.Channel = Ch;
                        OldEpgChannels.Add(item);
                    }
                }
                OldEpgChannels.Sort(EpgChannelItemCompare);
            }
        }
    }

}

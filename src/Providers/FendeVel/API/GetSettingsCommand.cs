/*
 * Loads session settings from two endpoints in sequence: first the list of source servers, then
 * the list of bitrates. Both passes parse into the same SessionSettings field, so the servers read
 * in the first pass are still there when the bitrates arrive. ApplyResult moves the step forward
 * and reports repeat after the server pass, and MakeUrl reads the step to pick the next path.
 * After each parse, ParseText picks the current server and bitrate, preferring the values saved on
 * FendeVelProviderType over the first item in each list. Settings are applied only after the
 * bitrate pass succeeds.
 */
using Providers.OTTBase;
using System;
using Tools;
using System.Xml;
using System.Collections.Generic;

namespace Providers.FendeVel.API
{
    class GetSettingsCommand : GetSettingsBaseCommand
    {
        FendeVelApiManager ApiManager { get { return (FendeVelApiManager)ApiManagerBase; } }

        /// <summary>
        /// Current stage of the two-request exchange; MakeUrl and both parsers branch on it.
        /// </summary>
        enum EStep
        {
            Server,
            Bitrate,
        }

        /// <summary>
        /// Shared by both passes so the server list from the first request survives into the
        /// second; it is set to null if a parse throws.
        /// </summary>
        SessionSettings _SessionSettings = new SessionSettings();
        /// <summary>
        /// Starts at Server, the enum's default value, and moves to Bitrate once.
        /// </summary>
        EStep _Step;

        public GetSettingsCommand(ApiManagerBase manager,
                                  OTTBaseProvider.OnReceiveSettinsEventHandler receiver)
            : base(manager, receiver)
        {
        }

        protected override String MakeUrl()
        {
            // Server step requests ".../tv/servers"; Bitrate step requests ".../tv/bitrates".
            return MyUrl.CombineUrl(ApiManagerBase.GetApiBaseURL(), "/api/xapi10/tv/" + (_Step == EStep.Server ? "servers" : "bitrates"));
        }

        public override Dictionary<string, string> GetExtHeaders()
        {
            return ApiManager.GetExtHeaders(false);
        }
        
        public override void OnError(ExchangeHub.ApiCommandErrorArgs args)
        {
            base.OnError(args);
        }

        /// <summary>
        /// On a good server reply the step moves to Bitrate and repeat is set true, so the next URL
        /// built is the bitrates one. On a good bitrate reply settings are applied and repeat stays
        /// false. A null from ApplyResultHelper returns false without changing the step.
        /// </summary>
        public override bool ApplyResult(string text, out bool repeat)
        {
            repeat = false;
            SessionSettings settings = ApplyResultHelper(text);
            if (settings == null) return false;

            if (_Step == EStep.Server)
            {
                _Step = EStep.Bitrate;
                repeat = true;
            }
            else
            {
                repeat = false;
                ApplyResultIfNeed(settings);
            }
            return true;
        }

        protected override SessionSettings ParseText(string text, out string err)
        {
            err = "";
            try
            {
                ParseText(text, _SessionSettings, out err);
                //try to restore the saved server from config

                FendeVelProviderType type = ApiManager.GetProviderType() as FendeVelProviderType;

                if (_SessionSettings.m_SourceServerValues.Count > 0)
                {
                    // An empty saved server ID falls back to the first server's ID; a non-empty
                    // saved ID is used as is, without checking that it is in the parsed list.
                    _SessionSettings.m_SourceServer = String.IsNullOrEmpty(type.m_ServerID) ?
                                                       _SessionSettings.m_SourceServerValues[0].ID : type.m_ServerID;
                }

                // If the bitrate endpoint lists nothing, a single "Default" entry with ID "-1" and
                // value -1 is added so the selection below always has something to pick.
                if (_Step == EStep.Bitrate && _SessionSettings.m_Bitrates.Count == 0)
                {
                    _SessionSettings.m_Bitrates.Add(new SessionSettings.Bitrate()
                    {
                        ID = "-1",
                        m_Value = -1,
                        Caption = "Default"
                    });
                }
                
                if (_SessionSettings.m_Bitrates.Count > 0)
                {
                    // A saved bitrate below zero means none was chosen, so the first entry's value
                    // is used. For example, a saved -1 with bitrates valued 1500 and 3000 picks
                    // 1500, while a saved 3000 is kept as is. In the server pass the bitrate list
                    // is normally still empty, so this is skipped.
                    _SessionSettings.m_Bitrate = type.m_BitrateID < 0 ? _SessionSettings.m_Bitrates[0].m_Value : type.m_BitrateID;
                }

            }
            catch 
            {
                // Nulling the shared settings makes this call return null, which ApplyResult
                // treats as failure.
                _SessionSettings = null;
                err = "Crash in parser!!!";
                ApiManagerBase.m_Log.WriteLine("Crash in GetUrlCommand Xml parser");
            }
            return _SessionSettings;
        }

        /// <summary>
        /// Fills result according to the current step. Each JSON object is built into either a
        /// SourceServer or a Bitrate, and only one of the two is committed when the object closes.
        /// Values are not trimmed here. An empty text sets err but parsing still goes ahead.
        /// </summary>
        protected void ParseText(string text, SessionSettings result, out string err)
        {
            err = "";

            if (string.IsNullOrEmpty(text))
            {
                err = "Error!";
            }

            SessionSettings.SourceServer source_server = new SessionSettings.SourceServer();
            SessionSettings.Bitrate bitrate = new SessionSettings.Bitrate();
            try
            {
                JsonReader j = new JsonReader(text);
                while (j.Read())
                {
                    switch (j.Token)
                    {
                        // Every object start replaces both working items, so fields from an object
                        // that was not committed do not leak into the next one.
                        case JsonReader.EToken.StartObject:
                            source_server = new SessionSettings.SourceServer();
                            bitrate = new SessionSettings.Bitrate();
                            break;
                        case JsonReader.EToken.EndObject:
                            switch (_Step)
                            {
                                case EStep.Server:
                                    // Objects without an "id" are dropped, including wrapper
                                    // objects around the list.
                                    if (source_server.ID != null) result.m_SourceServerValues.Add(source_server);
                                    break;
                                case EStep.Bitrate:
                                    if (bitrate.ID != null) result.m_Bitrates.Add(bitrate);
                                    break;
                            }
                            break;
                        case JsonReader.EToken.String:
                        case JsonReader.EToken.NotString:
                            switch(CfgString.ToLower(j.PropertyName))
                            {
                                case "id":
                                    switch (_Step)
                                    {
                                        case EStep.Server:
                                            // A server's ID also serves as its address.
                                            source_server.Addr = source_server.ID = j.Value;
                                            break;
                                        case EStep.Bitrate:
                                            bitrate.ID = j.Value;
                                            // The bitrate's numeric value is taken from its ID
                                            // string, which ParseText later uses to pick the
                                            // bitrate.
                                            bitrate.m_Value = MyStrings.SafeToInt(j.Value);
                                            break;
                                    }
                                    break;
                                case "title":
                                    switch (_Step)
                                    {
                                        case EStep.Server:
                                            source_server.Caption = j.Value;
                                            break;
                                        case EStep.Bitrate:
                                            bitrate.Caption = j.Value;
                                            break;
                                    }
                                    break;
                                case "test_file_url":
                                    // Stored on the server item regardless of step; it matters
                                    // only in the server pass, where servers are committed.
                                    source_server.test_file_url = j.Value;
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                err = "Crash in AccountInformationCommand parser";
                ApiManagerBase.m_Log.WriteLine("Crash in LoginCommand Xml parser " + e.ToString());
            }
        }
    }
}

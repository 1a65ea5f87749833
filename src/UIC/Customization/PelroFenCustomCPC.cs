/*
 * Overrides a few engine defaults for one operator profile: MPEG-2 channels pick a player from the
 * display state, buffering is fixed at one second, two list flags are switched on, and one extra
 * meta provider is registered. Every case not handled here falls through to the base class.
 */
using System;
using System.Collections.Generic;

using BaseTypes;
using TALSALIA.Engines.Settings;
using TALSALIA.Customization;

using static Providers.Devices.NetProviders;

namespace UIC.Customization
{
    /// <summary>
    /// Playback defaults for the BrariRo operator profile: MPEG-2 handling, buffering, list flags
    /// and its own meta provider.
    /// </summary>
    public class PelroFenCustomCPC : CpcEnginesBaseCustom
    {
        public override EPlayerWay GetDefault_PlaybackWay(EChannelCodecClass id, ref String codec)
        {
            if (id == EChannelCodecClass.Mpeg2)
            {
              // Any nonzero DisplayFormat2 selects OpenMAX; zero falls back to the FFmpeg software
              // path.
              if (DisplayState.DisplayFormat2 != 0)
              {
                  return EPlayerWay.OpenMAX;
              }
              return EPlayerWay.FFmpegTvSoftware;
            }
            return base.GetDefault_PlaybackWay(id,ref codec);
        }

        public override int GetDefault_BufferingMS()
        {
            return 1000;
        }

        public override bool GetDefault_BoolValue(ECpcBool v)
        {
            switch (v)
            {
                case ECpcBool.HideHistoryList:
                    return true;
                case ECpcBool.BrariRoNoGroup:
                    return true;
            }
            return base.GetDefault_BoolValue(v);
        }

        public override void AddCustomMetaProviders(List<MetaProvider> list)
        {
            // Appends without checking for an existing entry, so two calls on the same list add it
            // twice.
            list.Add(PelroFenCustom.ProviderMetaID);
        }

    }
}

/*
 * Contract between a video-on-demand source and its owner. Only IVodSource_RequestInitData
 * receives the IVodSourceOwner, so that is where a source learns where to send its callbacks. The
 * callbacks carry init errors, requested paths, film lists, film details and progress text. The
 * source also reports its caption, sort types, genres by level, flags, default download extension
 * and device id.
 */
using System;
using BaseTypes;
using System.Collections.Generic;
using static VOD.VodSortType;

namespace VOD
{
    public interface IVodSource
    {
        void IVodSource_BeforeDestroy();
        /// <summary>
        /// The request methods return only a bool; the data itself arrives through the
        /// IVodSourceOwner callbacks.
        /// </summary>
        bool IVodSource_RequestInitData (IVodSourceOwner owner, VodRequestParams req);
        bool IVodSource_RequestFilms (VodRequestParams req, VodAdditionRequestParams arp);
        bool IVodSource_RequestDetails (VodNode vn, ERequestDetailsTag tag);

        void IVodSource_StopCurrentDownloadProcess ();

        string IVodSource_GetCaption ();
        Types IVodSource_GetDefaultSortType ();
        List<VodSortType> IVodSource_GetSortTypes (bool isAfterFinish);
        List<VodGenre> IVodSource_GetGenres (VodGenre.ELevel level);
        bool IVodSource_IsAnyProcesses ();
        EVodSourceFlags IVodSource_VodSourceFlags ();

        string IVodSource_GetDefaultExtForDownload ();
        DeviceID IVodSource_GetDeviceID2 ();

        bool IVodSource_IsPreventCaching ();

        /// <summary>
        /// index and count are inputs while begin and end are passed by ref, so the source can
        /// change the range the caller passed in.
        /// </summary>
        bool IVodSource_ForecastFilmsRequestBounds (int index, ref int begin, ref int end, int count);
    }

    public interface IVodSourceOwner
    {
        void IVodSourceOwner_InitDataReceived (string err);
        void IVodSourceOwner_Request (List<VodNode> path);
        void IVodSourceOwner_FilesReceived (FilmsReceiverParams p);
        void IVodSourceOwner_FileDetailsReceived (VodNode vn, ExchangeHub.ApiCommandErrorArgs args, ERequestDetailsTag tag);

        void IVodSourceOwner_Progress (VodPath path, string progress);
    }

    /// <summary>
    /// Bit flags in which each named value is one bit from 0x04 to 0x80, so values combine with |
    /// and are tested with &amp;; None is 0.
    /// </summary>
    [Flags]
    public enum EVodSourceFlags
    {
        None,
        AllFilmsFIlesToAdditionLinks = 0x04,
        OnlineSearch = 0x08,
        LongCaptionAndDescription = 0x10,
        PossibleOpenPlaylistOrChannelFromOfFilms = 0x20,
        NotPossibleAllGenre = 0x40,
        SortByServerSide = 0x80
    }
    [Flags]
    public enum ERequestDetailsTag
    {
        None,
        ForOpen = 0x1, ForDescription = 0x02, ForSerialsInfo = 0x03
    }
    /// <summary>
    /// Callback with an image file name and an error flag.
    /// </summary>
    public interface IVodeBaseItemImageReceiver
    {
        void OnAsyncImageUpdate (string fname, bool err);
    }
}

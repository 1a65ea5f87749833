/*
 * Serves the provider's video-on-demand catalogue from two cached genre lists: root categories and
 * a second level of genres. Init, film and detail requests are sent as API commands through
 * ApiManagerBase.PushAndStepRouter. Genre replies come back through GenreReceiver, and the results
 * are passed on to Owner. When the BrariRoNotSaveVODPosition customization flag is on, the root is
 * a single category built from the static g_CustomCategoryID, and its first sub-genre is opened
 * automatically. IVodSource_RequestInitData sets Owner, so it has to run before the other request
 * methods, which use Owner.
 */
using System;
using System.Collections.Generic;
using Tools;
using VOD;

namespace Providers.FendeVel
{
    public class FendeVelVodSource : Providers.OTTBase.VodSourceBase
    {
        /// <summary>
        /// Root-level categories returned for ELevel.Root; in custom mode this list holds only the
        /// custom category.
        /// </summary>
        List<VodGenre> m_Categories = new List<VodGenre>();
        public List<VodGenre> m_GenresSecondLevel = new List<VodGenre>();
        /// <summary>
        /// Index of the opened second-level genre; -1 means none has been opened.
        /// </summary>
        int m_GenresSecondLevelIndex = -1;
        public int GenresSecondLevelIndex { get { return m_GenresSecondLevelIndex; } }
        public static System.String g_CustomCategoryID;
        
        /// <summary>
        /// Returns a new Root-level genre on each read, with the static custom ID and an empty
        /// caption.
        /// </summary>
        static VOD.VodGenre CustomCategory
        {
            get
            {
                return new VodGenre(g_CustomCategoryID, "", VodGenre.ELevel.Root);
            }
        }

        public string _LastCustomCategoryID = null;

        /// <summary>
        /// Does nothing while no custom ID is set. When the static ID differs from the last one
        /// applied, it clears the second-level list and index and leaves the custom category as the
        /// only root. It runs once for each change of the ID.
        /// </summary>
        void CheckAndSetCustomCategoriesList()
        {
            if (g_CustomCategoryID == null)
                return;
                
            if (_LastCustomCategoryID != g_CustomCategoryID)
            {
                m_GenresSecondLevel.Clear();
                m_GenresSecondLevelIndex = -1;
                m_Categories.Clear();
                m_Categories.Add(FendeVelVodSource.CustomCategory);
                _LastCustomCategoryID = g_CustomCategoryID;
            }
        }

        internal FendeVelVodSource(FendeVelProviderType pt, BaseTypes.DeviceIDWT deviceID)
            : base(pt.GetApiManager(), deviceID)
        {
            CheckAndSetCustomCategoriesList();
        }

        /// <summary>
        /// Sets the index to the first genre without sending any request.
        /// </summary>
        public void ForceSetAllGenres()
        {
            m_GenresSecondLevelIndex = 0;
        }

        /// <summary>
        /// With the custom flag, the custom category's genres are fetched only while the
        /// second-level list is empty; otherwise init finishes at once with no error. Without the
        /// flag, cached root categories finish init at once, and an empty cache triggers a root
        /// genre request (category null). The method always returns true.
        /// </summary>
        public override bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req)
        {
            Owner = owner;
            CheckAndSetCustomCategoriesList();

            if (TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.BrariRoNotSaveVODPosition))
            {
                if (m_GenresSecondLevel.Count == 0)
                {
                    var c = new API.VodRequestGenresCommand(ApiManagerBase, GenreReceiver, CustomCategory);
                    ApiManagerBase.PushAndStepRouter(c);
                }
                else
                {
                    Owner.IVodSourceOwner_InitDataReceived(null);
                }
            }
            else if (m_Categories.Count > 0)
            {
                Owner.IVodSourceOwner_InitDataReceived(null);
            }
            else
            {
                var c = new API.VodRequestGenresCommand(ApiManagerBase, GenreReceiver, null);
                ApiManagerBase.PushAndStepRouter(c);
            }

            return true;
        }

        /// <summary>
        /// Builds a two-node path, the custom root and then the chosen genre below it, and asks the
        /// owner to request it. The index must be valid for m_GenresSecondLevel, or the list
        /// indexer throws. Example: index 0 gives the path [custom root, first sub-genre].
        /// </summary>
        public void CustomOpenGenreByIndex(int index)
        {
            var nodes = new List<VodNode>();

            var parent = VodGenreFolder2.CreateNode(CustomCategory);
            nodes.Add(parent);

            VodGenre g = m_GenresSecondLevel[index];
            m_GenresSecondLevelIndex = index;
            nodes.Add(new VodNode(g.ID, new VodGenreFolder2(g), parent));

            Owner.IVodSourceOwner_Request(nodes);
        }

        void GenreReceiver(List<VodGenre> genres, string err, VodGenre category, bool isLast)
        {
            // A null category marks a reply to the root genre request. Each genre is copied as a
            // Root-level genre, and then init is reported with the server error.
            if (category == null)
            {
                this.m_Categories = new List<VodGenre>();
                if (genres != null)
                {
                    foreach (VodGenre g in genres)
                    {
                        m_Categories.Add(new VodGenre(g.ID, g.Caption, VodGenre.ELevel.Root));
                    }
                }

                this.Owner.IVodSourceOwner_InitDataReceived(err);
            }
            else
            {
                // Otherwise this is a sub-genre reply. A null list is replaced by an empty one, so
                // GetGenres never hands out null for the second level.
                this.m_GenresSecondLevel = genres;
                if (m_GenresSecondLevel == null)
                    m_GenresSecondLevel = new List<VOD.VodGenre>();

                if (TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.BrariRoNotSaveVODPosition))
                {
                    // In custom mode the first sub-genre opens automatically; if there was an
                    // error or there are no genres, init is reported with the error instead.
                    if (err == null && m_GenresSecondLevel.Count > 0)
                        this.CustomOpenGenreByIndex(0);
                    else
                        this.Owner.IVodSourceOwner_InitDataReceived(err);
                }
                else
                {
                    List<VodNode> nodes = new List<VodNode>();

                    if (genres != null)
                        foreach (VodGenre g in genres)
                            nodes.Add(VodGenreFolder2.CreateNode(g));

                    // The nodes are sent under the path of the films request that queued this
                    // genre command, which stored it in _LastVodRequestParams.
                    Owner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(_LastVodRequestParams.VodPath, nodes, FilmsReceiverParams.EListStep.LastItemsAppended2));
                }
            }
        }


        /// <summary>
        /// Films command in progress; it is stopped when the next films request arrives. Genre
        /// commands are not tracked here.
        /// </summary>
        API.VodRequestFilmsCommand _VodRequestFilmsCommand = null;
        VOD.VodRequestParams _LastVodRequestParams;

        public override bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp)
        {
            Providers.OTTBase.ApiCommand cmd = null;

            if (_VodRequestFilmsCommand != null)
                _VodRequestFilmsCommand.Stop();

            VodGenre g = req.RootGenre;
            
            _LastVodRequestParams = req;

            // Example: a root genre other than "all" with a Path2 of one element asks for that
            // genre's sub-genres. A longer path, no genre or the "all" genre asks for films.
            if (g != null && !g.IsAll && req.Path2.Count == 1)
            {
                cmd = new API.VodRequestGenresCommand(ApiManagerBase, GenreReceiver, g);
            }
            else
            {
                _VodRequestFilmsCommand = new API.VodRequestFilmsCommand(ApiManagerBase, this.Owner, req, arp);
                cmd = _VodRequestFilmsCommand;
            }

            if (cmd != null)
                ApiManagerBase.PushAndStepRouter(cmd);

            return true;
        }

        public override bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag)
        {
            API.VodRequestFilmDetailsCommand cmd = new API.VodRequestFilmDetailsCommand(ApiManagerBase, Owner, vn, tag);
            ApiManagerBase.PushAndStepRouter(cmd);
                    
            return true;
        }

        public override List<VOD.VodSortType> IVodSource_GetSortTypes(bool isAfterFinish)
        {
            List<VOD.VodSortType> ret = new List<VOD.VodSortType>();

            // Sort types are offered only when isAfterFinish is true; otherwise the list is empty.
            if (isAfterFinish)
            {
                ret.Add(new VodSortType(VodSortType.Types.ByCaption));
                ret.Add(new VodSortType(VodSortType.Types.ByIMDb));
                ret.Add(new VodSortType(VodSortType.Types.ByYear2));
                ret.Add(new VodSortType(VodSortType.Types.ByDateInProviderBase));
            }
            return ret;
        }

        public override List<VOD.VodGenre> IVodSource_GetGenres(VodGenre.ELevel level)
        {
            // Returns the live cached lists, not copies. Any level other than Root gets the
            // second-level list.
            if (level == VodGenre.ELevel.Root)
                return m_Categories;
            else
                return m_GenresSecondLevel;
        }

        public override VOD.EVodSourceFlags IVodSource_VodSourceFlags()
        {
            return EVodSourceFlags.OnlineSearch | EVodSourceFlags.NotPossibleAllGenre | EVodSourceFlags.SortByServerSide;
        }

        /// <summary>
        /// Uses the films command's static rule for which bounds to request.
        /// </summary>
        public override bool IVodSource_ForecastFilmsRequestBounds(int index, ref int begin, ref int end, int count)
        {
            return API.VodRequestFilmsCommand.IVodSource_ForecastFilmsRequestBounds(index, ref begin, ref end, count);
        }
    }
}

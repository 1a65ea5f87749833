/*
 * Shows a VOD film's cover, additional details and full description. The constructor builds a
 * portrait or landscape layout, and it subscribes to the film's logo event and, when a VodManager
 * exists, to its details event. It also sets the manager's description mode and publishes the page
 * in g_DirectAccess; BeforeDestroy reverses each of these steps. Missing details are requested in
 * AfterCreateLeftPanel and OnSelect. Every FileDetailsReceived then refills the fields, with
 * errors shown in the description in error color. Clicking the cover or pressing OK opens the
 * film, or for a serial folder a menu of its sub-items.
 */
using System;
using UIC.LeftSide;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;
using VOD;
using ExchangeHub;
using UIC.AppWindows;

namespace UIC.RightSide.UicVOD
{
    public class UicVodFilmInfoPage : BaseDlgPanel, IVodeBaseItemImageReceiver
    {
        private VodNode _FilmBase;
        private FilmInfo _FilmInfo;
        private LabelModel _Description;
        private LabelModel _RightDescription;
        private CoverImageModel _CoverImage;
        LabelModel _RightSideCaption;
        /// <summary>
        /// Points to the live page from construction until BeforeDestroy; null when no page exists.
        /// </summary>
        internal static UicVodFilmInfoPage g_DirectAccess;

        public UicVodFilmInfoPage(ContextParams cp, DlgPanelInitParams imps)
            : base(cp)
        {
            // ObjectParam is expected to be a VodNode; the next line dereferences the cast result.
            _FilmBase = imps.ObjectParam as VodNode;

            // May be null; SetAllFields then shows empty text.
            _FilmInfo = _FilmBase.FilmInfo_Get();

            // BeforeDestroy checks the same singleton, so subscribing and unsubscribing stay
            // paired.
            if (UicVodManager._m != null)
            {
                UicVodManager._m.bDescriptionMode = true;
                UicVodManager._m.VodProcessor.FileDetailsReceived += FileDetailsReceived;
            }

            // Portrait stacks cover and details in one group. Landscape puts the cover on the left
            // and the optional caption plus the details on the right.
            if (OwnerAppWindow.DisplayState.IsPortrait)
            {
                var CheckViewGroup = new MyGroupModel(this);
                _CoverImage = new CoverImageModel(this, CheckViewGroup.GetGroup(), OnImageCLick);
                _RightDescription = new LabelModel(this, CheckViewGroup.GetGroup(), "", false, true, false);
            }
            else
            {
                var check = new MyHorisontalGridModel(this);
                _CoverImage = new CoverImageModel(this, check.IGroup_GetLeftParent(), OnImageCLick);

                // In right-options mode GetCaption returns null, so the film caption is shown
                // inside the page instead.
                if (_ContextParams.bRightOptionsMode)
                {
                    _RightSideCaption = new LabelModel(this, check.IGroup_GeRightParent(), _FilmBase.GetCaption(), true);
                    _RightSideCaption.SetMargin(0, 0, 0, Dimentions.VerticalDivForElements);
                }

                _RightDescription = new LabelModel(this, check.IGroup_GeRightParent(), "", false, true, false);
                _CoverImage.EnableLeftMargin(true);
            }

            _Description = new LabelModel(this, Creator.RootGroup, "", false, true, false);
            _Description.SetMargin(0, Dimentions.VerticalGroupsDiv, 0, 0);

            _FilmBase.SmallLogoLoaded += LogoLoadedHandler;


            SetAllFields(false, null);

            g_DirectAccess = this;
        }

        /// <summary>
        /// On error the message replaces the description text, while the details label still comes
        /// from FilmInfo. Every refill ends by requesting the big cover again.
        /// </summary>
        void SetAllFields(bool isError = false, string msg = null)
        {
            _Description.SetErrorColor(isError);

            if (_FilmInfo != null)
            {
                _RightDescription.SetText(_FilmInfo.CollectAdditionDescriptionText(new System.Collections.Generic.List<int>(), false, false));
                _Description.SetText(isError ? msg : _FilmInfo.GetMaxDescription());

            }else
            {
                _RightDescription.SetText("");
                _Description.SetText(isError ? msg : "");
            }

            RequestImage(false);
        }

        void OnImageCLick()
        {
            // the page shows this film's description, so OnItemClick plays it rather than describing it again
            UicVodManager._m._LastDescriptionModeNode = _FilmBase;
            // A serial folder opens a menu of its sub-items instead of being opened directly.
            if (_FilmBase.Item is VodSerialFolder)
                UicVodManager._m.OnMenuForFilmSubItems(_FilmBase, false);
            else
                UicVodManager._m.OnItemClick(_FilmBase, UicVodManager.EOpenMode.Open);
        }

        public override void BeforeDestroy()
        {
            g_DirectAccess = null;

            if (_FilmBase != null)
                _FilmBase.SmallLogoLoaded -= LogoLoadedHandler;
            if (UicVodManager._m != null)
            {
                UicVodManager._m.VodProcessor.FileDetailsReceived -= FileDetailsReceived;
                UicVodManager._m.bDescriptionMode = false;
            }
            base.BeforeDestroy();
        }

        private void LogoLoadedHandler(bool err, string fname, bool async, byte[] imageFromUrl)
        {
            _CoverImage.SetImage(fname, imageFromUrl);
        }

        public void OnAsyncImageUpdate(string fname, bool err)
        {
            _CoverImage.SetImage(fname, null);
        }

        /// <summary>
        /// Prefers the big cover and falls back to the small one when the big URL is empty or
        /// equals the small URL. RESULT_ERROR disables the cover image. RESULT_WAITING leaves the
        /// cover unchanged. Any other result is treated as an image file name.
        /// </summary>
        void RequestImage(bool small)
        {
            string turl = "";
            string surl = _FilmBase.Item.GetSmallCoverUrl();
            if (small == false)
            {
                turl = _FilmBase.Item.GetBigCoverUrl();
                if (string.IsNullOrEmpty(turl) || turl == surl)
                    small = true;
            }

            var img = VodLogos.GetOrRequestImage2(small ? surl : turl, small, _FilmBase, this);
            if (img == VodLogos.RESULT_ERROR)
            {
                _CoverImage.SetEnabled(false);
                img = null;
            }
            else if (img != VodLogos.RESULT_WAITING)
            {
                SetLargeImage(img);
            }
        }

        /// <summary>
        /// An empty name is ignored. If setting the image throws, the cover is disabled and the
        /// exception is not passed on.
        /// </summary>
        void SetLargeImage(string fname)
        {
            if (string.IsNullOrEmpty(fname))
                return;

            try
            {
                _CoverImage.SetImage(fname, null);
            }
            catch
            {
                _CoverImage.SetEnabled(false);
            }
        }

        public override void AfterCreateLeftPanel()
        {
            // Details are requested with zero delay, and only if the description isn't ready yet.
            if (!_FilmBase.IsReadyDescription())
                UicVodManager._m.VodProcessor.RequestDetails(_FilmBase, ERequestDetailsTag.ForDescription, TimeSpan.Zero);
        }

        public override string GetCaption()
        {
            if (_ContextParams.bRightOptionsMode)
                return null;
            return _FilmBase.GetCaption();
        }

        public override bool IsNeedButtons() { return !bRightOptionsMode; }

        /// <summary>
        /// Posts the cover-click action to the UI thread outside right-options mode. The page
        /// always stays open.
        /// </summary>
        public override EResult DoSelfOK(bool isHardwareKey)
        {
            if(!bRightOptionsMode)
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(()=>
                {
                    OnImageCLick();
                });
            }

            return EResult.NoClose;
        }


        /// <summary>
        /// Rebinds the page to another film without rebuilding the layout, moving the logo
        /// subscription from the old node to the new one.
        /// </summary>
        public void OnSelect(VodNode item)
        {
            if (_FilmBase != null)
                _FilmBase.SmallLogoLoaded -= LogoLoadedHandler;
            _FilmBase = item;
            if (_RightSideCaption != null) {
                _RightSideCaption.SetText(_FilmBase.GetCaption());
            }

            if (_FilmBase != null)
            {
                _FilmInfo = _FilmBase.FilmInfo_Get();

                _FilmBase.SmallLogoLoaded += LogoLoadedHandler;
            }

            SetAllFields(false, null);

            if (!item.IsReadyDescription())
            {
                UicVodManager._m.VodProcessor.RequestDetails(_FilmBase, ERequestDetailsTag.ForDescription, TimeSpan.Zero);
            }
        }

        void FileDetailsReceived(VodNode film, ApiCommandErrorArgs args, ERequestDetailsTag tag)
        {
            // A cancelled request is not treated as an error, so its message is not shown.
            bool isError = args.Type != ApiCommandErrorArgs.EType.NoError && args.Type != ApiCommandErrorArgs.EType.CANCELED;
            SetAllFields(isError, args.GetSomeText());
        }

        /// <summary>
        /// The right side needs landscape layout and a size mode of at least Large.
        /// </summary>
        public static bool IsPossibleInRightSize(DisplayState ds)
        {
            if (ds.IsPortrait || ds.SizeMode < DisplayState.ESizeMode.Large)
                return false;


            return true;
        }
    }
}

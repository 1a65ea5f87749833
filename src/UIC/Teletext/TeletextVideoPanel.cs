/*
 * Right-side fragment that shows teletext from the current engine's teletext API. The API may be
 * null when no engine is active. The constructor prepares the subpage manager, registers the panel
 * with TeletextCommandPage and asks the window to build the teletext menu. AfterCreatePanel binds
 * the render view, enables the parser with the channel's code page, starts on page 100 and creates
 * the timer. OnBeforeDestroyView reverses this. Each timer tick polls the API state at most every
 * 500 ms, feeds the received page lists to the subpage manager, updates the status label and
 * refreshes the shown page when its data arrives. UI work is posted and rechecks _Timer, so
 * nothing runs after teardown. Touch, the number box, the home command and subpage clicks all
 * change pages through SetPage.
 */
using System;
using System.Collections.Generic;
using UIC.MultiChannel;
using UIC.UIElementModels;

namespace UIC.Teletext
{
    public class TeletextVideoPanel : UIC.RightSide.UicRightSideUiFragment, UIC.UIElementModels.NumberUpDownPanel.TeletextPageNumber.ITeletextPageNumberOwner
    {
        public delegate void OnTouchNumberHandler(int num);

        protected BaseEngine.TeletextApi _API = null;

        private NoPCL.Timer _Timer = null;

        /// <summary>
        /// Derived panels supply the render view; AfterCreatePanel and the page methods call into
        /// whatever this returns.
        /// </summary>
        protected virtual ITeletextRenderView GetTeletextRenderView() { return null; }
        private ITeletextRenderView _TeletextRenderView = null;
        private ITeletextRenderView TeletextRenderView { get { return _TeletextRenderView; } }

        public BaseEngine.TeletextApi.ECodePage CurrentCodePage;
        internal TeletextCodepages _Codepages = new TeletextCodepages();
        internal Teletext.TeletextSubPageManager _SubPages;
        /// <summary>
        /// Must be set before AfterCreatePanel, which calls AfterCreate on it.
        /// </summary>
        internal UIC.UIElementModels.NumberUpDownPanel.TeletextPageNumber _TeletextPageNumber;
        internal LabelModel _Details;
        internal string _SubPageCaption = TALSALIA.Loc.g.GetString("Teletext_Subpage") + " ";

        /// <summary>
        /// The page number box stays disabled until the first timer tick enables it on the UI
        /// thread.
        /// </summary>
        private bool _TeletextPageNumberDisabled = true;
        private DateTime _LastGetStateTime = DateTime.MinValue;
        /// <summary>
        /// Update counter sent to GetTeletextState; it is stored as the returned value plus one.
        /// </summary>
        private uint _LastNumberUfUpdate = 0;
        /// <summary>
        /// _UpdateString is produced by polling, and _LastUpdateString is what the label last
        /// showed; a difference triggers a label update.
        /// </summary>
        private string _LastUpdateString = "";
        private string _UpdateString = "";
        /// <summary>
        /// The first label update also moves focus to the page number box.
        /// </summary>
        private bool _First = true;

        public TeletextVideoPanel(AppWindows.AppWindow wnd) : base(wnd)
        {
            _API = null;
            var engine = TALSALIA.Engines.Main.Engines.Current;
            if (engine != null)
                _API = engine.Engine_GetTeletextAPI();

            this._SubPages = new Teletext.TeletextSubPageManager();
            this._SubPages.Init(this._API);

            TeletextCommandPage.g_TeletextVideoPanel = this;
            OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Teletext_InitMenuAfterVideoPanel);
        }

        public override void AfterCreatePanel()
        {
            // The render view is fetched here rather than in the constructor, so it exists only
            // after the panel is created.
            this._TeletextRenderView = GetTeletextRenderView();
            this._TeletextPageNumber.AfterCreate();

            var channel = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            CurrentCodePage = Teletext.TeletextFunctions.GetCodePageByChannel(channel);
            if (_API != null)
                _API.EnableParser(true, CurrentCodePage);
            _Codepages.OnChannel(channel);

            Teletext.TeletextRenderBase renderer = TeletextRenderView.ITeletextRenderView_GetRenderer();
            if (renderer != null) {
                renderer.SetPageNumber(100, 0);
                renderer.UpdateLastPage(1000);
            }

            TeletextRenderView.ITeletextRenderView_Invalidate();
            base.AfterCreatePanel();

            _Timer = NoPCL.API.Owner.Timer_Create(250, OnTimer, 0);
        }

        /// <summary>
        /// Clearing _Timer under the same lock that OnTimer holds while posting makes later posted
        /// callbacks skip their work.
        /// </summary>
        public override void OnBeforeDestroyView()
        {
            lock (this)
            {
                if (_Timer != null) {
                    NoPCL.API.Owner.Timer_Destroy(_Timer);
                    _Timer = null;
                }
            }

            if (_API != null)
                _API.EnableParser(false, BaseEngine.TeletextApi.ECodePage.Unknow);

            base.OnBeforeDestroyView();
            TeletextCommandPage.g_TeletextVideoPanel = null;
        }

        /// <summary>
        /// Non-positive touched numbers are ignored.
        /// </summary>
        public void SelectPageByTouch(int num)
        {
            if (num > 0)
                SetPage(num, 0, true);
        }

        public override bool SendSimpleCommand(AppWindows.EUICSimpleCommands cmd)
        {
            // Only the home command is handled; it returns to page 100 and tries its subpages.
            if (cmd == AppWindows.EUICSimpleCommands.Teletext_Home) {
                SetPage(100, 0, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps one subpage forward and does nothing when the subpage manager reports no other
        /// subpage.
        /// </summary>
        internal void SubpageClick()
        {
            int curSubPage = _SubPages.GetValue();
            int newSubPage = _SubPages.GetNextSubPage(1, curSubPage);
            if (curSubPage != newSubPage) {
                int page = _SubPages.GetPageValue();
                SetPage(page, newSubPage, false);
            }
        }

        /// <summary>
        /// The chosen code page is applied to the parser, remembered for the current channel and
        /// reflected on the menu button. The current page is then re-rendered with it.
        /// </summary>
        internal void Codepage_Click()
        {
            int selected;
            List<string> list = _Codepages.GetCaptionsList(out selected);

            UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(list, selected, TALSALIA.Loc.g.GetString("M3u Codepage"),
                (int sel) => {
                    BaseEngine.TeletextApi.ECodePage cp = _Codepages.SetByCaption(list[sel]);
                    if (_API != null)
                        _API.SetCodePage(cp);
                    var channel = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
                    Teletext.TeletextFunctions.SetCodePageByChannel(channel, cp);

                    OwnerAppWindow.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Teletext_UpdateCodepageButton);
                    Teletext.TeletextRenderBase renderer = TeletextRenderView.ITeletextRenderView_GetRenderer();
                    renderer.UpdatePage();
                    TeletextRenderView.ITeletextRenderView_Invalidate();
                }
            , false);
        }

        internal void SetPage(int page, int subpage, bool try_subpage)
        {
            // The number box's events stay disabled while this method changes its value, and are
            // re-enabled at the end.
            this._TeletextPageNumber.bDisableEvents = true;
            _SubPages.SetPage(page, subpage);
            // The page is rendered only if the subpage manager accepted it; otherwise the box just
            // shows the typed number. With try_subpage set and the requested subpage unavailable,
            // the first enabled subpage after 0 is chosen. Example: request 100/0 with subpage 0
            // disabled but 1 enabled shows 100/1.
            if (page == _SubPages.GetPageValue()) {

                if (!_SubPages.IsEnabled(subpage)) {
                    if (try_subpage) {
                        _SubPages.SetPage(page, 0);
                        subpage = _SubPages.GetNextSubPage(1, 0);
                        _SubPages.SetPage(page, subpage);
                    }
                }
                Teletext.TeletextRenderBase renderer = TeletextRenderView.ITeletextRenderView_GetRenderer();
                renderer.SetPageNumber(page, subpage);
                renderer.UpdateLastPage(1);
                TeletextRenderView.ITeletextRenderView_Invalidate();
                this._TeletextPageNumber.SetValue(renderer.GetCurrentPageNumber());

                OwnerAppWindow.IUIMainApi_SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Teletext_UpdateSubPages);
            } else {
                this._TeletextPageNumber.SetValue(page);
            }
            this._TeletextPageNumber.bDisableEvents = false;
        }

        void OnTimer()
        {
            if (_TeletextPageNumberDisabled) {
                _TeletextPageNumberDisabled = false;
                TALSALIA.PlatformDepended.Sync.UIRunAsync(()=> {
                    _TeletextPageNumber.Enable(true);
                });
            }

            DateTime now = DateTime.UtcNow;
            // State is polled at most once every 500 ms, however often the timer ticks.
            if (now - _LastGetStateTime >= TimeSpan.FromMilliseconds(500)) {
                _LastGetStateTime = now;
                DoGetTeletextState();
            }

            if(_UpdateString != this._LastUpdateString) {
                lock (this) {
                    if (_Timer != null) {
                        // The posted callback checks _Timer again because teardown may happen
                        // before it runs.
                        TALSALIA.PlatformDepended.Sync.UIRunAsync(()=> {
                            if (_First) {
                                _First = false;
                                _TeletextPageNumber.BackFocusable();
                                _TeletextPageNumber.RequestFocus();
                            }

                            if (_Timer != null) {
                                if (_Details != null)
                                    _Details.SetText(_UpdateString);
                                _LastUpdateString = _UpdateString;
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when the API reports no new state; with no API the lists stay empty. The
        /// counter is saved for the next call, e.g. a returned 5 becomes 6.
        /// </summary>
        private void DoGetTeletextState()
        {
            uint retNumberUfUpdate = 0;
            int retCurrentPageIndex = 0;
            List<int> page_list = new List<int>();
            List<int> subpage_list = new List<int>();

            if (_API != null) {
                if (!_API.GetTeletextState(_LastNumberUfUpdate, ref retNumberUfUpdate, page_list, subpage_list, ref retCurrentPageIndex))
                    return;
            }
            _LastNumberUfUpdate = retNumberUfUpdate + 1;
            _SubPages.SubPageUpdate(page_list, subpage_list);

            // The label shows the last received entry, as "123" or "123/2" when it has a subpage.
            if (page_list.Count > 0) {
                int indexDetile = page_list.Count - 1;
                if(subpage_list[indexDetile] == 0)
                    _UpdateString = page_list[indexDetile].ToString();
                else
                    _UpdateString = string.Format("{0}/{1}", page_list[indexDetile], subpage_list[indexDetile]);
            }

            var renderer = TeletextRenderView.ITeletextRenderView_GetRenderer();
            if (renderer != null) {
                int renderedPage = -1;
                int renderedSubPage = -1;
                // Looks for the rendered page among the received ones; if that page arrived with a
                // different subpage, the scan stops without marking it rendered.
                for (int i = 0; i < page_list.Count; i++) {
                    int page = page_list[i];
                    int subpage = subpage_list[i];
                    if (renderer.GetCurrentPageNumber() == page) {
                        if (renderer.GetCurrentSubPageNumber() != subpage)
                            break;
                        renderedPage = page;
                        renderedSubPage = subpage;
                        break;
                    }
                }

                if (renderer != null) {
                    // Before the first render, or when the renderer lacks the current page, it
                    // jumps to the received subpage of the current page on the UI thread.
                    if (!TeletextRenderView.IsFirstRendered() || !renderer.IsCurrentPagePresent()) {
                        for (int i = 0; i < page_list.Count; i++) {
                            int page = page_list[i];
                            int subpage = subpage_list[i];
                            if (renderer.GetCurrentPageNumber() == page) {
                                TALSALIA.PlatformDepended.Sync.UIRunAsync(()=> {
                                    if (_Timer != null) {
                                        renderer.SetPageNumber(page, subpage);
                                        SetPage(page, subpage, false);
                                        renderedPage = page;
                                        renderedSubPage = subpage;
                                    }
                                });
                                break;
                            }
                        }
                    }
                }

                // Invalidation is posted only when UpdatePage reports a change.
                if(renderedPage > 0) {
                    if (renderer.UpdatePage()) {
                        TALSALIA.PlatformDepended.Sync.UIRunAsync(()=> {
                            if (_Timer != null) {
                                TeletextRenderView.ITeletextRenderView_GetRenderer().UpdateLastPage(1);
                                TeletextRenderView.ITeletextRenderView_Invalidate();
                            }
                        });
                    }
                }
            }
        }

        public void TeletextPageNumberOwner_OnChangePage(int page)
        {
            SetPage(page, 0, true);
        }

        public int TeletextPageNumberOwner_GetPageNumber()
        {
            // Falls back to page 100 when no renderer exists.
            if (TeletextRenderView.ITeletextRenderView_GetRenderer() == null)
                return 100;
            return TeletextRenderView.ITeletextRenderView_GetRenderer().GetCurrentPageNumber();
        }

        public void TeletextPageNumberOwner_DoNextPage(int direction)
        {
            // Moves to the next page in the given direction and ignores the move when the page
            // would not change.
            int newPage = _SubPages.GetNextPage(direction);
            if (newPage != _SubPages.GetPageValue())
                SetPage(newPage, 0, true);
        }
    }
}

using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using UIC.UIElementModels;

namespace UIC.DialogPanels.UpdateDlgPanels
{
    /// <summary>
    /// Downloads one URL with a progress bar; the derived panel says what is done with the data.
    /// Cancel (or closing) aborts the download.
    /// </summary>
    public abstract class DownloadingBaseDlgPanel : BaseDlgPanel
    {
        protected readonly DlgPanelInitParams _Params;
        protected readonly LabelModel _Status;
        readonly ProgressBarModel _Progress;
        CancellationTokenSource _Cancel;

        protected DownloadingBaseDlgPanel(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            _Params = imps ?? new DlgPanelInitParams();
            _Status = new LabelModel(this, Creator.RootGroup, "", false, true);
            _Progress = new ProgressBarModel(this, Creator.RootGroup);
            _Progress.SetMax(100);
            _Progress.SetVisible(false);
        }

        protected bool IsDownloading { get { return _Cancel != null; } }

        /// <summary>the data of the finished download, on a worker thread; returns the error text or null</summary>
        protected abstract string OnDownloaded(MemoryStream data);

        /// <summary>on the UI thread after OnDownloaded succeeded</summary>
        protected virtual void AfterSuccess()
        {
            _Params.PopupDoCloseOnwer2?.Invoke();
        }

        protected async void StartDownload(string url)
        {
            if (IsDownloading || string.IsNullOrEmpty(url))
                return;
            var cancel = _Cancel = new CancellationTokenSource();
            _Status.SetErrorColor(false);
            _Status.SetText(TALSALIA.Loc.g.GetString("Downloading") + " " + url);
            _Progress.SetValue(0);
            _Progress.SetVisible(true);
            string error = null;
            try
            {
                using (var client = new HttpClient(new HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() }))
                using (var resp = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    resp.EnsureSuccessStatusCode();
                    long total = resp.Content.Headers.ContentLength ?? -1;
                    var ms = new MemoryStream();
                    using (var s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        byte[] buf = new byte[81920];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            if (total > 0)
                            {
                                int p = (int)(ms.Length * 100 / total);
                                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => _Progress.SetValue(p));
                            }
                        }
                    }
                    ms.Position = 0;
                    error = await System.Threading.Tasks.Task.Run(() => OnDownloaded(ms));
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (_Cancel == cancel)
                    _Cancel = null;
            }
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                _Progress.SetVisible(false);
                if (error == null)
                {
                    _Status.SetText(TALSALIA.Loc.g.GetString("Finished"));
                    AfterSuccess();
                }
                else
                {
                    _Status.SetText(error);
                    _Status.SetErrorColor();
                }
            });
        }

        public override bool IsNoSleep()
        {
            return IsDownloading;
        }

        public override bool OnCancel()
        {
            _Cancel?.Cancel();
            return base.OnCancel();
        }

        public override void BeforeDestroy()
        {
            _Cancel?.Cancel();
            _Cancel = null;
            base.BeforeDestroy();
        }
    }
}

/*
 * Creates one multi-video page on demand for a channel manager and passes graph add and remove
 * calls through to it. The first AddGraph asks the manager for a background-record page or a PiP
 * panels page, chosen by the flag given to the constructor. OnAddGraph and OnRemoveGraph are
 * invoked on every call. When the page reports its own removal through OnRemovePage, the reference
 * is dropped, so the next AddGraph builds a new page.
 */
using BaseEngine;
using TALSALIA;
using TALSALIA.Engines;
using CrossPlatformCpp;

namespace UIC.MultiChannel
{
    /// <summary>
    /// Обертка над страницей PiP.
    /// - сам зарождает страницы.
    /// - следит когда его удаляют.
    /// - транслирует вызовы.
    /// </summary>
    public class MultiVideoWindowPageOwner
    {
        /// <summary>
        /// Null until the first AddGraph, and set back to null by OnRemovePage.
        /// </summary>
        IMultiVideoWindowPage _IMultiVideoWindowPage = null;

        public IMultiVideoWindowPage MultiVideoWindowPage => _IMultiVideoWindowPage;

        MultiChannelManagerBase _MultiChannelManager;

        public MultiVideoWindowPageOwner(MultiChannelManagerBase cr, bool bBackgroundRecordMode)
        {
            _MultiChannelManager = cr;
            _bBackgroundRecordMode = bBackgroundRecordMode;
        }

        bool _bBackgroundRecordMode;


        public delegate void OnAddGraphHandler(GraphDescription descr);
        public OnAddGraphHandler OnAddGraph;
        public void AddGraph(GraphDescription descr)
        {
            // The page is created lazily. If the manager returns null, the graph is reported only
            // through OnAddGraph and is not added to any page.
            if (_IMultiVideoWindowPage == null)
            {
                _IMultiVideoWindowPage = _bBackgroundRecordMode ? _MultiChannelManager.IMultiChannelCreator_CreateBackgroundRecordPage(_MultiChannelManager, this) : _MultiChannelManager.IMultiChannelCreator_CreatePipPanelsPage(_MultiChannelManager, this);
            }

            OnAddGraph?.Invoke(descr);
            if (_IMultiVideoWindowPage != null)
            {
                if (descr != null) // beta
                {
                    _IMultiVideoWindowPage.AddGraph(descr);
                }
            }
        }

        public delegate void OnRemoveGraphHandler(GraphID graphID);
        public OnRemoveGraphHandler OnRemoveGraph;
        public void RemoveGraph(GraphID graphID)
        {
            OnRemoveGraph?.Invoke(graphID);
        }

        public void OnRemovePage(IMultiVideoWindowPage b)
        {
            // Only the page this owner currently holds clears the reference. A removal report from
            // any other page is ignored.
            if (b == _IMultiVideoWindowPage)
            {
                UILog.Log("VP: IMultiVideoWindowPage removed");
                _IMultiVideoWindowPage = null;
            }
        }

    }
}

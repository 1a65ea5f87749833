using System.Collections.Generic;

using BaseTypes;
using BaseEngine;

namespace UIC.MultiChannel
{
    /// <summary>
    /// One video window in a multi-channel page.
    /// </summary>
    public interface IBaseMultiChannelVideoWindow
    {
        /// <summary>
        /// isUseEngine tells whether the channel should also be started in the playback engine or
        /// only shown.
        /// </summary>
        void IBaseMultiChannelVideoWindow_OnSetChannel(Channel ch, bool isUseEngine);
        /// <summary>
        /// Identifies the playback graph bound to this window.
        /// </summary>
        GraphID IBaseMultiChannelVideoWindow_GetGraphID();
    }

    /// <summary>
    /// Page that holds several video windows, one per graph.
    /// </summary>
    public interface IMultiVideoWindowPage
    {
        void AddGraph(GraphDescription descr);
        List<IBaseMultiChannelVideoWindow> GetVideoWindows();
        /// <summary>
        /// Returns false when no window on this page holds the given graph.
        /// </summary>
        bool IMultiVideoWindowPage_SelectGraphOnPage(GraphID current);

        /// <summary>
        /// Удаляет окно соответствующее комбинации параметров, если оно есть
        /// Remove window that matches combination of parameters, if it exists
        /// </summary>
        /// <param name="gr"> описание окна, которое необходимо удалить.
        /// The window description you need to remove </param>
        bool IMultiVideoWindowPage_RemoveGraphIfNeed(GraphID gr);
    }
}

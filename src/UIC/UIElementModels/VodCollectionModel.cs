/*
 * Model for a scrolling collection of VOD nodes. It builds its view in a group and passes lists,
 * focus and lifecycle calls to that view. A selected node goes to the owner through the nested
 * callback interface. When a list is applied, the model works out which item to select from the
 * channel that is playing now.
 */
using UIC.DialogPanels;
using Providers;
using VOD;
using System.Collections.Generic;

namespace UIC.UIElementModels
{
    public class VodCollectionModel : UIElementBaseModel
    {
        /// <summary>
        /// Callbacks for whoever hosts the collection: a click (with a flag for whether the same
        /// item was clicked again), a lock press, and a selection.
        /// </summary>
        public interface IVodFilmsCollectionViewOwner
        {
            void IVodFilmsCollectionViewOwner_OnClick(VodNode item, bool isSame);
            void IVodFilmsCollectionViewOwner_OnLockPress(VodNode item);
            void IVodFilmsCollectionViewOwner_OnSelect(VodNode item);
        }
        /// <summary>
        /// Set after the view is created. OnSelectNode calls it without a null check, so a non-null
        /// owner is expected.
        /// </summary>
        public IVodFilmsCollectionViewOwner _Owner;
        private IVodCollectionModelView _View;

        public VodCollectionModel(BaseDlgPanel context, IGroup group, IVodFilmsCollectionViewOwner own)
            : base(context)
        {
            _View = (IVodCollectionModelView)UIElementModelsViewCreator.Factory.CreateVodCollectionModelView(this, group);
            _Owner = own;
        }
        public void AfterInitPanel()
        {
            _View.IVodCollectionModelView_AfterInitPanel();
        }
        /// <summary>
        /// Passes the teardown call on to the view; owners pair it with AfterInitPanel around the
        /// panel's life.
        /// </summary>
        public void BeforeDestroy()
        {
            _View.IVodCollectionModelView_BeforeDestroy();
        }

        public void IVodCollectionModelView_BeforeRequest(bool beforeNewChannels)
        {
            _View.IVodCollectionModelView_BeforeRequest( beforeNewChannels);
        }

        public void ApplyList(FilmsReceiverParams.EListStep step, bool IsFirst, List<VodNode> list)
        {
            // Index 0 is selected unless the playing channel gives a better match.
            int selection = 0;
            // A match is searched for only when the current playback has a VOD node and its
            // channel's device ID equals the current VOD source device; a node played from another
            // source keeps index 0.
            TALSALIA.Engines.SetChannelParams rec = TALSALIA.Engines.CurrentChannelStore.CurrentPlaybackChannelParams;
            if (rec != null)
                if (rec.VodNode != null)
                {
                    BaseTypes.Channel ch = rec.Channel;
                    if (ch != null)
                        if (VodProcessor.CurrentSourceDeviceID.All == ch.m_ID.m_DevID.All)
                            selection = VodNodesList.FindNodeByID(ref list, rec.VodNode, false);
                }
            // The step argument is not passed on; the view gets only IsFirst, the list and the
            // selection.
            _View.IVodCollectionModelView_ApplyList( IsFirst, list, selection);
        }
        public int IVodCollectionModelView_GetCount()
        {
            return _View.IVodCollectionModelView_GetCount();
        }
        public void IVodCollectionModelView_SetFocusItem(int index)
        {
            _View.IVodCollectionModelView_SetFocusItem(index);
        }
        public int IVodCollectionModelView_GetFocusIndex()
        {
            return _View.IVodCollectionModelView_GetFocusIndex();
        }
        public void IVodCollectionModelView_RequestFucus()
        {
            _View.IVodCollectionModelView_RequestFucus();
        }

        public VodNode IVodCollectionModelView_GetItem(int index)
        {
            return _View.IVodCollectionModelView_GetItem(index);
        }

        public void OnSelectNode(VodNode node)
        {
            _Owner.IVodFilmsCollectionViewOwner_OnSelect(node);
        }
    }
}

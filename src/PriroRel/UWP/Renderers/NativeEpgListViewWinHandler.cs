/*
 * Shows an EpgListModel's items in a native WinUI ListView and acts as the list's view, item
 * factory and key-navigation owner. ApplyView links the MAUI view and its model to this handler.
 * ConnectHandler sets the item template and defers context-menu setup until the first size change.
 * RefreshList publishes a fresh copy of the model's items. Selection, whether from shared code or
 * key navigation, goes through SetSelectedItem, which updates the model's selection state before
 * scrolling.
 */
using System.Collections.ObjectModel;
using UIC.Helpers;
using UIC.RightSide.UicEpg;
using UIC.UIElementModels.BaseListKeyImp;
using EPG.Data;
using NoPCL;
using PriroRel.UWP.UwpEpgList;
using Microsoft.UI.Xaml;
using PriroRel.MyViews;
using PriroRel.FtvAppWindows;
using UIC.AppWindows;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Maui.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Input;
using PriroRel.UWP.Renderers.Helpers;
using PriroRel.Code;

namespace PriroRel.UWP.Renderers
  {
  class NativeEpgListViewWinHandler : PriroRel.UWP.Renderers.BaseNativeListViewWinHandler, IEpgListView, EpgListItemModelsList.IItemFactory, IBaseListKeyImpOwner
    {
    private NativeEpgListView MauiView
      {
      get { return VirtualView as NativeEpgListView; }
      }

    private EpgListModel _EpgListModel
      {
      get { return _Model as EpgListModel; }
      }

    /// <summary>
    /// _Model must be assigned before the last step, because _EpgListModel casts _Model and would
    /// be null otherwise.
    /// </summary>
    protected override void ApplyView()
      {
      ListColors2.Set();
      MauiView.ListRendererFocusAPI = this;
      _Model = MauiView._Model;
      MauiView.Renderer = this;
      // From here on the model builds its event items through CreateItem, so they are
      // UWPEpgItemModel instances.
      _EpgListModel.ItemsList.ItemFactory = this;
      }

    protected override void ConnectHandler(Microsoft.UI.Xaml.Controls.ListView platformView)
      {
      base.ConnectHandler(platformView);

      // Присваиваю свойства после того, как всё отобразится.
      // На этом этапе свойства не присваиваются из-за чего-то.
      platformView.SizeChanged += PlatformView_SizeChanged;

      SetItemTemplateType();
      }

    /// <summary>
    /// Unsubscribes first so the guide context menu is built once, on the first size change, and
    /// not again on later resizes.
    /// </summary>
    private void PlatformView_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
      {
      PlatformView.SizeChanged -= PlatformView_SizeChanged;
      FtvPopupMenus.SetGuideContextMenu(PlatformView, false, _Model.OwnerAppWindow.ChannelListState.CurrentNode, _Model.OwnerAppWindow);
      }
      
    public object GetViewObject()
      {
      return this;
      }

    public void InitToolbar(IUIKeyEvent keyEvents, SimpleEventHandler focusOnToolbar)
      {
      }

    public void OnBeforeDestroyView()
      {
      }

    /// <summary>
    /// Builds a new collection on each call instead of changing the old one, and replaces
    /// ItemsSource. For example, a model with 3 items yields a 3-item collection in the same order.
    /// _Items is kept in step so index lookups match what is shown. isSearch is not used.
    /// </summary>
    public void RefreshList(bool isSearch)
      {
      ObservableCollection<object> list = new ObservableCollection<object>();
      EpgListItemModelsList lst = _EpgListModel.ItemsList;
      int count = lst.Count;
      for (int i = 0; i < count; i++)
        list.Add(lst[i]);

      _Items = list;
      PlatformView.ItemsSource = list;
      }

    public bool SetSelectedItem(int index, EEnsureVisibleMode evm)
      {
      // The model is told first: a negative index passes null to clear the selection, then returns
      // false without scrolling.
      _Model.ListStateAndBackground.OnSelect(index >= 0 ? (AbstractEpgItemModel) _EpgListModel.ItemsList[index] : null, true);

      if (index < 0)
        return false;

      return MyEnsureVisible(index, evm);
      }

    public void UpdateShowDescription2(bool isNeedDescription)
      {
      SetItemTemplateType();
      }

    public IBaseListKeyImpOwner GetBaseListKeyImpOwnerOrNull()
      {
      return this;
      }

    public bool IsSupportEmptyNode()
      {
      return false;
      }

    /// <summary>
    /// Focus goes to the MAUI view, then the native list, then the app window's focus manager. If
    /// the owner window is not an AppWindowForms, the cast gives null and the last call throws.
    /// </summary>
    public void DoRequestFocus()
      {
      NativeEpgListView view = MauiView;

      view.Focus();
      if (PlatformView != null)
        PlatformView.Focus(FocusState.Programmatic);

      (view._Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(view);
      }

    private void SetItemTemplateType()
      {
      // The same resource template, keyed "EpgListItem", is used whether or not a description is
      // wanted.
      PlatformView.ItemTemplate = (Microsoft.UI.Xaml.DataTemplate) Microsoft.UI.Xaml.Application.Current.Resources["EpgListItem"];
      }

    private void List_RightTapped(object sender, RightTappedRoutedEventArgs e)
      {
      FrameworkElement element = e.OriginalSource as FrameworkElement;
      while (element != null)
        {
        if (element.Parent == null)
          break;
        element = element.Parent as FrameworkElement;
        }

      if (element != null)
        {
        var dataContext = element.DataContext;
        }
      }

    #region IItemFactory

    /// <summary>
    /// Called by the model's item list for each event it creates.
    /// </summary>
    public EpgEventItemModel CreateItem(EpgEventItemModel.EpgEventItemModelParams p, EpgEvent ev)
      {
      return new UWPEpgItemModel(p, ev);
      }

    #endregion

    public void IBaseListKeyImpOwner_SelectItem(int index, EEnsureVisibleMode evm)
      {
      SetSelectedItem(index, evm);
      }

    public bool IBaseListKeyImpOwner_IsEnabled(int index)
      {
      // Group headers and fake items are reported as disabled to key navigation.
      return !_EpgListModel.ItemsList[index].IsGroupHeaderOrFakeItem();
      }

    public bool IBaseListKeyImpOwner_IsBackButtonEnabled()
      {
      return false;
      }

    public void IBaseListKeyImpOwner_ToBackButton()
      {
      }

    public int IBaseListKeyImpOwner_GetItemCount()
      {
      return _EpgListModel.ItemsList.Count;
      }

    public int IBaseListKeyImpOwner_GetCurrentItemIndex()
      {
      // The current index is the base class's focus index, not the native SelectedIndex.
      return _FocusIndex;
      }

    public int IBaseListKeyImpOwner_GetPageUpDownCount()
      {
      // Page up and page down move by a fixed 10 items.
      return 10;
      }
    }
  }

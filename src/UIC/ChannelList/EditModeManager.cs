using System;
using System.Collections.Generic;
using ChList;
using UIC.AppWindows;
using UIC.LeftSide;

namespace UIC.ChannelList
{
  namespace AppWindowChannelListStates
  {
      /// <summary>
      /// Multi-selection (edit) mode of the window's channel list: holds the selected nodes. When
      /// the mode is left with a selection (for a menu over it), the selection is kept in
      /// SelectedNodesBeforeClosed until the channel list is shown again.
      /// </summary>
      public class EditModeManager
      {
          AppWindow _Owner;
          ChannelListModel _ChannelListModel;
          List<Node> _Selected = new List<Node>();

          public List<Node> SelectedNodesBeforeClosed;
          public bool Enabled { get; private set; }
          public event EventHandler<bool> Changed;

          public EditModeManager(AppWindow owner)
          {
              _Owner = owner;
          }

          public bool IsNotEmptyList
          {
              get { return _Selected.Count > 0; }
          }

          public bool IsSelected(Node n)
          {
              return _Selected.Contains(n);
          }

          public void GetNodes(List<Node> dest)
          {
              dest.AddRange(_Selected);
          }

          public void SetChannelListMode(ChannelListModel m)
          {
              _ChannelListModel = m;
          }

          public void Enable(bool en, Node first = null)
          {
              if (en == Enabled)
              {
                  if (en && first != null && !_Selected.Contains(first))
                      Toggle(first);
                  return;
              }
              Enabled = en;
              if (en)
              {
                  SelectedNodesBeforeClosed = null;
                  _Selected.Clear();
                  if (first != null && first.Type == Node.EType.Channel)
                      _Selected.Add(first);
              }
              else
              {
                  SelectedNodesBeforeClosed = _Selected.Count > 0 ? new List<Node>(_Selected) : null;
                  _Selected.Clear();
              }
              if (_ChannelListModel != null)
                  _ChannelListModel.EnableEditMode(en);
              Changed?.Invoke(this, en);
          }

          public void ToggleItem(ChannelItemBaseModel item)
          {
              if (item != null)
                  Toggle(item.Node);
          }

          void Toggle(Node n)
          {
              if (n == null || n.Type != Node.EType.Channel)
                  return;
              if (!_Selected.Remove(n))
                  _Selected.Add(n);
              if (_ChannelListModel != null)
              {
                  int i = _ChannelListModel.GetNodeIndex(n);
                  if (i >= 0)
                      _ChannelListModel.NotifyItemChanged(i);
              }
          }

          public void SelectAll()
          {
              SetAll(n => true);
          }

          public void UnselectAll()
          {
              SetAll(n => false);
          }

          public void InvertSelection()
          {
              SetAll(n => !_Selected.Contains(n));
          }

          void SetAll(Func<Node, bool> selected)
          {
              if (_ChannelListModel == null)
                  return;
              var list = new List<Node>();
              foreach (var n in _ChannelListModel.DirectNodesAccess)
                  if (n.Type == Node.EType.Channel && selected(n))
                      list.Add(n);
              _Selected = list;
              _ChannelListModel.RefreshList(_ChannelListModel.GetFocusIndex());
          }

          /// <summary>
          /// Leaving the channel list ends the mode (the selection stays for the menu); coming
          /// back to it drops the kept selection.
          /// </summary>
          public void OnLeftSidePanelChanged(ELeftSideMode m)
          {
              if (LeftSideMode.IsChannelList(m))
                  SelectedNodesBeforeClosed = null;
              else if (Enabled)
                  Enable(false);
          }

          /// <summary>
          /// Back ends the mode; returns whether it was on.
          /// </summary>
          public bool BackPressed()
          {
              if (!Enabled)
                  return false;
              Enable(false);
              return true;
          }
      }
  }
}

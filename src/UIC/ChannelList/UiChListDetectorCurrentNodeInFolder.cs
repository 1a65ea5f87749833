using System.Collections.Generic;
using BaseTypes;
using ChList;

namespace UIC.ChannelList
{
  namespace AppWindowChannelListStates
  {
      /// <summary>
      /// Finds the entry of a folder to put the selection on when the folder opens: the playing
      /// channel (or the subfolder that holds it), else the first entry (the first channel in
      /// guide mode).
      /// </summary>
      public static class UiChListDetectorCurrentNodeInFolder
      {
          public static Node FindCurrentNode(List<Node> nodes, bool epgMode = false)
          {
              if (nodes == null || nodes.Count == 0)
                  return null;
              Channel cur = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
              if (cur != null)
              {
                  foreach (var n in nodes)
                      if (Contains(n, cur.m_ID))
                          return n;
              }
              if (epgMode)
              {
                  foreach (var n in nodes)
                      if (n.Type == Node.EType.Channel)
                          return n;
              }
              return nodes[0];
          }

          static bool Contains(Node n, ChannelID id)
          {
              if (n.Type == Node.EType.Channel)
                  return n.Channel != null && n.Channel.m_ID.CompareIDes(id) == 0;
              if (n.Type == Node.EType.Folder)
                  foreach (var c in n.Nodes)
                      if (Contains(c, id))
                          return true;
              return false;
          }
      }
  }
}

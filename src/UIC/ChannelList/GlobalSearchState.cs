using System.Collections.Generic;
using ChList;

namespace UIC.ChannelList
{
  namespace AppWindowChannelListStates
  {
      /// <summary>
      /// Search over all channel lists: a search started from the list of lists, or from any list
      /// while the option "search in all lists" is on, looks into every list; the matches are
      /// gathered in a temporary tree.
      /// </summary>
      public class GlobalSearchState
      {
          public bool IsGlobalMode(bool isRoot)
          {
              return isRoot || Options.bSearchInAllLists;
          }

          public ChannelTree CollectAllNodesFromAllTrees(bool isRoot, string lowerText)
          {
              var tree = new ChannelTree();
              Node strict = null;
              List<ChannelTree> trees = ChList.ChannelList._m.GetTreesList();
              foreach (var t in trees)
                  tree.CopyFromForGlobal(t, lowerText, ref strict);
              return tree;
          }
      }
  }
}

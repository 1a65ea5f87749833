/*
 * Contract a channel-tree view implements so list logic can batch updates, rebuild or refresh
 * nodes, manage selection and expansion, and save and restore view state.
 */
using System.Collections.Generic;

namespace ChList;

public interface IUIChannelTree
{
	void BeginUpdate();
	void EndUpdate();
	void TotalRecreate();
	void RefreshDataInNodes(Node node);
	void SelectNode(Node node);
	Node GetSelectedNode();
	void SelectNodes(List<Node> selected_list);
	List<Node> GetSelectedNodes(Node currentNode);
	void Expand(Node node);
	ChannelTree GetSourceTree();
	/// <summary>
	/// Returns an opaque object; RestoreState takes an object of the same type back.
	/// </summary>
	object SaveState();
	void RestoreState(object state);
	void UpdateStyle();
	void OnChangeCaption(string caption, ChannelTree tree);
}

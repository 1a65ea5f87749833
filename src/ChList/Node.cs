using System;
using System.Collections.Generic;
using BaseTypes;

namespace ChList
{
	/// <summary>
	/// One entry of a channel tree: a folder (with child Nodes), a channel, or a UI-only entry.
	/// A node knows the collection it sits in, so Parent, Index and the owning tree follow from it.
	/// </summary>
	public class Node
	{
		public enum EType { Root, Folder, Channel, Menu, VOD, EmptyListText }

		protected string _Text;
		protected object _Object;
		public Channel Channel;
		/// <summary>The VOD entry a node of type VOD shows.</summary>
		public VOD.VodNode VodNode;
		public EType Type { get; protected set; }
		public NodesCollection Nodes { get; private set; }
		public NodesCollection ParentNodes { get; internal set; }
		/// <summary>The node this one was copied from (filtered views keep a link to the real tree).</summary>
		public Node SourceNode { get; private set; }

		public Node(string text, EType type, object obj)
		{
			_Text = text;
			Type = type;
			_Object = obj;
			Nodes = new NodesCollection(this);
		}

		public Node(string text, NodesCollection nodes) : this(text, EType.Folder, null)
		{
			Nodes = nodes ?? new NodesCollection();
			Nodes.Owner = this;
			foreach (var n in Nodes)
				n.ParentNodes = Nodes;
		}

		/// <summary>A channel entry; its text follows the channel's caption.</summary>
		public Node(Channel ch) : this(null, EType.Channel, null)
		{
			Channel = ch;
		}

		/// <summary>Copy of a channel or folder entry (without children) that links back to its source.</summary>
		public Node(Node n) : this(n._Text, n.Type, n._Object)
		{
			Channel = n.Channel;
			SourceNode = n.SourceNode ?? n;
		}

		public virtual string Text { get { return _Text == null && Channel != null ? Channel.m_Caption : _Text; } }
		public void SetText(string s)
		{
			if (Type == EType.Channel && Channel != null)
			{
				// a renamed channel keeps its name when its source is imported again
				Channel.m_Caption = s;
				Channel.SetUserChangedFlag(EUserChangedFlags.Caption, true);
			}
			else
				_Text = s;
		}

		public Node Parent { get { return ParentNodes?.Owner; } }
		public bool IsTopLevel { get { return Parent == null || Parent.Type == EType.Root; } }
		public int Index { get { return ParentNodes == null ? -1 : ParentNodes.IndexOf(this); } }

		public virtual ChannelTree ParentChannelTree
		{
			get
			{
				Node n = this;
				while (n.Parent != null)
					n = n.Parent;
				return (n as ChannelTreeRootNode)?.Tree;
			}
		}

		public virtual bool IsLogoPresent() { return true; }
		public virtual bool OnCustomClick() { return false; }
		public virtual bool IsHaveCustomDescription(ref bool present) { return false; }
		public virtual string GetCustomDescription() { return ""; }
		public virtual string GetCustomLogoID() { return null; }
		public virtual DateTime GetCustomUtcTime() { return DateTime.MinValue; }

		public override string ToString() { return Text; }
	}

	/// <summary>Child list of a node; adding a node makes this collection its parent.</summary>
	public class NodesCollection : List<Node>
	{
		public Node Owner;
		public NodesCollection() { }
		public NodesCollection(Node owner) { Owner = owner; }

		public new void Add(Node n) { n.ParentNodes = this; base.Add(n); }
		public new void Insert(int index, Node n) { n.ParentNodes = this; base.Insert(index, n); }
		public new void AddRange(IEnumerable<Node> list) { foreach (var n in list) Add(n); }
	}

	/// <summary>The invisible top node of a tree; its Nodes are the tree's top level.</summary>
	public class ChannelTreeRootNode : Node
	{
		public ChannelTree Tree;
		public ChannelTreeRootNode(ChannelTree tree) : base(null, EType.Root, tree) { Tree = tree; }
		public override ChannelTree ParentChannelTree { get { return Tree; } }
		/// <summary>A list's root shows the list's caption.</summary>
		public override string Text { get { return _Text ?? Tree.GetTreeCaption(); } }
	}

	/// <summary>Text line shown in an empty list: before any channel was found, or for an empty list or search.</summary>
	public class EmptyListTextNode : Node
	{
		public EmptyListTextNode(bool beforeNewChannels)
			: base(TALSALIA.Loc.g.GetString(beforeNewChannels ? "ChannelList_EmptyBeforeScan" : "ChannelList_Empty"), EType.EmptyListText, beforeNewChannels) { }
		public override bool IsLogoPresent() { return false; }
	}
}

/*
 * Carries the parameters for opening a dialog panel. Most typed properties (Node, Provider,
 * DeviceID, SchedulerItem, AnimationEffect, ChannelTree, TvSourceItem and ObjectParam) read and
 * write the single _params slot, so setting one replaces the others. Caption, Url and ErrorText2
 * likewise share StringA. The getters either use "as", which gives null on a mismatch, or cast
 * directly, so the reader must know which kind was stored.
 */
using System;
using BaseTypes;
using TALSALIA;
using TALSALIA.Engines;
using EPG;
using TALSALIA.Scheduler;
using ChList;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.Managers;
using Providers;

namespace UIC.DialogPanels
{
	public class DlgPanelInitParams
	{
		public bool ForceLeftPanelReset;

		/// <summary>
		/// Captured when the object is constructed, not when it is used.
		/// </summary>
		public BaseEngine.GraphID GraphID = BaseEngine.GraphID.Current();

		public EMenuMode MenuMode;
		public Node Node { get { return ObjectParam as Node; } set { _params = value; } }

		public Provider Provider { get { return _params as Provider; } set { _params = value; } }

		public ProvidersEngine.DialogResultAction ResultAction;

		/// <summary>
		/// Unboxes _params, and returns DeviceID.Empty only when the slot is null.
		/// </summary>
		public DeviceID DeviceID { get { if(_params != null) return (DeviceID)_params; return DeviceID.Empty; } set { _params = value; } }

		private String StringA, StringB;

		public string Caption { get { return StringA; } set { StringA = value; } }

		public string DialogText { get { return StringB; } set { StringB = value; } }

		public string Url { get { return StringA; } set { StringA = value; } }

		public string ErrorText2 { get { return StringA; } set { StringA = value; } }

		public SchedulerItem SchedulerItem { get { return (SchedulerItem)_params; } set { _params = value; } }

		/// <summary>
		/// Unboxes _params, and returns Normal only when the slot is null.
		/// </summary>
		public AnimationManager.EEffect AnimationEffect { get { if(_params != null) return (AnimationManager.EEffect)_params; return AnimationManager.EEffect.Normal; } set { _params = value; } }

		public bool BoolParam;

		public bool bShowDisableTvSource { get { return BoolParam; } }
		public MenuModels.UicMenuItem ParentItem;

		public object TagForResultOrSecondParam;

		//дополнительный параметр
		public object ObjectParam { get { return _params; } set { _params = value; } }

		private object _params;

		/// <summary>
		/// When the slot holds a Node, this returns that node's parent tree. Otherwise it returns
		/// the slot as a ChannelTree.
		/// </summary>
		public ChList.ChannelTree ChannelTree { get { if(_params is Node) return (_params as Node).ParentChannelTree; else return _params as ChannelTree; } set { _params = value; } }

		public TvSourceItem TvSourceItem { get { return _params as TvSourceItem; } set { _params = value; } }
		public SetChannelParams _SetChannelParams;

		public MenuPanelResult Result;

		public AppWindow OwnerAppWindowForPpopup;

		public NoPCL.SimpleEventHandler PopupOKEvent;
		public NoPCL.SimpleEventHandler PopupDoCloseOnwer2;
		public NoPCL.SimpleEventHandler OKCancelForControlPassword;
		public PlatformDepended.IPlatformDialogs.RenameEventHandler RenameEvent;

		public string PopupCustomText;
		public NoPCL.SimpleEventHandler PopupCustomEvent;

		public DlgPanelInitParams() { }
		public DlgPanelInitParams(EMenuMode mm) { MenuMode = mm; }
		public DlgPanelInitParams(EMenuMode mm, Node node) { MenuMode = mm; Node = node; }
		public DlgPanelInitParams(AnimationManager.EEffect hm) { AnimationEffect = hm; }
		public DlgPanelInitParams(Provider prov) { Provider = prov; }
		public DlgPanelInitParams(Provider prov, ProvidersEngine.DialogResultAction ra) { Provider = prov; ResultAction = ra; }
	}
}

/*
 * Builds the properties panel for one channel tree passed in through the init params, where the
 * user edits its caption, list style, number and satellite-position display, grouping, sort order
 * and the scan points that feed it. The constructor creates only the controls that the tree's
 * capabilities and the platform allow, so many fields stay null and ApplyOptions checks each one
 * before reading it. ApplyOptions writes the UI values back into the tree parameters and picks one
 * rebuild kind to run. It refreshes the tree's view when one is returned, and saves the tree when
 * the result reports a change. Most popular trees also get a button that asks for confirmation
 * before clearing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.DialogPanels;
using ChList;
using ChList.Storage;
using BaseTypes;
using System.Linq;

using NoPCL;

namespace UIC.DialogPanels.ChListDlgPanels
{
	using ChList.Tree;
	using TALSALIA.Customization;
	using Providers;

	class ChannelListPropertiesDlgPanel : BaseDlgPanel
	{
		private ChList.ChannelTree _Tree;
		private ChList.Tree.ChListTreeParameters _TreeParams;
		/// <summary>
		/// Taken from imps.BoolParam; when set, ApplyOptions always re-sorts, recreates and
		/// regroups the tree, then saves both the tree and the whole channel list.
		/// </summary>
		private bool m_bNewFormMode;

		/// <summary>
		/// Parallel to _ScanPointsCheckBoxs: checkbox i stands for scan point i, and ApplyOptions
		/// relies on that index match.
		/// </summary>
		private List<ShortProviderID> _ScanPoints = new List<ShortProviderID>();
		private List<BaseModel2> _ScanPointsCheckBoxs = new List<BaseModel2>();

		private TextBoxModel _Caption;

		/// <summary>
		/// At most one of the two style controls is created, chosen by platform; both stay null for
		/// trees made only of local files.
		/// </summary>
		private ChannelListStyleMeldaTra _ChannelListStyleProgDVB;
		private ChListStyleForLogos _ChannelListStyleProgTV;

		private BaseModel2 _ShowNumbers;
		private BaseModel2 _ShowSatPositions;
		private BaseModel2 _OnAllScreen;
		private BaseModel2 _OnlyOneColumn;

		/// <summary>
		/// At most one of these exists: the combo when several group types are possible, the
		/// checkbox when exactly one is.
		/// </summary>
		private ChannelListGroupBy _GroupBy;
		private BaseModel2 _GroupCheckBox;
		private ChannelListSortBy _SortBy;
		/// <summary>
		/// Shows the channel and file counts; UpdateCounter fills it and runs again after a clear.
		/// </summary>
		private LabelModel _StatisticLevel;

		//===========================================================================

		public ChannelListPropertiesDlgPanel(
			ContextParams	cp,
			DlgPanelInitParams imps)
			: base(cp)
		{
			_Tree	= imps.ObjectParam as ChannelTree;
			_TreeParams = _Tree.Parameters;

			m_bNewFormMode = imps.BoolParam;

			//------

			EGroupType[] arrPossibleGr;
			// eCaps is tested for the Renumber and SatellitePresent flags; arrPossibleGr decides
			// which grouping control, if any, is shown.
			var eCaps = _Tree.Info_GetCaps(null, false, out arrPossibleGr);

			UIElementModelsViewCreator c = cp.Creator;

			bool bFavoritesTree = _Tree is FavoritesTree;
			bool bMostPopularTree = _Tree is MostPopularTree;

			_Caption = new TextBoxModel(this, c.RootGroup, Loc.g.GetString("ChName"), _Tree.GetTreeCaption(), "cap", null);
			_Caption.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);


			UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);

			// Set whenever an option is added to the style block, so the divider below appears
			// only when that block is not empty.
			bool bDrawDivAfterSorting = false;

			if (GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
			{
				if (!_Tree.Parameters.IsOnlyLocalFiles())
				{
					bDrawDivAfterSorting = true;
					_ChannelListStyleProgDVB = new ChannelListStyleMeldaTra(this, _Tree.Parameters);
					_ChannelListStyleProgDVB.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);

					// Offered only when the tree can renumber; its initial state is the Numbers
					// bit of the current number mode.
					if ((eCaps & EListCaps.Renumber) != 0)
					{
						_ShowNumbers = new BaseModel2(this, Loc.g.GetString("Show numbers"),
							(_TreeParams.m_ChannelNumberMode & EChannelNumberMode.Numbers) != 0, null, null);
					}
				}

				if ((eCaps & EListCaps.SatellitePresent) != 0)
				{
					bDrawDivAfterSorting = true;
					_ShowSatPositions = new BaseModel2(this, Loc.g.GetString("Show satellite positions"),
						(_TreeParams.m_ChannelNumberMode & EChannelNumberMode.SatPositions) != 0, null, null);
				}
			}
			else
			{
				if (!_Tree.Parameters.IsOnlyLocalFiles())
				{
					bDrawDivAfterSorting = true;
					_ChannelListStyleProgTV = new ChListStyleForLogos(this);

					// The all-screen option appears only when the display state rules out the
					// extended-width panel.
					if (!OwnerAppWindow.DisplayState.bIsPossibleForExtWidthPanel)
					{
						_OnAllScreen = new BaseModel2(this, Loc.g.GetString("ChList on all screen"),
													  Options.GetChListOnAllScreen(OwnerAppWindow), null, null);
					}
				}

				if (GlobalUI.IsGridChannelListPossible)
				{
					bDrawDivAfterSorting = true;

					_OnlyOneColumn = new BaseModel2(this, Loc.g.GetString("Always one column"),
												  Options.bForceOneColumnList, null, null);
				}
			}

			if (bDrawDivAfterSorting)
			{
				UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);
			}

			//-----

			if (arrPossibleGr != null && arrPossibleGr.Length != 0)
			{
				// Example: two or more possible group types give the combo, exactly one gives an
				// on/off checkbox, and a null or empty array gives no control, so
				// GetGroupTypeFromUI keeps the stored type.
				if (arrPossibleGr.Length > 1)
				{
					_GroupBy = new ChannelListGroupBy(this, _Tree);
					_GroupBy.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
				}
				else
				{
					_GroupCheckBox = new BaseModel2(this, Loc.g.GetString("EnableGroup"),
						_Tree.Parameters.m_GroupType != EGroupType.None, null, null);
				}
			}

			// A most popular tree hands null instead of the tree to the sort control.
			_SortBy = new ChannelListSortBy(this, _TreeParams,
				bMostPopularTree ? null : _Tree);
			
			_SortBy.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);

			UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);

			// Favorites and most popular trees skip the scan point section, leaving
			// _ScanPointsCheckBoxs empty.
			if (!bFavoritesTree && !bMostPopularTree)
			{
				//------

				List<Channel> rLC2 = ChList.ChannelList._m.GetSubChannelListProc(ESubListType.All, null, null);

				_ScanPoints = InfoFunctions.GetScanPoints(rLC2);

				// Checkboxes appear only with more than one scan point; otherwise the list stays
				// empty and ApplyOptions leaves the tree's scan points as they are.
				if (_ScanPoints.Count > 1)
				{
					foreach (ShortProviderID ii in _ScanPoints)
					{
						var cm = new BaseModel2(this, ProvidersManager.stGetProviderCaptionByShortProviderID(ii),
							_Tree.Parameters.IsScanPointPresent(ii), null, null);

						_ScanPointsCheckBoxs.Add(cm);
					}

					// Only the points found in the channel list are searched; saved points
					// appended below sit past iCountBase.
					int iCountBase = _ScanPoints.Count;

					// Saved scan points that no longer occur in the channel list are appended
					// ticked, so they are kept unless the user unticks them.
					foreach (ShortProviderID sp in _Tree.Parameters.GetScanPoints())
					{
						bool bFound = false;

						for (int i = 0; !bFound && (i < iCountBase); i++)
						{
							var sp2 = _ScanPoints[i];
							// Two scan points match when device id, LNB and position are all
							// equal.
							if (sp2.m_DeviceID.Compare(sp.m_DeviceID) == 0 &&
								sp2.m_Lnb == sp.m_Lnb &&
								sp2.m_Position == sp.m_Position)
							{
								bFound = true;
							}
						}

						if (!bFound)
						{
							_ScanPoints.Add(sp);

							var cm = new BaseModel2(this, ProvidersManager.stGetProviderCaptionByShortProviderID(sp),
								true, null, null);

							_ScanPointsCheckBoxs.Add(cm);
						}
					}
				}

				//-----------

				if (_ScanPoints.Count > 1)
				{
					UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);
				}
			}

			_StatisticLevel = new LabelModel(this, c.RootGroup, "", false, false, false);

			UpdateCounter();

			//--

			if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
			{
				new LabelModel(this, c.RootGroup, _Tree.Parameters.m_FileName, false, false, false);
			}
			
			if (bMostPopularTree)
			{
				new ButtonModel(this, c.RootGroup, Loc.g.GetString("Channel_numbers_Clear"),
					"",
					ClearClick, true, false);
			}
		}

		//===========================================================================

		private void UpdateCounter()
		{
			// Example: 12 channels and 0 files give "12" plus the localized channels word; 12 and
			// 3 join both parts with a space; 0 and 0 give the localized empty text.
			_Tree.Info_GetStatistic(out int counter, out int files);

			string cap = "";
			if (counter > 0)
			{
				cap = string.Format("{0} {1}", counter, Loc.g.GetString("FolderInfo_channels"));
			}

			if (files > 0)
			{
				if (cap != "")
				{
					cap += " ";
				}
				cap += string.Format("{0} {1}", files, Loc.g.GetString("FolderInfo_files"));
			}

			if (cap == "")
			{
				cap = Loc.g.GetString("VOD_Empty");
			}

			_StatisticLevel.SetText(cap);
		}

		//===========================================================================

		public override string GetCaption()
		{
			return Loc.g.GetString("List properties");
		}

		//===========================================================================

		private enum EChangeResult
		{
			None,
			Resort,
			Regroup,
			Recreate,
		}

		//===========================================================================

		public override EApplyDialogResult ApplyOptions()
		{
			var eRes = EChangeResult.None;

			// Old mode kept to decide later whether the nodes need refreshing and whether to
			// report Changed.
			var nmode = _TreeParams.m_ChannelNumberMode;

			// The mode is rebuilt from the checkboxes, and a missing checkbox counts as unticked.
			// Example: only satellite positions ticked gives SatPositions, while nothing ticked
			// gives NoEpgStateAndNumbersField instead of None.
			_TreeParams.m_ChannelNumberMode = EChannelNumberMode.None;

			if (_ShowSatPositions != null && _ShowSatPositions.GetValueFromUI())
			{
				_TreeParams.m_ChannelNumberMode |= EChannelNumberMode.SatPositions;
			}

			if (_ShowNumbers != null && _ShowNumbers.GetValueFromUI())
			{
				_TreeParams.m_ChannelNumberMode |= EChannelNumberMode.Numbers;
			}

			if (_TreeParams.m_ChannelNumberMode == EChannelNumberMode.None)
			{
				_TreeParams.m_ChannelNumberMode = EChannelNumberMode.NoEpgStateAndNumbersField;
			}


			// bNewCompact is false when the style control is absent, which clears the flag;
			// bNewCompact2 is true when the flag flips.
			var bNewCompact = _ChannelListStyleProgDVB != null && _ChannelListStyleProgDVB.IsCompact();
			var bNewCompact2 = (((_TreeParams.m_TreeFlags & ETreeFlags.CompactStyle) != 0) != bNewCompact);

			// Only the CompactStyle bit is replaced; every other tree flag is kept.
			_TreeParams.m_TreeFlags = (_TreeParams.m_TreeFlags & ~ETreeFlags.CompactStyle) |
				(bNewCompact ? ETreeFlags.CompactStyle : ETreeFlags.None);



			//===============================================================================

			if (_SortBy.GetUIMode() != _TreeParams.m_SortType)
			{
				eRes = EChangeResult.Resort;
			}

			if (_ChannelListStyleProgTV != null)
			{
				_ChannelListStyleProgTV.OnOK();
			}

			// Collects the ticked scan points by index from the parallel lists.
			if (_ScanPointsCheckBoxs.Count > 0)
			{
				var al = new List<ShortProviderID>();

				for (int i = 0; i < _ScanPointsCheckBoxs.Count; i++)
				{
					var ii = _ScanPointsCheckBoxs[i];

					if (ii.GetValueFromUI())
					{
						al.Add(_ScanPoints[i]);
					}
				}

				var alBase = _Tree.Parameters.GetScanPoints();

				// Recreate when nothing was saved and something is ticked, when the counts differ,
				// or when any ticked point is not saved. Example: saved {A,B} and ticked {A,C}
				// gives Recreate because C is missing.
				if (alBase.Count == 0)
				{
					if (al.Count > 0)
					{
						eRes = EChangeResult.Recreate;
					}
				}
				else
				{
					if (al.Count != alBase.Count)
					{
						eRes = EChangeResult.Recreate;
					}
					else
					{
						for (int i = 0; i < al.Count; i++)
						{
							if (!_Tree.Parameters.IsScanPointPresent(al[i]))
							{
								eRes = EChangeResult.Recreate;
								break;
							}
						}
					}
				}

				// Stored even when the selection is unchanged.
				_Tree.Parameters.SetScanPoints(al);
			}

			//==================================================================================

			var lc = ChList.ChannelList._m.GetSubChannelListProc(ESubListType.All, null, null);

			if (m_bNewFormMode)
			{
				_TreeParams.m_SortType = _SortBy.GetUIMode();
				_Tree.Creator_RecreateDynamicTreeWithoutSave(lc);

				// Here eRes only matters for the refresh and caption steps below; the rebuild runs
				// regardless.
				var grType = GetGroupTypeFromUI();

				if (_Tree.Parameters.m_GroupType != grType)
				{
					eRes = EChangeResult.Regroup;
				}

				_Tree.Creator_Regroup(grType);

				_Tree.Save(null);
				ChList.ChannelList._m.Save(new ChList.SaveParameters());
			}
			else
			{
				var grType = GetGroupTypeFromUI();

				if (_Tree.Parameters.m_GroupType != grType)
				{
					eRes = EChangeResult.Regroup;
				}

				// Stored even when the switch below runs no rebuild.
				_Tree.Parameters.m_GroupType = grType;


				// Only one rebuild kind runs here; a regroup or a rebuild sorts by the sort chosen with it.
				switch (eRes)
				{
					case EChangeResult.None:
						break;

					case EChangeResult.Resort:
						_Tree.Creator_Sort(_SortBy.GetUIMode());
						break;

					case EChangeResult.Regroup:
						_TreeParams.m_SortType = _SortBy.GetUIMode();
						_Tree.Creator_Regroup(grType);
						break;

					case EChangeResult.Recreate:
						_TreeParams.m_SortType = _SortBy.GetUIMode();
						_Tree.Creator_RecreateDynamicTree(lc);
						break;
				}
			}

			// itree may be null; every use below checks for that first.
			IUIChannelTree itree = ChList.ChannelList._m.GetUiChannelTreeIfCurrent(_Tree);

			// Most popular settings are saved and the list recreated; otherwise the visible nodes
			// refresh in place only when no rebuild ran but the number mode changed.
			if (_Tree is MostPopularTree)
			{
				ChListOptions._m.m_MostPopularSettings.Save();
				TreesManager.GetMostPopularList().TotalRecreate2();
			}
			else if (eRes == EChangeResult.None && nmode != _TreeParams.m_ChannelNumberMode && itree != null)
			{
				itree.RefreshDataInNodes(null);
			}

			// A compact-style flip updates the view's style and makes the caller redraw
			// everything.
			if (bNewCompact2 && itree != null)
			{
				itree.UpdateStyle();
			}

			var res2 = (bNewCompact2 ? EApplyDialogResult.RedrawAll : EApplyDialogResult.None);

			if (_Tree.GetTreeCaption() != _Caption.GetValueFromUI())
			{
				_Tree.SetTreeCaption(_Caption.GetValueFromUI());

				itree?.OnChangeCaption(_Caption.GetValueFromUI(), _Tree);
				res2 |= EApplyDialogResult.Changed;
			}

			if (_TreeParams.m_ChannelNumberMode != nmode)
			{
				res2 |= EApplyDialogResult.Changed;
			}

			// These options go to Options and do not affect res2 or the tree save.
			if (_OnAllScreen != null)
			{
				Options.SetChListOnAllScreen(OwnerAppWindow, _OnAllScreen.GetValueFromUI());
			}

			if (_OnlyOneColumn != null)
			{
				Options.bForceOneColumnList = _OnlyOneColumn.GetValueFromUI();
			}

			//---------------------------------

			if (res2 != EApplyDialogResult.None)
			{
				_Tree.Save(null);
			}

			return res2;
		}

		//===========================================================================

		private EGroupType GetGroupTypeFromUI()
		{
			// The combo wins, then the checkbox; with neither, the stored group type is kept.
			if (_GroupBy != null)
			{
				return _GroupBy.GetUIMode();
			}

			if (_GroupCheckBox != null)
			{
				//-----

				var arr = _Tree.Info_CollectGroupsFromTree();

				if (_GroupCheckBox.GetValueFromUI() == false)
				{
					return EGroupType.None;
				}
				else if (arr[0] == EGroupType.None && arr.Length > 1)
				{
					return arr[1];
				}
				else
				{
					return arr[0];
				}
			}

			return _Tree.Parameters.m_GroupType;
		}
		//===========================================================================
		private void ClearClick(object ev, EventArgs eventArgs)
		{
			// DoClearTree is passed as the callback of the confirmation box.
			ShortFunctions.MessageBox_Dlg(Loc.g.GetString("Caption_Confirmation"),
				Loc.g.GetString("Do you wish to clear channels"),
				DoClearTree,
				OwnerAppWindow);

		}

		private void DoClearTree()
		{
			MostPopularTree.ClearMostPopular();
			// The label is refreshed so the panel shows the cleared counts.
			UpdateCounter();
		}

		//===========================================================================

	}
}

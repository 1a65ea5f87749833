/*
 * Builds VOD menus into a UicMenuItemList in a fixed order: entries for the current node (open,
 * information, favorite), then the genre, favorites and sort selectors, Home, an optional sub menu
 * and Back to channel. The EMenuType and withSubMenu arguments decide which entries appear. They
 * also decide whether genre and sort choices are nested submenus or single items that open a
 * platform list dialog. ShowLongPressMenu reuses Create to get a flat list of captions for such a
 * dialog. ShowGenres and ShowSort fill that dialog from UicVodManager._m after a short pause.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static TALSALIA.Loc;
using UIC.AppWindows;
using UIC.MenuModels;
using VOD;
using UIC.PopupDialogs;
using UIC.RightSide.UicVOD;
using TALSALIA.Customization;
using UIC.LeftSide;
using UIC.ChannelList.Search;
using UIC.Actions;
using static UIC.PlatformDepended.API;

namespace UIC.RightSide.UicVOD
{
    public class VodMenu
    {
		/// <summary>
		/// currentVodNode may be null, and then only the general entries from the genres onward are
		/// added. A null VodContextMenuOwner leaves out the Favorite entry.
		/// </summary>
		public static void Create(UicMenuItemList list, bool withSubMenu, IVodContextMenuOwner VodContextMenuOwner, EMenuType mt, VodNode currentVodNode = null)
		{
			var wnd = list.OwnerAppWindow;

            if (currentVodNode != null)
            {
                // With ready child data, OpenChannel becomes a two-level list: one sublist per
                // child, with one item per grandchild that opens it. Parent links are set on each
                // child and grandchild as it is visited.
                if (currentVodNode.Childs != null && currentVodNode.IsDataReady2())
                {

                    UicMenuItemList mounts = new UicMenuItemList(wnd);

                    int _count = 0;
                    foreach (var f in currentVodNode.Childs)
                    {
                        f.Parent = currentVodNode;

                        UicMenuItemList mount = new UicMenuItemList(wnd);
                        if (f.Childs != null)
                        {
                            _count += f.Childs.Count;
                            foreach (var c in f.Childs)
                            {
                                c.Parent = f;
                                mount.AddProcItem(c.GetCaption(), () =>
                                {
                                    UicVodManager._m.OnItemClick(c, UicVodManager.EOpenMode.Open);
                                });
                            }
                        }

                        mounts.AddSubList(f.GetCaption(), mount);
                    }

                    // More than one group keeps both levels. Exactly one is flattened to its own
                    // items, so a single child with three entries shows those three directly. With
                    // no children, nothing is added.
                    if (mounts.Count > 1)
                        list.AddSubList(g.GetString("OpenChannel"), mounts);
					else if (mounts.Count > 0)
						list.AddSubList(g.GetString("OpenChannel"), mounts[0].SubList);
                }
                else
                {
                    // Without ready children, OpenChannel opens the node itself.
                    list.AddProcItem(g.GetString("OpenChannel"), () =>
                    {
                        UicVodManager._m.OnItemClick(currentVodNode, UicVodManager.EOpenMode.Open);
                    });
                }

                // Information and Favorite apply only to films and serial folders, and a separator
                // closes this node section.
                if (currentVodNode.Item is VodFilm || currentVodNode.Item is VodSerialFolder)
                {
                    list.AddProcItem(g.GetString("Information"), () =>
                    {
                        UicVodManager._m.OpenVodInfo(currentVodNode);
                    });

                    if (GlobalUI.IsVodFavoritesSupported)
					{
                        IVodFavorites favList = UicVodManager._m.VodProcessor.GetVodFavoritesList();

                        if (favList != null && VodContextMenuOwner != null)
                        {
                            // Toggles membership and tells the owner so it can refresh the node's
                            // favorite attribute. The checked state is read once, when the menu is
                            // built.
                            UicMenuItem itemFavorites = list.AddProcItem(g.GetString("Favorite"), () =>
                            {
                                if (favList.Contains(currentVodNode))
                                {
                                    favList.Remove(currentVodNode);
                                }
                                else
                                {
                                    favList.Add(currentVodNode);
                                }

                                VodContextMenuOwner.IVodContextMenuOwner_UpdateItemFavoriteAttr(currentVodNode);
                            });
                            itemFavorites.IsCheckable = true;
                            itemFavorites.Checked = favList.Contains(currentVodNode);
                        }
                    }


                    list.AddSeparatorMark();
                }
            }

            if (UicVodManager._m != null)
            {
                var grs = UicVodManager._m.GetGenresWithAllGenresIfNeed();
                if (grs != null && grs.Count > 0)
                {
                    // The current genre is used to check the matching entry, compared by ID.
                    VodGenre curGenre = UicVodManager._m.VodProcessor.GetLastGenreInPath();

                    if (withSubMenu)
                    {
                        UicMenuItemList genres = new UicMenuItemList(wnd);
                        foreach (var g in grs)
                        {
                            UicMenuItem i = genres.AddProcItem(g.Caption, () =>
                            {
                                UicVodManager._m.VodProcessor.DoSelectGenre(g);
                            });

                            if (g.ID == curGenre.ID)
                            {
                                i.SetChecked(true);
                            }
                        }

                        list.AddSubList(g.GetString("Genres"), genres);
                    }
                    else
                    {

                        // Without submenus, the entry opens a list dialog through ShowGenres.
                        list.AddProcItem(g.GetString("Genres"), () =>
                        {
                            ShowGenres();
                        });
                    }
                }

                if (GlobalUI.IsVodFavoritesSupported)
                {
                    // The state is captured when the menu is built, so the click switches to the
                    // opposite of what was shown.
                    bool f = UicVodManager._m.VodProcessor.IsFavoritesListSelected();
                    UicMenuItem i = list.AddProcItem(g.GetString("ChannelListCaption_Favorites"), () =>
                    {
                        UicVodManager._m.VodProcessor.SelectFavoritesList(!f);
                    });
                    i.IsCheckable = true;
                    i.Checked = f;
                }

                var sorts = UicVodManager._m.VodProcessor.GetSortTypes();
                if (sorts != null && sorts.Count > 0)
                {
                    if (withSubMenu)
                    {
                        UicMenuItemList genres = new UicMenuItemList(wnd);
                        foreach (var st in sorts)
                        {
                            UicMenuItem i = genres.AddProcItem(st.Caption, () =>
                            {
                                UicVodManager._m.VodProcessor.SelectSortBy(st);
                            });

                            // Here the active sort is matched with IsSame, while ShowSort compares
                            // Type.
                            if (UicVodManager._m.VodProcessor.GetCurrentSortType().IsSame(st))
                            {
                                i.SetChecked(true);
                            }
                        }

                        list.AddSubList(g.GetString("Sort By"), genres);
                    }
                    else
                    {
                        list.AddProcItem(g.GetString("Sort By"), () =>
                            {
                                ShowSort();
                            });
                    }
                }
            }

            list.AddProcItem(g.GetString("Teletext_Home"), () =>
            {
                UicVodManager._m.VodProcessor.GoHome();
            });


            // A direction sub menu is added when the window header is hidden, except for the top
            // menu. The header menu opens upward, and every other type opens downward.
            if (!list.OwnerAppWindow.AppWindowHeaderApi.IsVisible() && mt != EMenuType.TopMenu)
			{
                EMenuMode n = mt == EMenuType.AppHeaderMenu ? EMenuMode.DirectionUp : EMenuMode.DirectionDown;
                list.AddSubMenu(n);
            }


			// Only OpenByRCKey, AppHeaderMenu and TopMenu get Back to channel; NodeContextMenu and
			// Other do not.
			switch (mt)
			{
				case EMenuType.OpenByRCKey:
				case EMenuType.AppHeaderMenu:
				case EMenuType.TopMenu:

					list.AddProcItem(g.GetString("Back to channel"), () =>
					{
                        Actions.Items.LastChannel.BackToChannelClick();
                    });
					break;
			}
		}

        /// <summary>
        /// Where the menu was opened from; it steers the sub menu direction and whether Back to
        /// channel is added.
        /// </summary>
        public enum EMenuType
        {
            OpenByRCKey,
            NodeContextMenu,
            AppHeaderMenu,
            TopMenu,
            Other
        };

        /// <summary>
        /// Builds the menu flat and without an owner, so Favorite is left out, then shows its
        /// top-level captions in a platform list with -1 as the selected index. Choosing a row
        /// raises that item's action. OpenChannel can still be a sublist here, because withSubMenu
        /// affects only genres and sort.
        /// </summary>
        public static void ShowLongPressMenu(AppWindow wnd, VodNode item)
        {
            UicMenuItemList list = new UicMenuItemList(wnd);
            Create(list, false, null, EMenuType.OpenByRCKey, item);

            List<string> names = new List<string>();
            foreach (var it in list)
                names.Add(it.Text);

            UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(names, -1, "", (int index) =>
                {
                    list[index].RaiseAction(index);
                }, true);
        }

        public static void ShowGenres()
        {
            // The dialog is built on the UI thread after a 300 ms pause on a pool thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(300);

                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    var ls = new List<string>();
                    var grs = UicVodManager._m.GetGenresWithAllGenresIfNeed();
                    VodGenre curGenre = UicVodManager._m.VodProcessor.GetLastGenreInPath();

                    // idx is the position of the current genre in the dialog, or -1 when none
                    // matches; if the current genre is the third one, idx is 2.
                    int idx = -1;
                    foreach (var g in grs)
                    {
                        if (curGenre.ID == g.ID)
                        {
                            idx = ls.Count;
                        }
                        ls.Add(g.Caption);
                    }

                    UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(ls, idx, "", (int index) =>
                        {
                            // Indexes the same grs list the captions came from, so a row index
                            // maps straight to its genre.
                            UicVodManager._m.VodProcessor.DoSelectGenre(grs[index]);
                        }, true);
                });
            });
        }

        public static void ShowSort()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(300);

                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    var ls = new List<string>();
                    var grs = UicVodManager._m.VodProcessor.GetSortTypes();

                    int idx = -1;
                    foreach (var g in grs)
                    {
                        // The current sort is read again on each pass and matched by Type.
                        if (g.Type == UicVodManager._m.VodProcessor.GetCurrentSortType().Type)
                        {
                            idx = ls.Count;
                        }
                        ls.Add(g.Caption);
                    }

                    UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(ls, idx, "", (int index) =>
                    {
                        UicVodManager._m.VodProcessor.SelectSortBy(grs[index]);
                    }, true);
                });
            });
        }

        /// <summary>
        /// Callback contract for the menu's owner; Create calls only UpdateItemFavoriteAttr, after
        /// a favorite toggle.
        /// </summary>
        public interface IVodContextMenuOwner
        {
            VodNode IVodContextMenuOwner_GetCurrentItem();
            void IVodContextMenuOwner_UpdateItemFavoriteAttr(VodNode node);
        }
    }
}

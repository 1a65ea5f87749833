/*
 * Names UI images by string id and keeps the skin's image file paths. A '#' in front of an id
 * marks the disabled form of that image, which IsDisabledImage detects. ApplyValue turns skin file
 * names into paths under UIImageFolder and stores them in the Skin_ fields; UicReset fires
 * OnResetCache and then clears those paths. GetAttrUIImage maps channel attributes to the ids
 * declared here.
 */
using NoPCL;
using System;
using System.IO;
using TALSALIA.Customization;
using UIC.ChannelList;
using UIC.AppWindows;
using EPG.Data;

namespace UIC
{
    public class UIImages
    {
        public static string UIImageFolder = null;

        /// <summary>
        /// Prefixing an id with this character names the disabled variant of the same image, e.g.
        /// "#lock_crypted".
        /// </summary>
        public const char DISABLED_CHAR = '#';

        public const string menu_back = "menu_back";
        public const string menu_ind_report = "menu_ind_report";
        public const string menu_ind_update = "menu_ind_update";
        public const string menu_search = "menu_search";

        public const string menu_resize_vertical = "menu_resize_vertical";
        public const string menu_resize_horizontal = "menu_resize_horizontal";

        public const string menu_edit_list_mode = "menu_edit_list_mode";

        public const string menu_mic = "menu_mic";

        public const string menu_pined = "menu_pined";
        public const string menu_unpined = "menu_unpined";

        public const string menu_guide = "menu_guide";
        public const string equalizer = "equalizer";
        public const string equalizer_off = "equalizer_off";
        public const string equalizer_spectrum = "equalizer_spectrum";

        /// <summary>
        /// The disabled form of equalizer_spectrum, written as a literal rather than built from the
        /// constant.
        /// </summary>
        public static string equalizer_spectrum_impossible => "#equalizer_spectrum";

        public const string toolbar_now = "toolbar_now";
        public const string toolbar_tv = "toolbar_tv";
        public const string toolbar_close_osd = "toolbar_close_osd";
        public const string toolbar_subtitles = "toolbar_subtitles";
        public const string toolbar_teletext = "toolbar_teletext";
        public const string toolbar_audio_plus = "toolbar_audio_plus";
        public const string toolbar_video_plus = "toolbar_video_plus";

        public const string toolbar_cast_work = "toolbar_cast_work";
        public const string toolbar_cast_allow = "toolbar_cast_allow";

        public const string lock_parent_control = "lock_parent_control";
        public const string lock_crypted = "lock_crypted"; 
        /// <summary>
        /// Built on each access from lock_crypted, giving "#lock_crypted".
        /// </summary>
        public static string lock_crypted_disabled => "#" + lock_crypted;

        /// <summary>
        /// Unlike its neighbours this is a mutable static, so it can be reassigned at run time.
        /// </summary>
        public static string dlg_password = "dlg_password";

        public const string toolbar_menu = "toolbar_menu";
        public const string toolbar_menu_list = "toolbar_menu_list";

        public const string toolbar_record = "toolbar_record";

        public const string toolbar_mute_off = "toolbar_mute_off";
        public const string toolbar_mute = "toolbar_mute";

        public const string radio_button = "radio_button";

        public const string dlg_minus_arrow_left = "dlg_minus_arrow_left";
        public const string dlg_plus_arrow_right = "dlg_plus_arrow_right";
        public const string dlg_minus_arrow_down = "dlg_minus_arrow_down";
        public const string dlg_plus_arrow_up = "dlg_plus_arrow_up";

        public const string control_play = "control_play";
        public const string control_pause = "control_pause";
        public const string control_start = "control_start";
        public const string control_prev = "control_prev";
        public const string control_next = "control_next";
        public const string control_end = "control_end";
        public const string control_record = "control_record";

        public const string list_archive = "list_archive";
        public const string list_favorite = "list_favorite";
        /// <summary>
        /// This id has no '#' prefix, so IsDisabledImage returns false for it, unlike
        /// list_dislike_disabled.
        /// </summary>
        public const string list_favorite_disabled = "list_favorite_disabled";
        public const string list_folder = "list_folder";
        public const string list_tv = "list_tv";
        public const string list_radio = "list_radio";

        public const string list_folder_fav = "list_folder_fav";
        public const string list_folder_rec = "list_folder_rec";
        public const string list_openurl = "list_openurl";
        public const string list_folder_history = "list_folder_history";
        public const string vod = "vod";
        public const string list_dislike = "list_dislike";
        public static string list_dislike_disabled => "#" + list_dislike;

        public const string view_check_checked_disabled = "view_check_checked_disabled";
        public const string view_check_checked_enabled = "view_check_checked_enabled";
        public const string view_check_unchecked_enabled = "view_check_unchecked_enabled";
        public const string view_check_unchecked_disabled = "view_check_unchecked_disabled";

        /// <summary>
        /// Some constant names differ from their ids (window_min, icon), so search by value when
        /// matching image files.
        /// </summary>
        public const string window_minimization = "window_min";
        public const string window_fullscreen = "window_fullscreen";
        public const string window_close = "window_close";

        public const string app_icon = "icon";

        public const string progdvb_stop = "progdvb_stop";
        public const string progdvb_options = "progdvb_options";
        public const string progdvb_scheduler = "progdvb_scheduler";
        public const string progdvb_mosaic = "progdvb_mosaic";
        public const string progdvb_openfile = "progdvb_openfile";
        public const string progdvb_down_arrow = "progdvb_down";
        public const string progdvb_pip = "progdvb_pip";
        public const string progdvb_tvwindow = "progdvb_tvwindow";

        public const string progdvb_radio_red = "progdvb_radio_red";
        public const string progdvb_tv_free = "progdvb_tv_free";

        public const string progdvb_radio_free = "progdvb_radio_free";
        public const string progdvb_tv_red = "progdvb_tv_red";

        public const string progdvb_list_bin_white = "progdvb_list_bin_white";
        public const string progdvb_list_bin_grey = "progdvb_list_bin_grey";

        /// <summary>
        /// Checks only the first character; an empty id throws IndexOutOfRangeException and a null
        /// id throws NullReferenceException.
        /// </summary>
        public static bool IsDisabledImage(string id)
        {
            return id[0] == DISABLED_CHAR;
        }

        /// <summary>
        /// Full skin image paths; null until ApplyValue sets them and null again after UicReset.
        /// </summary>
        public static string Skin_Timeshift_CursorNormal = null;
        public static string Skin_Timeshift_CursorTouched = null;
        public static string Skin_BackImageFileName = null;

        public const double DISABLED_OPACITY_VALUE = 0.3;

        /// <summary>
        /// Null or empty names come back unchanged, so an empty skin value clears the path.
        /// Otherwise the name is joined to UIImageFolder, e.g. folder "skins" and "cur.png" give
        /// "skins/cur.png" with the platform separator; a rooted name comes back as is, and a null
        /// folder with a non-empty name throws ArgumentNullException.
        /// </summary>
        private static string GetFullFileName(string name)
        {
            if(string.IsNullOrEmpty(name))
            {
                return name;
            }
            return Path.Combine(UIImageFolder, name);
        }

        /// <summary>
        /// Handles three image keys and returns false for any other name. TsCursorTouchedImg and
        /// TsCursorNormalImg are the keys Dimentions.SaveToText writes empty.
        /// </summary>
        public static bool ApplyValue(string name, string value)
        {
            switch (name)
            {
                case "ImageFileName":
                    {
                        // Only the resolved path is stored; nothing is loaded here.
                        var bitmapImage = GetFullFileName(value);

                        Skin_BackImageFileName = bitmapImage;
                    }
                    break;
                case "TsCursorTouchedImg":
                    Skin_Timeshift_CursorTouched = GetFullFileName(value);
                    break;
                case "TsCursorNormalImg":
                    Skin_Timeshift_CursorNormal = GetFullFileName(value);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The cache handler runs before the paths are cleared, so it still sees the old skin
        /// paths.
        /// </summary>
        public static void UicReset()
        {
            if(OnResetCache!=null)
            {
                OnResetCache();
            }
            Skin_Timeshift_CursorNormal = null;
            Skin_Timeshift_CursorTouched = null;
            Skin_BackImageFileName = null;
        }

        /// <summary>
        /// A plain field: assigning it replaces any earlier handler.
        /// </summary>
        public static System.Action OnResetCache = null;
        
        /// <summary>
        /// Returns the enabled id for each listed attribute; Selected and Unselected map to the
        /// enabled checkbox images, and any other value gives "".
        /// </summary>
        public static string GetAttrUIImage(EAttrImage attr)
        {
            switch (attr)
            {
                case EAttrImage.Archive:
                    return list_archive;
                case EAttrImage.Favorites:
                    return list_favorite;
                case EAttrImage.ParentControl:
                    return lock_parent_control;
                case EAttrImage.Crypted:
                    return lock_crypted;
                case EAttrImage.Dislike:
                    return list_dislike;
                case EAttrImage.Selected:
                    return view_check_checked_enabled;
                case EAttrImage.Unselected:
                    return view_check_unchecked_enabled;
                default:
                    return "";
            }
        }
    }
}

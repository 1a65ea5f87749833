/*
 * Loads the skin named in the options into the shared appearance settings. ApplySkin first resets
 * colors, dimensions, background geometry and image settings to their defaults. If the skin file
 * exists in g_SkinFolder, its key=value lines are parsed and skin mode is switched on. Each line
 * goes to the first of four managers that accepts its key. The image folder follows the skin
 * file's name, or else falls back to the application's ProgResources\Images. SaveExample writes
 * the current values in the same line format.
 */
using System;
using Tools;
using UIC;
using TALSALIA.UI;
using System.Linq;
using ProgSharedRes;
using System.Collections.Generic;
#nullable enable

namespace ProgSharedRes
{
    class WFSkinManager : TALSALIA.Managers.SkinManager
    {
        public virtual void UpdateAppBackgroudColor()
        {
        }

        public void ResetAllValues2()
        {
            MyColors.ResetValues2(UIC.Options.ColorScheme == UIC.Options.EColorScheme.Light);
            UIC.Dimentions.ResetValues();

            WFBackgroudManager.ResetSkin();
            UIImagesManager.Reset();
        }

        public void ApplySkin()
        {
            try
            {
                // Resetting before parsing keeps keys that the new skin omits from keeping the
                // previous skin's values.
                ResetAllValues2();

                // Skin mode stays off until the file has been parsed. If parsing throws, the catch
                // below leaves it off, along with whatever values were applied before the error.
                g_bSkinMode = false;
                String s0 = UIC.Options.SkinFileName;

                if (!String.IsNullOrEmpty(s0))
                {
                    string fileName = System.IO.Path.Combine(g_SkinFolder, s0);

                    if (System.IO.File.Exists(fileName))
                    {
                        // For example, a skin file "Dark.skin" in folder F takes its images from
                        // F\Dark.
                        UIC.UIImages.UIImageFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(s0));
                        ParseText(System.IO.File.ReadAllLines(fileName));
                        g_bSkinMode = true;
                    }
                }

                if (!g_bSkinMode)
                {
                    UIC.UIImages.UIImageFolder = System.IO.Path.Combine(MyFolders.GetApplicationPath().OpenDirInfo("ProgResources\\Images").GetPath());
                }

                MyColors.UpdateListStateValues();
            }
            catch
            {
            }

            // Runs even when loading the skin failed, so font sizes always follow the current
            // dimensions.
            if (UIC.PlatformDepended.API.DisplayPlatformApi != null)
                UIC.PlatformDepended.API.DisplayPlatformApi.UpdateFontSize();
        }

        /// <summary>
        /// Only the first '=' splits a line, so a value may contain '='. Lines with no '=', with
        /// '=' in the first position, or starting with '#' are skipped. Name and value are trimmed.
        /// Handlers are asked in a fixed order, so a name that MyColors accepts never reaches the
        /// others, and a name that no handler accepts is ignored. For example, "BGCenterX = 0.8"
        /// reaches WFBackgroudManager only after MyColors and Dimentions decline it.
        /// </summary>
        private static void ParseText(String[] text)
        {
            foreach (string rstr in text)
            {
                int pos = rstr.IndexOf('=');
                if (pos > 0 && rstr[0] != '#')
                {
                    String name = rstr.Substring(0, pos).Trim();
                    String value = rstr.Substring(pos + 1).Trim();

                    if (MyColors.ApplyValue(name, value))
                        continue;

                    if (UIC.Dimentions.ApplyValue(name, value))
                        continue;

                    if (WFBackgroudManager.ApplyValue(name, value))
                        continue;

                    if (UIC.UIImages.ApplyValue(name, value))
                        continue;
                }
            }
        }

        /// <summary>
        /// Writes the background, color and dimension sections, separated by blank lines, to a
        /// fixed file path; image settings are not included.
        /// </summary>
        public static void SaveExample()
        {
            List<string> l = new List<string>();

            WFBackgroudManager.SaveToText(l);
            l.Add("");
            MyColors.SaveToText(l);
            l.Add("");
            UIC.Dimentions.SaveToText(l);

            System.IO.File.WriteAllLines("d:\\temp\\demo.skin", l.ToArray());
        }
    }
}

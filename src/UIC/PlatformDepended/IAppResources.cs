/*
 * Abstract resource reader: a platform subclass supplies CreateStreamFromTextResources, and the
 * shared helpers here turn that stream into text or build an AppInfo.
 */
using System;
using System.IO;
using System.Reflection;
using UIC.Helpers;

namespace UIC.PlatformDepended
{
    public abstract class IAppResources
    {
        public const string ZipDefConfigs = "DefConfigs.zip";
        public abstract Stream CreateStreamFromTextResources(string name);
        public static string TxtAudioEqPresets => "ProgResources" + Path.DirectorySeparatorChar + "presets.txt";
        public static string TxtСredits => "ProgResources" + Path.DirectorySeparatorChar + "credits.txt";
        /// <summary>
        /// Appends .txt unless the name already contains it anywhere: "presets" becomes
        /// "presets.txt", while "notes.txt.old" is left as is. A null stream or any exception,
        /// including one from a null name, yields an empty string, so callers can't tell a missing
        /// resource from an empty one.
        /// </summary>
        public string ReadTextResource(string name)
        {
            try
            {
                if (name.IndexOf(".txt") < 0)
                {
                    name += ".txt";
                }
                TALSALIA.UILog.Log("ReadTextResource:"+name);
                using (var s = CreateStreamFromTextResources(name))
                {
                    if (s == null)
                    {
                        return "";
                    }
                    using (var t = new StreamReader(s))
                    {
                        return t.ReadToEnd();
                    }
                }
            }
            catch
            {
            }
            return "";
        }
        public string ReadLocalizationTextResource(string name)
        {
            // Prefixes the localization folder and a separator, then reuses ReadTextResource with
            // its .txt rule.
            name = Tools.MyFolders.ProgResourcesLoc + Path.DirectorySeparatorChar + name;
            return ReadTextResource(name);
        }

        /// <summary>
        /// The package name comes from the executing assembly's name, Name and LongName share one
        /// fixed string, and the version comes from AppVersion.Get.
        /// </summary>
        public virtual AppInfo GetAppInfo()
        {
            var a = new AppInfo();
            var ass = System.Reflection.Assembly.GetExecutingAssembly();
            var assName = ass.GetName();
            a.PackageName = assName.Name;
            a.Name = "GarroDor";
            a.LongName = a.Name;
            a.Version = AppVersion.Get();
            return a;
        }
    }
}

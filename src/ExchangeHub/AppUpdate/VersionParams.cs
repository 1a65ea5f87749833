using System.Collections.Generic;

namespace ExchangeHub.AppUpdate
{
  /// <summary>
  /// What a version check found on the site; LastVersionOnSite is empty when nothing was found.
  /// </summary>
  public class VersionParams
  {
    public string LastVersionOnSite = "";
    public string Date = "";
    public List<string> Comments = new List<string>();
    public string InstallerUrl = "";
  }
}

namespace ExchangeHub
{
  /// <summary>
  /// A guide (XMLTV) link of a provider; its alias names the guide source in the EPG base.
  /// </summary>
  public class XmlTvSource
  {
    public string Url = "";
    public string Alias = "";
    /// <summary>
    /// The link came from the header of an m3u list rather than from the user.
    /// </summary>
    public bool bFromM3u;

    /// <summary>
    /// The alias when set, else one made from the file name of the url.
    /// </summary>
    public BaseTypes.EpgAliasFileID GetAlias()
    {
      return string.IsNullOrEmpty(Alias) ? BaseTypes.EpgAliasFileID.FromFileName(Url) : new BaseTypes.EpgAliasFileID(Alias);
    }
  }
}

namespace ExchangeHub
{
  /// <summary>
  /// Outcome of a provider API command.
  /// </summary>
  public class ApiCommandErrorArgs
  {
    public enum EType
    {
      NoError = 0,
      TEXT,
      NOT_SESSION,
      CANCELED
    }

    public EType Type;
    public string ErrorText;
    /// <summary>
    /// Set by an OnError handler that wants the command sent again.
    /// </summary>
    public bool bNeedRepeat;

    public ApiCommandErrorArgs(EType type)
    {
      Type = type;
    }

    /// <summary>
    /// An error text; null or empty means no error.
    /// </summary>
    public ApiCommandErrorArgs(string errorText)
    {
      ErrorText = errorText;
      Type = string.IsNullOrEmpty(errorText) ? EType.NoError : EType.TEXT;
    }

    public string GetSomeText()
    {
      return !string.IsNullOrEmpty(ErrorText) ? ErrorText : Type.ToString();
    }
  }
}

using System;

namespace ExchangeHub
{
  /// <summary>
  /// One line of the update report: a result or an error of a background task.
  /// </summary>
  public class TaskReport
  {
    public enum EType
    {
      Result = 0,
      Error
    }

    public EType Type;
    public string Caption;
    public string Text;
    public object Tag;
    public object Tag2;
    public DateTime UtcTime = DateTime.UtcNow;
  }
}

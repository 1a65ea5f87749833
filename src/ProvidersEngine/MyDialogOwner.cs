namespace ProvidersEngine
{
  /// <summary>
  /// The window a provider dialog belongs to; the platform side derives its own owner.
  /// </summary>
  public class MyDialogOwner
  {
  }
}

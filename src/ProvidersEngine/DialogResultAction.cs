namespace ProvidersEngine
{
  /// <summary>
  /// What runs when a dialog closes; Action gets the user's answer and hands it on to the next
  /// action of the chain.
  /// </summary>
  public class DialogResultAction
  {
    private readonly DialogResultAction m_Next;

    public DialogResultAction(DialogResultAction next)
    {
      m_Next = next;
    }

    public virtual void Action(bool result)
    {
      m_Next?.Action(result);
    }
  }
}

namespace ProvidersEngine
{
  /// <summary>
  /// What runs when a dialog closes; Action gets the user's answer and hands it on to the next
  /// action of the chain.
  /// </summary>
  public class DialogResultAction
  {
    private DialogResultAction m_Next;

    public DialogResultAction(DialogResultAction next)
    {
      m_Next = next;
    }

    /// <summary>
    /// Adds an action at the end of this chain.
    /// </summary>
    public void ApplyActionChain(DialogResultAction last)
    {
      DialogResultAction a = this;
      while (a.m_Next != null)
      {
        if (a == last)
          return;
        a = a.m_Next;
      }
      if (a != last)
        a.m_Next = last;
    }

    public virtual void Action(bool result)
    {
      m_Next?.Action(result);
    }
  }
}

/*
 * Declares the EPG storage callback signatures, the now/next event order, and a two-method
 * progress interface.
 */
using System.Collections.Generic;

namespace EPG.Data;

public delegate void AfterImportEvent(EpgDataStorage storage);
public delegate void EpgChannelChangedEvent(EpgDataStorage storage, EpgChannelChangedEventArgs args);
public delegate void EpgDataChangedEvent(EpgDataStorage storage, EpgDataChangedEventArgs e);
public delegate void EpgNewTextStatusEvent(object sender, string text);
/// <summary>
/// Carries the requested age together with the list of EPG channels it applies to.
/// </summary>
public delegate void ParentControlRequestEvent(EpgDataStorage storage, int age, List<EpgChannel> channels);

/// <summary>
/// Orders events from 0 for the current one; Current is an alias of Now.
/// </summary>
public enum EEventOrder
{
	Now,
	Next,
	NextAfterNext,
	Current = Now
}

public interface IProgressDisplay
{
	void IProgressDisplay_Init(int max);
	void IProgressDisplay_Inc();
}

using System.Collections.Generic;

namespace NoPCL;

/// <summary>
/// Per-request user agent and headers; empty values leave the global ones of TaskManager in force.
/// </summary>
public class MyWebClientExtParams
{
	public string UserAgentOrEmpty = "";
	public Dictionary<string, string> CustomHeadersOrEmpty;
}

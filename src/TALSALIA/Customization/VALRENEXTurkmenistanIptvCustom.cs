namespace TALSALIA.Customization
{
	/// <summary>
	/// The VALRENEX build of the Turkmenistan IPTV customization: the common Turkmenistan behaviour.
	/// </summary>
	class VALRENEXTurkmenistanIptvCustom : TurkmenistanBaseCustom
	{
	}
}

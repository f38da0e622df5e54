/*
 * Two account titles; Scenes gives AdsManager CaldaTro.
 */
namespace AdsSDK {
	public enum AccountTitle {
		CaldaTro,
		RaldeRen
	}
}

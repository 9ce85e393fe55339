/*
 * Two connection states; NotConnected, being first, is the default (0).
 */
namespace Zalritor {
	public enum NetStatus {
		NotConnected,
		Connected
	}
}

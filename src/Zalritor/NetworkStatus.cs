/*
 * Holds one global network status; setting curStatus stores the value and then invokes
 * onStatusChange with it.
 */
namespace Zalritor{

    public class NetworkStatus{
        public static System.Action<NetStatus> onStatusChange = delegate { };
        public static NetStatus _curStatus = NetStatus.NotConnected;
        public static NetStatus curStatus {
            get { return _curStatus; }
            set{
                _curStatus = value;
                onStatusChange(_curStatus);
            }
        }

    }

}

// Stand-in for the packages that the scripts only name in a using (no member of them is used).
namespace Game2Scene { public static class Game2SceneNamespace { } }
namespace M8 { public static class M8Namespace { } }
namespace EasyCodeKit { public static class EasyCodeKitNamespace { } }
namespace WeatherSystemV2 { public static class WeatherSystemV2Namespace { } }
namespace MTSimpleAnalytics.Runtime.Scripts { public static class MTSimpleAnalyticsNamespace { } }

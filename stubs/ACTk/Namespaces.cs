// Stand-in for the Anti-Cheat Toolkit namespaces that the scripts only name in a using.
namespace CodeStage.AntiCheat.ObscuredTypes { public static class ObscuredTypesNamespace { } }
namespace ACTk { public static class ACTkNamespace { } }

using UnityEngine;

namespace Zalritor
{
	[CreateAssetMenu(fileName = "Map", menuName = "Map")]
	public class MapInfo : ScriptableObject
	{
		/// <summary>
		/// Rooms are listed only when their netVersion equals this value.
		/// </summary>
		public int netVersion = 1; // set /this/ to wait for other systems to upgrade before allowing connection
		public string name;

		public int GetNetVersion() { return netVersion; }

		public bool webGLEnabled = true;
		public bool hasTreesOption = false; // e.g. gazostadion
		public bool newRoundSpawnNearBase = true; // false = distance based
		public float respawnInBaseMinDist = 0; // pvp
		[Space(20)]
		public float flagXPRewardCoef = 1;
		[Space(10)]
		public float globalThrottleCoef = 1;
		public float globalGroundTurboCoef = 1;
		public float globalAirTurboCoef = 1;
		public float globalTankAirTurboFrict = 1;
		public float globalJumpForce = 1;
		public bool overrideForceAlwaysShowNicknames = false;

		[Header("Vehicles")]
		public bool skidmarksEnabled = true;
		public bool allowCamDistOptimization = false;
		/// <summary>
		/// 0 means no override.
		/// </summary>
		public float overrideCamFOV = 0; // 0 for no-override, otherwise FOV'

    }
}

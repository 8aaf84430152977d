// Stand-in for the Amazon GameCircle plug-in: the service is ready once it is initialised. Not Amazon's code.
using UnityEngine;

public class AGSClient
{
	static bool Ready;
	public static void SetPopUpEnabled(bool Enabled) {}
	public static void Init(bool UsesLeaderboards, bool UsesAchievements, bool UsesWhispersync) => Ready = true;
	public static bool IsServiceReady() => Ready;
}

public class GameCircleManager : MonoBehaviour {}

// Stand-in for the Google Play Games plug-in: sign-in always succeeds, and a real-time room is played by a friend who
// accepts about two seconds of game time after the room is created or accepted, and sends back what is sent to it.
// Not Google's code: only what the game's code calls.
using System.Collections;
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		public readonly RealTimeMultiplayerClient RealTime = new RealTimeMultiplayerClient();
		public static void Activate() {}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float Percent);
		void OnRoomConnected(bool Success);
		void OnLeftRoom();
		void OnPeersDisconnected(string[] ParticipantIds);
		void OnRealTimeMessageReceived(bool IsReliable, string SenderId, byte[] Data);
	}

	public class RealTimeMultiplayerClient
	{
		RealTimeMultiplayerListener Room;
		int Rooms;

		public void CreateWithInvitationScreen(uint MinOpponents, uint MaxOpponents, uint Variant, RealTimeMultiplayerListener Listener) => Open(Listener);
		public void AcceptFromInbox(RealTimeMultiplayerListener Listener) => Open(Listener);

		void Open(RealTimeMultiplayerListener Listener) {
			Room = Listener;
			Listener.OnRoomSetupProgress(20);
			(new GameObject("Room").AddComponent(typeof(MonoBehaviour)) as MonoBehaviour).StartCoroutine(Connect(++Rooms));
		}

		IEnumerator Connect(int Id) {
			yield return new WaitForSeconds(2);
			if (Id == Rooms && Room != null) Room.OnRoomConnected(true);
		}

		public void SendMessageToAll(bool Reliable, byte[] Data) {
			if (Room != null) Room.OnRealTimeMessageReceived(Reliable, "Friend", Data);
		}

		public void LeaveRoom() {
			var Left = Room;
			Room = null;
			if (Left != null) Left.OnLeftRoom();
		}
	}
}

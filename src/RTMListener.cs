/*
 * Passes Google Play Games real-time room events to a Menus instance, which must be set in
 * MenusInstance before any callback arrives. An outgoing message joins object name, function name
 * and data with a fixed separator and goes to every peer as UTF-8. Received bytes are decoded and
 * handed to GameCenterReceiveMessage. A successful connection sets the room flag, hides the
 * loading screens and starts the found-match coroutine.
 */
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

public class RTMListener : RealTimeMultiplayerListener
{
	public Menus MenusInstance;
	
	public virtual void GameServicesSendMessage(string ObjectName, string FunctionName, string Data, bool Important) {
		var Message = ObjectName + "~~_~~_~~" + FunctionName + "~~_~~_~~" + Data;
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(Important, Encoding.UTF8.GetBytes(Message));
	}
	
	public virtual void OnRealTimeMessageReceived(bool IsReliable, string SenderId, byte[] Data) {
		MenusInstance.GameCenterReceiveMessage(Encoding.UTF8.GetString(Data));
	}
	
	public virtual void OnRoomSetupProgress(float Percent) {
		// Only the first progress report starts WaitOpp; later reports stop here while
		// GameServicesActiveRoom stays set.
		if (MenusInstance.GameServicesActiveRoom) return;
		MenusInstance.GameServicesActiveRoom = true;
		MenusInstance.StartCoroutine(MenusInstance.WaitOpp());
	}
	
	public virtual void OnRoomConnected(bool Success) {
		Menus.GameServicesInRoom = Success;
		if (!Success) return;
		MenusInstance.TheFound = true;
		MenusInstance.Hid("Loading");
		MenusInstance.Hid("GoogleGameServices");
		MenusInstance.StartCoroutine(MenusInstance.GameCenterMatchmakerFoundMatch(string.Empty));
	}
	
	public virtual void OnLeftRoom() {
		Menus.GameServicesInRoom = false;
	}
	
	public virtual void OnPeersDisconnected(string[] ParticipantIds) {
		MenusInstance.GameCenterPlayerDisconnected(string.Join(",", ParticipantIds));
	}
}

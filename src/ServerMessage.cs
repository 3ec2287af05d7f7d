// A message from the server to every client's chat.
using Mirror;

public struct ServerMessage : NetworkMessage
{
	public string servMsg;
}

// How the game is started from the character select: solo, hosting, or joining a server.
public enum NetworkInitCondition : byte
{
	/// <summary>
	/// Byte-backed; Singleplayer is zero and so is the default value.
	/// </summary>
	Singleplayer,
	Host_Multiplayer,
	Join_Multiplayer
}

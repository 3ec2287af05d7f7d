// The main menu screens, as the menu buttons number them.
public enum MainMenuCondition : byte
{
	MainMenu = 0,
	CharacterSelect = 1,
	CharacterCreation = 2,
	ServerMenu = 3,
	/// <summary>
	/// 4 is skipped. Set_MenuCondition casts the button's int directly, so the numbers must match.
	/// </summary>
	In_Game = 5
}

using UnityEngine;

// A quest asset (loaded from _QUEST/ and held by a map instance).
[CreateAssetMenu(fileName = "quest_", menuName = "ScriptableObjects/Quest", order = 0)]
public class ScriptableQuest : ScriptableObject
{
}

using UnityEngine;

// A player's sub-class (an equipment or consumable requirement).
[CreateAssetMenu(fileName = "subClass_", menuName = "ScriptableObjects/Player/Sub Class", order = 2)]
public class ScriptablePlayerSubClass : ScriptableObject
{
}

using UnityEngine;

// A combat element (the kind of a hit): its name, which picks the pooled hit effect, its icon and its hit sounds.
[CreateAssetMenu(fileName = "element_", menuName = "ScriptableObjects/Combat Element", order = 0)]
public class ScriptableCombatElement : ScriptableObject
{
    /// <summary>
    /// Per the class note, this name picks the pooled hit effect, so renaming it changes that
    /// lookup.
    /// </summary>
    [Header("Combat Element")]
    public string _elementName = "Normal";
    public Sprite _elementIcon = null;

    [Header("Hit Sounds")]
    public AudioClip _lightHitSfx = null;
    public AudioClip _mediumHitSfx = null;
    public AudioClip _heavyHitSfx = null;
}

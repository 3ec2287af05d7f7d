/*
 * Keeps one SettingsManager alive across scene loads; later copies destroy their GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
	public static SettingsManager _current { get; private set; }

	private void Awake()
	{
		if (_current == null)
		{
			DontDestroyOnLoad(this);
			_current = this;
		}
		else
			Destroy(this.gameObject);
	}
}

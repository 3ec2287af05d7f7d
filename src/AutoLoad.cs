/*
 * In the bootstrap scene, schedules loading build index 1 after a 0.85 second delay via Invoke.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class AutoLoad : MonoBehaviour
{
    [SerializeField] private bool isBootStrapScene = false;

    private void Update()
    {
        if(isBootStrapScene)
        {
            Invoke("LoadFromBootStrap", 0.85f);
        }
    }

    public void LoadFromBootStrap() => SceneManager.LoadScene(1);

}

using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstSceneManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Loaded additively so this first scene stays loaded.
        SceneManager.LoadSceneAsync(SceneList.GameManagerScene.ToString(), LoadSceneMode.Additive);
    }

}

/*
 * Animates a loading label and starts loading the game scene. Every half second LateUpdate moves
 * to the next of four text frames, wrapping back to the first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneManager : MonoBehaviour
{
    private string[] loadFrames = new string[] {"载入中", "载入中.", "载入中..", "载入中..." };
    private int index = 0;
    private float lastTime;
    [SerializeField]
    private Text loadText;
    void Start()
    {
    }

    void LateUpdate()
    {
        if(loadText == null || loadText.gameObject == null)
        {
            return;
        }
        // Real time keeps the animation running even when Time.timeScale is zero.
        if (Time.realtimeSinceStartup - lastTime > 0.5f)
        {
            lastTime = Time.realtimeSinceStartup;
            index++;
            if(index >= loadFrames.Length)
            {
                index = 0;
            }
        }
        if (loadText.gameObject.activeSelf)
        {
            loadText.text = loadFrames[index];
        }
    }

    public void LoadGame()
    {
        // Fully qualified because this class's own name hides Unity's SceneManager; this starts an
        // async load of build index 1.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
    }
}

/*
 * PressStart loads the scene at build index 1, replacing the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Starter : MonoBehaviour {
    public void PressStart() {
        SceneManager.LoadScene(1);
    }
}

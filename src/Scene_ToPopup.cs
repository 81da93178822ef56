/*
 * Loads the scene named UIAnimPlay_1 through SceneManager when TransitionToHome is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene_ToPopup : MonoBehaviour {

	public void TransitionToHome() {
		SceneManager.LoadScene("UIAnimPlay_1");
	}
}

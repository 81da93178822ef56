/*
 * Loads the scene named UIAnimPlay_2 through SceneManager when TransitionToHome is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene_ToHome : MonoBehaviour {	
	public void TransitionToHome() {
		SceneManager.LoadScene("UIAnimPlay_2");
	}
}

/*
 * Holds the scene names used for restart and quit. Once no Player-tagged object remains, it shows
 * the restart and quit buttons, whose clicks call Restart or Quit by name.
 */
using UnityEngine;

public class GameHandler : MonoBehaviour {
    public string levelName;
    public string menuName;
	public GUITexture restartButton;
	public GUITexture quitButton;
	
    private GameObject player;
	
	void Start () {
	    player = GameObject.FindWithTag("Player");
        // An empty levelName falls back to the scene already loaded, so Restart reloads the
        // current level.
        if (string.IsNullOrEmpty(levelName))
        {
            levelName = Application.loadedLevelName;
        }
	}

    void Restart()
    {
        Application.LoadLevel(levelName);
    }

    void Quit()
    {
        Application.LoadLevel(menuName);
    }
	
	void Update () {
        if (!player)
        {
			if( !restartButton.gameObject.activeSelf ) {
				restartButton.gameObject.SetActive( true );
			}
			if( !quitButton.gameObject.activeSelf ) {
				quitButton.gameObject.SetActive( true );
			}
        }
	}
}

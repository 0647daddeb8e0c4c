/*
 * Menu actions that buttons call by name: load the first level, or quit the application.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
    public string firstLevel = "Happy 1";  


    void Begin()
    {
        Application.LoadLevel(firstLevel);
    }

	
	void Quit (){
        Application.Quit();
	}
}

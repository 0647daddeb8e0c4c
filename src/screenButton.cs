/*
 * A clickable GUITexture that swaps between its normal and hover textures and, on click, sends
 * callMethod by name to gameHandler.
 */
using UnityEngine;

public class screenButton : MonoBehaviour {
	public string callMethod;
	public GameObject gameHandler;
	public Texture2D normal;
	public Texture2D hover;

	void OnMouseDown() {
		gameHandler.SendMessage( callMethod );
	}
	void OnMouseEnter() {
		guiTexture.texture = hover;
	}
	void OnMouseExit() {
		guiTexture.texture = normal;
	}
}

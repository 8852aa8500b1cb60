/*
 * Scrolls the credits up from startPositionY until they reach endPositionY. Holding the mouse
 * button or a touch shows the exit sprite and speeds up the scroll, and Escape stops it early.
 * Exit then clears TitleManager.CreditOn and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MainCredit : MonoBehaviour 
{
	public Transform creditTransform;
	public float startPositionY = -500f;
	public float endPositionY;
	public float startSpeed;
	public float plusSpeed;
	
	float speed;
	
	public UISprite exit;
	
	void Awake() {
		creditTransform.localPosition = new Vector3(0, startPositionY, 0);
		exit.gameObject.SetActive (false);
	}
	
	IEnumerator Start () {
		speed = startSpeed;
		while (creditTransform.localPosition.y < endPositionY) {
			creditTransform.Translate (Vector3.up * speed * Time.deltaTime);
			
			if (Input.GetMouseButton (0)) {
				if (!exit.gameObject.activeSelf) 
					exit.gameObject.SetActive (true);
				// Speed grows by plusSpeed each second the button is held; for example, startSpeed
				// 100 with plusSpeed 50 held for 2 s gives 200. Releasing resets it to startSpeed.
				speed += plusSpeed * Time.deltaTime;
			} else {
				speed = startSpeed;
			}
			
			
			if (Input.GetKeyDown (KeyCode.Escape)) {
				break;
			}	
			
			yield return null;
		}	
		Exit ();
	}
	
	void Exit () {
		TitleManager.CreditOn = false;
		Destroy (this.gameObject);
	}
}

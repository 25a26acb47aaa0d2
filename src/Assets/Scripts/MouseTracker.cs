using UnityEngine;

public class MouseTracker : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {

			
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector3 viewPos = Input.mousePosition;
		viewPos.z = 10.0f;
        viewPos = camera.ScreenToWorldPoint(viewPos);
		GameLogic.ReportPointerPosition(viewPos.x, viewPos.y);
	}
}

using UnityEngine;

public class LookAtCamera : MonoBehaviour {

	GameManager GM;

	private Transform MyTransform;

	private PseudoCollisionDetector PCD;

	public Canvas canv;

	Transform cam;
	// Use this for initialization
	void Start () {
		GM=GameObject.Find("GameManager").GetComponent<GameManager>();
	
		MyTransform=transform;

		PCD=GetComponentInParent<PseudoCollisionDetector>();

		canv=GetComponent<Canvas>();

		cam=Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The label of the instrument in use is hidden, and the others turn to face the camera
		// (a canvas is read from behind, so its forward axis points away from the camera).
		if(GM.Curr_PCD==PCD)
		{
			canv.enabled=false;
		}else
		{
			canv.enabled=true;
			MyTransform.rotation=Quaternion.LookRotation(MyTransform.position-cam.position);

		}	
	}
}

// Stand-in for the third-party car camera, which can't be had here: it keeps behind and above
// playerCar and looks at it.
using UnityEngine;

public class RCCCarCamera : MonoBehaviour {

	public Transform playerCar;
	public float distance = 8;
	public float height = 4;

	void Update () {
		if(playerCar==null)
			return;
		transform.position=playerCar.position-playerCar.forward*distance+Vector3.up*height;
		transform.LookAt(playerCar.position);
	}
}

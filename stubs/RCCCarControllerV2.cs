// Stand-in for the third-party car controller, which can't be had here: not its code, only the members
// the game uses and plain driving. While enabled and not out of fuel it moves its vehicle along its
// forward axis by the "Vertical" axis times maxspeed (km/h), turns it by "Horizontal", and burns fuel
// through GameManager.FuelConsumption.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour {

	public float maxspeed = 60;
	public float MyMaxSpeed = 60;
	public bool OutOfFuel;
	public float TurnSpeed = 45;

	GameManager GM;

	void Start () {
		GM=GameObject.Find("GameManager").GetComponent<GameManager>();
	}

	void Update () {
		if(OutOfFuel)
			return;
		float gas=Mathf.Clamp(Input.GetAxis("Vertical"),-1,1);
		float steer=Mathf.Clamp(Input.GetAxis("Horizontal"),-1,1);
		transform.rotation=Quaternion.AngleAxis(steer*gas*TurnSpeed*Time.deltaTime,Vector3.up)*transform.rotation;
		transform.position=transform.position+transform.forward*(gas*maxspeed/3.6f*Time.deltaTime);
		GM.FuelConsumption(Mathf.Abs(gas));
	}
}

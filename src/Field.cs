/*
 * Sets InsideField on an Instrument collider's parent PseudoCollisionDetector while inside this
 * trigger, and clears it on exit.
 */
using UnityEngine;

public class Field : MonoBehaviour {
	public GameManager GM;
	public int FieldNumber;
	void Start(){
	
	}
	void OnTriggerEnter(Collider other){
		if (other.tag == "Instrument") {
			other.GetComponentInParent<PseudoCollisionDetector> ().InsideField = true;
		}
	}
	void OnTriggerExit(Collider other){
		if (other.tag == "Instrument") {
			other.GetComponentInParent<PseudoCollisionDetector> ().InsideField = false;
		}
	}
}

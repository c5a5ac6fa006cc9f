/*
 * Retags Cell colliders entering its trigger as FieldCell and sets InField, then destroys itself
 * two seconds after the last contact, or at game time 10 if none occurs.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnterNewField : MonoBehaviour {
	List<GameObject> Cells;
	float CheckTimer = 10f;
	void Start(){
		Cells = new List<GameObject> ();
	}
	void OnTriggerEnter(Collider other){
		if (other.tag == "Cell") {
			if (!Cells.Contains (other.gameObject)) {
				Cells.Add (other.gameObject);
				other.tag = "FieldCell";
				other.GetComponent<LetTheWheatGrow> ().InField = true;
			}
			CheckTimer = Time.time + 2f;
		}

	}
	void Update(){
		if (Time.time > CheckTimer) {
			Destroy (GetComponent<EnterNewField> ());
		}
	}
}

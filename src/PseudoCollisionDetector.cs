using UnityEngine;

public class PseudoCollisionDetector : MonoBehaviour {

	public int TypeOfInstrument; //1 plough, 2 seeder, 3 water sprayer, 4 fertilizer sprayer, 5 harvester, 6 truck
	public float ChargeOfTheInstrument;
	public float MaxCapacity;
	public int TypeOfSeed; //0 none, 1 wheat, 2 rye, 3 buckwheat
	public bool InsideField;
	/// <summary>
	/// Three sample transforms, left to right, built by Level.Detector.
	/// </summary>
	public Transform[] points;
	public Rigidbody RB_instrument;
}

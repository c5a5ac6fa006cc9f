/*
 * Scales the grain mesh's height with the load of the PseudoCollisionDetector on the same object,
 * using its starting scale as full.
 */
using UnityEngine;

public class GrainInTruck : MonoBehaviour {
	
	public Transform MyGrain;

	private PseudoCollisionDetector PCD;

	private float oldAmount;

	
	private float CurrentAmount;
	private float MaxAmount;
	
	private Vector3 FullyLoadedScale;


	// Use this for initialization
	void Start () {
		PCD=GetComponent<PseudoCollisionDetector>();

		MaxAmount=PCD.MaxCapacity;
		FullyLoadedScale=MyGrain.localScale;

		// CurrentAmount is still 0 here, so the grain starts flat.
		MyGrain.localScale=new Vector3(FullyLoadedScale.x,FullyLoadedScale.y*CurrentAmount/MaxAmount,FullyLoadedScale.z);

	}
	
	// Update is called once per frame
	void Update () {
		CurrentAmount=PCD.ChargeOfTheInstrument;
		// Rescales only when the load changes; 50 of 200 gives a quarter of full height.
		if(CurrentAmount!=oldAmount)
		{
			MyGrain.localScale=new Vector3(FullyLoadedScale.x,FullyLoadedScale.y*CurrentAmount/MaxAmount,FullyLoadedScale.z);
		}
		oldAmount=CurrentAmount;
	}
}

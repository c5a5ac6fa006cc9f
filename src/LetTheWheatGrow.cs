/*
 * Unless Loaded, hides a field tile's ground and crop meshes 100 units below it. While InField, a
 * "Combain" raises ground and wheat and a "Plug" raises ground, setting Wheated or Plugged to
 * record which happened.
 */
using UnityEngine;

public class LetTheWheatGrow : MonoBehaviour {

	public GameObject Ground,Wheat,Rye,BackWheat;
	
	public bool InField=false;
	public bool Plugged=false;
	public bool Wheated=false;

	public bool Loaded=false;

	// Use this for initialization
	void Start () {
		if(!Loaded)
		{
			Ground.transform.localPosition=Vector3.up*(-100);
			Wheat.transform.localPosition=Vector3.up*(-100);
			Rye.transform.localPosition=Vector3.up*(-100);
			BackWheat.transform.localPosition=Vector3.up*(-100);
		}
	
	}

	void OnTriggerEnter(Collider other)
	{
		if(InField)
		{
			if(other.tag=="Combain")
			{
				Wheat.transform.localPosition=Vector3.zero;
				Ground.transform.localPosition=Vector3.zero;
				Wheated=true;
			}
			if(other.tag=="Plug")
			{
				Ground.transform.localPosition=Vector3.zero;
				Plugged=true;
			}
		}
	}
}

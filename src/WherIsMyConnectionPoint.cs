/*
 * Per-vehicle data: prefab slot, hitch point, detector and fuel.
 */
using UnityEngine;

public class WherIsMyConnectionPoint : MonoBehaviour {

	public GameObject ConnectionPoint;
	public int IndexOfVehiclePrefab;
	public PseudoCollisionDetector PCD;
	public float Fuel;
	public float Max_Fuel;
}

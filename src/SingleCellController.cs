/*
 * Holds one field cell's farming state (ploughed, wet, fertilized, seed, growth) and the renderers
 * and crop objects that show it.
 */
using UnityEngine;

public class SingleCellController : MonoBehaviour {

	public bool Plugged;
	public bool Wet;
	public bool Fertilize;
	public int Seed;
	public float GrowProgress;

	public Renderer GroundRenderer;
	public Renderer Ground_WetRenderer;

	public GameObject Wheat, Rye, BuckWheat;
	public Renderer[] WheatRenderer;
	public Renderer[] RyeRenderer;
	public Renderer[] BuckWheatRenderer;
}

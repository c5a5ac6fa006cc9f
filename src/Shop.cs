using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour {

	public bool Shop_Availability = true;
	public int Shop_Type; //0 fuel, 2-4 seed, 5 water, 6 fertilizer, 7-9 granaries, 10 market
	public float ResourceCost;
	public float[] GrainCost; //per seed type 1-3
	public float ResourseAmount;
	public Text ShopText;

	public void UpdateText()
	{
		// The cast truncates, so 12.9 shows "12" and -0.5 shows "0".
		ShopText.text=""+(int)ResourseAmount;
	}
}

/*
 * Runs the play session: it keeps the driven vehicle and the instrument hitched to it (Curr_PCD)
 * in shared fields, and each frame it checks for a nearby shop, field work, the resource bar and
 * the plug button. Button_Shop acts according to the current shop's type. Purchases go through
 * TryToBuyOrSellSomething or LoadTruck, which return their result in HowMuchStuffAfterShop, so
 * each caller copies that field back right after the call. SetNewVehicle looks up the connection
 * point, the instrument and the camera target again whenever the vehicle changes. FuelConsumption
 * drains fuel; shops and the out-of-fuel buttons refill it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Plain holder for an availability flag, a shop type number and a cost, all set through the
	/// constructor.
	/// </summary>
	public class GM_Shop
	{
		public bool Available;
		public int Shop_Type;
		public float Cost;

		public GM_Shop(bool A,int S_T, float C)
		{
			Available=A;
			Shop_Type=S_T;
			Cost=C;
		}
	}

	/// <summary>
	/// Fuel drained per second for each unit of FuelConsumption's argument; with an argument of 1,
	/// ten seconds burn 1 fuel (0.1*10).
	/// </summary>
	private const float FuelPerSecond = 0.1f;
	public List<GameObject> Vehicles;
	public List<GameObject> Instruments;
	public GameObject CurrentVehicle;

	public Rigidbody CurVehRB;
	public Rigidbody CurVehConPoint;
	public GameObject CurrentVehicleConnectionPoint;
	/// <summary>
	/// Index into Vehicles; NextVehicle and PreviousVehicle wrap it around at both ends.
	/// </summary>
	public int CurrentVehicleIndex; // = 0
	/// <summary>
	/// Instrument in use by the current vehicle, or null; most shop, GUI and field logic branches
	/// on its TypeOfInstrument and TypeOfSeed.
	/// </summary>
	public PseudoCollisionDetector Curr_PCD;

	private float TimerForUpdateTriggers;
	public AllCellsManager ACM;
	/// <summary>
	/// Copied from the current instrument; each of these positions is sent to ACM every frame while
	/// the instrument is inside a field.
	/// </summary>
	public Transform[] points;

	public Rigidbody RB_CurInstr;
	
	public RectTransform RectSpeedBar;

	public GameObject NearestInstrument;

	public RCCCarCamera _RCCCC;



	public GameObject[] Shops_GO;
	public Shop[] Shops;
	/// <summary>
	/// Last in-range shop found by CheckShopAvailability; Button_Shop acts on this index.
	/// </summary>
	private int CurrentShop = 0;
	private bool ShopIsOn = false;



	public Text Money_Text;
	
	public float money;

	public GameObject GUI_buy_button;

	public GameObject GUI_plug_button;


	public RectTransform GUI_FuelBar;
	public Text GUI_FuelText;
	public GameObject GUI_OutOfFuel_button;
	public GameObject GUI_OutOfFuel_panel;

	public GameObject GUI_ResourceBar_BG;
	public RectTransform GUI_ResourceBar;
	public GameObject[] GUI_ResourceIcon;
	public Text GUI_ResourceText;

	/// <summary>
	/// Width of a full fuel or resource bar; both bars are scaled by their fill ratio against it.
	/// </summary>
	private float MaxFuelGUIWidth = 185;
	public WherIsMyConnectionPoint WIMCP;
	
	private TutorialManager TM;
	public bool Tutorial;
	
	
	private void Start()
	{
		TM=GetComponent<TutorialManager>();
		UpdateMoney();
		// The starting vehicle is Vehicles[0], matching CurrentVehicleIndex's default of 0;
		// Curr_PCD is not looked up here.
		CurrentVehicle=Vehicles[0];
	
		WIMCP=CurrentVehicle.GetComponent<WherIsMyConnectionPoint>();
		CurrentVehicleConnectionPoint=WIMCP.ConnectionPoint;
		CurrentVehicle.GetComponent<RCCCarControllerV2>().enabled=true;

		CurVehRB=CurrentVehicle.GetComponent<Rigidbody>();
		CurVehRB.isKinematic=false;
		_RCCCC.playerCar=CurrentVehicle.transform;
	}

	public void UpdateMoney()
	{
		// The cast truncates, so 12.7 money shows as 12.
		Money_Text.text = ""+(int)money;
	}

	/// <summary>
	/// Result slot of TryToBuyOrSellSomething and LoadTruck: the new amount the caller must write
	/// back into the tank or fuel.
	/// </summary>
	private float HowMuchStuffAfterShop;

	public void Button_Shop()
	{
		switch(Shops[CurrentShop].Shop_Type)
		{
			case 0: //Fuel Shop
				// Fuel costs 10 money per unit.
				TryToBuyOrSellSomething(true,WIMCP.Fuel,WIMCP.Max_Fuel,10);
				WIMCP.Fuel=HowMuchStuffAfterShop;
			break;
			case 1: 
			break;
			case 2: //Grain Shop № 1
				// Shop types 2, 3 and 4 sell seed 1, 2 and 3, and only to a seeder (instrument
				// type 2).
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==2)
				{
					// A seeder holding another seed is emptied first; for example, 30 units of
					// seed 2 at this shop become seed 1 with 0 charge, so the next block buys a
					// full tank.
					if(Curr_PCD.TypeOfSeed==2 || Curr_PCD.TypeOfSeed==3)
					{
						Curr_PCD.TypeOfSeed=1;
						Curr_PCD.ChargeOfTheInstrument=0;
					}
					if(Curr_PCD.TypeOfSeed==1 || Curr_PCD.TypeOfSeed==0)
					{
						TryToBuyOrSellSomething(true,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Shops[CurrentShop].ResourceCost);
						Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
						// Needed when the tank was empty (seed type 0).
						Curr_PCD.TypeOfSeed=1;

						if(Tutorial)
						TM.SeederLoaded();
					}
				}
			break;
			case 3: //Grain Shop № 2
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==2)
				{
					if(Curr_PCD.TypeOfSeed==1 || Curr_PCD.TypeOfSeed==3)
					{
						Curr_PCD.TypeOfSeed=2;
						Curr_PCD.ChargeOfTheInstrument=0;
					}
					if(Curr_PCD.TypeOfSeed==2  || Curr_PCD.TypeOfSeed==0)
					{
						TryToBuyOrSellSomething(true,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Shops[CurrentShop].ResourceCost);
						Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
						Curr_PCD.TypeOfSeed=2;
					}
				}
			break;
			case 4: //Grain Shop № 3
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==2)
				{
					if(Curr_PCD.TypeOfSeed==1 || Curr_PCD.TypeOfSeed==2)
					{
						Curr_PCD.TypeOfSeed=3;
						Curr_PCD.ChargeOfTheInstrument=0;
					}
					if(Curr_PCD.TypeOfSeed==3 || Curr_PCD.TypeOfSeed==0)
					{
						TryToBuyOrSellSomething(true,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Shops[CurrentShop].ResourceCost);
						Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
						Curr_PCD.TypeOfSeed=3;
					}
				}
			break;
			case 5: //Water Shop
				// Water costs 5 per unit.
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==3)//Type=3 is a WaterSprayer
				{
					TryToBuyOrSellSomething(true,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,5);
					Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
				}
			break;
			case 6: //Fertilizer Shop
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==4)//Type=4 is a FertilizerSprayer
				{
					// Fertilizer costs 15 per unit.
					TryToBuyOrSellSomething(true,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,15);
					Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
				}
			break;
			case 7: //HarvesterGrain Shop № 1
				// A harvester carrying this shop's grain adds its whole load to the shop's stock.
				// A truck that is empty or holds the same grain loads from that stock. A harvester
				// with other grain changes nothing.
				if(Curr_PCD!=null)
				{
					if(Curr_PCD.TypeOfInstrument==5 && Curr_PCD.TypeOfSeed==1)
					{
						Shops[CurrentShop].ResourseAmount+=Curr_PCD.ChargeOfTheInstrument;
						Curr_PCD.ChargeOfTheInstrument=0;
						Curr_PCD.TypeOfSeed=0;

						if(Tutorial)
						TM.UnloadHarvester();
					}
					if(Curr_PCD.TypeOfInstrument==6)//Type=6 is a Truck
					{
						if(Curr_PCD.TypeOfSeed==0 || Curr_PCD.TypeOfSeed==1)
						{
							// The truck takes what it lacks from this shop's stock, not from
							// money.
							LoadTruck(Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity);
							Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
							Curr_PCD.TypeOfSeed=1;
						}
					}
				}
			break;
			case 8: //HarvesterGrain Shop № 2
				if(Curr_PCD!=null)
				{
					if(Curr_PCD.TypeOfInstrument==5 && Curr_PCD.TypeOfSeed==2)
					{
						Shops[CurrentShop].ResourseAmount+=Curr_PCD.ChargeOfTheInstrument;
						Curr_PCD.ChargeOfTheInstrument=0;
						Curr_PCD.TypeOfSeed=0;
					}
					if(Curr_PCD.TypeOfInstrument==6)//Type=6 is a Truck
					{
						if(Curr_PCD.TypeOfSeed==0 || Curr_PCD.TypeOfSeed==2)
						{
							LoadTruck(Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity);
							Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
							Curr_PCD.TypeOfSeed=2;
						}
					}
				}
			break;
			case 9: //HarvesterGrain Shop № 3
				if(Curr_PCD!=null)
				{
					if(Curr_PCD.TypeOfInstrument==5 && Curr_PCD.TypeOfSeed==3)
					{
						Shops[CurrentShop].ResourseAmount+=Curr_PCD.ChargeOfTheInstrument;
						Curr_PCD.ChargeOfTheInstrument=0;
						Curr_PCD.TypeOfSeed=0;
					}
					if(Curr_PCD.TypeOfInstrument==6)//Type=6 is a Truck
					{
						if(Curr_PCD.TypeOfSeed==0 || Curr_PCD.TypeOfSeed==3)
						{
							LoadTruck(Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity);
							Curr_PCD.ChargeOfTheInstrument=HowMuchStuffAfterShop;
							Curr_PCD.TypeOfSeed=3;
						}
					}
				}
			break;
			case 10: //Sell Shop
				// A truck with any grain sells its whole load at the GrainCost entry for that seed
				// (seed 1 uses index 0), then ends up empty.
				if(Curr_PCD!=null && Curr_PCD.TypeOfInstrument==6 && Curr_PCD.TypeOfSeed>0)
				{
					TryToBuyOrSellSomething(false,Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Shops[CurrentShop].GrainCost[Curr_PCD.TypeOfSeed-1]);
					Curr_PCD.ChargeOfTheInstrument=0;
					Curr_PCD.TypeOfSeed=0;
					if(Tutorial)
					TM.SellOnMarket();
				}
			break;


	
			default:
			break;
		}
		// Clearing PSD_Old makes ResourceBarUpdate redraw its icons. Flipping OldShopState makes
		// the next CheckShopAvailability treat the shop state as changed, so the button and total
		// cost are rebuilt for the new amounts.
		Shops[CurrentShop].UpdateText();
		PSD_Old=null;
		OldShopState=!OldShopState;
	}

	/// <summary>
	/// Refreshes only the first three shops, so Shops needs at least three entries.
	/// </summary>
	private void UpdateShopTexts()
	{
		Shops[0].UpdateText();
		Shops[1].UpdateText();
		Shops[2].UpdateText();
	}



	/// <summary>
	/// When buying, it fills to MaxAmount if the full top-up is affordable; otherwise it spends all
	/// the money on money/CostPerUnit units. For example, 20/100 fuel at 10 per unit with 500
	/// money: the top-up costs 800, so fuel becomes 500/10+20=70 and money 0. When selling, it pays
	/// CurrentAmount*CostPerUnit, ignores MaxAmount and leaves 0.
	/// </summary>
	private void TryToBuyOrSellSomething(bool buy, float CurrentAmount, float MaxAmount, float CostPerUnit)
	{
		if(buy)
		{
			if((MaxAmount-CurrentAmount)*CostPerUnit<=money)
			{
				HowMuchStuffAfterShop=MaxAmount;
				money-=(MaxAmount-CurrentAmount)*CostPerUnit;
			}else
			{
				HowMuchStuffAfterShop=(money/CostPerUnit)+CurrentAmount;
				money=0;
			}
		}else
		{
			money+=CurrentAmount*CostPerUnit;
			HowMuchStuffAfterShop=0;
		}
			UpdateMoney();
	}

	/// <summary>
	/// A truck at 10/100 next to a stock of 50 needs 90, so it gets 60 and the stock drops to 0;
	/// with a stock of 200 it fills to 100 and the stock keeps 110.
	/// </summary>
	private void LoadTruck(float CurrentAmount, float MaxAmount)
	{
		float NeedAmount=MaxAmount-CurrentAmount;

		if(NeedAmount>Shops[CurrentShop].ResourseAmount)//not enough resource
		{
			HowMuchStuffAfterShop=CurrentAmount+Shops[CurrentShop].ResourseAmount;
			Shops[CurrentShop].ResourseAmount=0;
		}else
		{
			HowMuchStuffAfterShop=MaxAmount;
			Shops[CurrentShop].ResourseAmount-=NeedAmount;
		}
	}

	public void PreviousVehicle()
	{
		// The vehicle being left loses its controller and is frozen kinematic before the index
		// changes.
		CurrentVehicle.GetComponent<RCCCarControllerV2>().enabled=false;
		CurVehRB.isKinematic=true;
		CurrentVehicleIndex--;
		if(CurrentVehicleIndex < 0)
		{
			CurrentVehicleIndex = Vehicles.Count-1;
		}
		SetNewVehicle();
	}
	
	public void NextVehicle()
	{
		CurrentVehicle.GetComponent<RCCCarControllerV2>().enabled=false;
		CurVehRB.isKinematic=true;
		CurrentVehicleIndex++;
		if(CurrentVehicleIndex >= Vehicles.Count)
		{
			CurrentVehicleIndex = 0;
		}
		SetNewVehicle();
	}

	/// <summary>
	/// Makes Vehicles[CurrentVehicleIndex] the driven vehicle and gives it physics, the camera and
	/// a fresh instrument lookup. A "Traktor" takes any non-harvester instrument hinged to its
	/// connection point's body; if several match, the last one wins. A "Combain" uses the detector
	/// on its own connection point.
	/// </summary>
	private void SetNewVehicle()
	{
		CurrentVehicle=Vehicles[CurrentVehicleIndex];

		WIMCP=CurrentVehicle.GetComponent<WherIsMyConnectionPoint>();
		CurrentVehicleConnectionPoint=WIMCP.ConnectionPoint;
		CurrentVehicle.GetComponent<RCCCarControllerV2>().enabled=true;
		CurVehRB=CurrentVehicle.GetComponent<Rigidbody>();
		CurVehRB.isKinematic=false;
		_RCCCC.playerCar=CurrentVehicle.transform;
		CurVehConPoint=CurrentVehicleConnectionPoint.GetComponent<Rigidbody>();

		// Cleared first, so a vehicle with neither tag, or a tractor with nothing hitched, ends up
		// with no instrument.
		Curr_PCD=null;
		if(CurrentVehicle.tag=="Traktor")
		{
			GameObject[] TaggedInstruments=GameObject.FindGameObjectsWithTag("Instrument");
			for(int i=0; i<TaggedInstruments.Length;i++)
			{
				if(TaggedInstruments[i].GetComponent<PseudoCollisionDetector>().TypeOfInstrument!=5 && TaggedInstruments[i].GetComponent<HingeJoint>().connectedBody==CurVehConPoint)
				{
					Curr_PCD=TaggedInstruments[i].GetComponent<PseudoCollisionDetector>();
					points=Curr_PCD.points;
					RB_CurInstr=Curr_PCD.RB_instrument;
				}
			}
		}

		if(CurrentVehicle.tag=="Combain")
		{
			Curr_PCD=CurrentVehicleConnectionPoint.GetComponent<PseudoCollisionDetector>();
			points=Curr_PCD.points;
			RB_CurInstr=Curr_PCD.RB_instrument;
		}

		UpdateShopTexts();
		CheckPlugAvailability();
	}


	public void PlugUnplug()
	{
		// Unplugging frees the hinge, freezes the instrument in place and restores the vehicle's
		// own top speed.
		if(Curr_PCD!=null)//UNPLUGGING instrument
		{
			Curr_PCD.GetComponent<HingeJoint>().connectedBody=null;
			Curr_PCD.GetComponent<HingeJoint>().autoConfigureConnectedAnchor=false;
			Curr_PCD.GetComponent<Rigidbody>().isKinematic=true;
			Curr_PCD=null;
			CurrentVehicle.GetComponent<RCCCarControllerV2>().maxspeed=CurrentVehicle.GetComponent<RCCCarControllerV2>().MyMaxSpeed;
		}else//PLUGGING instrument
		{
			FindNearestInstrument();
		}
	}

	/// <summary>
	/// Picks the closest instrument that is not a harvester and not already hinged, by squared
	/// distance. It plugs only within sqrt(20), about 4.5 units. The speed cap of 40 applies once
	/// one is in range, even if the facing check then rejects it.
	/// </summary>
	private void FindNearestInstrument()
	{
		GameObject[] TaggedInstruments=GameObject.FindGameObjectsWithTag("Instrument");
		// Stays this large when no instrument qualifies, so the range test fails and the null
		// NearestInstrument is never used.
		float MinDist=1000000000;
		NearestInstrument=null;
		for(int i=0; i<TaggedInstruments.Length;i++)
		{
			if(TaggedInstruments[i].GetComponent<PseudoCollisionDetector>().TypeOfInstrument!=5)
			{
				float dist=(CurrentVehicleConnectionPoint.transform.position-TaggedInstruments[i].transform.position).sqrMagnitude;
				if(dist<MinDist && TaggedInstruments[i].GetComponent<HingeJoint>().connectedBody==null)
				{
					MinDist=dist;
					NearestInstrument=TaggedInstruments[i];
				}
			}
		}
		
		if(MinDist<20)
		{	
			CurrentVehicle.GetComponent<RCCCarControllerV2>().maxspeed=40;

			// Dot of two unit forward vectors is the cosine of the angle between them; below -0.8
			// (more than about 143 degrees apart) the instrument faces the wrong way and is not
			// hitched.
			if(Vector3.Dot(NearestInstrument.transform.forward,CurrentVehicleConnectionPoint.transform.forward) > -0.8f)
			{
				// The instrument snaps onto the connection point before the hinge is joined, so
				// the anchor is auto-configured at that pose.
				NearestInstrument.transform.position=CurrentVehicleConnectionPoint.transform.position;
				NearestInstrument.transform.rotation=CurrentVehicleConnectionPoint.transform.rotation;
				NearestInstrument.GetComponent<Rigidbody>().isKinematic=false;
				NearestInstrument.GetComponent<HingeJoint>().connectedBody=CurrentVehicleConnectionPoint.GetComponent<Rigidbody>();
				NearestInstrument.GetComponent<HingeJoint>().autoConfigureConnectedAnchor=true;
				Curr_PCD=NearestInstrument.GetComponent<PseudoCollisionDetector>();
				points=Curr_PCD.points;
				RB_CurInstr=Curr_PCD.RB_instrument;
			}
		}
	}


	/// <summary>
	/// Finds an available shop within 10 units (squared distance 100); if several qualify, the last
	/// one in the array wins. The buy button is rebuilt only when ShopIsOn differs from
	/// OldShopState. Sprite 1 marks fuel, 2 a truck, 3 a harvester, and 0 any purchase or sale that
	/// shows a total cost.
	/// </summary>
	private void CheckShopAvailability()
	{
		ShopIsOn=false;
		for(int i=0; i<Shops.Length;i++)
		{
			if(Shops[i].Shop_Availability)
			{
				if((CurrentVehicle.transform.position-Shops[i].transform.position).sqrMagnitude<100)
				{
					ShopIsOn=true;
					CurrentShop=i;
				}
			}
		}

			
		if(OldShopState!=ShopIsOn)
		{
			if(ShopIsOn)
			{
				GUI_buy_button.SetActive(true);
				// Fuel and type 1 shops show their button with no instrument check.
				if(Shops[CurrentShop].Shop_Type==0)
				{
					ImageForShopButton.sprite=IconsForShopButton[1];

				}else if(Shops[CurrentShop].Shop_Type==1)
				{
					ImageForShopButton.sprite=IconsForShopButton[0];

				}else if(Curr_PCD!=null)
				{
					if(Shops[CurrentShop].Shop_Type==2 || Shops[CurrentShop].Shop_Type==3 || Shops[CurrentShop].Shop_Type==4)
					{
						if(Curr_PCD.TypeOfInstrument==2) //Type=2 is a Seeder
						{
							ImageForShopButton.sprite=IconsForShopButton[0];
							//Total Cost calculation
							if(Curr_PCD.TypeOfSeed==Shops[CurrentShop].Shop_Type-1 || Curr_PCD.TypeOfSeed==0) //Shop 2, 3, 4 sells seed 1, 2, 3. Tank = this grain or empty, so the tank is topped up
							{
								ShowMeTotalMoneyText(true, Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Shops[CurrentShop].ResourceCost);
							}else//another grain, thrown away
							{
								ShowMeTotalMoneyText(true,0,Curr_PCD.MaxCapacity,Shops[CurrentShop].ResourceCost);
							}





						}else
						{
							GUI_buy_button.SetActive(false);
						}
					}else if(Shops[CurrentShop].Shop_Type==5)
					{
						if(Curr_PCD.TypeOfInstrument==3) //Type=3 is a WaterSprinkler
						{
							ImageForShopButton.sprite=IconsForShopButton[0];
							ShowMeTotalMoneyText(true, Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,5);
						}else
						{
					
							GUI_buy_button.SetActive(false);
						}
					}else if(Shops[CurrentShop].Shop_Type==6)
					{
						if(Curr_PCD.TypeOfInstrument==4) //Type=4 is a FertilizerSprinkler
						{
							ImageForShopButton.sprite=IconsForShopButton[0];
							ShowMeTotalMoneyText(true, Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,15);
						}else
						{
					
							GUI_buy_button.SetActive(false);
						}
					}else if(Shops[CurrentShop].Shop_Type==7 || Shops[CurrentShop].Shop_Type==8 || Shops[CurrentShop].Shop_Type==9) 
					{
						if(Curr_PCD.TypeOfInstrument==5)//Type=5 is a Harvester
						{
							// The harvester and truck icons show no total, since these trades move
							// grain rather than money.
							ImageForShopButton.sprite=IconsForShopButton[3];

						}else if(Curr_PCD.TypeOfInstrument==6)//Type=6 is a Truck
						{
							ImageForShopButton.sprite=IconsForShopButton[2];
						}
						else
						{
							GUI_buy_button.SetActive(false);
						}

					}else if(Shops[CurrentShop].Shop_Type==10) 
					{
						if(Curr_PCD.TypeOfInstrument==6)//Type=6 is a Truck
						{
							ImageForShopButton.sprite=IconsForShopButton[0];
							// An empty truck (seed 0) has no GrainCost entry, so its price is
							// shown as 0.
							ShowMeTotalMoneyText(false, Curr_PCD.ChargeOfTheInstrument,Curr_PCD.MaxCapacity,Curr_PCD.TypeOfSeed>0 ? Shops[CurrentShop].GrainCost[Curr_PCD.TypeOfSeed-1] : 0);
						}else
						{
					
							GUI_buy_button.SetActive(false);
						}
					}

				}else
				{
					GUI_buy_button.SetActive(false);
				}
				// The total cost panel follows the icon: it is shown only for sprite 0.
				if(ImageForShopButton.sprite==IconsForShopButton[0])
				{
					TotalCost_GO.SetActive(true);
				}else
				{
					TotalCost_GO.SetActive(false);
				}
			}else
			{
				GUI_buy_button.SetActive(false);
			}

		}

		OldShopState=ShopIsOn;


	}


	public Image ImageForShopButton;
	public Sprite[] IconsForShopButton;
	public GameObject TotalCost_GO;
	public Text TotalCost_txt;

	/// <summary>
	/// Works out the same price as TryToBuyOrSellSomething but changes no money or tanks. When the
	/// top-up is unaffordable it shows all current money, since that is what a purchase would
	/// spend.
	/// </summary>
	private void ShowMeTotalMoneyText(bool buy, float CurrentAmount, float MaxAmount, float CostPerUnit)
	{
		
		if(buy)
		{
			if((MaxAmount-CurrentAmount)*CostPerUnit<=money)
			{
				HowMuchStuffAfterShop=MaxAmount;
				TotalCost_txt.text=""+(int)((MaxAmount-CurrentAmount)*CostPerUnit);
			}else
			{
				TotalCost_txt.text=""+money;
			}
		}else
		{
			TotalCost_txt.text=""+CurrentAmount*CostPerUnit;
		}
	}

	private void CheckSpeedIfCanWorkOnFields()
	{
		if(Curr_PCD!=null && Curr_PCD.InsideField)
		{
			// Runs every frame while the instrument is inside a field, passing each point's world
			// position with the instrument to ACM.
			for(int i=0; i<points.Length; i++)
			{
				ACM.CheckPseudoCollisions(points[i].position,Curr_PCD);
			}
		}
	}

	bool RBU_SomethingChanged;


	private void CheckPlugAvailability() //THis is for GUI button
	{
		// A harvester belongs to its combine and cannot be unplugged, so the plug button is hidden
		// for it.
		if(Curr_PCD!=null)
		{
			if(Curr_PCD.TypeOfInstrument==5)//Type=5 is a Harvester
			{
				GUI_plug_button.SetActive(false);
			}else
			{
				GUI_plug_button.SetActive(true);
			}
		}else
		{
			CheckIfInstrNearby();
		}
	}

	private void CheckIfInstrNearby() //Same search as FindNearestInstrument(), only for checking
	{
		GameObject[] TaggedInstruments=GameObject.FindGameObjectsWithTag("Instrument");
		float MinDist=1000000000;
		
			NearestInstrument=null;
		
		for(int i=0; i<TaggedInstruments.Length;i++)
		{
			if(TaggedInstruments[i].GetComponent<PseudoCollisionDetector>().TypeOfInstrument!=5)
			{
				float dist=(CurrentVehicleConnectionPoint.transform.position-TaggedInstruments[i].transform.position).sqrMagnitude;
				if(dist<MinDist && TaggedInstruments[i].GetComponent<HingeJoint>().connectedBody==null)
				{
					MinDist=dist;
					NearestInstrument=TaggedInstruments[i];
				}
			}
		}
		
		// Uses the same squared range of 20 as FindNearestInstrument, so the button appears
		// whenever plugging would find a target, though the facing check can still refuse it.
		if(MinDist<20)
		{
			GUI_plug_button.SetActive(true);
		}else
		{
			GUI_plug_button.SetActive(false);
		}
	}


	private void Update()
	{
		// The shop check comes first, so a flip of OldShopState by Button_Shop is handled on the
		// very next frame.
		CheckShopAvailability();		

		CheckSpeedIfCanWorkOnFields();

		ResourceBarUpdate();

		CheckPlugAvailability();
	}

	public void ResourceBarUpdate()
	{
		// Icons change only when the instrument reference changes. Seeders, harvesters and trucks
		// show icon TypeOfSeed (0 to 3), water shows 4 and fertilizer 5; type 1 shows no bar.
		if(Curr_PCD!=PSD_Old)
		{

			for(int i=0; i<GUI_ResourceIcon.Length; i++)
			{
				GUI_ResourceIcon[i].SetActive(false);
			}
			
			if(Curr_PCD==null)
			{
				GUI_ResourceBar_BG.SetActive(false);
			}else if(Curr_PCD.TypeOfInstrument==1)
			{
				GUI_ResourceBar_BG.SetActive(false);
			}else
			{
				GUI_ResourceBar_BG.SetActive(true);
				
				if(Curr_PCD.TypeOfInstrument==2 || Curr_PCD.TypeOfInstrument==5 || Curr_PCD.TypeOfInstrument==6)
				{
				GUI_ResourceIcon[Curr_PCD.TypeOfSeed].SetActive(true);

				}else if(Curr_PCD.TypeOfInstrument==3)
				{
					GUI_ResourceIcon[4].SetActive(true);
					
				}else if(Curr_PCD.TypeOfInstrument==4)
				{
					GUI_ResourceIcon[5].SetActive(true);
					
				}
			}
		}

		PSD_Old=Curr_PCD;
		
		// Text and width are updated every frame; a charge of 30 out of 120 gives a width of
		// 185*30/120 = 46.25.
		if(Curr_PCD!=null)
		{
			if(Curr_PCD.TypeOfInstrument==1)
			{
				GUI_ResourceText.text="";
			}else
			{
				GUI_ResourceText.text=""+(int)Curr_PCD.ChargeOfTheInstrument+"/"+Curr_PCD.MaxCapacity;
				GUI_ResourceBar.sizeDelta=new Vector2(MaxFuelGUIWidth*Curr_PCD.ChargeOfTheInstrument/Curr_PCD.MaxCapacity, 35);
			}
		}
	}

	public PseudoCollisionDetector PSD_Old;
	/// <summary>
	/// Starts true, so the first frame with no shop nearby still counts as a change and hides the
	/// buy button.
	/// </summary>
	private bool OldShopState = true;

	public void FuelConsumption(float HowMuch)
	{
		WIMCP.Fuel-=FuelPerSecond*Time.deltaTime*HowMuch;
		GUI_FuelBar.sizeDelta=new Vector2(MaxFuelGUIWidth*WIMCP.Fuel/WIMCP.Max_Fuel, 35);
		GUI_FuelText.text=""+(int)WIMCP.Fuel+"/"+(int)(WIMCP.Max_Fuel);
		// A fuel level below zero is clamped to 0, the controller is flagged out of fuel and the
		// rescue button appears.
		if(WIMCP.Fuel<0)
		{
			WIMCP.Fuel=0;
			CurrentVehicle.GetComponent<RCCCarControllerV2>().OutOfFuel=true;
			GUI_OutOfFuel_button.SetActive(true);
		}
	}

	public void GetFreeFuel()
	{
			// Not capped at Max_Fuel, and no money is charged.
			WIMCP.Fuel+=10; //How Much Fuel we obtain when fuel is over
			GUI_OutOfFuel_button.SetActive(false);	
			GUI_OutOfFuel_panel.SetActive(false);
			CurrentVehicle.GetComponent<RCCCarControllerV2>().OutOfFuel=false;
	}

	/// <summary>
	/// Fuel at 30 per unit. After running dry the tank is at 0, so with no money the result is
	/// 0/30+0 = 0 and the vehicle stays out of fuel even though the panel closes.
	/// </summary>
	public void GetExpensiveFuel()
	{
		TryToBuyOrSellSomething(true,WIMCP.Fuel,WIMCP.Max_Fuel,30);
		WIMCP.Fuel=HowMuchStuffAfterShop;
		GUI_OutOfFuel_button.SetActive(false);
		GUI_OutOfFuel_panel.SetActive(false);
		UpdateMoney();
		if(HowMuchStuffAfterShop>0)
		{
			CurrentVehicle.GetComponent<RCCCarControllerV2>().OutOfFuel=false;
		}

	}


	public void StopTime()
	{
    	// A time scale of 0 stops physics and every Time.deltaTime-based drain, including fuel; 10
    	// runs ten times faster.
    	Time.timeScale = 0f;
	}
    
    public void StartTime()
    {
    	Time.timeScale = 1f;
    }

	public void SuperFastTime()
	{
        Time.timeScale = 10f;
	}

	public void Button_BackToMenu()
	{
		// Loads the scene at build index 0.
		Application.LoadLevel(0);
	}

}

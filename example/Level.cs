// Builds what level 1's scene would hold in the engine, wired as the game's code reads it. The art is
// blank placeholders: renderers, sprites and texts with names only.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Level {

	public static bool Tutorial;
	public static int MaxX = 153, MaxZ = 168;
	public static bool MenuReached;
	public static GameManager GM;

	/// <summary>
	/// Parent of every template. Its object is inactive, so Engine runs no Start or Update on
	/// templates and GameObject.Find skips them. Object.Instantiate copies a template without a
	/// parent, so the copy comes out active.
	/// </summary>
	static Transform prefabs;

	public static void Build()
	{
		// Engine.Step calls this after clearing the scene. Level 1 is rebuilt from scratch; any
		// other index only sets MenuReached.
		Engine.LevelLoader = n => { if(n==1) Build(); else MenuReached = true; };
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		prefabs = holder.transform;

		// RCCCarControllerV2.Start looks this object up by the name GameManager, so the name must
		// stay.
		GameObject managers = new GameObject("GameManager");
		AllCellsManager acm = managers.AddComponent<AllCellsManager>();
		GM = managers.AddComponent<GameManager>();
		// TutorialManager.Start reads GameManager from its own object, so both components must
		// stay on this one.
		TutorialManager tm = managers.AddComponent<TutorialManager>();
		acm.MaxX = MaxX;
		acm.MaxZ = MaxZ;
		acm.Tutorial = GM.Tutorial = Tutorial;
		acm.CellPrefab = Cell();
		acm.CellParent = new GameObject("Cells").transform;
		// World template. Terrain and the fertilizer sprayer are its children, so a copy of World
		// brings them along.
		acm.WorldPrefab = Obj("World", prefabs, Vector3.zero);
		Obj("Terrain", acm.WorldPrefab.transform, Vector3.zero).AddComponent<Terrain>();
		// Type 4 is the fertilizer sprayer. The position is local to World.
		Instrument("FertilizerSprayer", 4, 100, 0, acm.WorldPrefab.transform, new Vector3(315, 0, 190));
		// Nine root-level points in a row at x 330, with z from 200 to 280 in steps of 10 (i = 8
		// gives 280).
		acm.PointsOfSpawn = new Transform[9];
		for(int i=0; i<9; i++)
			acm.PointsOfSpawn[i] = Obj("SpawnPoint"+i, null, new Vector3(330, 0, 200+10*i)).transform;
		// Slots are matched by IndexOfVehiclePrefab. Only slots 0, 6, 20, 25, 30 and 36 are filled
		// here; the other 31 stay null.
		acm.VehiclesPrefabs = new GameObject[37];
		// Vehicle checks for the tag Combain to place the hitch point and pick the detector.
		acm.VehiclesPrefabs[0] = Vehicle("Tractor", "Traktor", 0);
		acm.VehiclesPrefabs[6] = Vehicle("Combine", "Combain", 6);
		acm.VehiclesPrefabs[20] = Instrument("Plough", 1, 0, 20, prefabs, Vector3.zero);
		acm.VehiclesPrefabs[25] = Instrument("Seeder", 2, 100, 25, prefabs, Vector3.zero);
		acm.VehiclesPrefabs[30] = Instrument("WaterSprayer", 3, 100, 30, prefabs, Vector3.zero);
		GameObject truck = acm.VehiclesPrefabs[36] = Instrument("Truck", 6, 100, 36, prefabs, Vector3.zero);
		// Grain marker one unit above the truck's origin.
		truck.AddComponent<GrainInTruck>().MyGrain = Obj("Grain", truck.transform, Vector3.up).transform;

		GM.ACM = acm;
		GM.Vehicles = new List<GameObject>();
		GM.Instruments = new List<GameObject>();
		GM.Money_Text = Ui<Text>("Money");
		GM.GUI_buy_button = Ui<Image>("ShopButton").gameObject;
		GM.ImageForShopButton = GM.GUI_buy_button.GetComponent<Image>();
		// Four sprites named for the shop button's roles, in the order of icons below.
		GM.IconsForShopButton = new Sprite[4];
		string[] icons = {"buy/sell", "fuel", "load truck", "unload harvester"};
		for(int i=0; i<4; i++)
			GM.IconsForShopButton[i] = new Sprite { name = icons[i] };
		GM.TotalCost_txt = Ui<Text>("TotalCost");
		GM.TotalCost_GO = GM.TotalCost_txt.gameObject;
		GM.GUI_plug_button = Ui<Image>("PlugButton").gameObject;
		GM.GUI_FuelBar = Ui<RectTransform>("FuelBar");
		GM.GUI_FuelText = Ui<Text>("FuelText");
		// The out-of-fuel UI and the resource bar start hidden, and Press in Program refuses
		// hidden buttons.
		GM.GUI_OutOfFuel_button = Ui<Image>("OutOfFuelButton").gameObject;
		GM.GUI_OutOfFuel_button.SetActive(false);
		GM.GUI_OutOfFuel_panel = Ui<Image>("OutOfFuelPanel").gameObject;
		GM.GUI_OutOfFuel_panel.SetActive(false);
		GM.GUI_ResourceBar_BG = Ui<Image>("ResourceBarBG").gameObject;
		GM.GUI_ResourceBar_BG.SetActive(false);
		GM.GUI_ResourceBar = Ui<RectTransform>("ResourceBar");
		GM.GUI_ResourceText = Ui<Text>("ResourceText");
		// Icon indices 0 to 3 follow TypeOfSeed (0 none, 1 wheat, 2 rye, 3 buckwheat); 4 and 5 add
		// water and fertilizer.
		string[] resources = {"empty", "wheat", "rye", "buckwheat", "water", "fertilizer"};
		GM.GUI_ResourceIcon = new GameObject[6];
		for(int i=0; i<6; i++)
		{
			GM.GUI_ResourceIcon[i] = Ui<Image>(resources[i]).gameObject;
			GM.GUI_ResourceIcon[i].SetActive(false);
		}
		tm.TutorialText = Ui<Text>("TutorialText");

		// Shops[3], [4] and [5] are the granaries that Save and Load keep.
		int[] types = {0, 2, 3, 7, 8, 9, 4, 5, 6, 10};
		// names[i] labels the shop of type types[i]; type 1 gets no shop.
		string[] names = {"FuelShop", "WheatSeedShop", "RyeSeedShop", "WheatGranary", "RyeGranary", "BuckwheatGranary", "BuckwheatSeedShop", "WaterShop", "FertilizerShop", "Market"};
		GM.Shops = new Shop[types.Length];
		for(int i=0; i<types.Length; i++)
		{
			// Shops stand in a row at x 300, 20 apart on z: FuelShop at 200, Market at 380.
			GameObject go = Obj(names[i], null, new Vector3(300, 0, 200+20*i));
			Shop shop = GM.Shops[i] = go.AddComponent<Shop>();
			shop.Shop_Type = types[i];
			// Only seed shops get a price: type 2 gives 30, type 3 gives 40, type 4 gives 55, and
			// every other type gives 0. For example, i = 6 is type 4, BuckwheatSeedShop, so it
			// costs 55.
			shop.ResourceCost = types[i]==2 ? 30 : types[i]==3 ? 40 : types[i]==4 ? 55 : 0;
			// Each shop gets its own array: 50, 60 and 80 for seed types 1 to 3.
			shop.GrainCost = new float[] {50, 60, 80};
			shop.ShopText = go.AddComponent<Text>();
			// ShopText must be set before this call. With ResourseAmount still 0, it writes "0".
			shop.UpdateText();
		}

		// Centred on the grid. With cell size c, MaxX 153 and MaxZ 168, the box spans x from 350 −
		// c/2 to 350 + 152.5c and z from 200 − c/2 to 200 + 167.5c.
		GameObject field = Obj("Field", null, new Vector3(350+(MaxX-1)*acm.CellSize/2, 0, 200+(MaxZ-1)*acm.CellSize/2));
		field.AddComponent<Field>().GM = GM;
		// A trigger, so overlaps with other boxes are reported to its components through
		// OnTriggerEnter and OnTriggerExit.
		Collider area = field.AddComponent<Collider>();
		area.isTrigger = true;
		area.size = new Vector3(MaxX*acm.CellSize, 10, MaxZ*acm.CellSize);

		// The MainCamera tag is what Camera.main searches for.
		GameObject cam = Obj("Main Camera", null, Vector3.zero, "MainCamera");
		cam.AddComponent<Camera>();
		GM._RCCCC = cam.AddComponent<RCCCarCamera>();
	}

	/// <summary>
	/// SetParent runs before localPosition is set, so the position is relative to the parent, or a
	/// world position when parent is null.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 localPosition, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.SetParent(parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>
	/// Each call makes a new root object holding only T, so these UI pieces sit under no canvas.
	/// Callers keep the component and reach its object through gameObject.
	/// </summary>
	static T Ui<T>(string name) where T : Component, new()
	{
		return new GameObject(name).AddComponent<T>();
	}

	static GameObject Cell()
	{
		// Template cell under the inactive holder: two ground renderers and three crops, all
		// hidden.
		GameObject cell = Obj("Cell", prefabs, Vector3.zero);
		SingleCellController scc = cell.AddComponent<SingleCellController>();
		scc.GroundRenderer = cell.AddComponent<Renderer>();
		scc.Ground_WetRenderer = cell.AddComponent<Renderer>();
		scc.GroundRenderer.enabled = scc.Ground_WetRenderer.enabled = false;
		// The out argument writes straight into the controller's renderer field.
		scc.Wheat = Crop("Wheat", cell, out scc.WheatRenderer);
		scc.Rye = Crop("Rye", cell, out scc.RyeRenderer);
		scc.BuckWheat = Crop("BuckWheat", cell, out scc.BuckWheatRenderer);
		return cell;
	}

	static GameObject Crop(string name, GameObject cell, out Renderer[] renderers)
	{
		GameObject crop = Obj(name, cell.transform, Vector3.zero);
		// A height scale of 0 flattens the crop at first.
		crop.transform.localScale = new Vector3(1, 0, 1);
		renderers = new Renderer[3];
		for(int i=0; i<3; i++)
		{
			renderers[i] = crop.AddComponent<Renderer>();
			renderers[i].enabled = false;
		}
		return crop;
	}

	static GameObject Vehicle(string name, string tag, int index)
	{
		GameObject go = Obj(name, prefabs, Vector3.zero, tag);
		go.AddComponent<Rigidbody>().isKinematic = true;
		// The controller starts disabled, so a vehicle made from this template does not drive on
		// Input until it is enabled.
		go.AddComponent<RCCCarControllerV2>().enabled = false;
		WherIsMyConnectionPoint wimcp = go.AddComponent<WherIsMyConnectionPoint>();
		wimcp.IndexOfVehiclePrefab = index;
		// Starts with 30 of 100 fuel.
		wimcp.Fuel = 30;
		wimcp.Max_Fuel = 100;
		// The hitch point sits 3 units ahead for the combine and 3 behind for any other vehicle.
		wimcp.ConnectionPoint = Obj("ConnectionPoint", go.transform, new Vector3(0, 0, tag=="Combain" ? 3 : -3));
		Rigidbody rb = wimcp.ConnectionPoint.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		// The combine's front point is tagged Instrument and gets a harvester detector (type 5,
		// capacity 50) with sample points. Other vehicles get a bare detector on the body, with
		// type 0 and no points.
		if(tag=="Combain")
		{
			wimcp.ConnectionPoint.tag = "Instrument";
			wimcp.PCD = Detector(wimcp.ConnectionPoint, 5, 50, rb);
		}else
		{
			wimcp.PCD = go.AddComponent<PseudoCollisionDetector>();
		}
		return go;
	}

	static GameObject Instrument(string name, int type, float capacity, int index, Transform parent, Vector3 position)
	{
		// Instruments share the Instrument tag, a kinematic body and a HingeJoint with no
		// connectedBody. Engine's physics step therefore leaves them in place until the hinge is
		// connected and the body made non-kinematic.
		GameObject go = Obj(name, parent, position, "Instrument");
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		go.AddComponent<HingeJoint>();
		WherIsMyConnectionPoint wimcp = go.AddComponent<WherIsMyConnectionPoint>();
		wimcp.IndexOfVehiclePrefab = index;
		wimcp.PCD = Detector(go, type, capacity, rb);
		// A label three units up that keeps facing the camera.
		GameObject label = Obj("Label", go.transform, new Vector3(0, 3, 0));
		label.AddComponent<Canvas>();
		label.AddComponent<LookAtCamera>();
		return go;
	}

	// A detector with three sample points across a width of three cells, inside a box collider.
	static PseudoCollisionDetector Detector(GameObject go, int type, float capacity, Rigidbody rb)
	{
		// A box 10 wide, 2 high and 2 deep. It is not a trigger, so it only registers overlaps
		// with trigger boxes such as the field.
		go.AddComponent<Collider>().size = new Vector3(10, 2, 2);
		PseudoCollisionDetector pcd = go.AddComponent<PseudoCollisionDetector>();
		pcd.TypeOfInstrument = type;
		pcd.MaxCapacity = capacity;
		pcd.RB_instrument = rb;
		pcd.points = new Transform[3];
		for(int i=0; i<3; i++)
			pcd.points[i] = Obj("Point"+i, go.transform, new Vector3((i-1)*3.4f, 0, 0)).transform;
		return pcd;
	}
}

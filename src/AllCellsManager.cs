/*
 * Builds a MaxX by MaxZ grid of field cells on the terrain, changes a cell's farming state for
 * each position and PseudoCollisionDetector passed to CheckPseudoCollisions, grows sown crops a
 * band of columns per frame, and saves and restores the game. Start must run first: it spawns the
 * world, finds the terrain, fills Cells and _singleCellContr, then starts a new game or loads from
 * disk depending on the LoadGame preference. SpawnCells and CheckPseudoCollisions share the
 * 350/200 origin and CellSize, so those values must change together. Save copies cell and vehicle
 * state into Cell and VehicleToSave records; Load writes them back and reapplies renderers and
 * scales.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class AllCellsManager : MonoBehaviour {

	public GameObject CellPrefab;
	public GameObject[,] Cells;
	public SingleCellController[,] _singleCellContr;
	/// <summary>
	/// Grid width along world X; cell centres run from x=350 to 350+152*3.4=866.8.
	/// </summary>
	public int MaxX = 153;
	/// <summary>
	/// Grid depth along world Z; cell centres run from z=200 to 200+167*3.4=767.8.
	/// </summary>
	public int MaxZ = 168;
	private int old_Q, old_W;
	/// <summary>
	/// First column of the band Update grows this frame; it advances by FieldSdvig_x each frame and
	/// wraps to 0.
	/// </summary>
	private int FieldCur_x;
	public Terrain trn;
	GameManager GM;
	public GameObject[] VehiclesPrefabs;
	public GameObject[] TrailersPrefabs;
	public Transform CellParent;
	public GameObject WorldPrefab;
	/// <summary>
	/// Spacing between cell centres; also the divisor CheckPseudoCollisions uses to turn a position
	/// back into a grid index.
	/// </summary>
	public float CellSize = 3.4f;
	private int TrigSquareSize = 10;
	public TutorialManager TM;

	public bool Tutorial;
	public Transform[] PointsOfSpawn;
	/// <summary>
	/// Columns grown per frame; with MaxX 153 a full pass visits bands starting at 0, 10, ..., 150,
	/// which takes 16 frames.
	/// </summary>
	private int FieldSdvig_x = 10; 
	/// <summary>
	/// Overwritten by Save and Load with the number of vehicle and instrument records.
	/// </summary>
	private int MaximumAvailableVehicles = 10;
	void Start(){
		TM = GetComponent<TutorialManager> ();
		Instantiate (WorldPrefab, Vector3.zero, Quaternion.identity);
		// WorldPrefab is instantiated just before this lookup, so a Terrain object it contains can
		// be found by name.
		trn = GameObject.Find ("Terrain").GetComponent<Terrain>();
		GM = GetComponent<GameManager> ();
		// Both arrays must exist before SpawnCells fills them and before NewGame or Load runs.
		Cells = new GameObject[MaxX,MaxZ]; 
		_singleCellContr = new SingleCellController[MaxX,MaxZ];
		SpawnCells ();
		// Load_BTN sets LoadGame to 1 before reloading the scene; the default 0 starts a new game.
		if (PlayerPrefs.GetInt ("LoadGame", 0) == 0) {
			NewGame ();
		} else {
			Load ();
		}
	}
	/// <summary>
	/// Creates one cell per grid index at (350 + x*CellSize, terrain height, 200 + z*CellSize),
	/// e.g. x=2, z=1 gives world x 356.8, z 203.4, and caches each controller in _singleCellContr,
	/// which CheckPseudoCollisions, Update, Save and Load read.
	/// </summary>
	private void SpawnCells(){
		for (int x = 0; x < MaxX; x++) {
			for (int z = 0; z < MaxZ; z++) {
				Vector3 posit = new Vector3 (350f+x * CellSize, 0,200f+z*CellSize);
				posit.y = trn.SampleHeight (posit);
				GameObject newObj = Instantiate (CellPrefab, posit, CellPrefab.transform.rotation) as GameObject;
				newObj.transform.SetParent (CellParent);
				Cells [x, z] = newObj;
				_singleCellContr [x, z] = newObj.GetComponent<SingleCellController> ();
			}
		}
	}
	/// <summary>
	/// Finds the cell nearest to posit and applies the instrument's effect; positions off the grid
	/// are ignored. Rounding maps anything within half a cell of a centre to it, e.g. x=352 gives
	/// (352-350)/3.4=0.59, rounded to index 1.
	/// </summary>
	public void CheckPseudoCollisions(Vector3 posit, PseudoCollisionDetector PCD){
		int coord_x = Mathf.RoundToInt ((posit.x-350f) / CellSize);
		int coord_z = Mathf.RoundToInt ((posit.z-200f) / CellSize);

		if (coord_x >= 0 && coord_x < MaxX && coord_z >= 0 && coord_z < MaxZ) {
			SingleCellController scc = _singleCellContr [coord_x, coord_z];
			// Each case checks the previous step's flag, which enforces the order plow, sow,
			// water, optionally fertilize, harvest; consuming instruments spend one charge unit
			// per cell changed.
			switch (PCD.TypeOfInstrument) {
			case 1: //плуг
				if (!scc.Plugged) {
					scc.GroundRenderer.enabled = true;
					scc.Plugged = true;
					if(Tutorial) TM.PlowWork();
				}
				break;
			case 2: //сеялка
				// Sowing needs a plowed, unsown cell and at least one unit; all three crop models
				// are reset to quarter height so growth starts at 0.25 for any crop.
				if (PCD.ChargeOfTheInstrument > 0 && scc.Seed == 0 && scc.Plugged) {
					PCD.ChargeOfTheInstrument--;
					scc.GrowProgress = 0.25f;
					scc.Wheat.transform.localScale =new Vector3(1f,0.25f,1f);
					scc.Rye.transform.localScale =new Vector3(1f,0.25f,1f);
					scc.BuckWheat.transform.localScale =new Vector3(1f,0.25f,1f);
					scc.Seed = PCD.TypeOfSeed;
					// Seed is assigned before this call because the renderers shown are chosen
					// from it.
					SetCultureRenderer (scc);
					if(Tutorial) TM.PlantSeeds();

					}
				break;
			case 3://поливалка
				// Watering needs a sown, dry cell; the wet ground renderer replaces the plain one.
				if (PCD.ChargeOfTheInstrument > 0 && scc.Seed > 0 && !scc.Wet) {
					PCD.ChargeOfTheInstrument--;
					scc.Ground_WetRenderer.enabled = true;
					scc.GroundRenderer.enabled = false;
					scc.Wet = true;
					if(Tutorial) TM.Watering();
				}
				break;
			case 4://удобрялка:
				// Fertilizing applies once, to watered cells only, and makes Update grow the cell
				// 1.5 times faster.
				if (PCD.ChargeOfTheInstrument > 0 && scc.Wet && !scc.Fertilize) {
					PCD.ChargeOfTheInstrument--;
					scc.Fertilize = true;
				}
				break;
			case 5://комбайн
				// The harvester collects from watered cells while below capacity; GrowProgress is
				// added to its load, so a full-grown cell adds 1 and a freshly sown one adds 0.25.
				if (PCD.ChargeOfTheInstrument < PCD.MaxCapacity && scc.Wet) {
					// An empty harvester adopts the seed of the first cell it meets and clears
					// GM.PSD_Old; later cells of another crop are skipped.
					if (PCD.ChargeOfTheInstrument == 0) { PCD.TypeOfSeed = scc.Seed; GM.PSD_Old = null;}
					if (scc.Seed == PCD.TypeOfSeed) {// комбайн берет только нужную культуру
						scc.Ground_WetRenderer.enabled = false;
						scc.GroundRenderer.enabled = false;
						scc.Wet = false;
						scc.Plugged = false;
						PCD.ChargeOfTheInstrument += scc.GrowProgress;
						scc.GrowProgress = 0f;
						// CurrentCulture is read while Seed still names the crop; once Seed is 0
						// it returns null.
						CurrentCulture (scc).localScale = new Vector3 (1, 0, 1);
						scc.Seed = 0;
						SetCultureRenderer (scc);
						if(Tutorial) TM.Harvest();
					}
				}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Seed 0 hides all nine crop renderers, 1 shows wheat, 2 rye, any other value buckwheat.
	/// Non-zero values only turn renderers on, so other crops are hidden only by an earlier call
	/// with Seed 0, as harvesting makes.
	/// </summary>
	private void SetCultureRenderer(SingleCellController SCR_SCC){
		int i = SCR_SCC.Seed;
		if (i == 0) {//если клетка не подготовлена, то ни одна из культур не растет 
			SCR_SCC.WheatRenderer [0].enabled = false;
			SCR_SCC.WheatRenderer [1].enabled = false;
			SCR_SCC.WheatRenderer [2].enabled = false;
			SCR_SCC.RyeRenderer [0].enabled = false;
			SCR_SCC.RyeRenderer [1].enabled = false;
			SCR_SCC.RyeRenderer [2].enabled = false;
			SCR_SCC.BuckWheatRenderer [0].enabled = false;
			SCR_SCC.BuckWheatRenderer [1].enabled = false;
			SCR_SCC.BuckWheatRenderer [2].enabled = false;
		} else if (i == 1) {
			SCR_SCC.WheatRenderer [0].enabled = true;
			SCR_SCC.WheatRenderer [1].enabled = true;
			SCR_SCC.WheatRenderer [2].enabled = true;
		} else if (SCR_SCC.Seed == 2) {
			SCR_SCC.RyeRenderer [0].enabled = true;
			SCR_SCC.RyeRenderer [1].enabled = true;
			SCR_SCC.RyeRenderer [2].enabled = true;
		} else {
			SCR_SCC.BuckWheatRenderer [0].enabled = true;
			SCR_SCC.BuckWheatRenderer [1].enabled = true;
			SCR_SCC.BuckWheatRenderer [2].enabled = true;
		}
	}


	void Update(){
		// Growth per visit is deltaTime/100; at a deltaTime of 0.02 a cell gains 0.0002 progress
		// per visit, 0.0003 when fertilized.
		float dT = Time.deltaTime * 0.01f;
		Vector3 ScaleChange = Vector3.up * dT;
		for (int x = FieldCur_x; x < Mathf.Min(MaxX, FieldCur_x + FieldSdvig_x); x++) {
			for (int z = 0; z < MaxZ; z++) {
				SingleCellController SCC = _singleCellContr [x, z];
				// Only plowed, watered cells grow; harvesting clears both flags, which stops
				// growth.
				if (SCC.Wet && SCC.Plugged) {
					// Progress that would pass 1 is clamped to 1 and the model set to full scale.
					if (SCC.GrowProgress + dT > 1f) {
						SCC.GrowProgress = 1f;
						CurrentCulture (SCC).localScale = Vector3.one;
					} else {
						float j = 1f;
						if (SCC.Fertilize)
							j = 1.5f;
						
						SCC.GrowProgress += dT * j;
						// Model Y scale moves together with GrowProgress, matching the scale Load
						// rebuilds from it.
						CurrentCulture (SCC).localScale += ScaleChange * j;
					}
				}
			}
		}
		// After the band starting at 150, 160 exceeds MaxX and the scan restarts at column 0.
		FieldCur_x += FieldSdvig_x; 
		if (FieldCur_x > MaxX) {
			FieldCur_x = 0;
		}
	}
	/// <summary>
	/// Seed 1 gives the wheat model, 2 rye, 3 buckwheat; any other value, including 0, gives null,
	/// so callers use it only on sown cells.
	/// </summary>
	private Transform CurrentCulture(SingleCellController __scc){
		int i = __scc.Seed;
		if (i == 1) {
			return __scc.Wheat.transform;
		} else if (i == 2) {
			return __scc.Rye.transform;
		} else if (i == 3) {
			return __scc.BuckWheat.transform;
		}
		return null;
	}
	//-------------------save/load
	public void NewGame(){ //инициализация новой игры
		// Entry i selects the prefab spawned at PointsOfSpawn[i], so PointsOfSpawn needs at least
		// as many points as this array has entries.
		int[] VehiclesToSpawn = new int[] {0,6,20,25,30,36,36,36,36}; // по умолчанию создается 9 транспортных средств, указанных в этом массиве
		for (int veh_counter = 0; veh_counter < VehiclesToSpawn.Length; veh_counter++) {
			GameObject newObj = Instantiate (VehiclesPrefabs [VehiclesToSpawn [veh_counter]], PointsOfSpawn [veh_counter].position, Quaternion.identity) as GameObject;
			// Tag decides the list: Combain and Traktor go to GM.Vehicles, everything else to
			// GM.Instruments.
			if (newObj.tag == "Combain" || newObj.tag == "Traktor") {
				GM.Vehicles.Add (newObj);
			} else {
				GM.Instruments.Add (newObj);
			}
		}
		PlayerPrefs.SetInt("AmountOfBoughtVehicles",VehiclesToSpawn.Length);
		// The first vehicle becomes the driven one: controller enabled, rigidbody made
		// non-kinematic and passed to GM._RCCCC as playerCar; GM.Vehicles must hold at least one
		// entry here.
		GM.CurrentVehicle = GM.Vehicles [0];
		GM.CurrentVehicleConnectionPoint = GM.Vehicles [0].GetComponent<WherIsMyConnectionPoint> ().ConnectionPoint;
		GM.CurrentVehicle.GetComponent<RCCCarControllerV2> ().enabled = true;
		GM.CurVehRB = GM.CurrentVehicle.GetComponent<Rigidbody> ();
		GM.CurVehRB.isKinematic = false;
		GM._RCCCC.playerCar = GM.CurrentVehicle.transform;
		GM.money = 20000;
		GM.UpdateMoney ();
	}
	/// <summary>
	/// Writes every cell, vehicle and instrument to playerInfo.dat under persistentDataPath with
	/// BinaryFormatter, and stores money, three granary amounts and tutorial progress in
	/// PlayerPrefs.
	/// </summary>
	public void Save(){
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/playerInfo.dat");
		SavedData data = new SavedData ();
		data.cells = new Cell[MaxX, MaxZ];
		for (int x = 0; x < MaxX; x++) {
			for (int z = 0; z < MaxZ; z++) {
				SingleCellController i = _singleCellContr [x, z];
				data.cells [x, z] = new Cell (i.Plugged, i.Wet, i.Fertilize, i.Seed,i.GrowProgress);
			}
		}
		// Record count; e.g. 3 vehicles and 6 instruments give 9 records, with vehicles at 0 to 2
		// and instruments at 3 to 8. Load sorts records by prefab tag, not by this order.
		MaximumAvailableVehicles = GM.Vehicles.Count + GM.Instruments.Count;

		data.vehs = new VehicleToSave[MaximumAvailableVehicles];
		PlayerPrefs.SetInt("AmountOfBoughtVehicles",MaximumAvailableVehicles);
		for (int i = 0; i < GM.Vehicles.Count; i++) {
			GameObject v = GM.Vehicles [i];
			WherIsMyConnectionPoint WIMCP = v.GetComponent<WherIsMyConnectionPoint> ();
			// Rotation is packed as its four quaternion components in a Vector4, which
			// VehicleToSave flattens into Transf[3..6].
			data.vehs [i] = new VehicleToSave (WIMCP.IndexOfVehiclePrefab, WIMCP.PCD.TypeOfSeed, WIMCP.PCD.ChargeOfTheInstrument, 
				v.transform.position, new Vector4 (v.transform.rotation.x, v.transform.rotation.y, v.transform.rotation.z, v.transform.rotation.w));
		}
		int offset = GM.Vehicles.Count;
		for (int i = offset; i < MaximumAvailableVehicles; i++) {
			GameObject v = GM.Instruments [i-offset];
			WherIsMyConnectionPoint WIMCP = v.GetComponent<WherIsMyConnectionPoint> ();
			data.vehs [i] = new VehicleToSave (WIMCP.IndexOfVehiclePrefab, WIMCP.PCD.TypeOfSeed, WIMCP.PCD.ChargeOfTheInstrument, 
				v.transform.position, new Vector4 (v.transform.rotation.x, v.transform.rotation.y, v.transform.rotation.z, v.transform.rotation.w));
		}
		bf.Serialize (file, data);
		file.Close ();

		Debug.Log("money:"+GM.money);
		PlayerPrefs.SetFloat ("money",GM.money);
		// Shops 3, 4 and 5 are saved as Granary0..2, and Load restores them to the same indices.
		PlayerPrefs.SetFloat ("Granary0",GM.Shops[3].ResourseAmount);
		PlayerPrefs.SetFloat ("Granary1",GM.Shops[4].ResourseAmount);
		PlayerPrefs.SetFloat ("Granary2",GM.Shops[5].ResourseAmount);

		PlayerPrefs.SetInt ("TutorialProgress",TM.TutorialProgress);
		PlayerPrefs.SetInt ("Tutorial_Progress_inMission",TM.Progress);

		Debug.Log ("Save file: " + Application.persistentDataPath + "/playerInfo.dat");
	}
	/// <summary>
	/// Acts only when a save file exists: sets LoadGame and reloads scene 1 so that Start takes the
	/// Load branch.
	/// </summary>
	public void Load_BTN (){
		if (File.Exists (Application.persistentDataPath + "/playerInfo.dat")) {
			PlayerPrefs.SetInt ("LoadGame", 1);
			Time.timeScale = 0.99f;
			Application.LoadLevel (1);
		}
	}
	/// <summary>
	/// Restores cells, replaces vehicles and restores money, granaries and tutorial progress;
	/// without a save file only money is read.
	/// </summary>
	public void Load(){
		GM.money = PlayerPrefs.GetInt("money");
		GM.UpdateMoney ();
		if (File.Exists (Application.persistentDataPath + "/playerInfo.dat")) {
			BinaryFormatter bf = new BinaryFormatter ();
			SavedData data;
			using (FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open)) {
				data = (SavedData)bf.Deserialize (file);
			}
			for (int x = 0; x < MaxX; x++) {
				for (int z = 0; z < MaxZ; z++) {
					_singleCellContr [x, z].Plugged = data.cells [x, z].Plugged;
					_singleCellContr [x, z].Wet = data.cells [x, z].Wet;
					_singleCellContr [x, z].Fertilize = data.cells [x, z].Fertilize;
					_singleCellContr [x, z].Seed = data.cells [x, z].Seed;
					_singleCellContr [x, z].GrowProgress = data.cells [x, z].GrowProgress;
						
					// Only sown cells get a crop model, its height taken from GrowProgress, so
					// progress 0.6 gives Y scale 0.6.
					if (_singleCellContr [x, z].Seed > 0) {
						CurrentCulture (_singleCellContr [x, z]).localScale = new Vector3 (1, _singleCellContr [x, z].GrowProgress, 1);
						SetCultureRenderer (_singleCellContr [x, z]);
					}
					// Plowed dry cells show plain ground, wet cells only the wet ground, matching
					// the states CheckPseudoCollisions produces.
					if (!_singleCellContr [x, z].Wet) {
						_singleCellContr [x, z].GroundRenderer.enabled = _singleCellContr [x, z].Plugged;
					} else {
						_singleCellContr [x, z].GroundRenderer.enabled = false;
					}
					_singleCellContr [x, z].Ground_WetRenderer.enabled = _singleCellContr [x, z].Wet;
				}
			}
			// Vehicles spawned so far are destroyed and the list emptied so that GM.Vehicles holds
			// only saved ones.
			for (int i = 0; i < GM.Vehicles.Count; i++) {
				Destroy (GM.Vehicles [i]);
			}
			GM.Vehicles.Clear ();
			MaximumAvailableVehicles = data.vehs.Length;
			for (int i = 0; i < MaximumAvailableVehicles; i++) {
				VehicleToSave v = data.vehs [i];
				// Instrument records also index VehiclesPrefabs; Transf[0..2] is position and
				// Transf[3..6] the quaternion x, y, z, w.
				GameObject newObj = Instantiate (VehiclesPrefabs [v.VehiclePrefab_index], 
								new Vector3(v.Transf[0],v.Transf[1],v.Transf[2]), 
								new Quaternion(v.Transf[3],v.Transf[4],v.Transf[5],v.Transf[6])) as GameObject;
				if (newObj.tag == "Combain" || newObj.tag == "Traktor") {
					GM.Vehicles.Add (newObj);
					newObj.transform.Translate( Vector3.up,Space.World);

					newObj.GetComponent<WherIsMyConnectionPoint> ().PCD.ChargeOfTheInstrument = v.Cargo_Amount;
					newObj.GetComponent<WherIsMyConnectionPoint> ().PCD.TypeOfSeed = v.SeedType;

					// Out-of-fuel state comes from the spawned prefab's Fuel value, which the save
					// does not store.
					if (newObj.GetComponent<WherIsMyConnectionPoint> ().Fuel > 0) {
						newObj.GetComponent<RCCCarControllerV2> ().OutOfFuel = false;
					} else {
						newObj.GetComponent<RCCCarControllerV2> ().OutOfFuel = true;
					}
				} else if (newObj.tag == "Instrument") {
					GM.Instruments.Add (newObj);
					newObj.GetComponent<PseudoCollisionDetector> ().ChargeOfTheInstrument = v.Cargo_Amount;
					newObj.GetComponent<PseudoCollisionDetector> ().TypeOfSeed = v.SeedType;
				}
			}
			// Same driven-vehicle setup as NewGame.
			GM.CurrentVehicle = GM.Vehicles [0];
			GM.CurrentVehicleConnectionPoint = GM.Vehicles [0].GetComponent<WherIsMyConnectionPoint> ().ConnectionPoint;
			GM.CurrentVehicle.GetComponent<RCCCarControllerV2> ().enabled = true;
			GM.CurVehRB = GM.CurrentVehicle.GetComponent<Rigidbody> ();
			GM.CurVehRB.isKinematic = false;
			GM._RCCCC.playerCar = GM.CurrentVehicle.transform;
			 
			// Read again as a float, replacing the value set at the start of Load.
			GM.money = PlayerPrefs.GetFloat("money");
			GM.UpdateMoney ();
			GM.Shops [3].ResourseAmount = PlayerPrefs.GetFloat ("Granary0");
			GM.Shops [4].ResourseAmount = PlayerPrefs.GetFloat ("Granary1");
			GM.Shops [5].ResourseAmount = PlayerPrefs.GetFloat ("Granary2");
			GM.Shops [3].UpdateText ();
			GM.Shops [4].UpdateText ();
			GM.Shops [5].UpdateText ();

			TM.Progress = PlayerPrefs.GetInt ("Tutorial_Progress_inMission");
			TM.TutorialProgress = PlayerPrefs.GetInt ("TutorialProgress");
			Debug.Log ("Load file: " + Application.persistentDataPath + "/playerInfo.dat");
		}
	}
}
/// <summary>
/// Serializable copy of one SingleCellController's state; SavedData.cells holds one per grid index.
/// </summary>
[System.Serializable]
public class Cell{
	public bool Plugged;
	public bool Wet;
	public bool Fertilize;
	public int Seed;
	public float GrowProgress;
	public Cell(bool P, bool W, bool F, int S, float GP){
		Plugged = P;
		Wet = W;
		Fertilize = F;
		Seed = S;
		GrowProgress = GP;
	}
}
/// <summary>
/// Serializable record of a vehicle or instrument: prefab index, seed type, load, and seven floats
/// holding position x, y, z then rotation x, y, z, w.
/// </summary>
[System.Serializable]
public class VehicleToSave{
	public int VehiclePrefab_index;
	public int SeedType;
	public float Cargo_Amount;
	public float[] Transf = new float[7];
	public VehicleToSave(int VP_i, int ST, float C_A, Vector3 posit, Vector4 rotat){
		VehiclePrefab_index = VP_i;
		SeedType = ST;
		Cargo_Amount = C_A;
		Transf [0] = posit.x;
		Transf [1] = posit.y;
		Transf [2] = posit.z;
		Transf [3] = rotat.x;
		Transf [4] = rotat.y;
		Transf [5] = rotat.z;
		Transf [6] = rotat.w;
	}
}
/// <summary>
/// Same layout as VehicleToSave, keyed by a trailer prefab index.
/// </summary>
[System.Serializable]
public class TrailersToSave{
	public int TrailerPrefabIndex;
	public int SeedType;
	public float Cargo_Amount;
	public float[] Transf = new float[7];
	public TrailersToSave(int TP_i, int ST,float C_A, Vector3 posit, Vector4 rotat){
		TrailerPrefabIndex = TP_i;
		SeedType = ST;
		Cargo_Amount = C_A;
		Transf [0] = posit.x;
		Transf [1] = posit.y;
		Transf [2] = posit.z;
		Transf [3] = rotat.x;
		Transf [4] = rotat.y;
		Transf [5] = rotat.z;
		Transf [6] = rotat.w;
	}
}

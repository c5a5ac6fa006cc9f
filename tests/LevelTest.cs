using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the example's level on a small grid, from fresh PlayerPrefs and its own save folder.
public abstract class LevelTest {

	protected GameManager gm;

	protected GameManager NewLevel(bool tutorial = false)
	{
		Engine.Clear();
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Time.time = 0;
		Input.SetAxis("Vertical", 0);
		Input.SetAxis("Horizontal", 0);
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Level.MaxX = 30;
		Level.MaxZ = 20;
		Level.Tutorial = tutorial;
		Level.MenuReached = false;
		Level.Build();
		Engine.Step();
		return gm = Level.GM;
	}

	protected void Frames(int n) { for(int i = 0; i < n; i++) Engine.Step(); }
	protected GameObject Machine(string name) { return gm.Vehicles.Concat(GameObject.FindGameObjectsWithTag("Instrument")).First(m => m.name.StartsWith(name)); }
	protected SingleCellController Cell(int x, int z) { return gm.ACM._singleCellContr[x, z]; }
	protected void MoveTo(Vector3 p) { gm.CurrentVehicle.transform.position = p; Engine.Step(); }
	protected void MoveTo(string name) { MoveTo(GameObject.Find(name).transform.position); }

	// Switches to the combine, loaded with grain of the given seed.
	protected PseudoCollisionDetector DriveLoadedCombine(int seed, float load)
	{
		PseudoCollisionDetector combine = gm.Vehicles[1].GetComponent<WherIsMyConnectionPoint>().PCD;
		combine.TypeOfSeed = seed;
		combine.ChargeOfTheInstrument = load;
		gm.NextVehicle();
		return combine;
	}

	// Parks the tractor, facing north, with its connection point on the instrument, and hitches it.
	protected PseudoCollisionDetector Hitch(string name)
	{
		MoveTo(Machine(name).transform.position + new Vector3(0, 0, 3));
		gm.PlugUnplug();
		Engine.Step();
		return gm.Curr_PCD;
	}

	// Tows the instrument north over column x of the field, from row 2 to row 12.
	protected void WorkColumn(int x)
	{
		for(int z = 2; z <= 12; z++)
			MoveTo(new Vector3(350 + x * 3.4f, 0, 200 + z * 3.4f + 3));
	}

}

/*
 * Runs each player job end to end on a freshly built 30 by 20 level, one fact per job, driving the
 * game through its public buttons and by moving the current vehicle and stepping frames. Every
 * test starts from NewLevel, so money starts at 20000 and the tractor is the current vehicle, as
 * the first test asserts. Field positions follow the helpers' layout: cell (x, z) sits at 350 +
 * x·3.4, 200 + z·3.4. A towing tractor stands 3 units north of that point and the combine 3 units
 * south.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job, through the example's level and the engine stand-in's frame step.
public class JobTests : LevelTest {

	[Fact]
	public void NewGameSpawnsTheNineMachinesAndDrivesTheFirst()
	{
		NewLevel();
		// Two vehicles plus seven instruments make the nine machines, with the tractor listed
		// first.
		Assert.Equal(new[] {"Tractor(Clone)", "Combine(Clone)"}, gm.Vehicles.Select(v => v.name));
		Assert.Equal(7, gm.Instruments.Count);
		// 600 cells, matching the Level.MaxX and Level.MaxZ that NewLevel sets.
		Assert.Equal(30 * 20, GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Cell(Clone)"));
		Assert.NotNull(GameObject.Find("Terrain"));
		Assert.Same(gm.Vehicles[0], gm.CurrentVehicle);
		Assert.True(gm.CurrentVehicle.GetComponent<RCCCarControllerV2>().enabled);
		Assert.Equal("20000", gm.Money_Text.text);
	}

	[Fact]
	public void DrivingMovesTheVehicleAndBurnsFuelUntilItRunsOut()
	{
		NewLevel();
		Input.SetAxis("Vertical", 1);
		Frames(50);
		// At most 60/3.6 ≈ 16.67 units past the start at z 200, and at least 15 units past it.
		Assert.InRange(gm.CurrentVehicle.transform.position.z, 215f, 200 + 60 / 3.6f + 0.01f);
		Assert.Equal("29/100", gm.GUI_FuelText.text);
		// A sliver of fuel runs out within the next two frames, after which the position must stay
		// frozen.
		gm.WIMCP.Fuel = 0.001f;
		Frames(2);
		Vector3 stopped = gm.CurrentVehicle.transform.position;
		Frames(10);
		Assert.Equal(stopped, gm.CurrentVehicle.transform.position);
		Assert.True(gm.GUI_OutOfFuel_button.activeSelf);
		gm.GetFreeFuel();
		Frames(10);
		Assert.True(gm.CurrentVehicle.transform.position.z > stopped.z);
		float fuel = gm.WIMCP.Fuel;
		gm.GetExpensiveFuel();
		Assert.Equal(100, gm.WIMCP.Fuel);
		// Expensive fuel charges 30 per missing unit, so a tank at 29 would cost 71 × 30 = 2130.
		Assert.Equal(20000 - (100 - fuel) * 30, gm.money, 1);
	}

	[Fact]
	public void SwitchingStopsTheOldVehicleAndTakesUpTheNewOnesInstrument()
	{
		NewLevel();
		PseudoCollisionDetector plough = Hitch("Plough");
		GameObject tractor = gm.CurrentVehicle;
		gm.NextVehicle();
		Frames(2);
		Assert.Equal("Combine(Clone)", gm.CurrentVehicle.name);
		Assert.False(tractor.GetComponent<RCCCarControllerV2>().enabled);
		Assert.True(tractor.GetComponent<Rigidbody>().isKinematic);
		// Type 5 is the instrument that belongs to the combine. Switching back must restore the
		// tractor's hitched plough as Curr_PCD.
		Assert.Equal(5, gm.Curr_PCD.TypeOfInstrument);
		Assert.Same(gm.CurrentVehicle.transform, gm._RCCCC.playerCar);
		// The camera must end up between 1 and 10 units from the new vehicle, since sqrMagnitude
		// runs from 1 to 100.
		Assert.InRange((Camera.main.transform.position - gm.CurrentVehicle.transform.position).sqrMagnitude, 1, 100);
		gm.PreviousVehicle();
		Assert.Same(tractor, gm.CurrentVehicle);
		Assert.Same(plough, gm.Curr_PCD);
	}

	[Fact]
	public void HitchingSnapsTheInstrumentOnTowsItAndUnhitchingLeavesIt()
	{
		NewLevel();
		// Parking 6 units north still offers hitching. RuleTests shows that 7.6 units does not.
		MoveTo(Machine("Plough").transform.position + new Vector3(0, 0, 6));
		Assert.True(gm.GUI_plug_button.activeSelf);
		gm.PlugUnplug();
		RCCCarControllerV2 car = gm.CurrentVehicle.GetComponent<RCCCarControllerV2>();
		// Towing caps the tractor at 40, down from the 60 it has when free.
		Assert.Equal(40, car.maxspeed);
		MoveTo(new Vector3(330, 0, 300));
		// The towed plough trails 3 units behind the tractor at z 300. After unhitching it stays
		// at z 297 while the tractor drives on.
		Assert.Equal(new Vector3(330, 0, 297), Machine("Plough").transform.position);
		gm.PlugUnplug();
		MoveTo(new Vector3(330, 0, 320));
		Assert.Equal(new Vector3(330, 0, 297), Machine("Plough").transform.position);
		Assert.Equal(car.MyMaxSpeed, car.maxspeed);
		Assert.Null(gm.Curr_PCD);
	}

	[Fact]
	public void ShopsSellFuelAndSeedTakeGrainAndPayForIt()
	{
		NewLevel();
		MoveTo("FuelShop");
		Assert.Equal("fuel", gm.ImageForShopButton.sprite.name);
		gm.Button_Shop();
		Assert.Equal(100, gm.WIMCP.Fuel);
		// Filling the tank at the fuel shop costs about 700, allowing one unit either way.
		Assert.InRange(gm.money, 20000 - 701, 20000 - 699);
		PseudoCollisionDetector seeder = Hitch("Seeder");
		MoveTo("RyeSeedShop");
		Assert.True(gm.GUI_buy_button.activeSelf);
		// The rye seed shop quotes 4000 for 100 units at 40 each, and the later money check
		// confirms that price.
		Assert.Equal("4000", gm.TotalCost_txt.text);
		float money = gm.money;
		gm.Button_Shop();
		Assert.Equal(new[] {2f, 100}, new[] {seeder.TypeOfSeed, seeder.ChargeOfTheInstrument});
		Assert.Equal(money - 100 * 40, gm.money);

		// The combine carries 30 units of seed type 2, which is the rye type the shop just set on
		// the seeder.
		DriveLoadedCombine(2, 30);
		MoveTo("RyeGranary");
		gm.Button_Shop();
		// Shops[4] is the rye granary and shows the 30 units unloaded from the combine.
		Assert.Equal("30", gm.Shops[4].ShopText.text);
		gm.PreviousVehicle();
		// Unhitches the seeder so that the truck can be hitched next.
		gm.PlugUnplug();
		PseudoCollisionDetector truck = Hitch("Truck");
		MoveTo("RyeGranary");
		gm.Button_Shop();
		Assert.Equal(new[] {2f, 30}, new[] {truck.TypeOfSeed, truck.ChargeOfTheInstrument});
		money = gm.money;
		MoveTo("Market");
		gm.Button_Shop();
		// The market pays 60 per unit of rye, so 30 units add 1800 and leave the truck empty.
		Assert.Equal(money + 30 * 60, gm.money);
		Assert.Equal(0, truck.ChargeOfTheInstrument);
	}

	[Fact]
	public void FieldWorkPloughsSowsWatersFertilizesAndHarvests()
	{
		NewLevel();
		Hitch("Plough");
		// Ploughs cells (5, 2) to (5, 12). Cell (4, 7) is ploughed as well, so the plough covers
		// more than one column.
		WorkColumn(5);
		Assert.True(Cell(5, 7).Plugged && Cell(5, 7).GroundRenderer.enabled && Cell(4, 7).Plugged);
		gm.PlugUnplug();
		Hitch("Seeder").ChargeOfTheInstrument = 100;
		gm.Curr_PCD.TypeOfSeed = 1;
		WorkColumn(5);
		Assert.True(Cell(5, 7).Seed == 1 && Cell(5, 7).WheatRenderer.All(r => r.enabled));
		Assert.True(gm.Curr_PCD.ChargeOfTheInstrument < 100);
		gm.PlugUnplug();
		Hitch("WaterSprayer").ChargeOfTheInstrument = 100;
		WorkColumn(5);
		// Watering swaps the dry ground renderer for the wet one.
		Assert.True(Cell(5, 7).Wet && Cell(5, 7).Ground_WetRenderer.enabled && !Cell(5, 7).GroundRenderer.enabled);
		gm.PlugUnplug();
		Hitch("FertilizerSprayer").ChargeOfTheInstrument = 100;
		WorkColumn(5);
		Assert.True(Cell(5, 7).Fertilize);
		gm.NextVehicle();
		// Puts the combine 3 units south of cell (5, 7), which is the combine's offset.
		MoveTo(new Vector3(350 + 5 * 3.4f, 0, 200 + 7 * 3.4f - 3));
		Engine.Step();
		Assert.Equal(1, gm.Curr_PCD.TypeOfSeed);
		Assert.True(gm.Curr_PCD.ChargeOfTheInstrument > 0);
		// Harvesting loads seed type 1 into the combine and resets the cell's seed, wetness and
		// wheat display.
		Assert.True(Cell(5, 7).Seed == 0 && !Cell(5, 7).Wet && !Cell(5, 7).WheatRenderer[0].enabled);
	}

	[Fact]
	public void WateredCellsGrowFasterFertilized()
	{
		NewLevel();
		foreach(SingleCellController c in new[] {Cell(3, 3), Cell(3, 4)})
		{
			// Both cells are ploughed, watered and sown with seed 2 at a quarter grown. Only (3,
			// 4) is then fertilized.
			c.Plugged = c.Wet = true;
			c.Seed = 2;
			c.GrowProgress = 0.25f;
		}
		Cell(3, 4).Fertilize = true;
		gm.SuperFastTime();
		Frames(300);
		// Over the same 300 frames the fertilized cell gains 1.5 times the growth of the plain
		// one, checked to three decimals.
		Assert.Equal(1.5f * (Cell(3, 3).GrowProgress - 0.25f), Cell(3, 4).GrowProgress - 0.25f, 3);
		Assert.True(Cell(3, 3).Rye.transform.localScale.y > 0.1f);
		Frames(3000);
		// A further 3000 frames cap progress at 1 and bring the crop to full scale.
		Assert.Equal(1, Cell(3, 3).GrowProgress);
		Assert.Equal(Vector3.one, Cell(3, 3).Rye.transform.localScale);
	}

	[Fact]
	public void ResourceBarShowsTheInstrumentsContent()
	{
		NewLevel();
		Hitch("Plough");
		// The plough carries nothing, so no resource bar is shown.
		Assert.False(gm.GUI_ResourceBar_BG.activeSelf);
		gm.PlugUnplug();
		PseudoCollisionDetector sprayer = Hitch("WaterSprayer");
		sprayer.ChargeOfTheInstrument = 25;
		Engine.Step();
		Assert.True(gm.GUI_ResourceBar_BG.activeSelf && gm.GUI_ResourceIcon[4].activeSelf);
		Assert.Equal("25/100", gm.GUI_ResourceText.text);
		// A 25/100 load fills a quarter of the bar's 185-unit width.
		Assert.Equal(185 / 4f, gm.GUI_ResourceBar.sizeDelta.x);
	}

	[Fact]
	public void SaveAndLoadRestoreCellsMachinesMoneyAndGranaries()
	{
		// Tutorial mode is on so that the tutorial's progress is saved and restored too.
		NewLevel(true);
		Hitch("Plough");
		WorkColumn(5);
		MoveTo(new Vector3(330, 0, 400));
		gm.Shops[3].ResourseAmount = 12;
		gm.ACM.Save();
		float money = gm.money;
		Assert.True(File.Exists(Application.persistentDataPath + "/playerInfo.dat"));
		gm.ACM.Load_BTN();
		Frames(2);
		Assert.NotSame(gm, Level.GM);
		gm = Level.GM;
		Assert.True(Cell(5, 7).Plugged && Cell(5, 7).GroundRenderer.enabled && !Cell(9, 7).Plugged);
		// The vehicle was saved at y 0 and is restored at y 1.
		Assert.Equal(new Vector3(330, 1, 400), gm.Vehicles[0].transform.position);
		Assert.Equal(9, gm.Vehicles.Count + gm.Instruments.Count);
		Assert.Equal(money, gm.money);
		Assert.Equal("12", gm.Shops[3].ShopText.text);
		Assert.Equal(1, gm.GetComponent<TutorialManager>().TutorialProgress);

		// A save of eight machines, loaded after a new game of nine.
		gm.Instruments.RemoveAt(0);
		gm.ACM.Save();
		// Clears the LoadGame flag so that the reloaded level builds a new game of nine before
		// loading.
		PlayerPrefs.SetInt("LoadGame", 0);
		Application.LoadLevel(1);
		Frames(2);
		Level.GM.ACM.Load_BTN();
		Frames(2);
		Assert.Equal(8, Level.GM.Vehicles.Count + Level.GM.Instruments.Count);
	}

	[Fact]
	public void TimeStopsRunsAndRunsFast()
	{
		NewLevel();
		Input.SetAxis("Vertical", 1);
		gm.StopTime();
		Frames(10);
		Assert.Equal(200, gm.CurrentVehicle.transform.position.z);
		gm.StartTime();
		Assert.Equal(1, Time.timeScale);
		gm.SuperFastTime();
		Frames(1);
		// One super-fast frame from rest moves the tractor 60/3.6 × 0.2 ≈ 3.33 units, while
		// stopped time kept it at z 200.
		Assert.Equal(200 + 60 / 3.6f * 0.2f, gm.CurrentVehicle.transform.position.z, 3);
	}

	[Fact]
	public void BackToMenuLoadsTheMenu()
	{
		NewLevel();
		gm.Button_BackToMenu();
		Engine.Step();
		Assert.True(Level.MenuReached);
		Assert.Null(GameObject.Find("GameManager"));
	}

	[Fact]
	public void TutorialFollowsThePlayersWork()
	{
		NewLevel(true);
		TutorialManager tm = gm.GetComponent<TutorialManager>();
		string first = tm.TutorialText.text;
		Hitch("Plough");
		WorkColumn(5);
		// Ploughing a full column completes the first lesson and changes the tutorial text.
		Assert.Equal(1, tm.TutorialProgress);
		Assert.NotEqual(first, tm.TutorialText.text);
		gm.PlugUnplug();
		Hitch("Seeder");
		MoveTo("WheatSeedShop");
		gm.Button_Shop();
		Assert.Equal(2, tm.TutorialProgress);
	}

	[Fact]
	public void TruckGrainRisesWithItsLoad()
	{
		NewLevel();
		GameObject truck = Machine("Truck");
		truck.GetComponent<PseudoCollisionDetector>().ChargeOfTheInstrument = 50;
		Engine.Step();
		// A load of 50 raises the grain mesh to half height.
		Assert.Equal(0.5f, truck.GetComponent<GrainInTruck>().MyGrain.localScale.y);
	}

	[Fact]
	public void LabelsFaceTheCameraAndHideForTheInstrumentInUse()
	{
		NewLevel();
		PseudoCollisionDetector plough = Hitch("Plough");
		Frames(2);
		GameObject[] labels = GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "Label").ToArray();
		// The label of the instrument in use is hidden, while the other labels stay shown.
		Assert.False(labels.Single(l => l.GetComponentInParent<PseudoCollisionDetector>() == plough).GetComponent<Canvas>().enabled);
		Transform seeder = labels.Single(l => l.GetComponentInParent<PseudoCollisionDetector>() == Machine("Seeder").GetComponent<PseudoCollisionDetector>()).transform;
		Assert.True(seeder.GetComponent<Canvas>().enabled);
		Vector3 fromCamera = seeder.position - Camera.main.transform.position;
		// The seeder label's forward lies within about 8° of the camera-to-label direction, since
		// the cosine is over 0.99.
		Assert.True(Vector3.Dot(seeder.forward, fromCamera) > 0.99 * System.Math.Sqrt(fromCamera.sqrMagnitude));
	}

	[Fact]
	public void NewFieldClaimsCellsThatShowPloughingAndWheat()
	{
		NewLevel();
		// Builds a trigger area that the EnterNewField component handles.
		GameObject area = new GameObject("NewField");
		area.AddComponent<Rigidbody>();
		Collider box = area.AddComponent<Collider>();
		box.isTrigger = true;
		box.size = new Vector3(10, 10, 10);
		area.AddComponent<EnterNewField>();
		GameObject cell = new GameObject("Cell");
		cell.tag = "Cell";
		cell.AddComponent<Collider>().isTrigger = true;
		LetTheWheatGrow grow = cell.AddComponent<LetTheWheatGrow>();
		grow.Ground = new GameObject("Ground");
		grow.Wheat = new GameObject("Wheat");
		grow.Rye = new GameObject("Rye");
		grow.BackWheat = new GameObject("BackWheat");
		Engine.Step();
		// A "Cell"-tagged object inside the area is retagged "FieldCell", and its wheat is hidden
		// at y −100.
		Assert.Equal("FieldCell", cell.tag);
		Assert.Equal(-100, grow.Wheat.transform.localPosition.y);
		GameObject blade = new GameObject("Blade");
		// Any collider tagged "Plug" ploughs the claimed cell and raises its ground to the origin.
		blade.tag = "Plug";
		blade.AddComponent<Collider>();
		blade.AddComponent<Rigidbody>();
		Engine.Step();
		Assert.True(grow.Plugged && !grow.Wheated);
		Assert.Equal(Vector3.zero, grow.Ground.transform.localPosition);
		// The combine gets a collider so that moving it onto the cell marks the cell as wheated.
		gm.Vehicles[1].AddComponent<Collider>();
		MoveTo(Vector3.zero);
		gm.NextVehicle();
		MoveTo(Vector3.zero);
		Assert.True(grow.Wheated);
		Frames(100);
		// Within 100 frames the area removes its own EnterNewField component.
		Assert.Null(area.GetComponent<EnterNewField>());
	}
}

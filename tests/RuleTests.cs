/*
 * Checks the edge cases behind the jobs: shop prices and limits, partial purchases, which seeds
 * are accepted, field-work order, combine capacity, grid bounds, vehicle wrap-around, hitch range,
 * running out of fuel, a missing save, and tutorial order. It uses the same LevelTest helpers and
 * cell layout as the job tests.
 */
using UnityEngine;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : LevelTest {

	[Fact]
	public void WaterAndFertilizerFillAndShortOfMoneyFillAsFarAsItGoes()
	{
		NewLevel();
		PseudoCollisionDetector sprayer = Hitch("WaterSprayer");
		MoveTo("WaterShop");
		gm.Button_Shop();
		// Water costs 5 per unit, so filling 100 units leaves 19500.
		Assert.Equal(new[] {100f, 20000 - 100 * 5}, new[] {sprayer.ChargeOfTheInstrument, gm.money});
		gm.PlugUnplug();
		sprayer = Hitch("FertilizerSprayer");
		gm.money = 300;
		MoveTo("FertilizerShop");
		// Short of money, the quoted total is capped at the 300 in hand.
		Assert.Equal("300", gm.TotalCost_txt.text);
		gm.Button_Shop();
		// 300 buys 20 units of fertilizer and leaves no money.
		Assert.Equal(20, sprayer.ChargeOfTheInstrument);
		Assert.Equal("0", gm.Money_Text.text);
	}

	[Fact]
	public void SeedShopThrowsAwayAnotherSeedAndTopsUpItsOwn()
	{
		NewLevel();
		PseudoCollisionDetector seeder = Hitch("Seeder");
		seeder.TypeOfSeed = 1;
		seeder.ChargeOfTheInstrument = 60;
		MoveTo("BuckwheatSeedShop");
		gm.Button_Shop();
		// A buckwheat shop dumps the seeder's 60 units of seed 1 and fills it to 100 of seed 3,
		// charging the full 100 × 55.
		Assert.Equal(new[] {3f, 100}, new[] {seeder.TypeOfSeed, seeder.ChargeOfTheInstrument});
		Assert.Equal(20000 - 100 * 55, gm.money);
		seeder.ChargeOfTheInstrument = 90;
		gm.Button_Shop();
		// Topping up from 90 costs only the missing 10 units, so 110 units have been paid for in
		// all.
		Assert.Equal(20000 - 110 * 55, gm.money);
	}

	[Fact]
	public void GranaryTakesOnlyItsGrainAndTruckLoadsUpToCapacityOrStock()
	{
		NewLevel();
		PseudoCollisionDetector combine = DriveLoadedCombine(3, 40);
		MoveTo("WheatGranary");
		gm.Button_Shop();
		// The wheat granary refuses a buckwheat load, which stays on the combine.
		Assert.Equal(40, combine.ChargeOfTheInstrument);
		MoveTo("BuckwheatGranary");
		gm.Button_Shop();
		// Shops[5] is the buckwheat granary, and it takes all 40 units.
		Assert.Equal(new[] {0f, 40}, new[] {combine.ChargeOfTheInstrument, gm.Shops[5].ResourseAmount});
		gm.Shops[5].ResourseAmount = 150;
		gm.PreviousVehicle();
		PseudoCollisionDetector truck = Hitch("Truck");
		MoveTo("BuckwheatGranary");
		gm.Button_Shop();
		// The truck loads up to its capacity of 100, leaving 50 of the 150 in stock.
		Assert.Equal(new[] {100f, 50}, new[] {truck.ChargeOfTheInstrument, gm.Shops[5].ResourseAmount});
		truck.ChargeOfTheInstrument = 20;
		gm.Shops[5].ResourseAmount = 30;
		gm.Button_Shop();
		// A low stock limits loading: a truck at 20 takes all 30 units and reaches 50.
		Assert.Equal(new[] {50f, 0}, new[] {truck.ChargeOfTheInstrument, gm.Shops[5].ResourseAmount});
		gm.Shops[3].ResourseAmount = 30;
		MoveTo("WheatGranary");
		gm.Button_Shop();
		// A truck already holding buckwheat takes no wheat.
		Assert.Equal(new[] {50f, 30}, new[] {truck.ChargeOfTheInstrument, gm.Shops[3].ResourseAmount});
		truck.TypeOfSeed = 0;
		truck.ChargeOfTheInstrument = 0;
		gm.Button_Shop();
		// An empty truck with seed 0 takes the granary's wheat and its type.
		Assert.Equal(new[] {1f, 30}, new[] {truck.TypeOfSeed, truck.ChargeOfTheInstrument});
	}

	[Fact]
	public void FieldWorkNeedsTheStepBefore()
	{
		NewLevel();
		Hitch("Seeder").ChargeOfTheInstrument = 100;
		WorkColumn(5);
		// Seeding an unploughed column spends no seed. Likewise, unsown cells are not watered and
		// dry cells take no fertilizer.
		Assert.Equal(100, gm.Curr_PCD.ChargeOfTheInstrument);
		gm.PlugUnplug();
		Hitch("WaterSprayer").ChargeOfTheInstrument = 100;
		WorkColumn(5);
		Assert.False(Cell(5, 7).Wet);
		gm.PlugUnplug();
		Hitch("FertilizerSprayer").ChargeOfTheInstrument = 100;
		WorkColumn(5);
		Assert.Equal(100, gm.Curr_PCD.ChargeOfTheInstrument);
	}

	[Fact]
	public void CombineTakesOneCropAndStopsAtCapacity()
	{
		NewLevel();
		// Rows 5 to 8 of column 4 are ripe with seeds 1, 2, 1, 1.
		int[] seeds = {1, 2, 1, 1};
		for(int i = 0; i < 4; i++)
		{
			Cell(4, 5 + i).Plugged = Cell(4, 5 + i).Wet = true;
			Cell(4, 5 + i).Seed = seeds[i];
			Cell(4, 5 + i).GrowProgress = 1;
		}
		gm.NextVehicle();
		gm.Curr_PCD.MaxCapacity = 2;
		for(int z = 4; z <= 8; z++)
			MoveTo(new Vector3(350 + 4 * 3.4f, 0, 200 + z * 3.4f - 3));
		Assert.Equal(new[] {1f, 2}, new[] {gm.Curr_PCD.TypeOfSeed, gm.Curr_PCD.ChargeOfTheInstrument});
		// The combine takes seed 1 from row 5, skips the seed 2 in row 6 and takes row 7. That
		// fills its capacity of 2, so row 8 keeps its crop.
		Assert.Equal(new[] {0, 2, 0, 1}, new[] {Cell(4, 5).Seed, Cell(4, 6).Seed, Cell(4, 7).Seed, Cell(4, 8).Seed});
	}

	[Fact]
	public void CellsOutsideTheGridAreIgnored()
	{
		NewLevel();
		PseudoCollisionDetector plough = Hitch("Plough");
		gm.ACM.CheckPseudoCollisions(new Vector3(350 - 3.4f, 0, 210), plough);
		// Probes one cell west of the grid, at column 30 and at row 20, all just outside the 30 by
		// 20 grid.
		gm.ACM.CheckPseudoCollisions(new Vector3(350 + 30 * 3.4f, 0, 210), plough);
		gm.ACM.CheckPseudoCollisions(new Vector3(360, 0, 200 + 20 * 3.4f), plough);
		foreach(SingleCellController c in gm.ACM._singleCellContr)
			Assert.False(c.Plugged);
	}

	[Fact]
	public void VehicleIndexWrapsBothWays()
	{
		NewLevel();
		// Going back from the first vehicle wraps to the last one, and going forward wraps back to
		// the first.
		gm.PreviousVehicle();
		Assert.Equal("Combine(Clone)", gm.CurrentVehicle.name);
		gm.NextVehicle();
		Assert.Equal("Tractor(Clone)", gm.CurrentVehicle.name);
	}

	[Fact]
	public void FarInstrumentsAndTheHarvesterCannotBeHitched()
	{
		NewLevel();
		// At 7.6 units from the plough the tractor is out of hitching range, so nothing is hitched
		// and the speed stays at 60.
		MoveTo(Machine("Plough").transform.position + new Vector3(0, 0, 3 + 4.6f));
		Assert.False(gm.GUI_plug_button.activeSelf);
		gm.PlugUnplug();
		Assert.Null(gm.Curr_PCD);
		Assert.Equal(60, gm.CurrentVehicle.GetComponent<RCCCarControllerV2>().maxspeed);
		gm.NextVehicle();
		MoveTo(Machine("Plough").transform.position);
		// The combine cannot hitch even when standing on the plough.
		Assert.False(gm.GUI_plug_button.activeSelf);
	}

	[Fact]
	public void FuelStopsAtZeroAndUnpaidFuelLeavesTheVehicleStopped()
	{
		NewLevel();
		gm.WIMCP.Fuel = 0.001f;
		gm.money = 0;
		Input.SetAxis("Vertical", 1);
		Frames(2);
		// Fuel stops at 0 and does not go negative.
		Assert.Equal(0, gm.WIMCP.Fuel);
		gm.GetExpensiveFuel();
		Vector3 stopped = gm.CurrentVehicle.transform.position;
		Frames(5);
		Assert.Equal(stopped, gm.CurrentVehicle.transform.position);
		// With no money, expensive fuel buys nothing and the vehicle stays flagged as out of fuel.
		Assert.True(gm.CurrentVehicle.GetComponent<RCCCarControllerV2>().OutOfFuel);
	}

	[Fact]
	public void LoadDoesNothingWithoutASaveFile()
	{
		NewLevel();
		gm.ACM.Load_BTN();
		Engine.Step();
		Assert.Same(gm, Level.GM);
		// Without a save file the level is not reloaded, and the LoadGame flag stays 0.
		Assert.Equal(0, PlayerPrefs.GetInt("LoadGame"));
	}

	[Fact]
	public void TutorialIgnoresCallsOutOfTurnAndEndsAfterTheLastLesson()
	{
		NewLevel(true);
		TutorialManager tm = gm.GetComponent<TutorialManager>();
		tm.SellOnMarket();
		tm.Harvest();
		// Calls for later lessons change neither progress counter.
		Assert.Equal(new[] {0, 0}, new[] {tm.TutorialProgress, tm.Progress});
		for(int i = 0; i < 11; i++)
			tm.PlowWork();
		Assert.Equal(new[] {1, 0}, new[] {tm.TutorialProgress, tm.Progress});
		tm.TutorialProgress = 6;
		// From lesson 6, selling on the market ends the tutorial.
		tm.SellOnMarket();
		Assert.Equal("Tutorial complete", tm.TutorialText.text);
	}
}

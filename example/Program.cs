// The start: stands in for the engine's part. It builds level 1, runs the frames, and turns typed
// commands into the player's throttle, steering and on-screen buttons.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {

	const string Help = "gas V | steer V | wait S | shop | plug | next | prev | freefuel | buyfuel | pause | play | fast | menu | save | load | status | map | quit";

	public static void Main(string[] args)
	{
		// Saves go into a save folder under the working directory, created before anything reads
		// it.
		Application.persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
		Directory.CreateDirectory(Application.persistentDataPath);
		// --tutorial may stand anywhere among the arguments.
		Level.Tutorial = args.Contains("--tutorial");
		Level.Build();
		// One frame runs first, so every Start has run before the first command.
		Engine.Step();
		Console.WriteLine("Level 1 loaded. Commands: " + Help);
		string line;
		// The loop ends on reaching the menu, at end of input, or on quit.
		while(!Level.MenuReached && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0)
				continue;
			GameManager gm = Level.GM;
			// The second word is the number, read with invariant culture (0.5, not 0,5). A word
			// that is not a number throws and ends the program; with no second word, v is 0.
			float v = w.Length > 1 ? float.Parse(w[1], CultureInfo.InvariantCulture) : 0;
			switch(w[0])
			{
				// Axes keep their value until set again, so gas 1 holds the throttle over later
				// frames.
				case "gas": Input.SetAxis("Vertical", v); break;
				case "steer": Input.SetAxis("Horizontal", v); break;
				case "wait":
					// Runs S seconds at 0.02 s a frame. For example, wait 1 gives 50 frames plus
					// the one every command ends with. It stops early if the menu is reached.
					for(int i = 0; i < v / Engine.FixedStep && !Level.MenuReached; i++)
						Engine.Step();
					break;
				case "shop": Press(gm.GUI_buy_button, gm.Button_Shop); break;
				case "plug": Press(gm.GUI_plug_button, gm.PlugUnplug); break;
				case "next": gm.NextVehicle(); break;
				case "prev": gm.PreviousVehicle(); break;
				case "freefuel": Press(gm.GUI_OutOfFuel_button, gm.GetFreeFuel); break;
				case "buyfuel": Press(gm.GUI_OutOfFuel_button, gm.GetExpensiveFuel); break;
				case "pause": gm.StopTime(); break;
				case "play": gm.StartTime(); break;
				case "fast": gm.SuperFastTime(); break;
				case "menu": gm.Button_BackToMenu(); break;
				case "save": gm.ACM.Save(); break;
				// Load is followed by two frames: this one and the usual one below.
				case "load": gm.ACM.Load_BTN(); Engine.Step(); break;
				case "status": Status(gm); break;
				case "map": Map(gm); break;
				case "quit": return;
				default: Console.WriteLine(Help); break;
			}
			// Every command, including status and help, advances one frame.
			Engine.Step();
		}
		if(Level.MenuReached)
			Console.WriteLine("Main menu reached (the menu scene is not part of this code).");
	}

	/// <summary>
	/// Acts like a click: only a shown button (activeSelf) runs its handler.
	/// </summary>
	static void Press(GameObject button, Action click)
	{
		if(button.activeSelf)
			click();
		else
			Console.WriteLine(button.name + " is not shown");
	}

	static string Shown(GameObject g) { return g.activeSelf ? "shown" : "hidden"; }

	static void Status(GameManager gm)
	{
		Console.WriteLine("money " + gm.Money_Text.text + " | fuel " + gm.GUI_FuelText.text + " | driving " + gm.CurrentVehicle.name + " | time x" + Time.timeScale);
		// The first shown icon names the resource; if none is shown, the name is empty.
		GameObject icon = gm.GUI_ResourceIcon.FirstOrDefault(i => i.activeSelf);
		Console.WriteLine("resource bar " + (gm.GUI_ResourceBar_BG.activeSelf ? (icon == null ? "" : icon.name) + " " + gm.GUI_ResourceText.text : "hidden"));
		Console.WriteLine("shop button " + (gm.GUI_buy_button.activeSelf ? gm.ImageForShopButton.sprite.name + (gm.TotalCost_GO.activeSelf ? " total " + gm.TotalCost_txt.text : "") : "hidden")
			+ " | plug button " + Shown(gm.GUI_plug_button) + " | out-of-fuel button " + Shown(gm.GUI_OutOfFuel_button));
		if(gm.Tutorial)
			Console.WriteLine("tutorial: " + gm.GetComponent<TutorialManager>().TutorialText.text);
		Console.WriteLine("shops: " + string.Join(", ", gm.Shops.Select(s => s.gameObject.name + " " + s.ShopText.text)));
		// Cast flattens the cell collection, so each count runs over every cell.
		SingleCellController[] cells = gm.ACM._singleCellContr.Cast<SingleCellController>().ToArray();
		Console.WriteLine("cells: ploughed " + cells.Count(c => c.Plugged) + ", sown " + cells.Count(c => c.Seed > 0) + ", wet " + cells.Count(c => c.Wet)
			+ ", fertilized " + cells.Count(c => c.Fertilize) + ", fully grown " + cells.Count(c => c.Seed > 0 && c.GrowProgress >= 1));
	}

	static void Map(GameManager gm)
	{
		Vector3 f = gm.CurrentVehicle.transform.forward;
		// Heading in degrees from +z toward +x: forward (1, 0, 0) gives 90 and (0, 0, −1) gives
		// 180.
		Console.WriteLine("driving " + gm.CurrentVehicle.name + " at " + gm.CurrentVehicle.transform.position + " heading " + Math.Round(Math.Atan2(f.x, f.z) * 180 / Math.PI) + " deg");
		foreach(GameObject m in gm.Vehicles.Concat(gm.Instruments))
			Console.WriteLine("  " + m.name + " " + m.transform.position);
		foreach(Shop s in gm.Shops)
			Console.WriteLine("  " + s.gameObject.name + " " + s.transform.position);
	}
}

/// <summary>
/// Serializable pair of the saved cell grid and the saved vehicles.
/// </summary>
[System.Serializable]
public class SavedData{
	public Cell[,] cells;
	public VehicleToSave[] vehs;
}

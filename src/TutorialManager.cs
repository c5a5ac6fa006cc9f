/*
 * Walks the player through seven lessons in order and writes the current one to TutorialText. Game
 * events call the public hooks, and a hook for any lesson other than TutorialProgress is ignored.
 * Plough, sow, water and harvest each need CellsPerLesson calls and show a count such as "Sow the
 * ploughed cells (3/10)"; the other lessons advance on one call. Past the last lesson, the text
 * reads Tutorial complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

	public int TutorialProgress; //the lesson the player is on
	public int Progress; //how far that lesson has got
	public int CellsPerLesson = 10;
	public Text TutorialText;

	private string[] Lessons = new string[] {
		"Hitch the plough and plough the field",
		"Fill the seeder with wheat at the seed shop",
		"Sow the ploughed cells",
		"Water the sown cells",
		"Harvest the field with the combine",
		"Unload the combine at the wheat granary",
		"Load a truck at the granary and sell the grain at the market"};

	void Start () {
		if(GetComponent<GameManager>().Tutorial)
			ShowLesson();
	}

	public void PlowWork(){ CellDone(0); }
	public void SeederLoaded(){ LessonDone(1); }
	public void PlantSeeds(){ CellDone(2); }
	public void Watering(){ CellDone(3); }
	public void Harvest(){ CellDone(4); }
	public void UnloadHarvester(){ LessonDone(5); }
	public void SellOnMarket(){ LessonDone(6); }

	private void CellDone(int Lesson)
	{
		if(TutorialProgress!=Lesson)
			return;
		Progress++;
		if(Progress>=CellsPerLesson)
			LessonDone(Lesson);
		else
			ShowLesson();
	}

	private void LessonDone(int Lesson)
	{
		if(TutorialProgress!=Lesson)
			return;
		TutorialProgress++;
		Progress=0;
		ShowLesson();
	}

	private void ShowLesson()
	{
		if(TutorialProgress<Lessons.Length)
			TutorialText.text=Lessons[TutorialProgress]+(Progress>0 ? " ("+Progress+"/"+CellsPerLesson+")" : "");
		else
			TutorialText.text="Tutorial complete";
	}
}

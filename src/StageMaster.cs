/*
 * Abstract MonoBehaviour base for a stage. A subclass such as StageLiberty implements every
 * lifecycle call (start, stop, pause, resume, per-second timerUpdate, kick, gameWon, reset), and
 * must also override each stage-specific removal hook, leaving the ones it doesn't use empty.
 */
using UnityEngine;

public abstract class StageMaster : MonoBehaviour {

	// MASTER ACTIONS
	
	public abstract void startGame();
	
	public abstract void stopGame();
	
	public abstract void reset();
	
	public abstract void pause();
	
	public abstract void resume();
	
	public abstract void timerUpdate();
	
	/// <summary>
	/// StageLiberty returns true only when this kick ends the game, and false while the monk is
	/// jumping, the game is already over or it hasn't started.
	/// </summary>
	public abstract bool kick();
	
	public abstract void removeAllTweens();
	
	public abstract void gameWon();
	
	// STAGE-SPECIFIC ACTIONS
	
	public abstract void removeBird(Bird bird);
	
	public abstract void removeFish(Fish fish);
	
	public abstract void removeSignal(TrainSignal signal);
	
	public abstract void removeFood(Food food);
	
	// GETTERS
	
	public abstract GameObject getMonk();
	
	public abstract bool isReady();
	
	public abstract bool isGameOver();
}

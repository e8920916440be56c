/*
 * Turns the windmill's fan sprite. StartWindmill shows the fans and runs WindmillRoutine, which
 * rotates them every frame until StopWindmill hides them and stops the routine by name.
 * windmillRunning keeps either call from acting twice in a row. The event handlers record whether
 * the MountainField environment is active, track the pause state and stop the windmill on return
 * to level select.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Windmill : SPBehavior {
	// Environment variables
	CoroutineController controller;
	EnvironmentManager environmentManager;
	EnvironmentManager.EnvironmentType environmentType;
	bool environmentActive;

	// Windmill
	public SpriteRenderer windmillFans;
	bool windmillRunning;
	public float fanSpeed = 1f;

	void OnEnable(){
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup += OnEnvironmentSetup;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
	}

	void OnDisable(){
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup -= OnEnvironmentSetup;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	/// <summary>
	/// All Event Calls
	/// </summary>
	void OnPreSetup(){
	}

	void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs){
		// Paused pauses a running controller, BirdFlight or StaffSetup resumes a paused one, and
		// any other state changes nothing.
		if(gs == GameStateManager.GameState.Paused){
			gamePaused = true;
			if(controller != null){
				if(controller.state == CoroutineState.Running){
					controller.Pause();
				}
			}
		}else if(gs == GameStateManager.GameState.BirdFlight || gs == GameStateManager.GameState.StaffSetup){
			gamePaused = false;
			if(controller != null){
				if(controller.state == CoroutineState.Paused){
					controller.Resume();
				}
			}
		}
	}

	void OnEnvironmentSetup(EnvironmentManager.EnvironmentType t){
		environmentType = t;
		// Checks the manager's type, not t; environmentActive is cleared again in
		// OnBackToLevelSelect.
		if(environmentManager.environmentType == EnvironmentManager.EnvironmentType.MountainField){
			environmentActive = true;
		}
	}
	void OnMoveToLevel(){
	}

	void OnBackToLevelSelect(){
		environmentActive = false;
		StopWindmill();
	}

	void OnTransitionOver(){
	}

	void Awake () {
		environmentManager = GetComponentInParent<EnvironmentManager>();
	}

	void Start(){
		// windmillRunning starts false, so this does nothing unless StartWindmill has already run.
		StopWindmill();
	}

	public void StartWindmill(){
		if(!windmillRunning){
			windmillRunning = true;
			windmillFans.enabled = true;
			StartCoroutine("WindmillRoutine");
		}
	}

	public void StopWindmill(){
		if(windmillRunning){
			windmillRunning = false;
			windmillFans.enabled = false;
			StopCoroutine("WindmillRoutine");
		}
	}

	IEnumerator WindmillRoutine(){
		while(true){
			// Rotate uses degrees, so the fans turn fanSpeed degrees per second about z; a
			// fanSpeed of 90 gives a quarter turn each second. This loop does not check
			// gamePaused.
			windmillFans.transform.Rotate(Vector3.forward * (Time.deltaTime * fanSpeed));
			yield return null;
		}
	}

}

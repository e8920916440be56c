/*
 * Sends a walker across the snowy scene on a random, repeating schedule. When the environment is
 * set up as SnowyPlace, FirstWalkRoutine waits 10 to 35 s and calls StartWalking. StartWalking
 * picks a random speed, pitch and direction and runs a walk routine through walkController. When a
 * walk ends and the environment is still active, WaitRoutine waits 15 to 25 s and starts the next
 * walk. Pausing pauses that controller and its audio, and returning to level select stops the
 * routines and mutes the audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnowWalk : SPBehavior {
	// Environment variables
	EnvironmentManager environmentManager;
	public AudioSource audioSource;
	bool snowWalkEnabled;
	Vector3 walkStartLocation = new Vector3(11f, -5.2f, 0f);
	public float walkSpeed = 1f;
	public bool SnowWalkEnabled{
		get{ return snowWalkEnabled; }
		set{ snowWalkEnabled = value; }
	}
	bool environmentActive;
	float volume;
	float startY;
	float yTop;
	float yBottom;
	[SerializeField] CoroutineController walkController;

	void OnEnable(){
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		GameManager.OnLoadEnvironment += OnLoadEnvironment;
		EnvironmentManager.OnEnvironmentSetup += OnEnvironmentSetup;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
	}
	void OnDisable(){
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup -= OnEnvironmentSetup;
		GameManager.OnLoadEnvironment -= OnLoadEnvironment;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
	}
	/// <summary>
	/// All Event Calls
	/// </summary>
	void OnPreSetup(){
	}

	void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs){
		// Only Paused, BirdFlight and StaffSetup are handled; any other state leaves the walk as
		// it is.
		if(gs == GameStateManager.GameState.Paused){
			gamePaused = true;
			if(walkController != null){
				if(walkController.state == CoroutineState.Running){
					walkController.Pause();
					audioSource.Stop();
				}
			}
		}else if(gs == GameStateManager.GameState.BirdFlight || gs == GameStateManager.GameState.StaffSetup){
			gamePaused = false;
			if(walkController != null){
				if(walkController.state == CoroutineState.Paused){
					walkController.Resume();
					audioSource.Play();
				}
			}
		}
	}

	void OnBackToLevelSelect(){
		StopWalking();
		// Cleared so a walk routine that reaches its end does not schedule WaitRoutine again.
		environmentActive = false;
		audioSource.volume = 0f;
		// Stopping by name works for these two because they were started by name; the walk
		// routines are stopped through walkController instead.
		StopCoroutine("FirstWalkRoutine");
		StopCoroutine("WaitRoutine");
		if(walkController != null){
			if(walkController.state != CoroutineState.Finished){
				walkController.Stop();
			}
		}
	}
	void OnLoadEnvironment(){
	}
	void OnEnvironmentSetup(EnvironmentManager.EnvironmentType t){
		// Checks the manager's own type, not the argument t.
		if(environmentManager.environmentType == EnvironmentManager.EnvironmentType.SnowyPlace){
			environmentActive = true;
			StartCoroutine("FirstWalkRoutine");
		}
	}
	void OnMoveToLevel(){
	}

	void Awake () {
		environmentManager = GetComponentInParent<EnvironmentManager>();
	}

	void Start () {
		// Saved so FirstWalkRoutine can restore the volume that OnBackToLevelSelect sets to 0.
		volume = audioSource.volume;
	}

	IEnumerator FirstWalkRoutine(){
		yield return new WaitForSeconds(Random.Range(10f, 35f));
		audioSource.volume = volume;
		StartWalking();
	}

	public void StartWalking(){
		if(!snowWalkEnabled){
			snowWalkEnabled = true;
			walkSpeed = Random.Range(0.85f, 1.5f);
			audioSource.pitch = Random.Range(0.8f, 1.3f);
			// Random.Range with ints excludes 10, so the values 0 to 4 out of 0 to 9 give an even
			// chance of either direction.
			if(Random.Range(0, 10) < 5){
				this.StartCoroutineEx(WalkLeftRoutine(), out walkController);
			}else{
				this.StartCoroutineEx(WalkRightRoutine(), out walkController);
			}
		}
	}

	IEnumerator WalkLeftRoutine(){
		yield return new WaitForSeconds(Random.Range(15f, 30f));
		transform.SetX(14f);
		audioSource.Play();
		yield return new WaitForSeconds(1f);
		// Walks from x=14 to -14, a distance of 28 units; at walkSpeed 1 this takes about 28 s of
		// unpaused time, and at 1.5 about 19 s. While gamePaused is set the loop yields without
		// moving.
		while(snowWalkEnabled){
			var p = transform.position.x;
			while(p > -14f){
				if(!gamePaused){
					p -= Time.deltaTime * walkSpeed;
					transform.SetX(p);
					yield return null;
				}else{
					yield return null;
				}
			}
			snowWalkEnabled = false;
			yield return null;
		}
		transform.SetX(-14f);
		if(environmentActive){
			StartCoroutine("WaitRoutine");
		}
	}

	IEnumerator WalkRightRoutine(){
		yield return new WaitForSeconds(Random.Range(15f, 30f));
		transform.SetX(-14f);
		yield return new WaitForSeconds(1f);
		// Here the sound starts after the 1 s wait, whereas WalkLeftRoutine starts it before that
		// wait.
		audioSource.Play();
		while(snowWalkEnabled){
			var p = transform.position.x;
			while(p < 14f){
				if(!gamePaused){
					p += Time.deltaTime * walkSpeed;
					transform.SetX(p);
					yield return null;
				}else{
					yield return null;
				}
			}
			snowWalkEnabled = false;
			yield return null;
		}
		transform.SetX(14f);
		if(environmentActive){
			StartCoroutine("WaitRoutine");
		}
	}

	IEnumerator WaitRoutine(){
		// After a finished walk snowWalkEnabled is already false, so this call does nothing.
		StopWalking();
		yield return new WaitForSeconds(Random.Range(15f, 25f));
		StartWalking();
	}

	public void StopWalking(){
		// Only acts during a walk: it stops the audio, resets x to 14 and stops the walk routine
		// if it has not finished.
		if(snowWalkEnabled){
			audioSource.Stop();
			snowWalkEnabled = false;
			transform.SetX(14f);
			if(walkController != null){
				if(walkController.state != CoroutineState.Finished){
					walkController.Stop();
				}
			}
		}
	}
}

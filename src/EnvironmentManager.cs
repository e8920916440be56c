/*
 * Drives the level backdrop from game events: a chosen world sets environmentType, the load event
 * builds that world's scenery once, and returning to level select tears it down. Setup raises
 * OnEnvironmentSetup, then starts effects for the type, such as the city bus, clouds, snow or a
 * random rain roll. The flags environmentActive, isRaining and elements carry state between these
 * handlers, so rain only starts or stops on a change. Windmill and pickup truck controls are
 * exposed for other code to call.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentManager:SPBehavior {

	public enum EnvironmentType {
		None,
		City,
		MountainField,
		SnowyPlace,
		Creek,
		Old,Various
	}
	public EnvironmentType environmentType;

	public enum Elements {
		None,
		Rain,
		Snow
	}
	public Elements elements;

	/// <summary>
	/// Guards OnLoadEnvironment so repeated load events set up the scene once; only
	/// OnBackToLevelSelect clears it.
	/// </summary>
	private bool environmentActive;

	public delegate void SetupEnvironmentDelegate(EnvironmentType t);
	public static event SetupEnvironmentDelegate OnEnvironmentSetup;

	public CityBus cityBus;
	public Umbrella umbrella;
	public BackgroundRain backgroundRain;

	private bool isRaining;

	/// <summary>
	/// Each subscription here is removed in OnDisable, so a disabled manager stops reacting to game
	/// events.
	/// </summary>
	private void OnEnable() {

		LevelSelectManager.OnSelectWorld += OnSelectWorld;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
		GameManager.OnLoadEnvironment += OnLoadEnvironment;
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;

	}

	
	private void OnDisable() {

		LevelSelectManager.OnSelectWorld -= OnSelectWorld;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
		GameManager.OnLoadEnvironment -= OnLoadEnvironment;
		GameManager.OnPreSetup-= OnPreSetup;
		GameManager.OnPauseGame-= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	void OnSelectWorld(LevelSelectWorld w){
		environmentType = w.environmentType;
	}

	void OnMoveToLevel() {
	}

	/// <summary>
	/// Listeners get OnEnvironmentSetup with the type before the local effects start, so they see
	/// the same environmentType that SetupEnvironment uses.
	/// </summary>
	private void OnLoadEnvironment(){
		if (!environmentActive) {
			environmentActive = true;
			if(OnEnvironmentSetup!=null){
				OnEnvironmentSetup(environmentType);
			}
			SetupEnvironment ();
		}
	}

	void OnPreSetup () {
	}

	public float umspeed = 1f;

	/// <summary>
	/// Only the new state gs matters: Paused sets gamePaused, and any other state clears it.
	/// </summary>
	void OnPauseGame (GameStateManager.GameState ps, GameStateManager.GameState gs) {
		if(gs == GameStateManager.GameState.Paused){
			gamePaused = true;
			return;
		}
		gamePaused = false;
	}

	private void OnBackToLevelSelect() {
		environmentActive = false;
		StopClouds ();
		snowParticleSystem.Stop ();
		// BackgroundRain stops itself here, so the next visit rolls the rain afresh.
		isRaining = false;
		elements = Elements.None;
	}

	/// <summary>
	/// Rerolls only while rain is active, so rain can stop after a transition but never starts
	/// here.
	/// </summary>
	void OnTransitionOver () {
		if(elements == Elements.Rain){
			StartStopRain();
		}
	}


	/// <summary>
	/// Sprites in allSpritesList and the cloud system start hidden.
	/// </summary>
	void Start(){
		HideAllEnvironment ();
	}
	private void SetupEnvironment() {
		switch (environmentType) {
		case EnvironmentType.City:
			cityBus.StartBusRoutine ();
			StartStopRain ();

			break;
		case EnvironmentType.MountainField:
			StartStopRain ();
			StartClouds ();
			break;
		case EnvironmentType.SnowyPlace:
			StartSnow ();
			break;
		default:
			
			break;
		}
	}

	public  List<SpriteRenderer> allSpritesList  = new List<SpriteRenderer>();
	void HideAllEnvironment () {
		foreach(SpriteRenderer s in allSpritesList){
			s.enabled = false;
		}
		cloudParticleSystem.Stop ();
		cloudParticleSystem.gameObject.SetActive (false);
	}

	private void StartStopRain() {
		int rand = UnityEngine.Random.Range (0, 100);
		if (forcePerciptation) {
			rand = 5;
		}
		// Example: a roll of 70 while isRaining is true stops the rain, sets elements to None and,
		// in the city, stops the umbrella; a low roll while already raining changes nothing.
		// forcePerciptation pins the roll at 5, inside the rain range.
		if (rand.Between (0,39)) {
			//we are raining
			if (!isRaining) {
				isRaining = true;
				elements = Elements.Rain;
				backgroundRain.StartRain ();
				switch(environmentType){
				case EnvironmentType.City:
					umbrella.StartUmbrellaRoutine ();
					break;
				}
			}
		} else {
			//we are not raining
			if (isRaining) {
				isRaining = false;
				elements = Elements.None;
				backgroundRain.StopRain ();
				switch (environmentType) {
				case EnvironmentType.City:
					umbrella.StopUmbrellaRoutine ();
					break;
				}
			}
		}
	}

	public ParticleSystem cloudParticleSystem;
	void StartClouds () {
		cloudParticleSystem.gameObject.SetActive (true);
		cloudParticleSystem.Play ();
	}

	void StopClouds () {
		cloudParticleSystem.gameObject.SetActive (false);
		cloudParticleSystem.Stop ();
	}


	public Windmill windmill;
	public void StartWindmill () {
		windmill.StartWindmill ();
	}

	public void StopWindmill () {
		windmill.StopWindmill ();
	}

	public PickupTruck pickupTruck;
	public void StartPickupTruck() {
		pickupTruck.StartTruck ();
	}

	public void StopPickupTruck () {
		pickupTruck.StopTruck ();
	}

	public SnowWalk snowWalkOne;
	public SnowWalk snowWalkTwo;
	public ParticleSystem snowParticleSystem;

	void StartSnow() {
		snowParticleSystem.Play ();
	}

	public bool forcePerciptation;
}

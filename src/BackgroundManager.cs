/*
 * Chooses and shows the decorative backdrop behind a level: a paper texture, a matching pair of
 * poles, a skyline sprite for each environment, and an extra flourish for the Old environment. The
 * environment type is cached from LevelSelectManager.OnSelectWorld, so a world must be selected
 * before OnLoadEnvironment for the matching skyline set to be used; until then the field keeps its
 * default value. GameManager events drive visibility. Pre-setup and load show the skyline and
 * poles, load also rerolls every sprite, unload hides them, and returning to level select hides
 * the poles, skyline and flourish. In MountainField, the chosen index also starts or stops the
 * windmill and pickup truck.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackgroundManager : SPBehavior {
	
	// background sprites
	public List<Sprite> backgroundList = new List<Sprite>();
	public List<Sprite> basicStaffLines = new List<Sprite>();
        
        [Header ("Backgrounds")]
        public List<Sprite> cityBackdropList = new List<Sprite>();
        public List<Sprite> mountainFieldBackdrop = new List<Sprite>();
        public List<Sprite> snowyBackdroplist = new List<Sprite>();
        public List<Sprite> creekBackdropList = new List<Sprite>();
        public List<Sprite> oldBackdropList = new List<Sprite>();

	[Header ("Background Objects")]
	public List<Sprite> poleSpriteList = new List<Sprite>();
    public List<Sprite> oldBackdropFlourishList = new List<Sprite>();
        
    private EnvironmentManager environmentManager;
	private EnvironmentManager.EnvironmentType environmentType;
	
	private Color normalBackgroundColor = Color.white;
		private Color normalObjectColor = Color.black;
	
	public SpriteRenderer paperBackground;
		public SpriteRenderer skylineSprite;
		public SpriteRenderer leftPole;
		public SpriteRenderer rightPole;
    [Header ("Other Objects")]
		public SpriteRenderer oldBackdropFlourish;

	void OnEnable(){
		LevelSelectManager.OnSelectWorld += OnSelectWorld;
        
        GameManager.OnPreSetup += OnPreSetup;
        GameManager.OnLoadEnvironment += OnLoadEnvironment;
		GameManager.OnUnloadEnvironment += OnUnloadEnvironment;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;

		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
	}

	void OnDisable(){
		LevelSelectManager.OnSelectWorld -= OnSelectWorld;

        GameManager.OnPreSetup -= OnPreSetup;
        GameManager.OnLoadEnvironment -= OnLoadEnvironment;
		GameManager.OnUnloadEnvironment -= OnUnloadEnvironment;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;

		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	void OnSelectWorld(LevelSelectWorld w){
		environmentType = w.environmentType;
	}
    
    void OnPreSetup()
    {
        // Only re-enables the sprites already chosen. Nothing is rerolled here.
        ShowAllBackground ();
    }
	
    void OnLoadEnvironment()
	{
        ShowAllBackground ();
		// ShowAllBackground does not touch the flourish. SetRandomBackground turns it off and then
		// back on only for Old.
		SetRandomBackground ();
	}
	
    void OnUnloadEnvironment()
	{
        HideAllBackground ();
	}
	
    void OnBackToLevelSelect()
	{
		// here, we don't want to show the background objects like the poles or skyline
        leftPole.enabled = false;
        rightPole.enabled = false;
        skylineSprite.enabled = false;
        oldBackdropFlourish.enabled = false;
	}
	
	void OnTransitionOver () {
	}

	// Use this for initialization
	void Awake () {
		environmentManager = GameObject.FindGameObjectWithTag("EnvironmentManager").GetComponent<EnvironmentManager>();
	}

	void Start (){
		// Half alpha is the default skyline look. SetRandomBackground sets it again on each roll,
		// so full opacity from an Old roll does not carry into other environments.
		skylineSprite.SetAlpha(0.5f);

		// Sprites are picked while the backdrop is hidden, so the first show already has something
		// assigned.
		HideAllBackground ();
		SetRandomBackground ();
	}

	void SetRandomBackground(){
        // Random.Range with ints excludes the maximum. A list of 3 yields index 0, 1 or 2.
        paperBackground.sprite = backgroundList[UnityEngine.Random.Range(0, backgroundList.Count)];
        oldBackdropFlourish.enabled = false;
		// One index feeds both poles, so the left and right poles always match.
		int poleIndex = UnityEngine.Random.Range(0, poleSpriteList.Count);
		leftPole.sprite = poleSpriteList[poleIndex];
		rightPole.sprite = poleSpriteList[poleIndex];

		skylineSprite.SetAlpha(0.5f);
		
		switch (environmentType) {
            case EnvironmentManager.EnvironmentType.City:
                skylineSprite.sprite = cityBackdropList[UnityEngine.Random.Range(0, cityBackdropList.Count)];
                break;
                    
            case EnvironmentManager.EnvironmentType.MountainField:
                int randomMountainBackdrop = UnityEngine.Random.Range(0, mountainFieldBackdrop.Count);
                skylineSprite.sprite = mountainFieldBackdrop[randomMountainBackdrop]; 
                    // The windmill runs only when the third mountain backdrop (index 2) is picked,
                    // and the truck only with the first (index 0). Any other pick stops both, so
                    // the order of the list in the inspector matters.
                    if (randomMountainBackdrop == 2){
                        environmentManager.StartWindmill ();
                    }else{
                        environmentManager.StopWindmill ();
                    }
                    if (randomMountainBackdrop == 0){
                        environmentManager.StartPickupTruck ();
                    }else{
                        environmentManager.StopPickupTruck ();
                    }
                break;
                    
            case EnvironmentManager.EnvironmentType.SnowyPlace:
                skylineSprite.sprite = snowyBackdroplist[UnityEngine.Random.Range(0, snowyBackdroplist.Count)];
                break;

            case EnvironmentManager.EnvironmentType.Creek:
                skylineSprite.sprite = creekBackdropList[UnityEngine.Random.Range(0, creekBackdropList.Count)];
                break;

            case EnvironmentManager.EnvironmentType.Old:
                skylineSprite.sprite = oldBackdropList[UnityEngine.Random.Range(0, oldBackdropList.Count)];
                // Old is the one case drawn at full opacity and the only one that shows the
                // flourish.
                skylineSprite.SetAlpha (1f);
                oldBackdropFlourish.enabled = true;
                oldBackdropFlourish.sprite = oldBackdropFlourishList[UnityEngine.Random.Range(0, oldBackdropFlourishList.Count)];
                break;
                    
            // Various changes no skyline sprite, so the previous pick stays.
            case EnvironmentManager.EnvironmentType.Various:
                break;
		}
	}
	
	void ShowPoles(){
		leftPole.enabled = true;
		rightPole.enabled = true;
	}

	void HidePoles(){
		leftPole.enabled = false;
		rightPole.enabled = false;
	}
	
	/// <summary>
	/// The paper and flourish are left alone. Only the skyline and poles are toggled by this method
	/// and ShowAllBackground.
	/// </summary>
	void HideAllBackground(){
		skylineSprite.enabled = false;
		HidePoles ();
	}

	void ShowAllBackground(){
		skylineSprite.enabled = true;
		ShowPoles ();
	}
}

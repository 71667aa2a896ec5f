using UnityEngine;

#if IOS || ANDROID || BLACKBERRY
using Tweenie;
#else
using DG.Tweening;
#endif

using System.Linq;
using System.IO;

public class ManageSceneGlobals : MonoBehaviour
{
	public GUISkin paletteSkin, readoutSkin;			// The skins used by the palettes & other ui elements within this scene
	
	private Colony _colony;
	private GameObject colonyObj;							// A game object with the physics stuff on it
	private string filepath;
	
	private ReadoutList popList;
	private ReadoutList econList;
	private ReadoutList enviroList;
	
	private float lastSaveTime;								// Save every 30 seconds or so
	private bool externalMode = true;
	
	public Colony colony { get { return _colony; } }

	static System.EventHandler gh;
	public UnityEngine.Events.UnityEvent incomeInfoButtonClicked;

	// ************************************************************************
	// Initialization
	void Start()
	{
		ModManager.Init();

		// How do we know we're in external mode? Just from the scene's name
		Debug.Log("Loaded level: " + Application.loadedLevelName);
		externalMode = Application.loadedLevelName.Contains("Manage");
		
		// Make sure the solar system is positioned at the day of year that the colony is close to
		if (externalMode)
			Orbit.Get(Orbit.ID.HEO).PositionSolarSystemBodies();

		// Add a palette for showing stats
		var pal = Palette.Create("Statistics", new Rect(0, 60, 200, externalMode? 266 : 266+32), paletteSkin);

		// Population readouts
		popList = pal.gameObject.AddComponent<ReadoutList>();
		popList.Init(0, "Pop", "stats/pop", readoutSkin);
		popList.readouts.Add(new Readout("stats/pop/res", "Residents", "0"));
		popList.readouts.Add(new Readout("stats/pop/vis", "Visitors", "0"));
		popList.readouts.Add(new Readout("stats/pop/tot", "Total", "0"));
		
		// Economy
		econList = pal.gameObject.AddComponent<ReadoutList>();
		econList.Init(1, "Econ", "stats/econ", readoutSkin);
		econList.readouts.Add(new Readout("stats/econ/housing", "Housing", "0"));
		econList.readouts.Add(new Readout("stats/econ/jobs", "Jobs", "0"));
		Readout incomeReadout = new Readout("stats/econ/income", "Annual Income", "0");
		incomeReadout.infoButtonAction += (sender, e) => { incomeInfoButtonClicked.Invoke(); };
		econList.readouts.Add(incomeReadout);
		econList.readouts.Add(new Readout("stats/econ/cash", "Funds", "0"));
		
		// Overlay choices (only in game mode)
		if (!externalMode)
		{
			var mapRo = new PopupReadout("stats/econ/map", "Overlay", new string[]{"None", "Land Value", "Crime Rate", "Fire Hazard"}, 0);
			econList.readouts.Add(mapRo);
			mapRo.Changed += (sender, e) =>
			{
				int newIndex = (sender as PopupReadout).selectedItemIndex;
				CityGlobals.instance.ShowOverlay((CityGlobals.OverlayType)newIndex);
			};
		}
		
		// Environment
		enviroList = pal.gameObject.AddComponent<ReadoutList>();
		enviroList.Init(2, "Enviro", "stats/enviro", readoutSkin);
		enviroList.readouts.Add(new Readout("stats/enviro/areaPer", "Area/Person (m²/§)", "0"));
		enviroList.readouts.Add(new Readout("stats/enviro/temp", "Temp (°C)", "0"));

		var co2 = new Readout("stats/enviro/CO2", "CO2 (%)", "0");
		co2.infoButtonAction += (s, e) => InfoPanelCO2.Show((s as Readout).BoundsOnScreen, this);
		enviroList.readouts.Add(co2);


		// If an "open next colony" path was stored, try loading it
		var path = SceneChangeData.Find().colonyPath;
		if (!string.IsNullOrEmpty( path ))
		{
			LoadColony(path);
			SelectFilePalette.selectedPath = path;
		}
		// Otherwise show the file dialog
		else
		{
			GameObject.Find("ManagePalette").GetComponent<ManagePalette>().ShowFileDialog();
		}
		
		if (colony != null)
		{
			popList.title = colony.name;
			econList.title = colony.name;
			enviroList.title = colony.name;
		}
		else
			pal.enabled = false;
		
		AnnounceExtensions.Announcements(this, "FilePathChange");	// Eat earlier announcements
	}
	
	// If any other script (e.g. SelectFilePalette) announces that the filepath has changed, go ahead & load it
	// Every 30 seconds save the current world
	void Update()
	{
		// Check for announcements
		string newPath = filepath;
		foreach (var announcement in AnnounceExtensions.Announcements(this, "FilePathChange"))
		{
			Debug.Log("Received: " + announcement.key + " (" + announcement.data + ")");
			newPath = announcement.data as string;
		}
		if (newPath != filepath)
			LoadColony(newPath);
		
		// Update our logical simulation, too
		if (_colony != null && _colony.Simulate(Time.deltaTime, externalMode))
		{
			UpdateAllReadouts();						// report any changes to readouts

			// And save the world every once in a while
			if (Time.time - lastSaveTime > 30) 				
			{
				_colony.Save();
				lastSaveTime = Time.time;
			}
		}
	}
	
	// ************************************************************************
	// Colonies
	// Load a world/colony and all its blocks from a file. Remove the one we were already editing if there was one
	public void LoadColony(string path)
	{
		// Blow away the previous colony, if there was one
		if (colonyObj != null) {
			Debug.Log ("Saving previous _colony (" + _colony.name + ") before loading " + path);
			_colony.Save();
			SquawkerUI.SaveToFile(FileUtils.PathForSquawkLog(_colony.name));
			Destroy (colonyObj);
		}
		
		// Create a new game object with the physics stuff on it
		colonyObj = new GameObject();
		colonyObj.name = "Colony";
		
		// Log all the new colony's info
		_colony = new Colony();
		
		var stream = FileUtils.ReadStreamForPath(path);
		try {
			_colony.ReadFromStream(stream, colonyObj);
			_colony.SetAnimation(true);
			Debug.Log("Loaded _colony from: " + path);
		} finally {
			FileUtils.Dispose(stream);
		}

		_colony.UpdateLightLevels(_colony.orbit);

		// In external mode, turn on the huge balls of mass that pull the ship towards them
		var physicsSim = this.gameObject.GetComponent<PhysicsSim>();
		physicsSim.LoadColony(_colony);

		this.filepath = path;
		
		// External/manage mode
		if (externalMode)
		{
			// New system: move camera to colony's position
			CameraControl camCtrl = Camera.main.GetComponent<CameraControl>();
			camCtrl.SetTargetObject(colonyObj);
			camCtrl.target = physicsSim.centerOfMass;				// Start the camera looking at the center of mass, it'll ease into the colony origin

			_colony.orbit.PositionSolarSystemBodies(_colony.smallBodySeed);
			
			if (_colony.IsBrandNew())
				ActionWatcher.Note(new Action.Build(colony));		// First time seeing this colony? Note that we can build here.
		}
		// Internal/game mode
		else
		{
			colonyObj.SetActive(false);
		}
		
		// Load this colony's messages, too
		SquawkerUI.LoadFromFile(FileUtils.PathForSquawkLog(_colony.name));
		UpdateAllReadouts();			// Make sure everything's up to date!
		
		// Remember which colony was last loaded for the next scene's use
		SceneChangeData.Find().colonyPath = path;
		
		this.Announce("ColonyLoaded", AnnouncementScope.Global, _colony);
	}

	// Save the colony one more time before switching to the internal-navigation scene
	public void SceneChange()
	{
		if (_colony != null) {
			_colony.Save();
			SquawkerUI.SaveToFile(FileUtils.PathForSquawkLog(_colony.name));
		}

		// Tell the music player to fade out
		var player = GameObject.Find("Music Player");
		if (player != null)
			player.GetComponent<CityMusic>().FadeOut();
	}
	
	
	// ************************************************************************
	// Readouts
	public void UpdatePopulationReadouts()
	{
		UpdateReadout("stats/pop/res", _colony.residents.ToString());
		UpdateReadout("stats/pop/vis", _colony.visitors.ToString());
		int total = _colony.residents + _colony.visitors;
		UpdateReadout("stats/pop/tot", total.ToString());
	}

	public void UpdateCashReadout()
	{
		UpdateReadout("stats/econ/cash", TextUtils.Dollars(_colony.cash));
	}
			
	public void UpdateEconReadouts()
	{
		var services = _colony.TotalServices();
		UpdateReadout("stats/econ/housing", services.housing.ToString());
		UpdateReadout("stats/econ/jobs", services.totalJobs.ToString());
		var income = _colony.TotalDailyIncome();
		UpdateReadout("stats/econ/income", TextUtils.Dollars(income.Total() * 365));
		UpdateCashReadout();
	}
	
	public void UpdateEnviroReadouts()
	{
		int totalPop = _colony.residents + _colony.visitors;
		if (totalPop > 0)
		{
			float areaPer = _colony.livableArea / totalPop;
			UpdateReadout("stats/enviro/areaPer", TextUtils.Format(areaPer));	// kind of like TextUtils.MetersSuper(areaPer), but no ²
		}
		else
			UpdateReadout("stats/enviro/areaPer", "—");
		
		UpdateReadout("stats/enviro/temp", string.Format("{0:0}", _colony.temperature));

		bool caution = (_colony.percentCO2 < .03f || _colony.percentCO2 > 1f);
		UpdateReadout("stats/enviro/CO2", string.Format("{0:0.000}", _colony.percentCO2), caution);
	}
	
	// Assumes readoutPath starts with "stats/pop", "stats/econ", or "stats/enviro"
	private void UpdateReadout(string readoutPath, string newValue, bool caution = false)
	{
		ReadoutList list = null;
		if (readoutPath.StartsWith(popList.path))
			list = popList;
		if (readoutPath.StartsWith(econList.path))
			list = econList;
		if (readoutPath.StartsWith(enviroList.path))
			list = enviroList;
		
		// Find the readout within the list whose contentPath matches
		foreach (Readout ro in list.readouts)
			if (ro.contentPath == readoutPath)
			{
				ro.value = newValue;
				ro.caution = caution;
				return;
			}
		
		Debug.LogError("UpdateReadout: path not found: " + readoutPath);
	}


	private void UpdateAllReadouts()
	{
		UpdatePopulationReadouts();
		UpdateEconReadouts();
		UpdateEnviroReadouts();
	}
}

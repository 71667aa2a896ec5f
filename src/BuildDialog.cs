/*
 * Shows the cost, grant and resulting budget for building a design in a chosen orbit at a chosen
 * difficulty, and creates the colony when confirmed. UpdateInfo recomputes every figure and the
 * stored budget whenever the dialog is enabled or the difficulty changes. DoBuild reads the design
 * file into a new colony and gives it that budget as cash. It then saves the colony and loads the
 * management scene pointed at it.
 */
using System;
using System.IO;
using GRFON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BuildDialog : MonoBehaviour {
	public string designPath;
	public HabDesign design;
	public Orbit.ID orbit;
	public bool visible;
	public string colonyName;

	public Text designNameVal;
	public Text areaVal;
	public Text costVal;
	public Text baseGrantVal;
	public Text grantRateVal;
	public Text grantVal;
	public Text budgetVal;
	public Text difficultyVal;
	public GameObject okButton;

	double budget;
	int difficulty = 2;

	void Awake() {
		OrbitButton.buildDialog = this;
		// Starts hidden; OrbitButton keeps this reference in order to show it.
		gameObject.SetActive(false);
	}

	void OnEnable() {
		UpdateInfo();
	}

	public void DoBuild() {
		// Initialize a colony from the design in memory.
		Colony colony = new Colony();
		colony.orbit = Orbit.Get(orbit);
		GameObject colonyGo = new GameObject();
		colonyGo.SetActive(false);
		colonyGo.name = "Colony";
		var stream = FileUtils.ReadStreamForPath(designPath);
		try {
			colony.ReadFromStream(stream, colonyGo);
			Debug.Log("Initialized new colony from: " + designPath);
		} finally {
			FileUtils.Dispose(stream);
		}
		colony.name = colonyName;
		colony.orbit = Orbit.Get(orbit);
		// Uses the budget from the last UpdateInfo call, truncated to whole dollars; the OK button
		// is active only while that budget is not negative.
		colony.cash = (long) budget;
		colony.Save();
		GrfonCollection data = new GrfonCollection();
		data["orbit"] = orbit.ToString();
		data["design"] = Path.GetFileName(designPath);
		data["name"] = colonyName;
		data["budget"] = (float) budget;
		UseLogger.Log("Build", data);
		// The path comes from the colony name assigned above.
		SceneChangeData.Find().colonyPath = FileUtils.PathForColonyFile(colony.name);
		SceneChangeData.Find().partIndex = -1;
		SceneManager.LoadScene("ManageScene");
	}

	public void SetDifficulty(float level) {
		// Truncates a slider value; 0 to 4 index the difficulty names.
		difficulty = (int) level;
		UpdateInfo();
	}

	public void SetColonyName(string newName) {
		colonyName = newName;
	}

	public void UpdateInfo() {
		string[] diffStrings = "Noob Easy Medium Hard Insane".Split(' ');
		difficultyVal.text = diffStrings[difficulty];
		// Without a design, only the difficulty label updates and budget keeps its previous value.
		if (design == null) return;
		double dollarCost = design.TotalCost(Orbit.Get(orbit));
		designNameVal.text = design.name;
		float livableArea = design.LivableArea();
		areaVal.text = TextUtils.Area(livableArea) + " " + TextUtils.AreaUnits(livableArea);
		costVal.text = Dollars(dollarCost);
		double baseGrant = Math.Min(dollarCost, BaseGrantLimit());
		baseGrantVal.text = Dollars(baseGrant);
		double grantPerM2 = GrantRate();
		grantRateVal.text = String.Format("${0:0,0}/m²", grantPerM2);
		// The grant is the area rate times livable area, rounded, plus the base grant capped at
		// the cost. At LEO on Medium, a 1000 m² design costing 400e9 gets 360e9 + 288000, leaving
		// a budget near -40e9, so OK is hidden.
		double grantAmount = Math.Round(grantPerM2 * livableArea) + baseGrant;
		grantVal.text = Dollars(grantAmount);
		budget = grantAmount - dollarCost;
		budgetVal.text = Dollars(budget);
		if (budget < 0) {
			budgetVal.color = Color.red;
			okButton.SetActive(false);
		} else {
			budgetVal.color = grantVal.color;
			okButton.SetActive(true);
		}
	}

	string Dollars(double dollars) {
		// Negative amounts show the minus sign after the dollar sign.
		if (dollars < 0) return TextUtils.Dollars(Math.Abs(dollars)).Replace("$", "$-");
		return TextUtils.Dollars(dollars);
	}

	double BaseGrantLimit() {
		double baseGrant;
		switch (orbit) {
		case Orbit.ID.LEO:
			baseGrant = 250e9; // $250 billion
			break;
		case Orbit.ID.HEO:
			baseGrant = 900e9; // $900 billion
			break;
		case Orbit.ID.L1:
			baseGrant = 1000e9; // $1 trillion
			break;
		case Orbit.ID.L4:
		case Orbit.ID.L5:
			baseGrant = 150e9; // $150 billion
			break;
		case Orbit.ID.LLO:
			baseGrant = 1300e9; // $1.3 trillion
			break;
		default:
			baseGrant = 450e9; // $450 billion
			break;
		}
		// Difficulty scales the limit by 1.2^(4-difficulty): 1.44 at Medium, 1 at Insane and about
		// 2.07 at Noob.
		return baseGrant * Math.Pow(1.2f, 4 - difficulty);
	}

	double GrantRate() {
		double dollarsPerMeterSq;
		switch (orbit) {
		case Orbit.ID.LEO:
			dollarsPerMeterSq = 200;
			break;
		case Orbit.ID.HEO:
			dollarsPerMeterSq = 400;
			break;
		case Orbit.ID.L1:
			dollarsPerMeterSq = 200;
			break;
		case Orbit.ID.L4:
		case Orbit.ID.L5:
			dollarsPerMeterSq = 150;
			break;
		case Orbit.ID.LLO:
			dollarsPerMeterSq = 100;
			break;
		default:
			dollarsPerMeterSq = 500;
			break;
		}
		// Uses the same difficulty scaling as BaseGrantLimit.
		return dollarsPerMeterSq * Math.Pow(1.2f, 4 - difficulty);
	}

}

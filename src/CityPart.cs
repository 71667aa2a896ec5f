/*
 * Base class for every placed city object. CreateFromSaveData builds a part from GRFON data, and
 * GetSaveData writes the keys it reads back. Subclasses fill in the model, extra save keys,
 * services, overlays and info lines. Parts also form a water network: a supplier keeps its
 * recipients sorted by distance in SupplyWater, and each recipient records its supplier through
 * SetWaterSupply, which also shows or hides the no-water icon. OnDisable breaks both directions of
 * that link.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GRFON;
using Vectrosity;

public abstract class CityPart : MonoBehaviour
{
	// "Nonfunctional" buildings have no service or income effects.
	public bool nonfunctional;
	public string whyNonfunctional = "Abandoned";

	// 0 means no water needed, don't bother.
	public float waterNeed;

	#region private stuff

	/// <summary>
	/// Compares squared distances from origin, which gives the same order as true distances without
	/// a square root; it keeps waterRecipients sorted nearest first.
	/// </summary>
	private class DistanceComparer : Comparer<CityPart> {
		public Vector3 origin;
		public DistanceComparer(Vector3 origin) {
			this.origin = origin;
		}
		public override int Compare(CityPart a, CityPart b) {
			float dA = (a.transform.position - origin).sqrMagnitude;
			float dB = (b.transform.position - origin).sqrMagnitude;
			return dA.CompareTo(dB);
		}
	}

	/// <summary>
	/// Shared by all parts and loaded the first time any icon is shown.
	/// </summary>
	private static GameObject waterIconPrefab;
	private GameObject waterIcon;

	private CityPart _waterSupplier;
	/// <summary>
	/// Null until the first SupplyWater call, and kept sorted by distance so the farthest
	/// recipients sit at the end. totalWaterSupplied adds each granted amount and subtracts a
	/// recipient's waterNeed when that recipient is dropped.
	/// </summary>
	private	List<CityPart> waterRecipients;
	private float totalWaterSupplied;

	#endregion

	// ------------------------------------------------------------------------

	public CityPart waterSupplier {
		get {
			return _waterSupplier;
		}
		// Assigning goes through SetWaterSupply so the icon updates; it does not add this part to
		// the supplier's recipient list.
		set {
			SetWaterSupply(value);
		}
	}
	public bool hasWaterSupply {
		get {
			return _waterSupplier != null;
		}
	}

	/// <summary>
	/// The base SetWaterSupply changes only the recipient's own field and icon, so waterRecipients
	/// is not altered while it is being iterated. Each former recipient shows its no-water icon if
	/// it needs water.
	/// </summary>
	private void OnDisable () {
		if (waterRecipients != null) {
			foreach (CityPart child in waterRecipients) {
				child.SetWaterSupply(null);
			}
			waterRecipients = null;
		}
		if (_waterSupplier != null) {
			_waterSupplier.RemoveWaterRecipient(this);
			_waterSupplier = null;
		}
	}

	// ------------------------------------------------------------------------
	// Create a CityPart from GRFON save data. Returns the CityPart, or null if its class is unknown.

	public static CityPart CreateFromSaveData(GrfonCollection saveData) {
		// A missing "class" key gives an empty name, which no type matches.
		string partClassName = saveData.GetString("class", string.Empty);
		GameObject obj = NewGameObjectFromSaveData(saveData);
		obj.name = partClassName.Replace("CityPart", string.Empty);

		// add the CitySomethingPart script
		Type partClass = System.Type.GetType(partClassName + ",Assembly-CSharp");
		if (partClass == null) {
			partClass = System.Type.GetType(saveData.GetString("fallbackClass", string.Empty) + ",Assembly-CSharp");
		}
		CityPart part = null;
		if (partClass != null) {
			// The "as" cast leaves part null when the type is not a CityPart.
			part = obj.AddComponent(partClass) as CityPart;
		}
		// With no class to run it, the part is not made.
		if (part == null) {
			Destroy(obj);
			return null;
		}

		// copy saved data into the script
		part.InitFromSaveData(saveData);
		obj.transform.position = saveData.GetVector3("position");
		obj.transform.rotation = Quaternion.Euler(saveData.GetVector3("rotation"));
		obj.transform.localScale = saveData.GetVector3("scale", Vector3.one);
		// Only the presence of "nonfunc" matters. "Burned" is shown burned; a reason containing
		// "Construction" gets no visual change; any other reason, such as "Abandoned", is
		// darkened.
		if (saveData.ContainsKey("nonfunc")) {
			part.nonfunctional = true;
			part.whyNonfunctional = saveData.GetString("nonfunc", string.Empty);
			if (part.nonfunctional) {
				if (part.whyNonfunctional == "Burned") {
					part.gameObject.AddComponent<Burninator>().FullyBurnNow();
				}
				else if (!part.whyNonfunctional.Contains("Construction")) {
					part.gameObject.AddComponent<Darkener>().FullyDarkenNow();
				}
			}
		}

		// The value is used as a layer index; the base returns layer 1.
		obj.SetLayerRecursively((int)part.GetLayerMask());

		return part;
	}

	// returns the LayerMask for the prefab model (really only needed for buildings)
	public virtual LayerMask GetLayerMask() {
		return 1;
	}

	// services this part is providing at the moment
	public virtual Services GetServices(Colony colony) {
		return new Services();
	}

	// mark building as burned or abandoned
	public void MakeNonfunctional(string reasonWhy) {
		nonfunctional = true;
		whyNonfunctional = reasonWhy;
	}

	// called once per day to collect income
	public virtual void AddIncomeTo(DailyIncome income) {
	}
	// called once per day
	public virtual void DoUpdate() {
	}
	
	// radius for showing an overlay (crime, pollution, etc)
	public virtual float OverlayRadius(CityGlobals.OverlayType type) {
		// no effect by default
		return 0;
	}
	// value for showing an overlay (crime, pollution, etc)
	public virtual float OverlayValue(CityGlobals.OverlayType type) {
		// no effect by default
		return 0;
	}

	// Get the GRFON data to save
	public GrfonCollection GetSaveData() {
		// Scale is written only when it is not one, because loading defaults a missing scale to
		// Vector3.one. AddSaveData runs last, so subclasses can add keys after the common ones.
		GrfonCollection data = new GrfonCollection();
		
		data["class"] = GetType().Name;
		data["position"] = transform.position.ToGrfon();
		data["rotation"] = transform.rotation.eulerAngles.ToGrfon();
		if (transform.localScale != Vector3.one) {
			data["scale"] = transform.localScale.ToGrfon();
		}
		if (nonfunctional) {
			data["nonfunc"] = whyNonfunctional;
		}

		string prefab = GetPrefabName();
		if (!string.IsNullOrEmpty(prefab)) {
			data["prefab"] = prefab;
		}

		AddSaveData(data);

		return data;
	}

	// display popup dialog with info about this part
	public void ShowInfo() {
		// Centres the dialog on screen. BeginGroup makes later coordinates relative to the group,
		// which is why pos is reset to 0,0 for the box and the content.
		GUI.skin = Skins.instance.dialog;
		Vector2 size = GetInfoSize();
		Rect pos = new Rect(Screen.width / 2 - size.x / 2.0f, Screen.height / 2 - size.y / 2.0f, size.x, size.y);
		GUI.BeginGroup(pos);
		pos.x = pos.y = 0;
		GUI.Box(pos, string.Empty);
		DrawInfoContent(pos);
		GUI.EndGroup();
	}

	// ------------------------------------------------------------------------

	// supply data from a supplier structure
	public virtual void SetWaterSupply(CityPart supply) {
		_waterSupplier = supply;
		// The icon shows only for a functional part that needs water and has no supplier.
		ShowWaterIcon(!nonfunctional && waterNeed > 0 && supply == null);
	}

	public void ShowWaterIcon(bool showIt) {
		// The icon is created once, placed Height()+4 along the part's up axis, and parented so
		// that it keeps its world position.
		if (showIt && waterIcon == null) {
			if (waterIconPrefab == null) {
				waterIconPrefab = Resources.Load<GameObject>("Prefabs/NoWaterIcon");
			}
			waterIcon = GameObject.Instantiate(waterIconPrefab);
			waterIcon.transform.position = transform.position + transform.up * (Height() + 4);
			waterIcon.transform.SetParent(transform, true);
		}

		if (!showIt && waterIcon != null) {
			Destroy(waterIcon);
			waterIcon = null;
		}
	}

	/// <summary>
	/// Capacity is the negative of the supplier's daily water use: waterUsePerDay of -100 gives
	/// maxWater 100. A positive use means there is no water to give.
	/// </summary>
	public bool SupplyWater(CityPart target, float amount) {
		if (nonfunctional) {
			return false;
		}
		float maxWater = -GetServices(null).waterUsePerDay;
		if (maxWater < 0) {
			Debug.LogError("SupplyWater called on a " + gameObject.name + " with no available water");
			return false;
		}

		if (waterRecipients == null) {
			waterRecipients = new List<CityPart>();
		}

		// check on how many out-closer waterRecipients, remove ones outside the new one
		Vector3 sourcePos = transform.position;
		float targetDist = (target.transform.position - sourcePos).sqrMagnitude;
		float removedWater = 0;

		// Walks back from the farthest recipient and counts the water it would free until the new
		// amount fits. If a recipient nearer than the target is reached first, nothing has been
		// changed yet and the call fails. Example: maxWater 100, recipients A (near, need 40) and
		// B (far, need 50), and a target between them needing 30. Since 90+30 > 100, B is marked
		// and 50 is freed; 40+30 fits, so B is dropped and the target is added.
		int doneUntil = waterRecipients.Count;
		while (totalWaterSupplied - removedWater + amount > maxWater && doneUntil > 0) {
			int outItem = doneUntil - 1;
			float outDist = (waterRecipients[outItem].transform.position - sourcePos).sqrMagnitude;
			if (outDist < targetDist) {
				// the effect of new recipient is beyond everyone already there
				return false;
			}
			doneUntil = outItem;
			removedWater += waterRecipients[outItem].waterNeed;
		}
		// Removes from the end so the earlier indices stay valid, and clears each dropped
		// recipient's supply so its icon shows.
		for (int i = waterRecipients.Count - 1; i >= doneUntil; --i) {
			totalWaterSupplied -= waterRecipients[i].waterNeed;
			waterRecipients[i].SetWaterSupply(null);
			waterRecipients.RemoveAt(i);
		}

		if (totalWaterSupplied + amount <= maxWater) {
			totalWaterSupplied += amount;
			// BinarySearch returns the complement of the insertion index when no entry is equal,
			// which keeps the list sorted. A target at the same distance as an existing entry is
			// inserted at that entry's index.
			int pos = waterRecipients.BinarySearch(target, new DistanceComparer(sourcePos));
			if (pos < 0) {
				pos = ~pos;
			}
			waterRecipients.Insert(pos, target);
			target.SetWaterSupply(this);
			return true;
		}
		return false;
	}

	public void RemoveWaterRecipient(CityPart waterRecipient) {
		// Subtracts the recipient's waterNeed, which mirrors the removal in SupplyWater.
		int pos = waterRecipients.IndexOf(waterRecipient);
		if (pos >= 0) {
			waterRecipients.RemoveAt(pos);
			totalWaterSupplied -= waterRecipient.waterNeed;
		}
	}

	public void DrawWaterLines() {
		if (waterRecipients == null || waterRecipients.Count == 0) {
			return;
		}
		// Points alternate between supplier and recipient positions, so the line goes out to each
		// recipient.
		Vector3[] points = new Vector3[waterRecipients.Count * 2];
		int pos = 0;
		foreach (CityPart part in waterRecipients) {
			points[pos++] = transform.position;
			points[pos++] = part.transform.position;
		}
		VectorLine.SetLine3D(Color.blue, 0.01f, points);
	}

	public virtual string GetDisplayName() {
		// The class name without "CityPart", prefixed with the reason when the part is
		// nonfunctional, as in "Abandoned Foo" for a class named CityPartFoo.
		string displayName = GetType().Name.Replace("CityPart", string.Empty);
		if (nonfunctional) {
			displayName = whyNonfunctional + " " + displayName;
		}
		return displayName;
	}
	
	public virtual int GetDestroyCost() {
		return 1000;
	}

	public virtual void AnimatedDestroy(GameObject containingObject) {
		Destroy(containingObject);
	}

	// ------------------------------------------------------------------------
	// the following are for overriding in subclasses

	protected abstract string GetPrefabName();
	protected virtual void AddSaveData(GrfonCollection data) {
	}

	protected virtual void DrawInfoContent(Rect bounds) {
		// The first line uses the title style and gets an extra 6 pixel gap; every later line uses
		// "Label". Lines are 24 pixels apart.
		Rect line = new Rect(bounds.x + 20, bounds.y + 10, bounds.width - 40, 28);
		GUIStyle style = GUI.skin.GetStyle("Internal Title");
		bool first = true;
		foreach (string textLine in GetInfoLines()) {
			GUI.Label(line, textLine, style);
			line.y += 24;
			if (first) {
				line.y += 6;
				style = GUI.skin.GetStyle("Label");
				first = false;
			}
		}
	}

	protected virtual List<string> GetInfoLines() {
		return new List<string>() { GetDisplayName() };
	}

	protected virtual Vector2 GetInfoSize() {
		List<string> lines = GetInfoLines();
		// Height is 40 plus 24 per line, and width is at least 200 or the longest line plus 40.
		// Three lines give a height of 112.
		Vector2 size = new Vector2(200.0f, 40 + 24 * lines.Count);
		foreach (string line in lines) {
			float w = line.StringSize().x + 40;
			if (w > size.x) {
				size.x = w;
			}
		}
		return size;
	}

	protected virtual float Height() {
		// A sphere's radius is scaled by its transform's up-axis length; a box uses its unscaled
		// size.y. With neither, the height is 0.
		SphereCollider col = GetComponentInChildren<SphereCollider>();
		if (col) {
			return col.radius * col.transform.TransformVector(Vector3.up).magnitude;
		}
		BoxCollider box = GetComponentInChildren<BoxCollider>();
		if (box) {
			return box.size.y;
		}
		return 0;
	}

	protected virtual void InitFromSaveData(GrfonCollection saveData) {
	}

	// ------------------------------------------------------------------------
	// A building has no prefab model until set up after the game object is created

	private static GameObject NewGameObjectFromSaveData(GrfonCollection saveData) {
		// "<empty>" gives a bare object for subclasses that build their own geometry. A named
		// prefab is loaded from Resources/Prefabs, and a missing key or an unloadable prefab falls
		// back to a cube.
		GameObject obj = null;
		string prefab = saveData.GetString("prefab", string.Empty);
		if (prefab == "<empty>") {
			obj = new GameObject();
		}
		else if (!string.IsNullOrEmpty(prefab)) {
			GameObject prefabObj = Resources.Load<GameObject>("Prefabs/" + prefab);
			if (prefabObj == null) {
				Debug.LogError("Prefab not found: Prefabs/" + prefab);
			}
			else {
				obj = Instantiate(prefabObj);
			}
		}
		if (obj == null) {
			obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
		}
		return obj;
	}
}

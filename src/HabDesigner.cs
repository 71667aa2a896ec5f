/*
 * The design screen's controller, on the scene's "HabDesigner" object. It holds the HabDesign being
 * edited under a "Design" container and the orbit its figures are analysed in. Start creates the
 * palettes: the parts menu (one PartsMenu tab per category) and two readout palettes whose lists
 * take each readout by the start of its contentPath, as ManageSceneGlobals does for the colony.
 * Clicking a part (a camera ray against the colliders) selects and tints it and shows its readouts;
 * dragging it moves it with the parts joined to it, first detaching it from the part it is dragged
 * away from. New parts join a free point of the selected part. The toolbar names, saves and starts
 * designs; its file dialog loads or deletes them in the current game's Designs folder. Each change
 * of the design is noted to the ActionWatcher once the mouse is released, after the light levels
 * and readouts are brought up to date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GRFON;
using UnityEngine;

public class HabDesigner : MonoBehaviour {
	public static HabDesigner Instance { get; private set; }

	public HabDesign design;
	public Orbit analysisOrbit;		// never null; cost, light, power and radiation are figured here

	GameObject container;			// parent of the design's parts
	HabPart selected;

	Orbit[] orbits;
	List<Palette> palettes = new List<Palette>();
	List<ReadoutList> readoutLists = new List<ReadoutList>();
	bool rebuildReadouts;
	bool designChanged;

	// Dragging a part
	bool dragging, dragMoved;
	Vector3 dragStartMouse;
	Plane dragPlane;
	Vector3 grabOffset;

	// Tinting keeps each material's own colour so it can be put back
	static readonly Color tintColor = new Color(1f, 0.75f, 0.4f);
	Dictionary<Material, Color> untintedColors = new Dictionary<Material, Color>();

	// Toolbar and file dialog
	Rect toolbarRect;
	SelectFileDialog fileDialog;
	string status = string.Empty;

	void Awake() {
		Instance = this;
		orbits = Enum.GetValues(typeof(Orbit.ID)).Cast<Orbit.ID>().Select(id => Orbit.Get(id)).Where(o => o != null).ToArray();
		analysisOrbit = Orbit.Get(Orbit.ID.HEO) ?? orbits[0];
		container = new GameObject("Design");
		design = new HabDesign();
	}

	void OnDestroy() {
		if (Instance == this) Instance = null;
	}

	void Start() {
		GUISkin paletteSkin = Skins.instance.palette;
		GUISkin readoutSkin = Skins.instance.readout;

		// The parts menu, a tab per category
		Palette pal = Palette.Create("Parts", new Rect(0, 60, 200, 250), paletteSkin);
		foreach (PartsMenu.Category cat in Enum.GetValues(typeof(PartsMenu.Category)))
			pal.gameObject.AddComponent<PartsMenu>().Init(cat, this, paletteSkin);
		palettes.Add(pal);

		// The selected part's controls
		pal = Palette.Create("Part", new Rect(0, 320, 250, 400), paletteSkin);
		AddReadoutList(pal, 0, "Shape", "ctl/geom", readoutSkin);
		AddReadoutList(pal, 1, "Use", "ctl/use", readoutSkin);
		palettes.Add(pal);

		// Analysis of the whole habitat and of the selected part
		pal = Palette.Create("Analysis", new Rect(-250, 60, 250, 500), paletteSkin);
		pal.dockOnRight = true;
		AddReadoutList(pal, 0, "Habitat", "anl/hab", readoutSkin);
		AddReadoutList(pal, 1, "Cost", "anl/cost", readoutSkin);
		AddReadoutList(pal, 2, "Appeal", "anl/appeal", readoutSkin);
		AddReadoutList(pal, 3, "Bio", "anl/bio", readoutSkin);
		palettes.Add(pal);

		// Eat earlier announcements
		this.Announcements("UpdatePalettes");
		this.Announcements("CheckTint");
		rebuildReadouts = true;
	}

	void AddReadoutList(Palette pal, int tabIndex, string tabName, string path, GUISkin skin) {
		ReadoutList list = pal.gameObject.AddComponent<ReadoutList>();
		list.Init(tabIndex, tabName, path, skin);
		readoutLists.Add(list);
	}

	void Update() {
		if (this.Announcements("UpdatePalettes").Count > 0) {
			designChanged = true;
			rebuildReadouts = true;
		}
		if (this.Announcements("CheckTint").Count > 0) {
			foreach (HabPart p in design.parts)
				TintPart(p, p == selected);
		}

		HandleMouse();

		// Note a change once it is finished (no slider or part still held), with the light
		// levels and readouts brought up to date first
		bool noteChange = designChanged && !Input.GetMouseButton(0);
		if (rebuildReadouts || noteChange) {
			rebuildReadouts = false;
			RebuildReadouts();
		}
		if (noteChange) {
			designChanged = false;
			ActionWatcher.Note(new Action.DesignChange(design));
		}
	}

	void LateUpdate() {
		KeepDesignPoses();
	}

	// Each part's design pose follows its transform
	void KeepDesignPoses() {
		foreach (HabPart p in design.parts) {
			p.designPos = p.transform.position;
			p.designRotation = p.transform.rotation;
		}
	}

	// ************************************************************************
	// Selecting and moving parts

	void HandleMouse() {
		Camera cam = Camera.main;
		if (cam == null || fileDialog != null)
			return;

		if (Input.GetMouseButtonDown(0)) {
			Vector2 guiPoint = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (MouseOverGUI(guiPoint))
				return;
			Vector3 hitPoint;
			HabPart part = PartUnderMouse(cam, out hitPoint);
			Select(part);
			if (part != null) {
				dragging = true;
				dragMoved = false;
				dragStartMouse = Input.mousePosition;
				dragPlane = new Plane(-cam.transform.forward, hitPoint);
				grabOffset = part.transform.position - hitPoint;
			}
		} else if (dragging && Input.GetMouseButton(0)) {
			if (selected == null || (!dragMoved && (Input.mousePosition - dragStartMouse).magnitude < 4f))
				return;
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			float enter;
			if (dragPlane.Raycast(ray, out enter)) {
				Vector3 target = ray.GetPoint(enter) + grabOffset;
				// Dragged straight away from a joined part, it comes loose from that one
				if (!dragMoved)
					selected.DetachInDirection(target - selected.transform.position);
				dragMoved = true;
				selected.ShiftTo(target);
			}
		} else if (dragging) {
			dragging = false;
			if (dragMoved)
				designChanged = true;
		}
	}

	bool MouseOverGUI(Vector2 guiPoint) {
		if (toolbarRect.Contains(guiPoint) || GameObject.Find("InfoPanel") != null)
			return true;
		foreach (Palette pal in palettes)
			if (pal.state != Palette.State.Collapsed && new Rect(pal.position, pal.size).Contains(guiPoint))
				return true;
		return false;
	}

	// The nearest part of this design whose collider the mouse ray hits
	HabPart PartUnderMouse(Camera cam, out Vector3 hitPoint) {
		hitPoint = Vector3.zero;
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		foreach (RaycastHit hit in Physics.RaycastAll(ray).OrderBy(h => h.distance)) {
			HabPart part = hit.collider.GetComponentInParent<HabPart>();
			if (part != null && design.Contains(part)) {
				hitPoint = hit.point;
				return part;
			}
		}
		return null;
	}

	void Select(HabPart part) {
		if (selected != null)
			TintPart(selected, false);
		selected = part;
		if (selected != null)
			TintPart(selected, true);
		rebuildReadouts = true;
	}

	public void TintPart(HabPart part, bool tinted) {
		if (part == null)
			return;
		foreach (Renderer r in part.GetComponentsInChildren<Renderer>()) {
			Material mat = r.material;
			if (mat == null)
				continue;
			Color original;
			if (!untintedColors.TryGetValue(mat, out original)) {
				original = mat.color;
				untintedColors[mat] = original;
			}
			mat.color = tinted ? new Color(original.r * tintColor.r, original.g * tintColor.g, original.b * tintColor.b, original.a) : original;
		}
	}

	// ************************************************************************
	// Adding and deleting parts

	// Create a part and join it to a free point of the selected part (or of the last one added)
	public void AddNewPart(string className) {
		HabPart anchor = selected != null ? selected : design.parts.LastOrDefault();
		HabPart part = design.CreatePart(className);
		part.transform.SetParent(container.transform, true);
		part.transform.rotation = part.DefaultOrientation();
		part.UpdateAttachmentsFromGeometry();
		if (anchor != null)
			JoinToFreePoint(part, anchor);
		Select(part);
		designChanged = true;
	}

	void JoinToFreePoint(HabPart part, HabPart anchor) {
		AttachmentInfo anchorPoint = anchor.FreePointInDirection(Vector3.up);
		if (anchorPoint == null) {
			Debug.Log(anchor + " has no free attachment point for " + part);
			return;
		}
		// The new part's point facing back toward the anchor goes onto the anchor's point
		Vector3 outward = anchorPoint.position - anchor.transform.position;
		AttachmentInfo partPoint = part.FreePointInDirection(-outward);
		Vector3 from = partPoint != null ? partPoint.position : part.transform.position;
		part.ShiftDelta(anchorPoint.position - from);
		anchor.Attach(part, anchor.Attachments().IndexOf(anchorPoint));
		if (partPoint != null)
			part.Attach(anchor, part.Attachments().IndexOf(partPoint));
	}

	public void DeleteSelectedPart() {
		if (selected == null)
			return;
		HabPart part = selected;
		Select(null);
		foreach (AttachmentInfo atch in part.Attachments()) {
			if (atch.target != null) {
				atch.target.Detach(part);
				atch.target = null;
			}
		}
		design.RemovePart(part);
		Destroy(part.gameObject);
		designChanged = true;
	}

	// ************************************************************************
	// Readouts

	void RebuildReadouts() {
		design.UpdateLightLevels(analysisOrbit);

		List<Readout> readouts = new List<Readout>();
		AddDesignReadouts(readouts);
		if (selected != null)
			readouts.AddRange(selected.GetReadouts(this));

		foreach (ReadoutList list in readoutLists) {
			list.readouts.Clear();
			list.title = list.path.StartsWith("anl/hab") ? design.name : (selected != null ? selected.TypeName : string.Empty);
		}
		foreach (Readout ro in readouts) {
			if (ro is Control)
				(ro as Control).ChangeComplete += delegate(object sender, EventArgs e) { designChanged = true; };
			ReadoutList list = readoutLists.FirstOrDefault(l => ro.contentPath.StartsWith(l.path));
			if (list != null)
				list.readouts.Add(ro);
			else
				Debug.LogWarning("No readout list for " + ro.contentPath);
		}
	}

	// The whole habitat: orbit choice, mass, cost, livable area, temperature and net power
	void AddDesignReadouts(List<Readout> readouts) {
		PopupReadout pop = new PopupReadout("anl/hab", "Orbit", orbits.Select(o => o.longName).ToArray(), Math.Max(0, Array.IndexOf(orbits, analysisOrbit)));
		pop.Changed += delegate(object sender, EventArgs e) {
			analysisOrbit = orbits[(sender as PopupReadout).selectedItemIndex];
			rebuildReadouts = true;
		};
		readouts.Add(pop);

		Readout rd = new Readout("anl/hab", "Total Mass", "—");
		rd.update += delegate(object sender, EventArgs e) {
			if (design.PartCount == 0) { (sender as Readout).value = "—"; return; }
			float mass = design.TotalMass();
			(sender as Readout).title = String.Format("Total Mass ({0})", TextUtils.MassUnits(mass));
			(sender as Readout).value = TextUtils.Mass(mass);
		};
		readouts.Add(rd);

		rd = new Readout("anl/hab", "Total Cost", "—");
		rd.update += delegate(object sender, EventArgs e) {
			(sender as Readout).title = String.Format("Total Cost ({0})", analysisOrbit.shortName);
			(sender as Readout).value = design.PartCount == 0 ? "—" : TextUtils.Dollars(design.TotalCost(analysisOrbit));
		};
		rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelCost.Show((sender as Readout).BoundsOnScreen, null, this); };
		readouts.Add(rd);

		rd = new Readout("anl/hab", "Livable Area", "—");
		rd.update += delegate(object sender, EventArgs e) {
			float livable = design.LivableArea();
			(sender as Readout).title = String.Format("Livable Area ({0})", TextUtils.AreaUnits(livable));
			(sender as Readout).value = TextUtils.Area(livable);
		};
		readouts.Add(rd);

		rd = new Readout("anl/hab", "Temperature (°C)", "—");
		rd.update += delegate(object sender, EventArgs e) {
			if (design.PartCount == 0) { (sender as Readout).value = "—"; (sender as Readout).caution = false; return; }
			float temp = design.CalcSmartTemperature(analysisOrbit);
			(sender as Readout).value = String.Format("{0:0}", temp);
			(sender as Readout).caution = temp < 10f || temp > 30f;
		};
		rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelTemperature.Show((sender as Readout).BoundsOnScreen); };
		readouts.Add(rd);

		readouts.Add(NetPowerReadout("anl/hab"));
	}

	// The design's net power in the analysis orbit, shown with each part's power figures
	public void AddNetPowerReadout(List<Readout> readouts) {
		readouts.Add(NetPowerReadout("anl/bio"));
	}

	Readout NetPowerReadout(string contentPath) {
		Readout rd = new Readout(contentPath, "Net Power", "—");
		rd.update += delegate(object sender, EventArgs e) {
			float net = design.parts.Sum(p => p.EnergyProduction(analysisOrbit));
			(sender as Readout).title = String.Format("{0} ({1})", net < 0 ? "Net Power Deficit" : "Net Power Surplus", TextUtils.PowerUnits(Mathf.Abs(net)));
			(sender as Readout).value = TextUtils.Power(Mathf.Abs(net));
			(sender as Readout).caution = net < 0;
		};
		return rd;
	}

	// ************************************************************************
	// Designs: new, save, load and delete

	void ClearDesign() {
		Select(null);
		Destroy(container);
		untintedColors.Clear();
		container = new GameObject("Design");
		design = new HabDesign();
	}

	// After a new or loaded design, nothing has been changed by the user yet
	void DesignReplaced() {
		this.Announcements("UpdatePalettes");
		this.Announcements("CheckTint");
		designChanged = false;
		rebuildReadouts = true;
	}

	public void NewDesign() {
		ClearDesign();
		DesignReplaced();
		status = string.Empty;
	}

	public void SaveDesign() {
		if (string.IsNullOrEmpty(design.name)) {
			status = "Name the design first.";
			return;
		}
		KeepDesignPoses();
		Stream stream = FileUtils.WriteStreamForPath(FileUtils.PathForDesignFile(design.name));
		try {
			design.WriteToStream(stream);
		} finally {
			FileUtils.Dispose(stream);
		}
		status = "Saved " + design.name;
	}

	public void LoadDesign(string path) {
		Stream stream = FileUtils.ReadStreamForPath(path);
		if (stream == null) {
			status = "Can't open " + FileUtils.DesignNameForPath(path);
			return;
		}
		ClearDesign();
		try {
			design.ReadFromStream(stream, container);
		} finally {
			FileUtils.Dispose(stream);
		}
		design.name = FileUtils.DesignNameForPath(path);	// saving again writes the same file
		DesignReplaced();
		status = "Loaded " + design.name;
	}

	// The file dialog opens a design, or deletes one after asking
	void ShowFileDialog() {
		GUI.FocusControl(string.Empty);
		fileDialog = new SelectFileDialog(FileUtils.DesignsFolder(), FileUtils.FilterForDesignFiles(), new DesignFilePreviewPanel());
	}

	void OnGUI() {
		GUI.skin = Skins.instance.palette;
		toolbarRect = new Rect(Screen.width / 2 - 250, 10, 500, 28);

		GUI.enabled = fileDialog == null;
		Rect r = new Rect(toolbarRect.x, toolbarRect.y, 160, toolbarRect.height);
		string newName = GUI.TextField(r, design.name);
		design.name = newName.Replace(".", string.Empty).Replace("/", string.Empty).Replace("\\", string.Empty);
		r = new Rect(r.xMax + 6, r.y, 60, r.height);
		if (GUI.Button(r, "New")) NewDesign();
		r.x = r.xMax + 6;
		if (GUI.Button(r, "Save")) SaveDesign();
		r.x = r.xMax + 6;
		r.width = 70;
		if (GUI.Button(r, "Files...")) ShowFileDialog();
		r.x = r.xMax + 6;
		r.width = toolbarRect.xMax - r.x;
		GUI.enabled = fileDialog == null && selected != null;
		if (GUI.Button(r, "Delete Part")) DeleteSelectedPart();
		GUI.enabled = true;
		GUI.Label(new Rect(toolbarRect.x, toolbarRect.yMax + 2, toolbarRect.width, 20), status);

		// The file dialog answers once: a path, or "" when cancelled
		string path;
		if (fileDialog != null && fileDialog.Present(out path)) {
			fileDialog = null;
			if (!string.IsNullOrEmpty(path))
				LoadDesign(path);
		}
	}

	// Lists a design file's name and parts in the file dialog
	class DesignFilePreviewPanel : FilePreviewPanel {
		string text = string.Empty;

		public Vector2 GetFilePreviewSize() { return new Vector2(220, 240); }

		public void PrepareFilePreview(string filepath) {
			text = string.Empty;
			Stream stream = FileUtils.ReadStreamForPath(filepath);
			if (stream == null)
				return;
			GrfonCollection data;
			try {
				data = new GrfonDeserializer(new GrfonStreamInput(stream)).Parse() as GrfonCollection;
			} finally {
				FileUtils.Dispose(stream);
			}
			if (data == null)
				return;
			List<string> lines = new List<string>();
			lines.Add(data.GetString("name", FileUtils.DesignNameForPath(filepath)));
			foreach (GrfonNode node in data.GetCollection("parts", true)) {
				GrfonCollection partProps = node as GrfonCollection;
				if (partProps != null)
					lines.Add("  " + partProps.GetString("type", "?").Replace("HabPart", string.Empty));
			}
			text = string.Join("\n", lines.ToArray());
		}

		public void DrawFilePreview(Rect bounds) {
			GUI.Label(bounds, text);
		}
	}
}

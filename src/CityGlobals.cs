/*
 * Runs the city view of one habitat part as a scene singleton. When the "ColonyLoaded"
 * announcement arrives, Update rebuilds the terrain, water, lighting, overlay mesh, transport
 * graph and overlay maps for the hab part chosen in SceneChangeData. OnGUI turns mouse events into
 * click, hold, hover and release handlers whose effect depends on the current ClickMode, and
 * SetMode and CancelMode are the only places that switch modes and reset the cursor caption and
 * cost. Timers in Update grow one building every 5–25 seconds and roll a fire or crime every 17–37
 * seconds, while one city part per frame is refreshed for water supply and overlay values. Zones
 * live as pixel colours in the overlay texture and terrain edits live in the Ground meshes; both
 * are packed into internalDetail (hex PNG and per-vertex radii) so they can be restored, on a
 * surface wrapped around the world y axis where "up" points toward the axis.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// MonoBehaviour singleton reached through instance. It expects ManageSceneGlobals, and once a
/// colony loads also CityDwellerManager, GreeneryTweaker, FireManager and CrimeManager, as
/// components on the same GameObject.
/// </summary>
public class CityGlobals : MonoBehaviour {

    /// <summary>
    /// None and Default are not buildable zones but painting instructions: None paints a clear
    /// pixel (erasing the zone), while Default changes only the alpha, so it alters the density of
    /// whatever zone colour is already there.
    /// </summary>
    public enum ZoneType { Residential, Commercial, Agricultural, None, Default };
    public ZoneType zoneType = ZoneType.Default;
    /// <summary>
    /// Painted as pixel alpha = zoneDensity × 0.33333 and read back by ZoneTypeAt as (int)(alpha /
    /// 0.27). Worked through 8-bit storage: 1 → 85/255 ≈ 0.333 → 1.23 → 1; 2 → 170/255 ≈ 0.667 →
    /// 2.47 → 2; 3 → 255/255 = 1.0 → 3.7 → 3.
    /// </summary>
    public int zoneDensity = 2;

    public enum EmergencyType { Breach, Crime, Fire };

    public enum OverlayType { None, PropertyValues, CrimeRate, FireHazard, Zones };

    /// <summary>
    /// SetMode sets the cursor caption and per-click cost for each mode; HandleClick, HandleHold,
    /// HandleMouseOver and HandleMouseUp switch on it to decide what a mouse event does.
    /// </summary>
    public enum ClickMode { Normal, AddTree, Bulldoze, RaiseLand, LowerLand, FlattenLand,
        AddBuildingMod, PaintZone, AddPath, DispatchFire, DispatchPolice, DispatchEngineers }
    /// <summary>
    /// Parent transform for the markers created by AddEventMarker.
    /// </summary>
    public RectTransform eventPointerContainer;
    /// <summary>
    /// When this printer's GameObject is active, OnGUI writes a one-line readout of the position,
    /// zone, fire, crime and water under the cursor.
    /// </summary>
    public ScreenPrinter coordinatePrinter;
    public ClickMode clickMode = ClickMode.Normal;
    /// <summary>
    /// Must be set before SetMode(AddBuildingMod), because SetMode reads its caption and cost and
    /// HandleMouseOver creates the ghost from it; PlaceObject sets it in that order.
    /// </summary>
    public BuildingMod buildModToAdd;
    public CityPartPath.PathType pathType = CityPartPath.PathType.Medium;
    public Light mainLight;

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy, so instance is null before the first Start and
    /// after the component is destroyed.
    /// </summary>
    private static CityGlobals _instance;

    private ManageSceneGlobals manageSceneGlobals = null;
    private HabPart habPart;
    private HabPart.InternalDetail internalDetail;
    private GameObject terrain = null;
    private GameObject overlayMesh = null;
    /// <summary>
    /// Sculpt brush falloff by distance from the brush point: full strength (1) up to 5 units,
    /// easing to 0 at 10. SculptMesh takes the last key's time (10) as the cut-off radius, and
    /// distances below 5 evaluate to the first key's value.
    /// </summary>
    private AnimationCurve brushShape = UnityEngine.AnimationCurve.EaseInOut(5f, 1f, 10f, 0f);
    /// <summary>
    /// Units per second a vertex moves toward its target at full brush strength.
    /// </summary>
    private float sculptSpeed = 1f;
    /// <summary>
    /// Distance from the axis recorded at the FlattenLand click; holding the mouse pulls nearby
    /// ground toward this radius.
    /// </summary>
    private float flatLevel;
    /// <summary>
    /// Path being drawn. Its last point follows the mouse (RoadDrag) and the earlier points are
    /// fixed; null when no path is in progress.
    /// </summary>
    private RoadMesh roadWIP = null;
    private bool mouseDown = false;
    /// <summary>
    /// Semi-transparent building that follows the cursor in AddBuildingMod mode, made by
    /// HandleMouseOver and turned real by HandleClick.
    /// </summary>
    private CityPart potentialNewPart = null;
    /// <summary>
    /// Whether the current cursor position allows the pending action; OnGUI shows the caption only
    /// while it is true.
    /// </summary>
    private bool potentialPlacementValid = false;
    /// <summary>
    /// Part whose info panel OnGUI draws; cleared on every mouse-down and set again only by a
    /// Normal-mode click.
    /// </summary>
    private CityPart cityPartShowingInfo = null;
    private DimensionMap dimensionMap = null;
    /// <summary>
    /// Keyed by overlay type. The Zones entry is the overlay mesh's own texture made in
    /// CreateOverlayMesh; the other textures are half its width and height.
    /// </summary>
    private Dictionary<OverlayType, Texture2D> overlayTextures = new Dictionary<OverlayType, Texture2D>();
    /// <summary>
    /// Filled by BuildMaps after a colony loads; OnGUI's readout and ConsiderEvent index FireHazard
    /// and CrimeRate directly, so those entries must exist before they run.
    /// </summary>
    private Dictionary<OverlayType, OverlayCalculator> overlayCalc = new Dictionary<OverlayType, OverlayCalculator>();
    /// <summary>
    /// Buildings and paths both count as obstacles for HitsBuilding.
    /// </summary>
    private LayerMask buildingLayerMask;
    /// <summary>
    /// Time.time after which Update next tries to grow a building.
    /// </summary>
    private float nextBuildTime;
    /// <summary>
    /// Time.time after which Update next rolls for a fire or crime.
    /// </summary>
    private float nextEventTime;
    /// <summary>
    /// Dispatch beacons placed by clicks; RemoveCallBeacon drops one from this list and destroys
    /// its GameObject.
    /// </summary>
    private List<CallBeacon> callBeacons = new List<CallBeacon>();
    /// <summary>
    /// Caption drawn next to the cursor, paired with potentialActionCost; both are reset by
    /// CancelMode.
    /// </summary>
    private string potentialActionTitle = string.Empty;
    private float potentialActionCost = 0;
    private Transform cityPartContainer = null;
    /// <summary>
    /// Rolling window of the last 1000 grass samples taken by UpdateGrassFraction, one per frame.
    /// </summary>
    private List<float> grassSamples = new List<float>(1000);
    private float lightLevel = 1f;
    /// <summary>
    /// Round-robin cursor into internalDetail.cityParts used by UpdateNextCityPart.
    /// </summary>
    private int nextCityPartIndex = 0;
    private TransportGraph transportGraph;

    private Vector2[] debugPathPoints = new Vector2[2];


    /// <summary>
    /// Null until Start has run and after the registered component is destroyed.
    /// </summary>
    public static CityGlobals instance {
        get {
            return _instance;
        }
    }


    void OnDestroy() {
        // Clears the static only if it still points at this component, so destroying an older
        // component does not erase a newer one's registration.
        if (ReferenceEquals(_instance, this)) {
            _instance = null;
        }
    }
    

    // Use this for initialization
    void Start() {
        // Self-tests of helper classes run once at startup, before any city data exists.
        DimensionMap.RunUnitTests();
        StringUtils.RunUnitTests();
        SimpleLUT.RunUnitTests();
        _instance = this;

        // Mask for HitsBuilding, so placing a building overlaps-tests against both buildings and
        // paths.
        buildingLayerMask = LayerMask.GetMask("BuildingColliders", "Paths");


        // Most methods go through manageSceneGlobals.colony, so a missing component is logged at
        // once rather than left to fail later.
        manageSceneGlobals = gameObject.GetComponent<ManageSceneGlobals>();
        if (manageSceneGlobals == null) {
            Debug.LogError("ManageSceneGlobals not found");
        }
        // First growth attempt 5 seconds after start; the first event roll comes 6–12 seconds
        // after start.
        nextBuildTime = Time.time + 5;
        nextEventTime = Time.time + UnityEngine.Random.Range(6f, 12f);
        // Starts empty; UpdateTransportGraph fills it from the path parts once a colony has
        // loaded.
        transportGraph = new TransportGraph();
    }


    // Update is called once per frame
    void Update() {
        // Rebuild everything when a colony is loaded. Order matters: UpdateGeometry sets habPart,
        // terrain, dimensionMap, internalDetail and the Zones texture that lighting, the transport
        // graph, the dweller manager and BuildMaps all read.
        if (AnnounceExtensions.Announcements(this, "ColonyLoaded").Count > 0) {
            // Reinitialize caches
            grassSamples = new List<float>(1000);
            UpdateGeometry();
            UpdateLighting();
            UpdateTransportGraph();

            GetComponent<CityDwellerManager>().Init(internalDetail, transportGraph, dimensionMap);
            GiveStarterAdvice();
            // Runs as a coroutine so the per-part overlay updates are spread over frames instead
            // of stalling one.
            StartCoroutine(BuildMaps());
        }

        // Cancel input drops back to Normal mode, discarding a ghost building, an unfinished path
        // or the zone display.
        if (InputUtils.GetCancel()) {
            CancelMode(clickMode);
        }

        // Rotation only applies while a ghost building exists; input is scaled to 360 degrees per
        // second, so holding a full rotate input for half a second turns it 180 degrees.
        if (potentialNewPart != null) {
            float rotate = InputUtils.GetRotateObject();
            if (rotate != 0) {
                RotatePotentialPart(rotate * 360f * Time.deltaTime);
                Advisor.Demonstrated("rotateObj");
            }
            else {
                Advisor.NeedToKnow("rotateObj");
            }
        }

        // Growth tick: choose a zone by need and try to place one building there; the next try is
        // 5–25 seconds away whether or not this one found a site.
        if (Time.time > nextBuildTime) {
            ZoneType zone = PickZoneToDevelop();
            if (zone != ZoneType.None) {
                BuildForZone(zone);
            }
            nextBuildTime = Time.time + UnityEngine.Random.Range(5f, 25f);
        }
        // Event tick: ConsiderEvent may start nothing; the next roll is 17–37 seconds later either
        // way.
        if (Time.time > nextEventTime) {
            ConsiderEvent();
            nextEventTime = Time.time + UnityEngine.Random.Range(17f, 37f);
        }

        // Cancel input is also routed through HandleCancel, which cancels whatever mode is now
        // current.
        if (InputUtils.GetCancel()) {
            HandleCancel();
        }
        if (InputUtils.GetConfirm()) {
            HandleConfirm();
        }

        // One grass sample per frame; the published average only changes once more than 200
        // samples exist.
        UpdateGrassFraction();
        // Day and night cycling only for window-lit parts whose orbit occlusion exceeds 0.1;
        // otherwise the light stays at the level last passed to SetLight. There is no part until
        // a colony loads.
        if (habPart != null && habPart.lighting == HabPart.Lighting.Windows && manageSceneGlobals.colony.orbit.occlusion > 0.1f) {
            UpdateDayNightCycle();
        }

        // Refreshes one city part per frame, round-robin.
        UpdateNextCityPart();
        transportGraph.Update();
        DrawDebugStuff();
    }


    void OnGUI() {
        // A high depth draws these labels behind GUI drawn by scripts with lower depth values.
        GUI.depth = 9999;

        // OnGUI runs once per GUI event, so these handlers can run several times in a frame.
        // MouseDown goes to the click handlers, MouseUp to HandleMouseUp, any other event while
        // the button is held to HandleHold, and anything else to HandleMouseOver.
        Vector2 mapPos = Vector2.zero;
        Vector3 worldPos = Vector3.zero;
        GameObject objectClicked = null;
        if (Event.current.type == EventType.MouseDown) {
            // mouse down
            cityPartShowingInfo = null;
            // A right click does not need a terrain hit; it ends path drawing and leaves the
            // current mode.
            if (Event.current.button == 1) {
                HandleRightClick();
            }
            if (Event.current.button == 0 && GetMouseLoc(out mapPos, out worldPos, out objectClicked)) {
                HandleClick(mapPos, worldPos, objectClicked);
                // mouseDown is set only when the left click hit something, so a press that started
                // off the terrain never triggers hold actions such as sculpting or painting.
                mouseDown = true;
            }
        }
        else if (Event.current.type == EventType.MouseUp) {
            // mouse up
            HandleMouseUp();
            mouseDown = false;
        }
        else if (mouseDown) {
            // mouse hold
            if (GetMouseLoc(out mapPos, out worldPos, out objectClicked)) {
                HandleHold(mapPos, worldPos, objectClicked);
            }
        }
        else if (GetMouseLoc(out mapPos, out worldPos, out objectClicked)) {
            // mouse over
            HandleMouseOver(mapPos, worldPos, objectClicked);


            // The caption follows the cursor: WorldToScreenPoint has its origin at the bottom left
            // and GUI at the top left, so y is flipped before drawing a 100×20 box centred 50 px
            // below the cursor.
            if (potentialPlacementValid && !string.IsNullOrEmpty(potentialActionTitle)) {
                GUIStyle style = Skins.instance.cityOverlays.GetStyle("PotentialAction");
                Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
                screenPos.y = Screen.height - screenPos.y;
                Rect rect = new Rect(screenPos.x - 50, screenPos.y + 50, 100, 20);
                GUI.Label(rect, potentialActionTitle, style);
                // A second line shows the cost, unless the caption already contains a dollar
                // amount.
                if (potentialActionCost != 0 && !potentialActionTitle.Contains("$")) {
                    // Show cost
                    rect.y += 20;
                    GUI.Label(rect, TextUtils.Dollars(potentialActionCost), style);
                }
            }
        }

        if (coordinatePrinter.gameObject.activeInHierarchy) {
            // Labelled "Altitude" in the readout, this is the distance from the y axis in the x–z
            // plane.
            float r = new Vector3(worldPos.x, 0, worldPos.z).magnitude;
            int density;
            ZoneType zone = ZoneTypeAt(worldPos, out density);
            coordinatePrinter.LocalPrint(string.Format("Map: {0}   World: {1}  Altitude: {2}  Water: {8}  Zone: {3} {4}  Fire: {6}  Crime: {7}   {5}",
                mapPos, worldPos, r, zone, density, objectClicked == null ? string.Empty : objectClicked.name,
                overlayCalc[OverlayType.FireHazard].GetValue(mapPos),
                overlayCalc[OverlayType.CrimeRate].GetValue(mapPos),
                HitsWater(mapPos)));
        }
        if (cityPartShowingInfo != null) {
            cityPartShowingInfo.ShowInfo();
        }
    }


    public EventPointer AddEventMarker(EmergencyType type, Vector2 mapPos) {
        // Prefab name is "EventPointer" plus the enum name, loaded from Resources/Prefabs, e.g.
        // EventPointerBreach for a breach.
        string prefabName = "EventPointer" + type.ToString();
        GameObject originalPointer = Resources.Load("Prefabs/" + prefabName) as GameObject;
        GameObject pointer = UnityEngine.Object.Instantiate(originalPointer);
        EventPointer ep = pointer.GetComponent<EventPointer>();
        ep.mapPos = mapPos;
        pointer.transform.SetParent(eventPointerContainer);

        return ep;
    }


    /// <summary>
    /// Places a building chosen by title on the first site found along existing paths. It charges
    /// nothing; on failure it returns false with a reason in whyNot, on success whyNot is null.
    /// </summary>
    public bool Build(string buildingName, out string whyNot) {
        BuildingMod bm = ModManager.BuildingModWithTitle(buildingName);
        if (bm == null) {
            whyNot = "No such building available";
            return false;
        }

        BuildingSite site = FindBuildingSite(bm);
        if (site == null) {
            whyNot = "Unable to find suitable build site";
            return false;
        }

        AddBuilding(bm, site);
        whyNot = null;
        return true;
    }


    public void CancelMode(ClickMode mode) {
        // Does nothing unless mode is the active one, so callers can cancel whatever is active by
        // passing clickMode, or cancel one specific mode without touching any other.
        if (clickMode == mode) {
            clickMode = ClickMode.Normal;
            cityPartShowingInfo = null;
            if (mode == ClickMode.PaintZone) {
                ShowZones(false);
                zoneType = ZoneType.Default;
            }
            // Leaving build mode destroys the ghost and forgets which building was chosen, so the
            // next PlaceObject starts clean.
            if (mode == ClickMode.AddBuildingMod && potentialNewPart != null) {
                Destroy(potentialNewPart.gameObject);
                potentialNewPart = null;
                buildModToAdd = null;
            }
            // Leaving path mode discards the unfinished path without laying or charging for it.
            if (mode == ClickMode.AddPath && roadWIP != null) {
                Destroy(roadWIP.gameObject);
                roadWIP = null;
            }
            potentialActionTitle = string.Empty;
            potentialActionCost = 0;
        }
    }


    /// <summary>
    /// Water fills everything farther from the axis than r = WaterBaseRadius − newLevel. For
    /// example a base radius of 500 with level 20 gives a water cylinder of radius 480, with sand
    /// at 480 and grass at 479 in terrain shaders; HitsWater uses the same radius.
    /// </summary>
    public void ChangeWaterLevel(float newLevel) {
        float baseRadius = habPart.WaterBaseRadius();
        float r = baseRadius - newLevel;
        // With no water, r is pushed 10 units beyond the base radius.
        if (newLevel <= 0) {
            r += 10;    // so that no water mesh shows through when zoomed out, we make it way bigger
        }
        for(int i=0; i<terrain.transform.childCount; i++) {
            GameObject child = terrain.transform.GetChild(i).gameObject;
            // Only a child named "Water" is resized; every other terrain child is treated as
            // ground whose material may carry the grass and sand bands.
            if (child.name == "Water") {
                // it should already be a cylinder mesh
                CylinderMesh cyl = child.GetComponent<CylinderMesh>();
                cyl.radius = r;
            } else {
                // look for material with the _GrassRadius and _SandRadius properties
                Material mat = child.GetComponent<Renderer>().sharedMaterial;
                if (mat.HasProperty("_GrassRadius")) {
                    mat.SetFloat("_GrassRadius", r - 1);
                    mat.SetFloat("_SandRadius", r);
                }
            }
        }
        // Stored so that HitsWater and the saved colony data use the new level.
        internalDetail.waterDepth = newLevel;
    }


    public void Charge(float dollars) {
        // Cash may go negative. The credit hint fires only when this charge takes a non-negative
        // balance below zero, e.g. cash 500 and a charge of 800 leaves −300.
        if (manageSceneGlobals.colony.cash >= 0 && manageSceneGlobals.colony.cash < dollars) {
            Advisor.NeedToKnow("usingCredit", 100);
        }
        // Fractional costs are rounded to whole dollars, so a charge of 0.4 takes nothing and 1.5
        // takes 2.
        manageSceneGlobals.colony.cash -= Mathf.RoundToInt(dollars);
        manageSceneGlobals.UpdateCashReadout();
    }


    public bool CanCharge(float dollars) {
        // The credit limit is −1,000,000: with cash at −999,500 a 1,000 charge would reach
        // −1,000,500, so it is refused and the hint shown.
        if (manageSceneGlobals.colony.cash - dollars < -1000000) {
            Advisor.NeedToKnow("creditLimitReached", 100);
            return false;
        }
        return true;
    }


    public bool ConsiderEvent() {
        // No fires or crimes in colonies below 50 residents.
        if (manageSceneGlobals.colony.residents < 50) {
            return false;
        }
        EmergencyType type;
        OverlayType overlay;
        // An even chance of crime or fire; the matching overlay supplies the local risk.
        if (UnityEngine.Random.value < 0.5) {
            type = EmergencyType.Crime;
            overlay = OverlayType.CrimeRate;
        }
        else {
            type = EmergencyType.Fire;
            overlay = OverlayType.FireHazard;
        }

        // An empty part list or a null entry simply means no event this time.
        if (internalDetail.cityParts.Count == 0) {
            return false;
        }
        CityPart part = internalDetail.cityParts.RandomElement();
        if (part == null) {
            return false;
        }

        Vector2 mapPos = dimensionMap.MapPos(part.transform.position);
        // Scales risk with population: Lerp clamps residents/500, so the factor runs from 0.04 to
        // 0.2. With 250 residents it is 0.12, and an overlay value of 0.5 gives a 6% chance.
        float fraction = Mathf.Lerp(0.04f, 0.2f, manageSceneGlobals.colony.residents / 500f);
        float chance = overlayCalc[overlay].GetValue(mapPos) * fraction;
        if (UnityEngine.Random.value > chance) {
            return false;
        }

        if (type == EmergencyType.Fire) {
            GetComponent<FireManager>().StartFire(part, true);
            Advisor.NeedToKnow("fire");
        }
        else if (type == EmergencyType.Crime) {
            GetComponent<CrimeManager>().StartCrime(part, mapPos);
            Advisor.NeedToKnow("crime");
        }

        return true;
    }


    public RoadMesh CreateRoadMesh(GameObject gameObject, List<Vector2> mapPoints, float width, 
        CityPartPath.PathType type, bool withCollider = true) 
    {
        // Builds a path mesh along map points; the terrain function keeps it 1 unit above ground
        // through RoadTerrainAdjustment.
        RoadMesh rm = gameObject.AddComponent<RoadMesh>();
        rm.mapping = dimensionMap;
        rm.terrainFunc = RoadTerrainAdjustment;
        rm.width = width;
        // Material named from the numeric path type, e.g. type value 0 loads Materials/Path0Mat.
        string matName = "Path" + ((int)type).ToString() + "Mat";
        Material mat = Resources.Load("Materials/" + matName) as Material;
        gameObject.GetComponent<MeshRenderer>().material = mat;
        rm.points = mapPoints;
        // The in-progress path from RoadBegin is made without a collider, so mouse raycasts keep
        // reaching the ground beneath it.
        if (withCollider) {
            gameObject.AddComponent<MeshCollider>();
        }

        return rm;
    }


    /// <summary>
    /// Forces an emergency on a random part with no probability roll; fire and crime go to their
    /// managers, any other type only gets an event marker.
    /// </summary>
    public void DoEmergency(EmergencyType type) {
        CityPart part = internalDetail.cityParts.RandomElement();
        if (part == null) {
            return;
        }

        Vector2 mapPos = dimensionMap.MapPos(part.transform.position);
        if (type == EmergencyType.Fire) {
            GetComponent<FireManager>().StartFire(part, true);
        }
        else if (type == EmergencyType.Crime) {
            GetComponent<CrimeManager>().StartCrime(part, mapPos);
        }
        else {
            AddEventMarker(type, mapPos);
        }
    }


    /// <summary>
    /// Stands an object on the inner surface: the up vector passed to LookRotation points from the
    /// object toward the y axis, and forward comes from projecting that vector with the object's
    /// previous forward.
    /// </summary>
    public void FixRotation(Transform transform) {
        Vector3 pos = transform.position;
        Vector3 oldForward = transform.forward;
        Vector3 downhill = new Vector3(-pos.x, 0, -pos.z);
        Vector3 forward = MathUtils.ProjectVectorOnPlane(downhill, oldForward);
        transform.rotation = Quaternion.LookRotation(forward, downhill);
    }



    /// <summary>
    /// Casts from the axis point at the object's height straight outward and returns the hit on the
    /// first terrain collider, in child order, that reports one; defaultValue is returned if none
    /// does.
    /// </summary>
    public Vector3 GroundAtPosition(Vector3 pos, Vector3 defaultValue, float plusHeight=0) {
        RaycastHit hit;
        Ray ray = new Ray(new Vector3(0, pos.y, 0), new Vector3(pos.x, 0, pos.z).normalized);
        Collider[] terrainComponents = terrain.GetComponentsInChildren<Collider>();
        foreach (Collider t in terrainComponents) {
            if (t.Raycast(ray, out hit, 1000000f)) {
                Vector3 hpoint = hit.point;
                // plusHeight moves the hit back toward the axis, i.e. above the ground: a hit at
                // (0, y, −500) with plusHeight 0.5 becomes (0, y, −499.5).
                if (plusHeight != 0) {
                    Vector2 vPlus = new Vector2(-hpoint.x, -hpoint.z);
                    vPlus.Normalize();
                    hpoint.x += vPlus.x * plusHeight;
                    hpoint.z += vPlus.y * plusHeight;
                }
                return hpoint;
            }
        }
        return defaultValue;
    }


    public Vector3 GroundAtPosition(Vector3 pos, float plusHeight = 0) {
        return GroundAtPosition(pos, pos, plusHeight);
    }


    /// <summary>
    /// Turns a map position into a world point on the surface, then projects it onto the actual
    /// terrain, optionally raised by plusHeight.
    /// </summary>
    public Vector3 MapToGroundPoint(Vector2 mapPos, float plusHeight = 0) {
        Vector3 worldPos;
        if (dimensionMap == null) {
            // I'm a little uncertain of whether this can happen
            CylindricalMap cyl = new CylindricalMap(100, 500);
            worldPos = cyl.WorldPos(mapPos);
        }
        else {
            worldPos = dimensionMap.WorldPos(mapPos);
        }
        return GroundAtPosition(worldPos, worldPos, plusHeight);
    }


    // Does the opposite of MapToGround
    public Vector2 WorldToMapPoint(Vector3 worldPos) {
        return dimensionMap.MapPos(worldPos);
    }


    public HabPart GetHabPart() {
        return habPart;
    }

    public HabPart.InternalDetail GetInternalDetail() {
        return internalDetail;
    }


    /// <summary>
    /// Builds a loop of 2–4 waypoints (integer Random.Range excludes the upper bound) within 500
    /// map units of the start, clamped into the map by Limit.
    /// </summary>
    public List<Vector3> GetAirPatrolRoute(Vector3 startingWorldPos) {
        Vector2 mapPos = dimensionMap.MapPos(startingWorldPos);

        // First, the list of map points
        List<Vector2> ptList = new List<Vector2>();
        for (int i=UnityEngine.Random.Range(2, 5); i>0; i--) {
            Vector2 pt = mapPos + UnityEngine.Random.insideUnitCircle * 500f;
            pt = dimensionMap.Limit(pt);
            ptList.Add(pt);
        }

        // Sort them so the route is roughly circular
        ptList = ptList.OrderBy(p => (dimensionMap.WrapToClosest(p, mapPos) - mapPos).SignedAngle()).ToList();

        // Then, convert them to world points at a random altitude
        List<Vector3> result = new List<Vector3>(ptList.Count);
        for(int i=0; i<ptList.Count; i++) {
            // Integer Random.Range gives heights of 20 to 39 units above the ground.
            result.Add(MapToGroundPoint(ptList[i], UnityEngine.Random.Range(20, 40)));
        }
        return result;
    }


    public bool PlaceObject(string objName) {
        BuildingMod bm = ModManager.BuildingModWithTitle(objName);
        if (bm == null) {
            return false;
        }
        // Cancelling first destroys any ghost from an earlier choice; SetMode would otherwise do
        // nothing when already in AddBuildingMod and the old ghost would stay.
        CancelMode(ClickMode.AddBuildingMod);
        buildModToAdd = bm;
        SetMode(ClickMode.AddBuildingMod);
        return true;
    }


    public void RemoveCallBeacon(CallBeacon beacon) {
        callBeacons.Remove(beacon);
        Destroy(beacon.gameObject);
    }


    /// <summary>
    /// Stores the level for UpdateLighting and the day/night comparison, then applies it at once.
    /// </summary>
    public void SetLight(float lightLevel) {
        this.lightLevel = lightLevel;
        UpdateLighting();
    }


    public void SetMode(ClickMode mode) {
        // Switching to the mode already active does nothing. Otherwise the old mode is cancelled
        // first, so its ghost, path or zone display is cleaned up before the new caption and cost
        // are set.
        if (mode != clickMode) {
            CancelMode(clickMode);
            clickMode = mode;
            switch (mode) {
                case ClickMode.AddBuildingMod:
                    potentialActionTitle = buildModToAdd.InfoMouseover();
                    potentialActionCost = buildModToAdd.BuildCost();
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                // The path cost starts at zero from CancelMode and is recomputed from the path
                // length by RoadDrag.
                case ClickMode.AddPath:
                    potentialActionTitle = "Lay Path";
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.AddTree:
                    potentialActionTitle = "Plant Tree";
                    potentialActionCost = 1000;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.Bulldoze:
                    potentialActionTitle = "Clear";
                    potentialActionCost = 1000;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.FlattenLand:
                    potentialActionTitle = "Flatten";
                    potentialActionCost = 0;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.LowerLand:
                    potentialActionTitle = "Lower";
                    potentialActionCost = 0;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.Normal:
                    potentialActionTitle = string.Empty;
                    potentialActionCost = 0;
                    break;
                case ClickMode.PaintZone:
                    ShowZones(true);
                    potentialActionTitle = "Zone";
                    potentialActionCost = 0;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.RaiseLand:
                    potentialActionTitle = "Raise";
                    potentialActionCost = 0;
                    Advisor.NeedToKnow("rightClickExitMode");
                    break;
                case ClickMode.DispatchEngineers:
                    potentialActionTitle = "Dispatch Engineers";
                    potentialActionCost = 20000;
                    break;
                case ClickMode.DispatchFire:
                    potentialActionTitle = "Dispatch Firefighters";
                    potentialActionCost = 10000;
                    break;
                case ClickMode.DispatchPolice:
                    potentialActionTitle = "Dispatch Police";
                    potentialActionCost = 5000;
                    // Police dispatch is the only mode marked valid on entry; the other modes
                    // leave the flag as it was or rely on HandleMouseOver to set it.
                    potentialPlacementValid = true;
                    break;
            }
        }
    }


    /// <summary>
    /// Shows one calculated overlay on the shared overlay mesh with a transparent unlit shader, or
    /// hides the mesh for None.
    /// </summary>
    public void ShowOverlay(OverlayType type) {
        overlayMode = type;
        if (type == OverlayType.None) {
            if (overlayMesh != null) {
                overlayMesh.GetComponent<Renderer>().enabled = false;
            }
            return;
        }

        if (overlayMesh == null) {
            CreateOverlayMesh();
        }

        Renderer rend = overlayMesh.GetComponent<Renderer>();
        rend.material.shader = Shader.Find("Unlit/Transparent");

        Texture2D overlayTexture = null;
        overlayTextures.TryGetValue(type, out overlayTexture);
        // A texture made here is half the Zones texture's size and is filled by a one-off
        // Recalculate over all parts.
        if (overlayTexture == null) {
            // normally they're all prepared at the beginning, but if the nonBlocking colormap preparation
            // hasn't been reached yet, we do it on the spot instead
            Texture2D zonesTex = overlayTextures[OverlayType.Zones];
            overlayTexture = new Texture2D(zonesTex.width/2, zonesTex.height/2, TextureFormat.ARGB32, false);
            OverlayCalculator calc = new OverlayCalculator(type, overlayTexture, dimensionMap);
            calc.Recalculate(internalDetail);
            overlayCalc[type] = calc;
            overlayTextures[type] = overlayTexture;
        }
        rend.material.mainTexture = overlayTexture;

        rend.enabled = true;
    }


    /// <summary>
    /// Shows the zone texture with the zone shader; hiding turns off the overlay mesh whatever
    /// overlay was on it.
    /// </summary>
    public void ShowZones(bool showEm = true) {
        if (showEm) {
            if (overlayMesh == null) {
                CreateOverlayMesh();
            }
            Renderer rend = overlayMesh.GetComponent<Renderer>();
            rend.material.shader = Shader.Find("Custom/ZoneShader");
            rend.material.mainTexture = overlayTextures[OverlayType.Zones];
            rend.enabled = true;
            overlayMode = OverlayType.Zones;
        }
        else if (overlayMesh != null) {
            overlayMesh.GetComponent<Renderer>().enabled = false;
            overlayMode = OverlayType.None;
        }
    }


    /// <summary>
    /// Returns the painted zone at a point, or None if there is no map, the zone is None, or a
    /// building, path or water lies within radius.
    /// </summary>
    public ZoneType ValidBuildingZone(Vector3 worldPos, float radius, out int density) {
        density = 0;

        if (dimensionMap == null) {
            return ZoneType.None;
        }

        ZoneType zone = ZoneTypeAt(worldPos, out density);
        if (zone != ZoneType.None && (HitsBuilding(worldPos, radius) || HitsWater(worldPos, radius))) {
            zone = ZoneType.None;
        }
        return zone;
    }


    // Private stuff ///////////////////////////

    private delegate float AltitudeFunc(float altitude);
    private OverlayType overlayMode;


    /// <summary>
    /// Creates and registers a building, places it at the site facing faceTowards, re-uprights it
    /// with FixRotation and starts construction. Callers do the charging; Build and BuildForZone
    /// charge nothing.
    /// </summary>
    CityPartBuilding AddBuilding(BuildingMod buildingMod, BuildingSite site) {
        CityPartBuilding bpart = buildingMod.CreateCityPart();

        internalDetail.Add(bpart);
        GameObject newObj = bpart.gameObject;
        newObj.transform.parent = CityPartContainer();
        newObj.transform.localScale = Vector3.one;
        newObj.transform.position = site.worldPos;
        newObj.transform.rotation = Quaternion.LookRotation(site.faceTowards - site.worldPos, site.up);
        FixRotation(newObj.transform);
        bpart.StartConstruction();

        // Negative water use marks a water producer, which counts as having shown the player the
        // water hint.
        if (buildingMod.GetServices(manageSceneGlobals.colony, false).waterUsePerDay < 0) {
            Advisor.Demonstrated("needWater");
        }
        return bpart;
    }


    void AddCallBeacon(CallBeacon.Type type, Vector2 mapPos) {
        // Prefab "CallBeacon" plus the type name; it is parented under this object without keeping
        // world position, then moved onto the ground and stood upright.
        GameObject newObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/CallBeacon"+type.ToString())) as GameObject;
        Vector3 groundPos = MapToGroundPoint(mapPos);
        newObj.transform.SetParent(this.transform, false);
        newObj.transform.position = groundPos;
        FixRotation(newObj.transform);
        callBeacons.Add(newObj.GetComponent<CallBeacon>());
    }


    /// <summary>
    /// Scatters decorative copies at random points with random scale 0.5–1.5 and a random spin;
    /// they are not registered as city parts.
    /// </summary>
    void AddRandomInstances(GameObject prefab, int qty=100) {
        for (int i = 0; i < qty; i++) {
            Vector3 pos = dimensionMap.RandomWorldPoint();

            GameObject newObj = UnityEngine.Object.Instantiate(prefab);
            newObj.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(0.5f, 1.5f);
            newObj.transform.position = pos;
            FixRotation(newObj.transform);
            newObj.transform.RotateAround(newObj.transform.position, newObj.transform.up, UnityEngine.Random.Range(0f, 360f));
        }

    }


    void AddRandomTrees(int qty = 10) {
        for(int i=0; i<qty; i++) {
            Vector3 worldPos = dimensionMap.RandomWorldPoint();
            AddTree(worldPos);
        }
    }


    /// <summary>
    /// Registers a random tree as a city part, scales it 0.5–1.5, spins it about its own up axis
    /// and feeds it straight into the overlay calculators.
    /// </summary>
    void AddTree(Vector3 worldPos) {
        CityPartTree part = CityPartTree.NewRandomTree();
        internalDetail.Add(part);

        GameObject newObj = part.gameObject;
        newObj.name = "Tree";
        newObj.transform.parent = CityPartContainer();
        newObj.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(0.5f, 1.5f);
        newObj.transform.position = worldPos;
        FixRotation(newObj.transform);
        newObj.transform.RotateAround(newObj.transform.position, newObj.transform.up, UnityEngine.Random.Range(0f, 360f));

        UpdatePartInMaps(part);
    }


    /// <summary>
    /// Drapes the overlay mesh 0.5 units above the current terrain. Only vertices off by more than
    /// 0.1 units (squared distance 0.01) move, and the mesh is written back only if any did.
    /// </summary>
    void AdjustOverlayMesh() {
        if (overlayMesh == null) {
            return;
        }
        Transform trans = overlayMesh.transform;
        Mesh mesh = overlayMesh.GetComponent<MeshFilter>().mesh;
        Vector3[] vertexArray = mesh.vertices;
        bool anyAdjust = false;
        for (int i = 0; i < vertexArray.Length; i++) {
            Vector3 world = trans.TransformPoint(vertexArray[i]);
            Vector3 ground = GroundAtPosition(world, world, 0.5f);
            if ((world - ground).sqrMagnitude > 0.01f) {
                vertexArray[i] = trans.InverseTransformPoint(ground);
                anyAdjust = true;
            }
        }
        if (anyAdjust) {
            mesh.vertices = vertexArray;
        }
    }


    /// <summary>
    /// Picks a random building for the zone and places it on the first free site. The colony's
    /// lastFailedBuilding records a building that found no site and is cleared after any success.
    /// </summary>
    void BuildForZone(ZoneType zone) {
        List<Mod> mods = ModManager.BuildingModsForZone(zone);
        if (mods.Count == 0) {
            return;
        }
        BuildingMod bm = mods.RandomElement() as BuildingMod;

        BuildingSite site = FindBuildingSite(bm);
        if (site != null) {
            AddBuilding(bm, site);
            manageSceneGlobals.colony.lastFailedBuilding = null;
        }
        else {
            Debug.Log("Couldn't find building site for: " + bm.title + " (" + bm.InfoTitle() + ")");
            manageSceneGlobals.colony.lastFailedBuilding = bm;
        }
    }


    /// <summary>
    /// Creates a texture and calculator for every overlay except None and Zones, then feeds each
    /// non-null city part to all calculators. The Zones texture must already exist, since its size
    /// sets theirs.
    /// </summary>
    IEnumerator BuildMaps() {
        if (overlayMesh == null) {
            CreateOverlayMesh();
        }
        Renderer rend = overlayMesh.GetComponent<Renderer>();
        rend.material.shader = Shader.Find("Unlit/Transparent");

        foreach (OverlayType overlayType in Enum.GetValues(typeof(OverlayType))) {
            // Types already present in overlayTextures are left as they are.
            if (overlayType == OverlayType.None || overlayType == OverlayType.Zones) {
                continue;
            }
            Texture2D overlayTexture = null;
            overlayTextures.TryGetValue(overlayType, out overlayTexture);
            if (overlayTexture == null) {
                Texture2D zonesTex = overlayTextures[OverlayType.Zones];
                overlayTexture = new Texture2D(zonesTex.width / 2, zonesTex.height / 2, TextureFormat.ARGB32, false);
                overlayTextures[overlayType] = overlayTexture;
                overlayCalc[overlayType] = new OverlayCalculator(overlayType, overlayTexture, dimensionMap);
                Debug.Log("Prepared map for " + overlayType);
            }
        }

        for (int i=0; i<internalDetail.cityParts.Count; i++) {
            CityPart part = internalDetail.cityParts[i];
            if (part == null) {
                continue;
            }
            foreach (OverlayCalculator calc in overlayCalc.Values) {
                calc.UpdatePart(part);
            }
            // One part per frame, so 300 parts take 300 frames to reach the maps.
            yield return null; 
        }
    }


    /// <summary>
    /// Looks for the part below the clicked object first, then above it, so clicking a building's
    /// sub-object still finds the building.
    /// </summary>
    CityPart FindPartToBulldoze(GameObject objectClicked) {
        if (objectClicked == null) {
            return null;
        }
        CityPart part = objectClicked.GetComponentInChildren<CityPart>();
        if (part == null) {
            part = objectClicked.GetComponentInParent<CityPart>();
        }
        return part;
    }


    /// <summary>
    /// Removes the part from the data and the overlay calculators before its animated destruction,
    /// then recomputes colony services. Removing a path also rebuilds the transport graph so
    /// nothing routes over it. Returns whether there was a part to clear.
    /// </summary>
    bool Bulldoze(GameObject objectClicked) {
        CityPart part = FindPartToBulldoze(objectClicked);
        if (part == null) {
            return false;
        }

        RemoveCityPart(part);
        if (part.nonfunctional) {
            Advisor.Demonstrated("clearAbandoned");
        }
        part.AnimatedDestroy(objectClicked);
        habPart.UpdateServices(manageSceneGlobals.colony);

        if (part is CityPartPath) {
            UpdateTransportGraph();
        }
        return true;
    }


    /// <summary>
    /// Finds or creates the "City Parts" GameObject once and caches its transform; all placed parts
    /// are parented under it.
    /// </summary>
    Transform CityPartContainer() {
        if (cityPartContainer == null) {
            GameObject go = GameObject.Find("City Parts");
            if (go == null) {
                go = new GameObject();
                go.name = "City Parts";
            }
            cityPartContainer = go.transform;
        }
        return cityPartContainer;
    }


    /// <summary>
    /// Builds the overlay mesh that carries zones and data overlays. It sits on Ignore Raycast so
    /// mouse rays pass through to the terrain; only OverlayMeshUVAt raycasts its collider directly.
    /// </summary>
    void CreateOverlayMesh () { 
        if (dimensionMap == null) {
            return;
        }

        overlayMesh = new GameObject();
        overlayMesh.name = "Zone Mesh";
        overlayMesh.layer = LayerMask.NameToLayer("Ignore Raycast");
        Rect mapRange = dimensionMap.MapRange();
        float yMin = dimensionMap.WorldPos(mapRange.min).y;
        float yMax = dimensionMap.WorldPos(mapRange.max).y;
        Vector3 center = dimensionMap.WorldPos(Vector2.zero);

        Texture2D tex;
        // Bell maps get an inward-facing hemisphere and a 256×256 texture; other maps get an
        // inward cylinder and a 512×1024 texture.
        if (dimensionMap is BellMap) {
            HemisphereMesh sphere = overlayMesh.AddComponent<HemisphereMesh>();
            sphere.faceInward = true;
            sphere.radius = ((BellMap)dimensionMap).radius;
            sphere.height = sphere.radius;
            overlayMesh.transform.rotation = UnityEngine.Quaternion.Euler(90, 90, 0);
            overlayMesh.transform.position = UnityEngine.Vector3.right * ((BellMap)dimensionMap).xOffset;
            tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        }
        else {
            CylinderMesh cyl = overlayMesh.AddComponent<CylinderMesh>();
            overlayMesh.AddComponent<MeshCollider>();
            cyl.faceInward = true;

            cyl.radius = center.magnitude - 2;    // subtract 2 so that colliders work, hopefully doesn't make big visual diff
            cyl.length = yMax - yMin;
            // Rings and sides about 10 units apart: radius 498 gives a circumference near 3129 and
            // so 313 sides, and a length of 2000 gives 200 rings.
            cyl.nbRings = (int)Mathf.Ceil(cyl.length / 10f);
            cyl.nbSides = (int)Mathf.Ceil(Geometry.Circumference(cyl.radius) / 10f);
            tex = new Texture2D(512, 1024, TextureFormat.ARGB32, false);
        }

        // Starts fully clear, which ZoneTypeAt reads as no zone anywhere.
        tex.Clear(Color.clear);
        overlayMesh.GetComponent<Renderer>().material = new Material(Shader.Find("Custom/ZoneShader"));
        overlayMesh.GetComponent<Renderer>().material.mainTexture = tex;
        // This texture is the only zone storage; PaintZone draws into it and PackZones saves it.
        overlayTextures[OverlayType.Zones] = tex;
        overlayMesh.GetComponent<MeshGeometry>().UpdateGeometry();
        overlayMesh.AddComponent<MeshCollider>();
        AdjustOverlayMesh();
        // Hidden until ShowZones or ShowOverlay turns it on.
        overlayMesh.GetComponent<Renderer>().enabled = false;
    }


    private void DrawDebugStuff() {
        if (GlobalProperties.instance.debugShowWaterSources && internalDetail != null && internalDetail.waterSources != null) {
            foreach (CityPart part in internalDetail.waterSources) {
                part.DrawWaterLines();
            }
        }

        // Editor only: pressing Home draws every transport node as a sphere and every edge as a
        // line, with gap edges blue and normal ones cyan.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Home)) {
            // draw transport network
            int nodeCount = 0;
            int edgeCount = 0;
            transportGraph.DoForEachNode(p => {
                Vector3 pos3d = MapToGroundPoint(p);
                DebugUtils.DrawSphere(pos3d, 5, 2);
                nodeCount += 1;
            });
            transportGraph.DoForEachEdge((p0, p1, isGap) => {
                Vector3 pos0 = MapToGroundPoint(p0);
                Vector3 pos1 = MapToGroundPoint(p1);
                DebugUtils.DrawLine(pos0, pos1, isGap ? Color.blue : Color.cyan, 2);
                edgeCount += 1;
            });
        }
    }


    /// <summary>
    /// Returns the first site yielded by the first path that has one, in child order, or null if no
    /// path offers a site of that zone, density and size.
    /// </summary>
    BuildingSite FindBuildingSite(BuildingMod bm) {
        float radius = bm.CollisionRadius(20);    // 20 m^2 extra per building to account for paths
        ZoneType zone = bm.zone;
        int density = bm.density;
        CityPartPath[] paths = CityPartContainer().GetComponentsInChildren<CityPartPath>();
        foreach (CityPartPath path in paths) {
            foreach (BuildingSite site in path.BuildingSites(radius, zone, density)) {
                return site;
            }
        }
        return null;
    }


    /// <summary>
    /// Searches the object itself, then its children, then its parents, returning the first city
    /// part found or null.
    /// </summary>
    CityPart FindCityPart(GameObject gob) {
        CityPart part = gob.GetComponent<CityPart>();
        if (part == null) {
            part = gob.GetComponentInChildren<CityPart>();
        }
        if (part == null) {
            part = gob.GetComponentInParent<CityPart>();
        }
        return part;
    }


    /// <summary>
    /// Raycasts from the mouse into the scene. Returns false and zeros everything if nothing is hit
    /// or no map exists yet.
    /// </summary>
    bool GetMouseLoc(out Vector2 mapPos, out Vector3 worldPos, out GameObject hitObj) {
        Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        // −5 sets every layer bit except bit 2, Unity's built-in Ignore Raycast layer.
        LayerMask layerMask = -5; // i.e., everything except the Ignore Raycast layer

        if (clickMode == ClickMode.AddBuildingMod || clickMode == ClickMode.AddPath || clickMode == ClickMode.AddTree
            || clickMode == ClickMode.DispatchEngineers || clickMode == ClickMode.DispatchFire
            || clickMode == ClickMode.DispatchPolice) {
            // While placing or dispatching only the Default layer is hit, so existing buildings
            // and paths do not catch the ray and the cursor stays on the ground.
            layerMask = 1; // Default layer only
        }

        RaycastHit hit;
        if (Physics.Raycast(camRay, out hit, float.PositiveInfinity, layerMask) && dimensionMap != null) {
            worldPos = hit.point;
            mapPos = dimensionMap.MapPos(worldPos);
            hitObj = hit.collider.gameObject;
            // Building colliders sit on child objects; the hit is moved to their parent so callers
            // receive the building itself.
            if (hitObj.layer == LayerMask.NameToLayer("BuildingColliders")) {
                hitObj = hitObj.transform.parent.gameObject;
            }
            return true;
        }
        else {
            mapPos = Vector2.zero;
            worldPos = Vector3.zero;
            hitObj = null;
            return false;
        }
    }


    /// <summary>
    /// Hints about paths only when the city has none yet; the zones hint is always requested.
    /// </summary>
    void GiveStarterAdvice() {
        bool hasPath = false;
        foreach (CityPart cityPart in internalDetail.cityParts) {
            if (cityPart is CityPartPath) {
                hasPath = true;
                break;
            }
        }
        if (!hasPath) {
            Advisor.NeedToKnow("paths");
        }
        Advisor.NeedToKnow("zones");
    }



    void HandleClick(Vector2 mapPos, Vector3 worldPos, GameObject objectClicked) {
        // Placement modes that cost money first check the credit limit; if the click cannot be
        // paid for, the mode is dropped instead. Zone painting and dispatches skip this check.
        if (clickMode != ClickMode.PaintZone && 
            clickMode != ClickMode.DispatchEngineers && 
            clickMode != ClickMode.DispatchFire &&
            clickMode != ClickMode.DispatchPolice &&
            potentialPlacementValid && potentialActionCost > 0 && !CanCharge(potentialActionCost)) {
            CancelMode(clickMode);
            return;
        }

        switch (clickMode) {
            case ClickMode.AddBuildingMod:
                // The ghost is placed only when the last hover judged its position valid.
                if (potentialNewPart != null && potentialPlacementValid) {
                    // The ghost is turned into a real object before being registered, mapped,
                    // moved under the container and charged.
                    MakeReal(potentialNewPart.gameObject);
                    internalDetail.Add(potentialNewPart);
                    UpdatePartInMaps(potentialNewPart);
                    potentialNewPart.transform.parent = CityPartContainer();
                    Charge(potentialActionCost);
                    if (potentialNewPart.GetServices(null).waterUsePerDay < 0) {
                        Advisor.Demonstrated("needWater");
                    }

                    CityPartBuilding cpb = potentialNewPart as CityPartBuilding;

                    // With Shift held a copy of the just-placed part becomes the next ghost, so
                    // the same building can be placed again without re-entering the mode.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
                        // If you hold down Shift, you keep the same type of object coming out so you can build a bunch of them
                        GameObject go = UnityEngine.Object.Instantiate(potentialNewPart.gameObject);
                        potentialNewPart = go.GetComponent<CityPart>();
                    }
                    else {
                        potentialNewPart = null;
                        CancelMode(clickMode);
                    }

                    if (cpb != null) {
                        // this needs to be after the above stuff because the DeterminePlacement can set things, like the wrecked image
                        cpb.StartConstruction();
                    }
                }
                break;

            case ClickMode.AddTree:
                if (potentialPlacementValid) {
                    AddTree(worldPos);
                    Charge(potentialActionCost);
                }

                break;
            case ClickMode.Bulldoze:
                // Only a click on a city part clears anything, so only that is charged.
                if (Bulldoze(objectClicked)) {
                    Charge(potentialActionCost);
                }
                break;
            case ClickMode.RaiseLand:
                SculptLandUp(worldPos);
                break;
            case ClickMode.LowerLand:
                SculptLandDown(worldPos);
                break;
            case ClickMode.FlattenLand:
                // The flatten target is the click point's distance from the axis; holding then
                // pulls the area toward that radius.
                flatLevel = new Vector3(worldPos.x, 0, worldPos.z).magnitude;
                SculptLandFlat(worldPos);
                break;
            case ClickMode.Normal:
                if (objectClicked != null) {
                    ShowObjectInfo(objectClicked);
                }
                break;
            case ClickMode.AddPath:
                if (roadWIP == null) {
                    RoadBegin(mapPos);
                }
                else {
                    // A second click within 5 map units of the last fixed point, once at least one
                    // segment is fixed, ends the path: with points [A, B, cursor], clicking near B
                    // lays A–B.
                    int n = roadWIP.points.Count;
                    if (n > 2) {
                        float dist = (dimensionMap.WrapToClosest(mapPos, roadWIP.points[n - 2]) - roadWIP.points[n - 2]).magnitude;
                        if (dist < 5) {
                            // Two clicks in the same place means they're done
                            RoadFinish();
                            break;
                        }
                    }
                    RoadAddPoint(mapPos);
                }
                break;
            case ClickMode.DispatchEngineers:
                AddCallBeacon(CallBeacon.Type.Engineers, mapPos);
                CancelMode(clickMode);
                break;
            case ClickMode.DispatchFire:
                AddCallBeacon(CallBeacon.Type.Fire, mapPos);
                CancelMode(clickMode);
                Advisor.Demonstrated("fire");
                break;
            case ClickMode.DispatchPolice:
                AddCallBeacon(CallBeacon.Type.Police, mapPos);
                CancelMode(clickMode);
                Advisor.Demonstrated("crime");
                break;
        }
    }


    void HandleRightClick() {
        switch (clickMode) {
            case ClickMode.AddPath:
                // In path mode a right click drops the trailing point that was following the
                // mouse, then lays whatever remains.
                if (roadWIP != null && roadWIP.points.Count > 1) {
                    roadWIP.points.RemoveAt(roadWIP.points.Count - 1);
                }
                RoadFinish();
                break;
        }

        // Any right click then leaves the current mode.
        CancelMode(clickMode);
        Advisor.Demonstrated("rightClickExitMode");
    }


    void HandleCancel() {
        CancelMode(clickMode);
    }


    void HandleConfirm() {
        switch (clickMode) {
            case ClickMode.AddBuildingMod:
                // Confirm places the ghost where it already is; positions are ignored in this
                // mode, so zero values are passed.
                HandleClick(Vector2.zero, Vector3.zero, null);
                break;
            case ClickMode.AddPath:
                RoadFinish();
                break;
        }
    }


    /// <summary>
    /// Called for every GUI event while the left button is held, so bulldozing, sculpting, painting
    /// and path dragging repeat continuously.
    /// </summary>
    void HandleHold(Vector2 mapPos, Vector3 worldPos, GameObject objectClicked) {
        switch (clickMode) {
            case ClickMode.Bulldoze:
                if (Bulldoze(objectClicked)) {
                    Charge(potentialActionCost);
                }
                break;
            case ClickMode.RaiseLand:
                SculptLandUp(worldPos);
                break;
            case ClickMode.LowerLand:
                SculptLandDown(worldPos);
                break;
            case ClickMode.FlattenLand:
                SculptLandFlat(worldPos);
                break;
            case ClickMode.PaintZone:
                PaintZone(worldPos);
                break;
            case ClickMode.AddPath:
                RoadDrag(mapPos);
                break;
        }
    }


    void HandleMouseOver(Vector2 mapPos, Vector3 worldPos, GameObject objectClicked) {
        switch (clickMode) {
            case ClickMode.AddBuildingMod:
                // The ghost is created on first hover after entering build mode and then follows
                // the cursor.
                if (potentialNewPart == null) {
                    potentialNewPart = buildModToAdd.CreateCityPart();
                    MakePotential(potentialNewPart.gameObject);
                }
                UpdatePotentialPart(mapPos, worldPos);
                break;
            case ClickMode.AddPath:
                if (roadWIP != null) {
                    RoadDrag(mapPos);
                }
                break;
            case ClickMode.AddTree:
                // Trees are only checked against water, not against buildings.
                potentialPlacementValid = !HitsWater(mapPos);
                break;
            case ClickMode.Bulldoze:
                if (objectClicked == null) {
                    potentialPlacementValid = false;
                }
                else {
                    CityPart part = FindPartToBulldoze(objectClicked);
                    if (part == null) {
                        potentialPlacementValid = false;
                    }
                    else {
                        potentialPlacementValid = true;
                        // The caption and cost follow the part under the cursor, so the player
                        // sees what clearing it would cost.
                        potentialActionCost = part.GetDestroyCost();
                        potentialActionTitle = "Clear " + part.GetDisplayName();
                    }
                }
                break;
        }
    }


    void HandleMouseUp() {
        switch (clickMode) {
            case ClickMode.RaiseLand:
            case ClickMode.LowerLand:
            case ClickMode.FlattenLand:
                // After a sculpt stroke, normals, colliders and saved terrain are updated once on
                // release rather than on every hold event.
                SculptingDone();
                break;
            case ClickMode.PaintZone:
                // Zones are saved into the colony data on release rather than after every painted
                // blob.
                internalDetail.zoneData = PackZones();
                Advisor.Demonstrated("zones");
                if (zoneDensity == 3) {
                    Advisor.NeedToKnow("zonesLowMed");
                }
                else {
                    Advisor.Demonstrated("zonesLowMed");
                }
                break;
        }
    }

    /// <summary>
    /// True if any building or path collider overlaps the sphere. collToIgnore lets the ghost
    /// ignore its own collider, but only when that collider is the only overlap.
    /// </summary>
    bool HitsBuilding(Vector3 center, float radius, Collider collToIgnore = null) {
        Collider[] cols = Physics.OverlapSphere(center, radius, buildingLayerMask);
        if (cols.Length == 0) {
            return false;
        }
        else if (collToIgnore != null) {
            if (cols.Length == 1 && cols[0] == collToIgnore) {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Tests the centre and four points at 0, 90, 180 and 270 degrees, radius map units away.
    /// Without water (depth ≤ 0) nothing is ever wet.
    /// </summary>
    bool HitsWater(Vector3 center, float radius) {
        if (internalDetail.waterDepth <= 0) {
            return false;
        }

        // Test point and four others around perimeter
        float waterRadius = habPart.WaterBaseRadius() - internalDetail.waterDepth;
        Vector2 centerPos = WorldToMapPoint(center);
        if (HitsWater(centerPos, waterRadius)) {
            return true;
        }
        for (float angle = 0; angle < Mathf.PI * 2f; angle += Mathf.PI / 2f) {
            // We test the 2D map instead of the world (which would be slightly more accurate) because that avoids
            // a known problem with MapToGroundPoint (and hence this function) if the world point is close to the 
            // center of cylindrical mapping.
            Vector2 pos2 = new Vector2(centerPos.x + radius * Mathf.Cos(angle), centerPos.y + radius * Mathf.Sin(angle));
            if (HitsWater(pos2)) {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// A map point is in water when its ground lies farther from the axis than waterRadius: base
    /// 500 and depth 20 give 480, so ground 490 units out is wet. A negative waterRadius means
    /// compute it here.
    /// </summary>
    bool HitsWater(Vector2 mapPt, float waterRadius=-1) {
        if (waterRadius < 0) {
            if (internalDetail.waterDepth <= 0) {
                return false;
            }
            waterRadius = habPart.WaterBaseRadius() - internalDetail.waterDepth;
        }
        Vector3 pos3 = MapToGroundPoint(mapPt);
        float dist = Mathf.Sqrt(pos3.x * pos3.x + pos3.z * pos3.z);
        return dist > waterRadius;
    }


    /// <summary>
    /// Turns a new building into a ghost by walking its hierarchy with an explicit stack.
    /// </summary>
    void MakePotential(GameObject gob) {
        // Change colliders to ignore raycast and make them semi-transparent
        LayerMask layer = LayerMask.NameToLayer("Ignore Raycast");
        Shader shader = Shader.Find("Transparent/Diffuse");
        Color color = new Color(1f, 0, 0, 0.5f);
        potentialPlacementValid = false;    // Until there's an actual position determined by mouse movement, it can't be placed

        Stack<GameObject> stack = new Stack<GameObject> ();
        stack.Push(gob);
        while (stack.Count > 0) {
            GameObject obj = stack.Pop();
            // Ghost objects go on Ignore Raycast, which keeps them out of HitsBuilding's layer
            // mask.
            obj.layer = layer;
            Renderer rend = obj.GetComponent<Renderer>();
            // Materials whose name starts with "SelfLit" keep their look; accessing .material
            // gives each renderer its own copy, so the prefab is not tinted.
            if (rend != null && !rend.material.name.StartsWith("SelfLit")) {
                rend.material.shader = shader;
                rend.material.color = color;
            }
            for (int i = 0; i < obj.transform.childCount; i++) {
                GameObject child = obj.transform.GetChild(i).gameObject;
                // Children named "Collider" are not walked into, so their layer stays as it was.
                if (child.name != "Collider") {
                    stack.Push(child);
                }
                if (child.CompareTag("DisableWhilePotential")) {
                    child.SetActive(false);
                }
            }
        }
    }


    /// <summary>
    /// Reverses MakePotential, restoring opaque white materials and re-enabling tagged children.
    /// </summary>
    void MakeReal(GameObject gob) {
        // Change shaders back from transparent to normal and collide with other objects
        LayerMask layer = 1;    // default
        // The layer comes from the part being placed, the same object passed in by HandleClick;
        // Default is used only if none is pending.
        if (potentialNewPart != null) {
            layer = potentialNewPart.GetLayerMask();
        }
        
        Shader shader = Shader.Find("Diffuse");

        Stack<GameObject> stack = new Stack<GameObject>();
        stack.Push(gob);
        while (stack.Count > 0) {
            GameObject obj = stack.Pop();
            obj.layer = layer;
            Renderer rend = obj.GetComponent<Renderer>();
            if (rend != null && !rend.material.name.StartsWith("SelfLit")) {
                rend.material.shader = shader;
                rend.material.color = Color.white;
            }
            for (int i = 0; i < obj.transform.childCount; i++) {
                GameObject child = obj.transform.GetChild(i).gameObject;
                if (child.name != "Collider") {
                    stack.Push(child);
                }
                if (child.CompareTag("DisableWhilePotential")) {
                    child.SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// Only each vertex's distance from the y axis is stored, in vertex order; UnpackTerrain needs
    /// a mesh with the same vertex count and order to restore it.
    /// </summary>
    GRFON.GrfonCollection PackTerrain(Mesh mesh) {
        // We assume all points are at altitude 0, so we only need to store the radius of each.
        GRFON.GrfonCollection terrain = new GRFON.GrfonCollection();
        Vector3[] vertexArray = mesh.vertices;
        for (int i = 0; i < vertexArray.Length; i++) {
            float r = new Vector2(vertexArray[i].x, vertexArray[i].z).magnitude;
            terrain.Add(r);
        }
        terrain.preferCompactOutput = true;
        return terrain;
    }


    /// <summary>
    /// Saves the zone texture as PNG bytes written as a hex string; returns null if there is no
    /// overlay mesh or texture yet.
    /// </summary>
    GRFON.GrfonNode PackZones() {
        if (overlayMesh == null) {
            return null;
        }
        Texture2D tex = overlayTextures[OverlayType.Zones];
        if (tex == null) {
            return null;
        }

        string text = tex.EncodeToPNG().ByteArrayToHex();
        return new GRFON.GrfonValue(text);
    }


    void PaintZone(Vector3 worldPos) {
        Vector2 uv = OverlayMeshUVAt(worldPos);
        // A negative UV means the outward ray missed the overlay mesh, so nothing is painted.
        if (uv.x < 0 && uv.y < 0) {
            return;
        }
        Color c = Color.clear;
        // Green, red and blue mark agricultural, commercial and residential; ZoneTypeAt reads the
        // zone back from the strongest channel. None and Default stay clear.
        switch (zoneType) {
            case ZoneType.Agricultural:
                c = Color.green;
                break;
            case ZoneType.Commercial:
                c = Color.red;
                break;
            case ZoneType.Residential:
                c = Color.blue;
                break;
        }
        // Density in alpha: 1, 2 and 3 become about 0.33, 0.67 and 1.0; None always erases with
        // alpha 0.
        c.a = zoneDensity * 0.33333f;
        if (zoneType == ZoneType.None) {
            c.a = 0;
        }

        Texture2D tex = overlayTextures[OverlayType.Zones];

        // Texture width spans the map's y extent and height its x extent. For a 512×1024 texture
        // on a map 2000 long in x and 1000 in y this is 0.512 pixels per metre both ways, so a 10
        // m brush is about 5 pixels.
        Vector2 mapSize = dimensionMap.MapRange().size;
        Vector2 pixelsPerMeter = new Vector2(tex.width / mapSize.y, tex.height / mapSize.x);
        float brushRadius = 10f;
        Vector2 blobSize = pixelsPerMeter * brushRadius;
        int cx = (int)(uv.x * tex.width);
        int cy = (int)(uv.y * tex.height);
        int cyUpper = tex.height - (int)blobSize.y;
        // Default rewrites only alpha, changing density without changing which zone is painted.
        if (zoneType == ZoneType.Default) {
            ImageUtils.PaintBlobAlphaOnly(tex, cx, cy, blobSize, c.a);
            // Near the seam the blob is painted again one texture height away, so a stroke
            // continues across the wrap.
            if (dimensionMap.WrapsInX()) {
                // on wrapping surfaces we also need to handle painting near the seam (sharing the seam so you can tell if it's wrapping)
                if (cy < blobSize.y) {
                    ImageUtils.PaintBlobAlphaOnly(tex, cx, tex.height + cy, blobSize, c.a);
                }
                if (cy > cyUpper) {
                    ImageUtils.PaintBlobAlphaOnly(tex, cx, cy - tex.height, blobSize, c.a);
                }
            }
        }
        else {
            ImageUtils.PaintBlob(tex, cx, cy, blobSize, c);
            if (dimensionMap.WrapsInX()) {
                // on wrapping surfaces we also need to handle painting near the seam (sharing the seam so you can tell if it's wrapping)
                if (cy < blobSize.y) {
                    ImageUtils.PaintBlob(tex, cx, tex.height + cy, blobSize, c);
                }
                if (cy > cyUpper) {
                    ImageUtils.PaintBlob(tex, cx, cy - tex.height, blobSize, c);
                }
            }
        }

        // One dollar per painted blob, charged on every hold event.
        Charge(1);
    }


    /// <summary>
    /// Chooses a zone to grow by weighted chance, returning None only if there is no colony.
    /// </summary>
    ZoneType PickZoneToDevelop() {
        if (manageSceneGlobals == null || manageSceneGlobals.colony == null) {
            return ZoneType.None;
        }

        Services services = manageSceneGlobals.colony.TotalServices(false);
        // Weights: residential and agricultural (1 − (0.85·housing + 1)/need)², commercial (1 −
        // (jobs + 1)/need)², with need = jobs + housing + 1. With 100 jobs and 50 homes, need is
        // 151, giving 0.507, 0.110 and 0.507, so about 45% each for residential and agricultural
        // and 10% commercial.
        int need = services.jobs + services.housing + 1;
        List<ZoneType> types = new List<ZoneType> { ZoneType.Residential, ZoneType.Commercial, ZoneType.Agricultural };
        List<float> weights = new List<float>();
        float resHaveWeight = services.housing * 0.85f + 1;
        float jobsHaveWeight = services.jobs + 1;
        weights.Add(Mathf.Pow(1 - resHaveWeight / need, 2));
        weights.Add(Mathf.Pow(1 - jobsHaveWeight / need, 2));
        weights.Add(Mathf.Pow(1 - resHaveWeight / need, 2));
        return types[ListUtils.WeightedRandomIndex(weights)];
    }


    /// <summary>
    /// Drops the part from the colony data and from every overlay calculator so the maps stop
    /// counting it.
    /// </summary>
    void RemoveCityPart(CityPart part) {
        internalDetail.Remove(part);
        foreach (OverlayCalculator calc in overlayCalc.Values) {
            calc.RemovePart(part);
        }
    }


    /// <summary>
    /// The new point becomes the path's moving end, and the point that was following the mouse is
    /// now fixed. It is wrapped to the copy nearest the point before, so a segment never spans the
    /// whole map across a seam.
    /// </summary>
    void RoadAddPoint(Vector2 mapPos) {
        if (roadWIP.points.Count > 1) {
            mapPos = dimensionMap.WrapToClosest(mapPos, roadWIP.points[roadWIP.points.Count - 2]);
        }
        roadWIP.points.Add(mapPos);
        Advisor.NeedToKnow("pathsHow");
    }


    /// <summary>
    /// Starts with two copies of the click point: the first stays fixed and the second follows the
    /// mouse.
    /// </summary>
    void RoadBegin(Vector2 mapPos) {
        GameObject go = new GameObject();
        go.name = "Path WIP";
        roadWIP = CreateRoadMesh(go, 
            new List<Vector2> { mapPos, mapPos }, 
            CityPartPath.WidthForType(pathType), 
            pathType, false);

        Advisor.Demonstrated("paths");
        Advisor.NeedToKnow("pathsHow", 50);
    }


    /// <summary>
    /// Moves only the last point and reprices the whole path: 120 m at 50 per metre shows a cost of
    /// 6000.
    /// </summary>
    void RoadDrag(Vector2 mapPos) {
        if (roadWIP != null && roadWIP.points.Count > 1) {
            Vector2 fixedPt = roadWIP.points[roadWIP.points.Count - 2];
            Vector2 newPt = dimensionMap.WrapToClosest(mapPos, fixedPt);
            roadWIP.points[roadWIP.points.Count - 1] = newPt;
            potentialActionCost = Mathf.Round(roadWIP.totalLength * CityPartPath.PathCostPerMeter(pathType));
        }
    }

    /// <summary>
    /// Lays the path if at least two points remain, charges the shown cost and adds it to the
    /// transport graph; the preview is always destroyed.
    /// </summary>
    void RoadFinish() {
        if (roadWIP == null) {
            return;
        }

        int n = roadWIP.points.Count;
        if (n > 1) {
            float dist = (roadWIP.points[n - 1] - roadWIP.points[n - 2]).magnitude;
            // A trailing point within 4 units of the one before is dropped as a leftover from the
            // finishing double click.
            if (dist < 4) {
                roadWIP.points.RemoveAt(n - 1);
            }
        }
        if (roadWIP.points.Count > 1) {
            // OK, lay it
            CityPartPath part = CityPartPath.NewPath(roadWIP.points, pathType);
            internalDetail.Add(part);
            part.transform.parent = CityPartContainer();
            Charge(potentialActionCost);
            transportGraph.AddPath(part);
            Advisor.Demonstrated("pathsHow");
            Advisor.NeedToKnow("zones");
        }

        Destroy(roadWIP.gameObject);
        roadWIP = null;
        potentialActionCost = 0;
    }


    /// <summary>
    /// Keeps path vertices 1 unit above the ground.
    /// </summary>
    Vector3 RoadTerrainAdjustment(Vector2 mapPos, Vector3 worldPos) {
        return GroundAtPosition(worldPos, worldPos, 1);
    }


    /// <summary>
    /// Spins the ghost about its own up axis, then re-stands it on the surface.
    /// </summary>
    void RotatePotentialPart(float degrees) {
        if (potentialNewPart == null) {
            return;
        }
        potentialNewPart.transform.Rotate(0, degrees, 0);
        FixRotation(potentialNewPart.transform);
    }


    /// <summary>
    /// Refreshes every Ground mesh after a stroke, saves its vertex radii under the child's name,
    /// and re-drapes the overlay mesh over the new terrain.
    /// </summary>
    void SculptingDone() {
        for (int i = 0; i < terrain.transform.childCount; i++) {
            GameObject child = terrain.transform.GetChild(i).gameObject;
            if (!child.name.StartsWith("Ground")) {
                continue;
            }
            Mesh mesh = child.GetComponent<MeshFilter>().mesh;
            mesh.RecalculateNormals();
            MeshCollider coll = child.GetComponent<MeshCollider>();
            // Clearing and reassigning sharedMesh makes the MeshCollider take the edited vertices;
            // without it clicks and ground raycasts would still hit the old shape.
            coll.sharedMesh = null;
            coll.sharedMesh = mesh;
            if (internalDetail.terrainData == null) {
                internalDetail.terrainData = new GRFON.GrfonCollection();
            }
            internalDetail.terrainData[child.name] = PackTerrain(mesh);
        }
        AdjustOverlayMesh();
    }


    /// <summary>
    /// Applies the brush to every terrain child whose name starts with "Ground", converting the
    /// brush point into each mesh's local space, and charges 2 per call.
    /// </summary>
    void SculptLand(Vector3 worldPos, AltitudeFunc altitudeFunc) {
        for (int i = 0; i < terrain.transform.childCount; i++) {
            GameObject child = terrain.transform.GetChild(i).gameObject;
            if (!child.name.StartsWith("Ground")) {
                continue;
            }
            Mesh mesh = child.GetComponent<MeshFilter>().mesh;
            SculptMesh(mesh, child.transform.InverseTransformPoint(worldPos), altitudeFunc);
        }
        Charge(2.0f);
    }


    /// <summary>
    /// Lowering moves ground one unit farther from the axis per step, since up points toward the
    /// axis.
    /// </summary>
    void SculptLandDown(Vector3 worldPos) {
        SculptLand(worldPos, r => r + 1);
    }


    void SculptLandFlat(Vector3 worldPos) {
        SculptLand(worldPos, r => flatLevel);
    }


    /// <summary>
    /// Raising moves ground one unit toward the axis.
    /// </summary>
    void SculptLandUp(Vector3 worldPos) {
        SculptLand(worldPos, r => r - 1);
    }


    /// <summary>
    /// Moves each vertex within the brush radius radially in its mesh's x–z plane, keeping its y,
    /// toward the radius altitudeFunc gives. Local y is treated as the axis.
    /// </summary>
    void SculptMesh(Mesh mesh, Vector3 localPos, AltitudeFunc altitudeFunc) {
        Vector3[] vertexArray = mesh.vertices;
        float maxRadius = brushShape.keys[brushShape.keys.Length - 1].time;
        for (int i = 0; i < vertexArray.Length; i++) {
            float r = (localPos - vertexArray[i]).magnitude;
            if (r > maxRadius) {
                continue;
            }
            // Brush strength by distance: at 7.5 units the ease curve gives 0.5, so at 60 fps with
            // speed 1 a vertex moves about 0.008 units per call.
            float amt = brushShape.Evaluate(r);
            Vector3 pos = vertexArray[i];
            Vector3 centerPos = new Vector3(0, pos.y, 0);
            Vector3 delta = pos - centerPos;
            float dist = delta.magnitude;
            float desiredDist = altitudeFunc(dist);
            Vector3 targetPos = centerPos + delta.normalized * desiredDist;
            vertexArray[i] = Vector3.MoveTowards(pos, targetPos, sculptSpeed * amt * Time.deltaTime);
        }
        mesh.vertices = vertexArray;
    }


    /// <summary>
    /// Nothing is shown if the clicked object has no city part; cityPartShowingInfo becomes null.
    /// </summary>
    void ShowObjectInfo(GameObject gob) {
        cityPartShowingInfo = FindCityPart(gob);
    }


    /// <summary>
    /// Restores sculpted terrain from saved radii. Each Ground mesh is rebuilt first so its
    /// vertices match the layout the data was packed from.
    /// </summary>
    void UnpackAllTerrain() {
        if (internalDetail == null || internalDetail.terrainData == null) {
            return;
        }
        for (int i = 0; i < terrain.transform.childCount; i++) {
            GameObject child = terrain.transform.GetChild(i).gameObject;
            if (!child.name.StartsWith("Ground")) {
                continue;
            }
            child.GetComponent<MeshGeometry>().UpdateGeometry();
            Mesh mesh = child.GetComponent<MeshFilter>().mesh;
            if (UnpackTerrain(mesh, internalDetail.terrainData.GetCollection(child.name, true))) {
                // The collider is only refreshed when some vertex actually moved.
                MeshCollider coll = child.GetComponent<MeshCollider>();
                coll.sharedMesh = null;
                coll.sharedMesh = mesh;
            }
        }
    }


    /// <summary>
    /// Scales each vertex's x and z so its distance from the axis equals the stored radius; a
    /// vertex count mismatch leaves the mesh untouched and returns false.
    /// </summary>
    bool UnpackTerrain(Mesh mesh, GRFON.GrfonCollection terrain) {
        Vector3[] vertexArray = mesh.vertices;
        if (terrain.ListCount != vertexArray.Length) {
            Debug.Log("Terrain mismatch: " + vertexArray.Length + " vertices, but " + terrain.ListCount + " terrain points");
            return false;
        }
        bool anyChange = false;

        for (int i = 0; i < vertexArray.Length; i++) {
            Vector3 vtx = vertexArray[i];
            Vector2 xz = new Vector2(vtx.x, vtx.z);
            float r = terrain[i].ToFloat();
            float curr = xz.magnitude;
            // A difference under 0.01 units is treated as unchanged, so unsculpted ground costs no
            // mesh upload.
            if (Mathf.Abs(r - curr) > 0.01f) {
                xz *= r / curr;
                vertexArray[i].x = xz.x;
                vertexArray[i].z = xz.y;
                anyChange = true;
            }
        }
        if (!anyChange) {
            return false;
        }
        mesh.vertices = vertexArray;
        return true;
    }


    /// <summary>
    /// Decodes the hex string back to PNG bytes and loads them into the Zones texture; LoadImage
    /// also resizes the texture to the stored image. Returns false if the node is not a single
    /// value.
    /// </summary>
    bool UnpackZones(GRFON.GrfonNode zoneData) {
        GRFON.GrfonValue textNode = zoneData as GRFON.GrfonValue;
        if (textNode == null) {
            return false;
        }
        byte[] pngData = textNode.value.HexToByteArray();
        if (overlayMesh == null) {
            CreateOverlayMesh();
        }
        Texture2D tex = overlayTextures[OverlayType.Zones];
        tex.LoadImage(pngData);
        return true;
    }


    /// <summary>
    /// Rebuilds the scene for the hab part chosen by SceneChangeData. An index outside the livable
    /// parts leaves habPart and terrain null.
    /// </summary>
    void UpdateGeometry() {
        if (terrain != null) {
            Destroy(terrain);
        }
        SceneChangeData scd = SceneChangeData.Find();
        int index = scd.partIndex;
        int subpart = scd.partSubpart;
        IList<HabPart> livableParts = manageSceneGlobals.colony.LivableParts();
        if (index >= 0 && index < livableParts.Count) {
            habPart = livableParts[index];
            terrain = habPart.CreateTerrain();
            GetComponent<GreeneryTweaker>().InspectTerrain(terrain);
            dimensionMap = habPart.GetMapping();
            UnityEngine.Camera.main.GetComponent<CityCamControl>().dimensionMap = dimensionMap;
            GetComponent<FireManager>().dimensionMap = dimensionMap;
            // City parts are unpacked into the shared container, using the subpart index from
            // SceneChangeData.
            internalDetail = habPart.UnpackInternalDetail(CityPartContainer(), subpart);
            if (internalDetail == null) {
                Debug.LogError("Unable to get internal data");
            }
            // Order matters: water and terrain unpacking need the new terrain, the overlay mesh is
            // created after sculpted ground is restored so it drapes correctly, and zones need its
            // texture.
            ChangeWaterLevel(internalDetail.waterDepth);
            UnpackAllTerrain();
            // The overlay mesh, maps and calculators of a part loaded before are not reused.
            if (overlayMesh != null) {
                Destroy(overlayMesh);
            }
            foreach (Texture2D tex in overlayTextures.Values) {
                Destroy(tex);
            }
            overlayTextures.Clear();
            overlayCalc.Clear();
            CreateOverlayMesh();
            UnpackZones(internalDetail.zoneData);
            SetLight(habPart.lightLevel);
        }
        else {
            habPart = null;
            terrain = null;
        }
    }


    void UpdateGrassFraction() {
        if (habPart == null || dimensionMap == null) {
            return;
        }
        // We need a sample point, and we need to know the distance from the center. We could do that directly, using
        // dimensionMap.MapToWorld(), but I think it's more fun to use a raycast to actually touch the terrain. It also
        // means we only sample points on the terrain, which means the sampling density will be proportional to the
        // amount of land.
        Ray ray = new Ray();
        // The sample ray runs outward from the axis, with its origin moved to −9 times the random
        // surface point.
        ray.origin = dimensionMap.RandomWorldPoint();
        ray.direction = new Vector3(ray.origin.x, 0, ray.origin.z).normalized;
        ray.origin += ray.origin * -10f;
        LayerMask layerMask = -5; // i.e., everything except the Ignore Raycast layer
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask)) {
            // this should never happen because there's terrain all the way in that direction
            return;
        }
        float grassFraction = 0;
        Vector3 pos = hit.point;
        float radius = Mathf.Sqrt(pos.x * pos.x + pos.z * pos.z);
        grassFraction = habPart.GrassAtAltitude(radius);
        // Keeps at most 1000 samples by dropping the oldest, so the average follows recent
        // terrain.
        if (grassSamples.Count > 999) {
            grassSamples.RemoveAt(0);
            grassSamples.Add(grassFraction);
        }
        else {
            grassSamples.Add(grassFraction);
        }
        // Publishes the average only after 200 samples, so one early sample cannot set the grass
        // fraction.
        if (grassSamples.Count > 200) {
            habPart.grassFraction = grassSamples.Average();
        }
    }


    /// <summary>
    /// Light range is twice the surface's distance from the axis so it reaches across the whole
    /// interior; intensity is 2 × lightLevel and ambient grey is 0.7 × lightLevel.
    /// </summary>
    void UpdateLighting() {
        Vector3 center = dimensionMap.WorldPos(Vector2.zero);
        float radius = Mathf.Sqrt(center.x * center.x + center.z * center.z);
        mainLight.range = radius * 2;
        mainLight.intensity = 2f * lightLevel;

        RenderSettings.ambientIntensity = lightLevel;
        float ambience = lightLevel * 0.7f;
        RenderSettings.ambientLight = new Color(ambience, ambience, ambience);

        Debug.Log("updated lighting for lightLevel=" + lightLevel);
    }


    /// <summary>
    /// A 30-second day. cos × 10 fed through a logistic curve gives about 1 at t = 0, 0.5 at 7.5 s
    /// and near 0 at 15 s, so light stays full or dark most of the time with short transitions.
    /// </summary>
    void UpdateDayNightCycle() {
        float cyclePeriod = 30f;

        float fraction = (Time.time % cyclePeriod) / cyclePeriod;
        float delta = Mathf.Cos(Mathf.PI * 2f * fraction) * 10f;
        float level = 1.0f / (1.0f + Mathf.Exp(-delta));
        // Snapping the near-ends to exactly 0 or 1 means level stops changing on the plateaus, so
        // SetLight is not called every frame there.
        if (level < 0.01f) {
            level = 0;
        }
        else if (level > 0.99f) {
            level = 1.0f;
        }
        // The cycle is scaled by the hab part's own maximum light level.
        level *= habPart.lightLevel;

        if (level != lightLevel) {
            SetLight(level);
        }
    }


    /// <summary>
    /// Updates one part per frame and wraps the index when the list shrinks or ends; 600 parts at
    /// 60 fps refresh each part every 10 seconds.
    /// </summary>
    void UpdateNextCityPart() {
        if (internalDetail == null || internalDetail.cityParts == null || internalDetail.cityParts.Count == 0) {
            return;
        }
        if (nextCityPartIndex >= internalDetail.cityParts.Count) {
            nextCityPartIndex = 0;
        }
        CityPart part = internalDetail.cityParts[nextCityPartIndex];
        UpdateOneCityPart(part);
        nextCityPartIndex++;
    }

    void UpdateOneCityPart(CityPart part) {
        // Abandoned parts raise the clear-abandoned hint, except those still under construction.
        if (part.nonfunctional && !part.whyNonfunctional.Contains("Construction")) {
            Advisor.NeedToKnow("clearAbandoned");
        }
        Colony colony = manageSceneGlobals.colony;
        Services serv = part.GetServices(colony);
        part.waterNeed = serv.waterUsePerDay;
        // Only consumers without supply look for water. Sources are tried nearest first, and the
        // first one that accepts the demand supplies it.
        if (serv.waterUsePerDay > 0 && !part.hasWaterSupply) {
            Vector3 partPos = part.transform.position;
            var sortedByDist = internalDetail.waterSources.OrderBy(p => (p.transform.position - partPos).sqrMagnitude);
            bool found = false;
            foreach (CityPart source in sortedByDist) {
                if (source.SupplyWater(part, serv.waterUsePerDay)) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                // No source could take the demand, so the part is left with no supply.
                part.SetWaterSupply(null); // ensure the flag is sent false
                Advisor.NeedToKnow("needWater");
            }
            else {
                Advisor.Demonstrated("needWater");
            }
        }
        part.DoUpdate();
        // Runs the part's own update, then refreshes its contribution to every overlay map.
        UpdatePartInMaps(part);
    }


    void UpdatePartInMaps(CityPart part) {
        foreach (OverlayCalculator calc in overlayCalc.Values) {
            calc.UpdatePart(part);
        }
    }


    /// <summary>
    /// Moves the ghost 0.5 units above the ground under the cursor and checks it for obstacles and
    /// water.
    /// </summary>
    void UpdatePotentialPart(Vector2 mapPos, Vector3 worldPos) {
        GameObject gob = potentialNewPart.gameObject;
        gob.transform.position = GroundAtPosition(worldPos, worldPos, 0.5f);
        FixRotation(gob.transform);


        // Uses the first SphereCollider in the ghost; its radius is scaled only by that object's
        // local x scale.
        SphereCollider coll = gob.GetComponentInChildren<SphereCollider>();
        Vector3 center = coll.gameObject.transform.TransformPoint(coll.center);
        float radius = coll.gameObject.transform.localScale.x * coll.radius;
        bool newValid = !HitsBuilding(center, radius, coll) && !HitsWater(center, radius);
        // Recolours only when validity changes, so the hierarchy is not walked every mouse event.
        if (newValid == potentialPlacementValid) {
            return;
        }
        potentialPlacementValid = newValid;

        Color color;
        if (potentialPlacementValid) {
            // Pale cyan when the spot is free, red when blocked; both half transparent, and
            // SelfLit materials keep their look.
            color = new Color(0.8f, 1f, 1f, 0.5f);
        }
        else {
            color = new Color(1f, 0f, 0f, 0.5f);
        }

        Stack<GameObject> stack = new Stack<GameObject>();
        stack.Push(gob);
        while (stack.Count > 0) {
            GameObject obj = stack.Pop();
            Renderer rend = obj.GetComponent<Renderer>();
            if (rend != null && !rend.material.name.StartsWith("SelfLit")) {
                obj.GetComponent<Renderer>().material.color = color;
            }
            for (int i = 0; i < obj.transform.childCount; i++) {
                GameObject child = obj.transform.GetChild(i).gameObject;
                if (child.name != "Collider") {
                    stack.Push(child);
                }
            }
        }
    }


    /// <summary>
    /// Replaces the graph's path set with every path part currently in the city.
    /// </summary>
    void UpdateTransportGraph() {
        List<CityPartPath> paths = internalDetail.cityParts.OfType<CityPartPath>().ToList();
        transportGraph.SetPaths(paths, dimensionMap);
    }

    /// <summary>
    /// Finds the overlay texture coordinate under a world point by casting outward from the axis at
    /// its height. Returns (−1, −1) for the origin or a miss; textureCoord comes from the overlay's
    /// MeshCollider.
    /// </summary>
    Vector2 OverlayMeshUVAt(Vector3 worldPos) {
        Vector2 uv = new Vector2(-1f, -1f);
        if (worldPos == UnityEngine.Vector3.zero) {
            return uv;
        }
        Ray ray = new Ray(new Vector3(0, worldPos.y, 0), new Vector3(worldPos.x, 0, worldPos.z).normalized);
        RaycastHit hit;
        if (overlayMesh.GetComponent<Collider>().Raycast(ray, out hit, 1000000f)) {
            uv = hit.textureCoord;
        }
        return uv;
    }


    /// <summary>
    /// Reads the zone and density from the Zones texture. The strongest colour channel picks the
    /// zone, which must exceed 0.1 to count; a clear pixel has all channels 0 and reads as None.
    /// </summary>
    ZoneType ZoneTypeAt(Vector3 worldPos, out int density) {
        density = 0;
        if (overlayMesh == null) {
            return ZoneType.None;
        }

        Vector2 uv = OverlayMeshUVAt(worldPos);
        // Negative coordinates, or both coordinates above 1, read as no zone.
        if (uv.x < 0 || uv.y < 0 || uv.x > 1 && uv.y > 1) {
            return ZoneType.None;
        }

        Texture2D tex = overlayTextures[OverlayType.Zones];
        Color pixel = tex.GetPixel((int)(uv.x * tex.width), (int)(uv.y * tex.height));
        // Alpha 0.667 gives (int)2.47 = 2, alpha 1.0 gives 3.
        density = (int)(pixel.a / 0.27f);
        if (pixel.r > pixel.g && pixel.r > pixel.b) {
            return pixel.r > 0.1f ? ZoneType.Commercial : ZoneType.None;
        }
        else if (pixel.g > pixel.b) {
            return pixel.g > 0.1f ? ZoneType.Agricultural : ZoneType.None;
        }
        else
            return pixel.b > 0.1f ? ZoneType.Residential : ZoneType.None;
    }
}

// Prefabs the city scene loads.
using UnityEngine;
using UnityEngine.UI;

public static partial class Prefabs {
	static void RegisterCity() {
		// An arrow on the screen's edge for each kind of emergency; crime arrows are listed for the police.
		foreach (CityGlobals.EmergencyType type in System.Enum.GetValues(typeof(CityGlobals.EmergencyType))) {
			string name = "EventPointer" + type;
			Engine.RegisterAsset("Prefabs/" + name, () => {
				var go = UI.Obj(name);
				UI.Rect(go, 40, 40);
				go.AddComponent<Image>();
				go.AddComponent<EventPointer>();
				go.AddComponent<ActiveObjectList>().key = name;
				return go;
			});
		}
		foreach (CallBeacon.Type type in System.Enum.GetValues(typeof(CallBeacon.Type))) {
			Engine.RegisterAsset("Prefabs/CallBeacon" + type, () => {
				var go = new GameObject("CallBeacon" + type);
				go.AddComponent<CallBeacon>().type = type;
				Child(go, Blank(PrimitiveType.Cylinder, new Vector3(2, 10, 2)), new Vector3(0, 10, 0));
				return go;
			});
		}
		Engine.RegisterAsset("Prefabs/NoWaterIcon", () => Blank(PrimitiveType.Sphere, Vector3.one * 3));
		Engine.RegisterAsset("Prefabs/Destructor", () => {
			var go = new GameObject("Destructor");
			go.AddComponent<Demolition>();
			return go;
		});
		Engine.RegisterAsset("Prefabs/BuildingPrinter", () => {
			var go = new GameObject("BuildingPrinter");
			go.AddComponent<BuildingPrinter>();
			return go;
		});
		for (int i = 1; i <= 4; i++) Engine.RegisterAsset("Prefabs/trees/tree0" + i, Tree);
		Engine.RegisterAsset("Prefabs/Buildings/PoliceStation", PoliceStation);
	}

	// A primitive of the given size without a collider (a model part that rays pass through).
	public static GameObject Blank(PrimitiveType shape, Vector3 size) {
		var go = GameObject.CreatePrimitive(shape);
		Object.DestroyImmediate(go.GetComponent<Collider>());
		go.transform.localScale = size;
		return go;
	}

	static GameObject Child(GameObject parent, GameObject child, Vector3 localPos) {
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = localPos;
		return child;
	}

	// A tree 10 m tall standing on its origin, with its rustling sound.
	static GameObject Tree() {
		var go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		go.name = "Tree";
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		var v = mesh.vertices;
		for (int i = 0; i < v.Length; i++) v[i] = new Vector3(v[i].x * 3, v[i].y * 5 + 5, v[i].z * 3);
		mesh.vertices = v;
		mesh.RecalculateBounds();
		var col = go.GetComponent<CapsuleCollider>();
		col.radius = 1.5f;
		col.height = 10;
		col.center = new Vector3(0, 5, 0);
		go.GetComponent<Renderer>().material = UI.Mat("Tree1");
		go.AddComponent<AudioSource>();
		go.AddComponent<AmbientNoise>().sounds = new[] { AudioClip.Create("Birds", 44100, 1, 44100, false) };
		return go;
	}

	// The police station's model: the building, a landing pad on its roof and the patrol car on it,
	// which stays off while the station is only a placement ghost.
	static GameObject PoliceStation() {
		var go = new GameObject("PoliceStation");
		Child(go, GameObject.CreatePrimitive(PrimitiveType.Cube), new Vector3(0, 4, 0)).transform.localScale = new Vector3(14, 8, 12);
		var pad = Child(go, new GameObject("Landing Pad"), new Vector3(0, 8.5f, 0));

		var car = Child(go, new GameObject("Police Car"), pad.transform.localPosition);
		car.tag = "DisableWhilePotential";
		var driver = car.AddComponent<PoliceCarDriver>();
		driver.altitudePID = new PIDController();
		driver.waypoints = new PoliceCarDriver.Waypoint[0];
		car.AddComponent<PoliceCarMotion>();
		car.AddComponent<PolicePatrol>().landingPads = new[] { pad.transform };
		var model = Child(car, new GameObject("Model"), Vector3.zero);
		model.AddComponent<AudioSource>();
		model.AddComponent<PoliceCarModel>();
		Child(model, Blank(PrimitiveType.Cube, new Vector3(2, 1, 4)), Vector3.zero);
		var root = Child(model, new GameObject("Root"), Vector3.zero);
		foreach (string bit in new[] { "Front Left", "Front Right", "Rear Left", "Rear Right" }) {
			var roll = Child(root, new GameObject(bit + " Roll"), new Vector3(bit.EndsWith("Left") ? -1.5f : 1.5f, 0.5f, bit.StartsWith("Front") ? 1.5f : -1.5f));
			var pivot = Child(roll, new GameObject(bit + " Pivot"), Vector3.zero);
			Child(pivot, Blank(PrimitiveType.Cylinder, new Vector3(1.5f, 0.05f, 1.5f)), Vector3.zero).name = bit + " Rotor";
		}
		return go;
	}
}

// The KitExample scene builder: a few objects carrying the kit's general components, wired by
// their Inspector fields and events as a scene file would. The up arrow walks the player over
// marker lines, Q runs its queued dash, F fires the turret at the target; the target's death is
// announced, heard by a listener and blown up, and the blast pushes a crate into a fence.
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes {
	static void KitExample() {
		UI.Obj("Logger").AddComponent<Logger>();	// the default logger the components print through
		var events = UI.Obj("EventLogger").AddComponent<EventLogger>();
		KitBox("Floor", new Vector3(0f, -0.5f, 10f), new Vector3(40f, 1f, 40f));

		// The player walks on the arrow keys; Q plays its queue, a dash 3 m ahead.
		var player = UI.Obj("Player");
		player.transform.position = new Vector3(0f, 1f, 0f);
		player.AddComponent<Simple8WayController>().runSpeed = 30f;
		var queue = player.AddComponent<ActionQueue>();
		queue.trigger = KitTrigger(ActionTriggerType.InputKey, KeyCode.Q);
		queue.actionSpecs = new[] { new QActionSpec { type = QActionType.MoveRelative, target = new Vector3(0f, 0f, 3f), duration = 0.5f } };
		// Lines across the player's path, each saying who crosses it.
		foreach (float z in new[] { 0.75f, 3.5f }) {
			var line = KitBox("Line z=" + z, new Vector3(0f, 1f, z), new Vector3(4f, 2f, 0.2f));
			line.GetComponent<Collider>().isTrigger = true;
			var crossing = line.AddComponent<AnnounceOnCollide>();
			crossing.message = "LineCrossed";
			crossing.announcementScope = AnnouncementScope.LocalOnly;
			crossing.verbose = true;
		}

		// F fires the turret, through a KeyTrigger that also writes the key to the event log.
		var turret = UI.Obj("Turret").AddComponent<FireProjectile>();
		turret.transform.position = new Vector3(5f, 1f, 0f);
		turret.trigger = KitTrigger(ActionTriggerType.None);
		turret.projectilePrefab = KitBolt().transform;
		turret.speed = 30f;
		var fire = new KeyTrigger.Element { keyCode = KeyCode.F, keyDownEvent = new UnityEvent(), keyUpEvent = new UnityEvent() };
		fire.keyDownEvent.AddListener(turret.Go);
		fire.keyDownEvent.AddListener(() => events.Log("F: the turret fires"));
		UI.Obj("Keys").AddComponent<KeyTrigger>().elements.Add(fire);

		// The target: two bolts take its 20 hit points (HealthBar draws them); at none it announces
		// its death, which spawns the explosion and destroys it.
		var target = KitBox("Target", new Vector3(5f, 1f, 8f), Vector3.one);
		target.AddComponent<UnitStats>().unitname = "Target";
		target.AddComponent<HealthBar>().skin = KitHealthSkin();
		var damage = target.AddComponent<CollisionDamage>();
		damage.verbose = true;
		damage.announceOnDie = "TargetDown";
		var spawn = target.AddComponent<SpawnOnTrigger>();
		spawn.trigger = KitTrigger(ActionTriggerType.Message, name: "TargetDown");
		spawn.prefab = KitExplosion();
		target.AddComponent<DestroyOnTrigger>().trigger = KitTrigger(ActionTriggerType.Message, name: "TargetDown");

		// Another object hears the death and answers with an announcement of its own, logged.
		var listener = UI.Obj("Listener").AddComponent<AnnounceOnTrigger>();
		listener.trigger = KitTrigger(ActionTriggerType.Message, name: "TargetDown");
		listener.messageKey = "TargetDownHeard";
		listener.scope = AnnouncementScope.LocalOnly;
		listener.verbose = true;

		// A crate beside the target, in the blast's reach, and a fence it is pushed into.
		var crate = KitBox("Crate", new Vector3(7.3f, 1f, 8f), Vector3.one);
		crate.transform.localScale = Vector3.one * 0.5f;
		crate.AddComponent<Rigidbody>();
		var crateDamage = crate.AddComponent<CollisionDamage>();
		crateDamage.hitPoints = 50f;
		crateDamage.verbose = true;
		KitBox("Fence", new Vector3(8.25f, 2f, 8f), new Vector3(0.5f, 4f, 4f));

		// Which mode and project the current game has, to the event log.
		var rules = UI.Obj("Rules");
		var mode = rules.AddComponent<GameModeTrigger>();
		mode.onStandardGame.AddListener(() => events.Log("GameModeTrigger: a standard game"));
		mode.onSandboxGame.AddListener(() => events.Log("GameModeTrigger: a sandbox game"));
		var project = rules.AddComponent<HaveProjectTrigger>();
		project.projectShortName = "NukePower";
		project.onHaveProject.AddListener(() => events.Log("HaveProjectTrigger: NukePower done"));
		project.onDontHaveProject.AddListener(() => events.Log("HaveProjectTrigger: NukePower not done"));
	}

	static GameObject KitBox(string name, Vector3 position, Vector3 size) {
		var go = UI.Obj(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	static ActionTrigger KitTrigger(ActionTriggerType type, KeyCode key = KeyCode.None, string name = "") {
		return new ActionTrigger(type) { keyCode = key, inputOrMessageName = name };
	}

	// The health bar's skin: blank placeholder textures for its background and fill.
	static GUISkin KitHealthSkin() {
		var skin = new GUISkin { name = "HealthBar" };
		skin.customStyles = new[] { new GUIStyle { name = "HealthBarBackground" }, new GUIStyle { name = "HealthBarForeground" } };
		foreach (var style in skin.customStyles) style.normal.background = new Texture2D(1, 1) { name = style.name };
		return skin;
	}

	// The prefabs the kit's fields take: a bolt that deals damage and sticks in what it hits, and
	// an explosion that grows, hurts and pushes.
	static GameObject KitBolt() {
		return Engine.BuildAsset(() => {
			var bolt = new GameObject("Bolt");
			bolt.AddComponent<SphereCollider>().radius = 0.2f;
			bolt.AddComponent<Rigidbody>();
			bolt.AddComponent<DamageDealer>().damage = 10f;
			bolt.AddComponent<EmbedOnCollision>();
			bolt.AddComponent<LimitedLifetime>().lifeTime = 2f;
			return bolt;
		});
	}

	static GameObject KitExplosion() {
		return Engine.BuildAsset(() => {
			var blast = new GameObject("Explosion");
			blast.AddComponent<DamageDealer>();
			var explode = blast.AddComponent<Explode>();
			explode.lifetime = 0.3f;
			explode.pushForce = 500f;
			explode.destructionDelay = 0.2f;
			return blast;
		});
	}
}

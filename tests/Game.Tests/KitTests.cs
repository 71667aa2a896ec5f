using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The kit of reusable components, set up on plain objects as a scene would hold them and run
// through frames of the engine stand-in: announcements, triggers and relays, lifetimes and
// spawning, movement, queued actions, actions and combat, logging.
[Collection("Engine")]
public class KitTests {
	static void Start() {
		TestGame.Start();
		Frames(10);		// what an earlier test left of the input (released keys, smoothed axes) dies away
	}
	static void Frames(int n) { TestGame.Frames(n); }
	/// <summary>
	/// A key stays held or released until it is set again.
	/// </summary>
	static void Key(KeyCode k, bool down) { Input.SetKey(k, down); }
	/// <summary>
	/// SetParent with worldPositionStays true keeps the given coordinates as the world position
	/// after parenting.
	/// </summary>
	static GameObject Obj(string name, float x = 0f, float y = 0f, float z = 0f, Transform parent = null) {
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		if (parent != null) go.transform.SetParent(parent, true);
		return go;
	}
	static ActionTrigger Trig(ActionTriggerType type, KeyCode key = KeyCode.None, string name = null) {
		return new ActionTrigger(type) { keyCode = key, inputOrMessageName = name };
	}
	/// <summary>
	/// The setter is optional and runs right after AddComponent, on the same component.
	/// </summary>
	static T With<T>(GameObject go, Action<T> set = null) where T : Component {
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}
	static void Near(float expected, float actual, float tolerance = 0.01f) {
		Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + ", got " + actual);
	}
	/// <summary>
	/// Compares by the distance between the two vectors, not axis by axis.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) {
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", got " + actual);
	}
	static string Heard(GameObject reader, params string[] keys) {
		// Keeps the order of keys and yields "" when the reader heard nothing. If a reader heard
		// only the global key, the result is "kit1-Global".
		return string.Join(",", keys.Where(k => reader.Announcements(k).Count > 0));
	}

	// 1. Scoped announcements.
	[Fact]
	public void AnnouncementsReachTheirScopeOnceAndOldOnesArePurged() {
		Start();
		var sender = Obj("Sender");
		var child = Obj("Child", parent: sender.transform);
		var outsider = Obj("Outsider");
		var scopes = new[] { AnnouncementScope.Global, AnnouncementScope.LocalAndChildren, AnnouncementScope.LocalOnly };
		string[] keys = scopes.Select(s => "kit1-" + s).ToArray();
		foreach (var s in scopes)
			With<AnnounceOnTrigger>(sender, a => { a.messageKey = "kit1-" + s; a.scope = s; a.trigger = Trig(ActionTriggerType.Once); });
		Frames(1);
		Assert.Equal(string.Join(",", keys), Heard(sender, keys));
		// The child hears the Global and LocalAndChildren keys, and the outsider hears only
		// Global.
		Assert.Equal(keys[0] + "," + keys[1], Heard(child, keys));
		Assert.Equal(keys[0], Heard(outsider, keys));
		// A second read by the same reader finds nothing, because each announcement reaches a
		// given reader once.
		Assert.Equal("", Heard(child, keys));

		// A reader that looks only after the Announcer's five frames finds nothing; the global
		// queue drops what is older than 30 frames when the next global message comes.
		var late = Obj("Late", parent: sender.transform);
		// 31 frames are past both the five-frame window and the 30-frame age.
		Frames(31);
		// This new global message is what triggers the purge of the older ones.
		sender.Announce("kit1-other", AnnouncementScope.Global);
		Assert.Equal("", Heard(late, keys));

		// Contacts: a moving body announces to itself only, or to itself and the family of what
		// it touched, with the other side as data.
		foreach (var (scope, trigger) in new[] { (AnnouncementScope.LocalOnly, true), (AnnouncementScope.LocalAndChildren, false) }) {
			// Each pass is moved along x by a multiple of the scope's enum value, so the two
			// passes' movers and walls stand apart.
			float x = 10f * (int)scope;
			var mover = Obj("Mover", x);
			// The first pass uses a trigger collider and the second a solid one, so both kinds of
			// contact are covered.
			With<SphereCollider>(mover, c => c.isTrigger = trigger);
			// At 30 units a second and about 1/30 s a frame, the mover covers about one unit a
			// frame. It reaches the wall's near face at z 2.5 within the four frames.
			With<Rigidbody>(mover, r => r.velocity = new Vector3(0f, 0f, 30f));
			var onCollide = With<AnnounceOnCollide>(mover, a => { a.message = "kit1-touch"; a.announcementScope = scope; });
			var wall = Obj("Wall", x, 0f, 3f);
			With<BoxCollider>(wall, b => b.size = new Vector3(4f, 4f, 1f));
			var wallChild = Obj("Wall child", x, 0f, 3f, wall.transform);
			Frames(4);
			var got = mover.Announcements("kit1-touch");
			// The mover hears exactly one contact, and its data is the wall it touched.
			Assert.Same(wall, Assert.Single(got).data);
			Assert.Equal(scope == AnnouncementScope.LocalOnly ? 0 : 1, wallChild.Announcements("kit1-touch").Count);
			// With LocalAndChildren the wall itself also hears the contact, and its data is the
			// announcing component.
			if (scope != AnnouncementScope.LocalOnly) Assert.Same(onCollide, Assert.Single(wall.Announcements("kit1-touch")).data);
			// Stops the mover before the next pass.
			mover.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		Assert.Empty(TestGame.Errors());
	}

	// 2. Triggers and relays joined by their events as a scene's Inspector joins them.
	[Fact]
	public void TriggersAndRelaysPassCallsAlongTheirWires() {
		Start();
		var hud = Obj("Hud");
		var text = With<Text>(hud);
		var format = With<FormatText>(hud, f => f.format = "Hits: {0}");
		var shown = new List<string>();
		format.textChanged.AddListener(shown.Add);
		int hits = 0;
		var cooldown = With<CooldownRelay>(Obj("Cooldown"), c => c.cooldown = 0.2f);
		cooldown.relay.AddListener(() => format.SetInt(++hits));
		var timed = With<TimedRelay>(Obj("Delay"), t => t.delay = 0.1f);
		// The chain runs K down, then a 0.1 s delay, then the 0.2 s cooldown relay, then
		// FormatText.SetInt.
		timed.relay.AddListener(cooldown.Trigger);
		var keys = With<KeyTrigger>(Obj("Keys"));
		var ups = new List<string>();
		var element = new KeyTrigger.Element { keyCode = KeyCode.K, keyDownEvent = new UnityEngine.Events.UnityEvent(), keyUpEvent = new UnityEngine.Events.UnityEvent() };
		element.keyDownEvent.AddListener(timed.Trigger);
		element.keyUpEvent.AddListener(() => ups.Add("K up"));
		keys.elements.Add(element);

		Key(KeyCode.K, true);
		Frames(2);
		// The 0.1 s delay is about three frames, so after two frames no hit has come yet.
		Assert.Equal(0, hits);
		Key(KeyCode.K, false);
		Frames(4);
		Assert.Equal(new[] { "K up" }, ups);
		// Holding K through several frames gives one hit, because the key-down event fires once.
		Assert.Equal(1, hits);
		Assert.Equal("Hits: 1", text.text);
		Assert.Equal(new[] { "Hits: 1" }, shown);

		// A periodic trigger fires once a period; enabling and disabling are reported.
		int ticks = 0;
		var periodic = With<PeriodicTrigger>(Obj("Clock"), p => p.period = 0.1f);
		periodic.periodicEvent.AddListener(() => ticks++);
		var states = new List<string>();
		var lamp = Obj("Lamp");
		// The lamp starts inactive, so the first enable reported is the SetActive(true) below.
		lamp.SetActive(false);
		var ed = With<EnableDisableTrigger>(lamp);
		ed.onEnabled.AddListener(() => states.Add("on"));
		ed.onDisabled.AddListener(() => states.Add("off"));
		lamp.SetActive(true);
		lamp.SetActive(false);
		Frames(31);
		// A 0.1 s period over 31 frames, about 1.03 s, gives 9 or 10 ticks.
		Assert.InRange(ticks, 9, 10);
		Assert.Equal(new[] { "on", "off" }, states);

		// A UI button's click goes through a true-or-false relay.
		var answers = new List<bool>();
		var relay = With<TrueOrFalseRelay>(Obj("Relay"));
		relay.invokeIfTrue.AddListener(() => answers.Add(true));
		relay.invokeIfFalse.AddListener(() => answers.Add(false));
		var button = With<UIButtonTrigger>(Obj("FancyButton"));
		button.onClick.AddListener(() => relay.InvokeTrueOrFalse(true));
		var looks = new List<string>();
		button.showPress.AddListener(() => looks.Add("press"));
		button.showHover.AddListener(() => looks.Add("hover"));
		Assert.True(UIDriver.Press("FancyButton"));
		// The direct false call lands after the true one from the button.
		relay.InvokeTrueOrFalse(false);
		Assert.Equal(new[] { true, false }, answers);
		// Pressing the button shows hover, then press, then hover again.
		Assert.Equal(new[] { "hover", "press", "hover" }, looks);
		format.SetString("done");
		// SetString fills the same {0} slot as SetInt did.
		Assert.Equal("Hits: done", text.text);
		Assert.Empty(TestGame.Errors());
	}

	// Each kind of ActionTrigger, polled by AnnounceOnTrigger each frame: which of five frames
	// announce. Keys go down before frame 2 and stay down; a message comes before frame 2.
	[Theory]
	[InlineData(ActionTriggerType.None, "00000")]
	[InlineData(ActionTriggerType.Once, "10000")]
	[InlineData(ActionTriggerType.Always, "11111")]
	[InlineData(ActionTriggerType.InputKey, "01000")]
	[InlineData(ActionTriggerType.InputButton, "01000")]
	[InlineData(ActionTriggerType.InputAxis, "00011")]
	[InlineData(ActionTriggerType.Time, "00101")]
	[InlineData(ActionTriggerType.Message, "01000")]
	public void ActionTriggerKindsFireOnTheirFrames(ActionTriggerType type, string expected) {
		Start();
		var go = Obj("Poller");
		// The name serves as the button for InputButton, the axis for InputAxis and the message
		// key otherwise. Space and D are held so that "Jump" and "Horizontal" have input.
		var trigger = Trig(type, KeyCode.K, type == ActionTriggerType.InputButton ? "Jump" : type == ActionTriggerType.InputAxis ? "Horizontal" : "kit2-ping");
		// Time uses 0.05 s as both bounds. The others use the range 0.25 to 1, which the axis kind
		// tests against.
		trigger.minVal = type == ActionTriggerType.Time ? 0.05f : 0.25f;
		trigger.maxVal = type == ActionTriggerType.Time ? 0.05f : 1f;
		With<AnnounceOnTrigger>(go, a => { a.messageKey = "kit2-fired"; a.scope = AnnouncementScope.LocalOnly; a.trigger = trigger; });
		string got = "";
		for (int frame = 1; frame <= 5; frame++) {
			if (frame == 2) {
				Key(KeyCode.K, true);
				Key(KeyCode.Space, true);
				Key(KeyCode.D, true);
				// The message is announced on the poller itself, before frame 2 runs.
				go.Announce("kit2-ping", AnnouncementScope.LocalOnly);
			}
			Frames(1);
			// Appends each frame's count as one digit. The Horizontal axis, driven by D, reaches
			// the 0.25 to 1 range only from frame 4, which gives "00011".
			got += go.Announcements("kit2-fired").Count;
		}
		// Keys are released before the assert, so a failing case leaves no key held for the next
		// test.
		foreach (var k in new[] { KeyCode.K, KeyCode.Space, KeyCode.D }) Key(k, false);
		Assert.Equal(expected, got);
		Assert.Empty(TestGame.Errors());
	}

	// Early calls wait their turn up to the queue limit; the rest are dropped.
	[Theory]
	[InlineData(0, 1)]
	[InlineData(1, 2)]
	public void CooldownRelayQueuesEarlyCallsUpToItsLimit(int queueLimit, int expected) {
		Start();
		var relay = With<CooldownRelay>(Obj("Cooldown"), c => { c.cooldown = 0.2f; c.queueLimit = queueLimit; });
		var fired = new List<int>();
		relay.relay.AddListener(() => fired.Add(Time.frameCount));
		// One frame runs first so the relay has started before the triggers come.
		Frames(1);
		// Four triggers on consecutive frames, all inside the 0.2 s cooldown after the first. A
		// limit of 0 drops the three early ones, and a limit of 1 keeps one to fire after the
		// cooldown.
		for (int i = 0; i < 4; i++) { relay.Trigger(); Frames(1); }
		Frames(30);
		Assert.Equal(expected, fired.Count);
		// Any two firings are at least the 6 frames of a 0.2 s cooldown apart.
		for (int i = 1; i < fired.Count; i++) Assert.True(fired[i] - fired[i - 1] >= 6);
		Assert.Empty(TestGame.Errors());
	}

	// 3. Lifetimes end their objects on time, and spawners place their copies.
	[Fact]
	public void LifetimesEndTheirObjectsAndSpawnersPlaceCopies() {
		Start();
		var lifetimes = new List<GameObject>();
		// Records each lifetime object so the asserts below can check all of them at once.
		GameObject Life(string name) { var go = Obj(name); lifetimes.Add(go); return go; }
		With<DestroyOnTrigger>(Life("DestroyOnTrigger"), d => { d.delay = 0.3f; d.trigger = Trig(ActionTriggerType.Once); });
		var disabled = Life("DisableOnTrigger");
		With<DisableOnTrigger>(disabled, d => { d.delay = 0.3f; d.trigger = Trig(ActionTriggerType.Once); });
		With<DestroyObject>(Life("DestroyObject")).Destroy(0.3f);
		With<LimitedLifetime>(Life("LimitedLifetime"), l => l.lifeTime = 0.3f);
		var light = With<Light>(Life("FadeLight"), l => l.intensity = 2f);
		With<FadeLight>(light.gameObject, f => f.lifetime = 0.3f);
		var audio = With<AudioSource>(Life("FadeOut"), a => a.volume = 1f);
		With<FadeOut>(audio.gameObject, f => f.fadeTime = 0.3f);
		Frames(5);
		// After 5 frames, well short of the 0.3 s of about 9 frames, every object is still there
		// and active.
		Assert.All(lifetimes, go => Assert.True(go != null && go.activeSelf, go.name));
		// The light has partly faded from intensity 2, and the volume from 1.
		Assert.InRange(light.intensity, 0.9f, 1.3f);
		Assert.InRange(audio.volume, 0.35f, 0.5f);
		Frames(10);
		// After 15 frames the disabled object still exists but is inactive, and every other object
		// is destroyed.
		Assert.All(lifetimes, go => Assert.True(go == disabled ? !go.activeSelf : go == null, go.name));

		// One prefab, spawned three ways; every copy joins the "Bolt" active list.
		var prefab = Engine.BuildAsset(() => {
			var p = new GameObject("Bolt");
			p.AddComponent<Rigidbody>();
			p.AddComponent<ActiveObjectList>();
			p.AddComponent<UnitStatsReference>();
			return p;
		});
		var tower = Obj("Tower", 10f);
		// The tower is turned 90° about y, so its local offset (0,0,1) becomes +x. The copy lands
		// at 10 + 1 = 11 on x, and the velocity (0,0,6) becomes (6,0,0).
		tower.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		var stats = With<UnitStats>(tower);
		With<SpawnOnTrigger>(tower, s => { s.prefab = prefab; s.trigger = Trig(ActionTriggerType.Once); s.position = new Vector3(0f, 0f, 1f); s.velocity = new Vector3(0f, 0f, 6f); });
		With<FireProjectile>(Obj("Gun", 0f, 0f, 20f), f => { f.projectilePrefab = prefab.transform; f.trigger = Trig(ActionTriggerType.InputKey, KeyCode.F); f.speed = 30f; });
		var holder = Obj("Holder", 0f, 5f);
		var spawner = With<SpawnPrefab>(Obj("Spawner", 0f, 0f, 40f), s => { s.prefab = prefab; s.positionOffset = new Vector3(1f, 0f, 0f); s.rotationOffset = new Vector3(0f, 45f, 0f); s.parent = holder.transform; });
		Frames(1);
		var spawned = GameObject.Find("Bolt(Clone)");
		// Spawned copies go under "Dynamic Objects".
		Assert.Equal("Dynamic Objects", spawned.transform.parent.name);
		Near(new Vector3(11f, 0f, 0f), spawned.transform.position);
		Near(new Vector3(6f, 0f, 0f), spawned.GetComponent<Rigidbody>().velocity);
		// The copy's UnitStatsReference points at the spawner's UnitStats.
		Assert.Same(stats, spawned.GetComponent<UnitStatsReference>().unitStats);
		Key(KeyCode.F, true);
		Frames(1);
		Key(KeyCode.F, false);
		// The gun's shot is the last child added under Dynamic Objects.
		var shot = GameObject.Find("Dynamic Objects").transform.Cast<Transform>().Last();
		Near(new Vector3(0f, 0f, 22f), shot.position);
		Near(new Vector3(0f, 0f, 30f), shot.GetComponent<Rigidbody>().velocity);
		spawner.Spawn();
		var placed = holder.transform.GetChild(0);
		Assert.Equal("Bolt", placed.name);
		// The position offset (1,0,0) is applied from the spawner at z 40, under the given parent.
		// The copy keeps the plain name "Bolt".
		Near(new Vector3(1f, 0f, 40f), placed.position);
		Near(45f, placed.eulerAngles.y);
		Assert.Equal(3, ActiveObjectList.ObjectsForKey("Bolt").Count);
		placed.gameObject.SetActive(false);
		// Deactivating a copy removes it from the active list.
		Assert.Equal(2, ActiveObjectList.ObjectsForKey("Bolt").Count);

		// ShowHide: the hide key wins over the show key in the same frame.
		var sign = GameObject.CreatePrimitive(PrimitiveType.Cube);
		With<ShowHide>(sign, s => { s.hideTrigger = Trig(ActionTriggerType.InputKey, KeyCode.H); s.showTrigger = Trig(ActionTriggerType.InputKey, KeyCode.J); });
		var renderer = sign.GetComponent<Renderer>();
		foreach (var (keysDown, visible) in new[] { (new[] { KeyCode.H }, false), (new[] { KeyCode.J }, true), (new[] { KeyCode.H, KeyCode.J }, false) }) {
			foreach (var k in keysDown) Key(k, true);
			Frames(1);
			foreach (var k in keysDown) Key(k, false);
			// Each case holds its keys for one frame and checks after the release frame.
			Frames(1);
			Assert.Equal(visible, renderer.enabled);
		}
		Assert.Empty(TestGame.Errors());
	}

	// 4. Movement from input, steady motion and following, with a floor under the walkers.
	[Fact]
	public void MoversFollowInputTargetsAndCamera() {
		Start();
		var floor = Obj("Floor", 0f, -0.5f);
		// The floor's top surface lies at y 0, which is why the walkers are expected to stay at y
		// 1.
		With<BoxCollider>(floor, b => b.size = new Vector3(200f, 1f, 200f));
		var camera = Obj("Main Camera", 0f, 0f, -10f);
		// The MainCamera tag lets Camera.main find this camera, which the billboard faces.
		camera.tag = "MainCamera";
		With<Camera>(camera);

		var axisMover = Obj("Axis mover", 0f, 5f);
		With<InputMoveAxis>(axisMover, m => m.xAxisSpeed = 2f);
		// Only the y turn is driven, by Horizontal at 90° a second.
		var axisTurner = With<InputRotate>(Obj("Axis turner", 0f, 5f), r => { r.xAxisInput = ""; r.yAxisInput = "Horizontal"; r.yAxisSpeed = 90f; });
		GameObject Walker(string name, float x) {
			var go = Obj(name, x, 1f);
			With<CharacterController>(go);
			return go;
		}
		var eightWay = Walker("Eight way", 20f);
		With<Simple8WayController>(eightWay);
		var thirdPerson = Walker("Third person", 40f);
		With<SimpleThirdPersonController>(thirdPerson);
		var backStepper = Walker("Back stepper", 120f);
		var backAnim = With<Animator>(backStepper);
		With<Simple8WayController>(backStepper, c => c.inputDirections = Simple8WayController.DirectionStyle.Local);
		var steady = With<MoveSteady>(Obj("Steady", 60f), m => { m.onTrigger = Trig(ActionTriggerType.Once); m.offTrigger = Trig(ActionTriggerType.InputKey, KeyCode.X); m.velocity = new Vector3(0f, 0f, 3f); });
		// Y is pinned and X is free, so moving the object to (71, 4) leaves it at (71, 2).
		var locked = With<LockAxis>(Obj("Locked", 70f, 2f), l => { l.lockX = false; l.lockY = true; });
		// Triggers of kind None neither start nor stop it, so it spins from the start.
		var spinner = With<RotateSteady>(Obj("Spinner", 80f), r => { r.turnRate = 90f; r.onTrigger = Trig(ActionTriggerType.None); r.offTrigger = Trig(ActionTriggerType.None); });
		var rotor = With<Rotate>(Obj("Rotor", 90f), r => r.rotateSpeed = 90f);
		Obj("Beacon", 110f, 0f, 0f);
		var pointer = With<PointTowards>(Obj("Pointer", 100f), p => p.targetName = "Beacon");
		var runner = Obj("Runner", 0f, 0f, 50f);
		var follower = Obj("Follow cam", 0f, 2f, 46f);
		With<SmoothFollow>(follower, f => f.target = runner.transform);
		var matcher = With<MatchTransform>(Obj("Matcher"), m => m.transformToMatch = runner.transform);
		var tracker = With<PositionFollower>(Obj("Tracker"), p => p.target = runner.transform);
		var billboard = With<CameraFacingBillboard>(Obj("Billboard", 0f, 0f, 0f));

		Key(KeyCode.W, true);
		Key(KeyCode.D, true);
		Frames(1);
		// The runner moves after the first frame, so the followers have to track a change.
		runner.transform.position = new Vector3(0f, 0f, 55f);
		runner.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
		runner.transform.localScale = Vector3.one * 2f;
		locked.transform.position = new Vector3(71f, 4f, 0f);
		// With the 30 frames run so far, about 1 s, the steady mover at 3 units a second reaches z
		// 3 before X stops it.
		Frames(29);
		Key(KeyCode.X, true);
		Frames(1);
		Key(KeyCode.X, false);
		Key(KeyCode.W, false);
		Key(KeyCode.D, false);
		Frames(1);

		Assert.True(axisMover.transform.position.x > 1f && axisMover.transform.position.y > 5.5f, axisMover.transform.position.ToString());
		Assert.InRange(axisTurner.transform.eulerAngles.y, 50f, 90f);
		foreach (var walker in new[] { eightWay, thirdPerson }) {
			Assert.True(walker.GetComponent<CharacterController>().isGrounded, walker.name);
			Near(1f, walker.transform.position.y, 0.05f);
		}
		// With W and D both held, the eight-way walker faces 45°.
		Near(45f, eightWay.transform.eulerAngles.y, 1f);
		Assert.True(eightWay.transform.position.x > 21f && eightWay.transform.position.z > 1f, eightWay.transform.position.ToString());
		Assert.True(thirdPerson.transform.position.z > 1f, thirdPerson.transform.position.ToString());
		Near(3f, steady.transform.position.z, 0.15f);
		Near(new Vector3(71f, 2f, 0f), locked.transform.position);
		// 32 frames have run, 1 + 29 + 1 + 1, so at 90° a second the angle is 32 / 30 × 90 = 96°.
		Near(96f, spinner.transform.eulerAngles.y, 0.5f);
		Near(96f, rotor.transform.eulerAngles.y, 0.5f);
		// The beacon lies 10 units along +x from the pointer.
		Near(new Vector3(1f, 0f, 0f), pointer.transform.forward);
		Vector3 behind = runner.transform.position - follower.transform.position;
		// The follower ends 2 units below the runner and √20 away in the horizontal plane, turned
		// about as the runner is.
		Near(2f, -behind.y, 0.05f);
		Near(Mathf.Sqrt(20f), new Vector2(behind.x, behind.z).magnitude, 0.05f);
		Near(30f, follower.transform.eulerAngles.y, 5f);
		Near(new Vector3(0f, 0f, 55f), matcher.transform.position);
		Near(30f, matcher.transform.eulerAngles.y);
		Near(new Vector3(2f, 2f, 2f), matcher.transform.localScale);
		// The position follower is updated on demand through UpdateNow.
		tracker.UpdateNow();
		Near(new Vector3(0f, 0f, 55f), tracker.transform.position);
		// The billboard at the origin faces along +z, the same way as the camera at z -10 looks.
		Near(new Vector3(0f, 0f, 1f), billboard.transform.forward);

		// With local directions, S runs the walker backward, in its run state.
		Key(KeyCode.S, true);
		Frames(10);
		Key(KeyCode.S, false);
		Assert.Equal("Run", typeof(Animator).GetField("currentState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(backAnim));
		Assert.Empty(TestGame.Errors());
	}

	// 5. A queue plays its specs one after another over their durations, and again if it repeats.
	[Fact]
	public void ActionQueuePlaysItsSpecsInOrderAndRepeats() {
		Start();
		QActionSpec Spec(QActionType type, float x, float y, float z, float duration) {
			return new QActionSpec { type = type, target = new Vector3(x, y, z), duration = duration };
		}
		var queue = With<ActionQueue>(Obj("Door", 0.7f), q => {
			q.trigger = Trig(ActionTriggerType.Once);
			q.repeat = true;
			q.actionSpecs = new[] {
				Spec(QActionType.MoveRelative, 0f, 0f, 2f, 0.5f),
				Spec(QActionType.RotateRelative, 0f, 90f, 0f, 0.5f),
				Spec(QActionType.Wait, 0f, 0f, 0f, 0.2f),
				Spec(QActionType.RotateTo, 0f, 0f, 0f, 0.2f),
				Spec(QActionType.MoveTo, -0.6f, 0f, 0f, 0.5f),
			};
		});
		var t = queue.transform;
		var samples = new List<(Vector3, float)>();
		for (int i = 0; i < 75; i++) { Frames(1); samples.Add((t.position, t.eulerAngles.y)); }
		// Started on frame 1, each spec then takes its frames: 15, 15, 6, 6 and 15.
		Near(new Vector3(0.7f, 0f, 2f * 7f / 15f), samples[7].Item1);
		Assert.Equal(new Vector3(0.7f, 0f, 2f), samples[15].Item1);
		// Seven frames into the 15-frame, 90° turn, 90 × 7 / 15 = 42°.
		Near(42f, samples[22].Item2, 0.5f);
		Near(90f, samples[36].Item2, 0.5f);
		Near(0f, samples[42].Item2, 0.5f);
		// Wait and RotateTo leave the position where the first move put it.
		Assert.Equal(new Vector3(0.7f, 0f, 2f), samples[42].Item1);
		// The five specs end after 15 + 15 + 6 + 6 + 15 = 57 frames.
		Assert.Equal(new Vector3(-0.6f, 0f, 0f), samples[57].Item1);
		// Sample 70 is 13 frames into the second round's relative move of +2 on z, so z is past
		// 0.5.
		Assert.True(samples[70].Item1.z > 0.5f, "repeats: " + samples[70].Item1);

		var dart = With<ActionQueue>(Obj("Dart"), q => {
			q.trigger = Trig(ActionTriggerType.Once);
			q.actionSpecs = new[] { Spec(QActionType.MoveTo, 5f, 0f, 0f, 0.1f), Spec(QActionType.Destroy, 0f, 0f, 0f, 0.1f) };
		});
		// MoveTo over 0.1 s, about 3 frames, has reached (5,0,0) within four frames. The Destroy
		// spec follows.
		Frames(4);
		Assert.Equal(new Vector3(5f, 0f, 0f), dart.transform.position);
		Frames(4);
		Assert.True(dart == null);
		Assert.Empty(TestGame.Errors());
	}

	// 6. A swing hits each object on the weapon line once; an arrow embeds and hurts; a blast
	// hurts once and pushes; a potion changes the stats; the dead play their death and vanish.
	[Fact]
	public void ActionsAndCombatDealDamageAsWired() {
		Start();
		var knight = Obj("Knight");
		var knightStats = With<UnitStats>(knight);
		With<AnimationLock>(knight);
		With<Animator>(knight);
		With<AttackAction>(knight, a => {
			a.trigger = Trig(ActionTriggerType.InputKey, KeyCode.Space);
			// The weapon line runs from 0.6 to 4 units ahead, and both the dummy at z 1.5 and the
			// goblin at z 3 lie on it. Hits count only between 0.1 and 0.4 s into the swing.
			a.rayStart = new Vector3(0f, 0f, 0.6f);
			a.rayEnd = new Vector3(0f, 0f, 4f);
			a.hitStartTime = 0.1f;
			a.hitEndTime = 0.4f;
			a.announcement = "kit6-struck";
			a.announcementScope = AnnouncementScope.LocalOnly;
		});
		GameObject Target(string name, float x, float z, float hp) {
			var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go.name = name;
			go.transform.position = new Vector3(x, 0f, z);
			With<CollisionDamage>(go, d => d.hitPoints = hp);
			return go;
		}
		var dummy = Target("Dummy", 0f, 1.5f, 3f);
		var goblin = Target("Goblin", 0f, 3f, 2f);
		With<Rigidbody>(goblin, r => r.isKinematic = true);
		goblin.GetComponent<CollisionDamage>().announceOnDie = "kit6-die";
		goblin.GetComponent<CollisionDamage>().announcementScope = AnnouncementScope.LocalOnly;
		With<AnimationLock>(goblin);
		With<Animator>(goblin);
		// The goblin's death animation starts on the "kit6-die" message it announces to itself
		// when killed.
		With<AnimatedDeath>(goblin, d => { d.trigger = Trig(ActionTriggerType.Message, name: "kit6-die"); d.timeBeforeVanish = 0.5f; });

		// Two presses in one swing make one swing; the dummy hears each hit as it comes.
		int struck = 0;
		// Adds up the dummy's strike announcements frame by frame.
		void Run(int n) { for (int i = 0; i < n; i++) { Frames(1); struck += dummy.Announcements("kit6-struck").Count; } }
		Key(KeyCode.Space, true);
		Run(1);
		Key(KeyCode.Space, false);
		Run(4);
		Key(KeyCode.Space, true);
		Run(1);
		Key(KeyCode.Space, false);
		Run(10);
		Assert.Equal(1f, dummy.GetComponent<CollisionDamage>().hitPoints);
		// The second press, five frames after the first, falls inside the same swing, so the dummy
		// takes one hit, from 3 to 1 hit points.
		Assert.Equal(1, struck);
		Assert.Equal(20f, knightStats.xp);
		Assert.Null(goblin.GetComponent<Rigidbody>());
		Assert.False(goblin.GetComponent<Collider>().enabled);
		// The dying goblin loses its Rigidbody, disables its collider and holds the lock
		// "dyingdie".
		Assert.True(goblin.GetComponent<AnimationLock>().IsLockedFor("dyingdie"));
		Frames(16);	// with an Animator, a swing holds the lock for 1 s
		Key(KeyCode.Space, true);
		Frames(1);
		Key(KeyCode.Space, false);
		Frames(15);
		// The second swing takes the dummy from 1 to -1 hit points and adds another 20 xp. By then
		// the goblin has vanished after its 0.5 s.
		Assert.Equal(-1f, dummy.GetComponent<CollisionDamage>().hitPoints);
		Assert.Equal(40f, knightStats.xp);
		Assert.True(goblin == null);

		// An arrow from a bow flies into a wall, embeds, and the wall flashes at the hit.
		var arrow = Engine.BuildAsset(() => {
			var p = new GameObject("Arrow");
			p.AddComponent<SphereCollider>().radius = 0.1f;
			p.AddComponent<Rigidbody>();
			p.AddComponent<DamageDealer>().damage = 4f;
			p.AddComponent<EmbedOnCollision>();
			return p;
		});
		// An empty spawnInto keeps the arrow out of Dynamic Objects, and embedding then makes the
		// wall its parent.
		With<FireProjectile>(Obj("Bow", 20f), f => { f.projectilePrefab = arrow.transform; f.trigger = Trig(ActionTriggerType.Once); f.speed = 30f; f.spawnInto = ""; });
		var wall = Obj("Wall", 20f, 0f, 6f);
		With<BoxCollider>(wall, b => b.size = new Vector3(4f, 4f, 2f));
		var wallDamage = With<CollisionDamage>(wall, d => { d.hitPoints = 10f; d.announceOnHit = "kit6-hit"; d.announcementScope = AnnouncementScope.LocalOnly; });
		var face = GameObject.CreatePrimitive(PrimitiveType.Quad);
		face.transform.SetParent(wall.transform, false);
		var faceColor = face.GetComponent<Renderer>().material.color;
		With<TintFlash>(wall, t => { t.trigger = Trig(ActionTriggerType.Message, name: "kit6-hit"); t.flashTime = 0.3f; });
		var colors = new List<Color>();
		for (int i = 0; i < 8; i++) { Frames(1); colors.Add(face.GetComponent<Renderer>().material.color); }
		// The arrow's 4 damage takes the wall from 10 to 6.
		Assert.Equal(6f, wallDamage.hitPoints);
		var stuck = GameObject.Find("Arrow(Clone)");
		Assert.Same(wall.transform, stuck.transform.parent);
		Assert.Null(stuck.GetComponent<Rigidbody>());
		Assert.False(stuck.GetComponent<Collider>().enabled);
		// In at least one frame the face is tinted red.
		Assert.Contains(colors, c => c.r > c.g + 0.1f);
		Frames(10);
		// After the 0.3 s flash, the face is back to its own color.
		Assert.Equal(faceColor, face.GetComponent<Renderer>().material.color);

		// A blast reaching a crate hurts it once, less than at its start, and pushes it away; the
		// blast goes after its lifetime and delay.
		var bomb = Obj("Bomb", 40f);
		With<DamageDealer>(bomb);
		With<Explode>(bomb, e => { e.lifetime = 0.3f; e.destructionDelay = 0.2f; });
		// Scaled to 0.5, the crate's nearest face is at 42.55, within reach of the bomb at 40. The
		// far crate at 50 is out of reach.
		var crate = Target("Crate", 42.8f, 0f, 20f);
		crate.transform.localScale = Vector3.one * 0.5f;
		With<Rigidbody>(crate);
		var far = Target("Far crate", 50f, 0f, 20f);
		Frames(12);
		// Hit once, so the loss stays below what a repeated hit would do.
		Assert.InRange(crate.GetComponent<CollisionDamage>().hitPoints, 11f, 19.9f);
		Assert.True(crate.GetComponent<Rigidbody>().velocity.x > 0f);
		Assert.Equal(20f, far.GetComponent<CollisionDamage>().hitPoints);
		Frames(6);
		// The bomb goes after its 0.3 s lifetime plus its 0.2 s delay, about 15 frames, and 18
		// frames have run.
		Assert.True(bomb == null);

		// A hero walks into a potion.
		var hero = Obj("Hero", 60f, 1f);
		With<CharacterController>(hero);
		var heroStats = With<UnitStats>(hero, s => { s.hitPoints = 10f; s.mana = 5f; });
		With<MoveSteady>(hero, m => { m.onTrigger = Trig(ActionTriggerType.Once); m.offTrigger = Trig(ActionTriggerType.None); m.velocity = new Vector3(0f, 0f, 6f); });
		var potion = Obj("Potion", 60f, 1f, 2f);
		With<SphereCollider>(potion, c => c.isTrigger = true);
		With<Pickup>(potion, p => { p.healthChange = 15f; p.maxHealthChange = 5f; p.manaChange = 3f; p.scoreChange = 10f; });
		Frames(10);
		Assert.True(potion == null);
		// Hit points go from 10 to 10 + 15 = 25, and mana from 5 to 5 + 3 = 8.
		Assert.Equal(new[] { 25f, 25f, 8f, 20f, 10f }, new[] { heroStats.hitPoints, heroStats.maxHitPoints, heroStats.mana, heroStats.maxMana, heroStats.score });
		// The pickup announces once, on the hero that took it.
		Assert.Single(hero.Announcements("pickup"));

		// A holdable action keeps its lock while its key is held.
		var bard = Obj("Bard");
		With<AnimationLock>(bard);
		With<Animator>(bard);
		With<AudioSource>(bard);
		With<SimpleAction>(bard, a => { a.animationState = "Cheer"; a.trigger = Trig(ActionTriggerType.InputKey, KeyCode.B); a.canHold = true; a.soundEffect = AudioClip.Create("cheer", 10, 1, 10, false); });
		Key(KeyCode.B, true);
		Frames(3);
		// While B is held, the bard keeps the lock "Action:Cheer".
		Assert.True(bard.GetComponent<AnimationLock>().IsLockedFor("Action:Cheer"));
		Key(KeyCode.B, false);
		Frames(2);
		// Two frames after B is released, the lock has been let go.
		Assert.False(bard.GetComponent<AnimationLock>().IsLocked());
		Assert.Empty(TestGame.Errors());
	}

	// A blast pushes each body it reaches away, measured from the body's nearest surface: the
	// nearer crate harder.
	[Fact]
	public void ABlastPushesTheNearerCrateHarder() {
		Start();
		With<Explode>(Obj("Bomb"), e => { e.startRadius = 3f; e.maxRadius = 3f; });
		Rigidbody Crate(float x) {
			var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go.transform.position = new Vector3(x, 0f, 0f);
			go.transform.localScale = Vector3.one * 2f;
			return With<Rigidbody>(go);
		}
		// Both crates are 2 units wide. The near crate's face is at 2 from the bomb and the far
		// crate's at 2.5, both within the radius of 3, so the near crate should move faster along
		// +x than the far crate along -x.
		Rigidbody near = Crate(3f), far = Crate(-3.5f);
		Frames(2);
		Assert.True(near.velocity.x > -far.velocity.x && -far.velocity.x > 0f, near.velocity + ", " + far.velocity);
	}

	// An action whose state the legacy Animation does not hold warns of it.
	[Fact]
	public void AnActionWithAStateTheAnimationLacksWarns() {
		Start();
		var mime = Obj("Mime");
		With<AnimationLock>(mime);
		With<Animation>(mime);
		// The trigger never fires, yet the warning is logged within the first frame.
		With<SimpleAction>(mime, a => { a.animationState = "Bow"; a.trigger = Trig(ActionTriggerType.None); });
		Frames(1);
		Assert.Contains("Warning: Animation state \"Bow\" not found.", TestGame.log);
	}

	// CollisionDamage takes its damage from the other's DamageDealer, else from the call, else its
	// default; same-team hits (on a layer other than 0) are ignored.
	[Theory]
	[InlineData(3f, -1f, 0, 0, 3f)]
	[InlineData(0f, -1f, 0, 0, 5f)]
	[InlineData(3f, 10f, 0, 0, 10f)]
	[InlineData(3f, 0f, 0, 0, 0f)]
	[InlineData(3f, -1f, 8, 8, 0f)]
	public void CollisionDamageTakesTheDealersThenTheCallsThenItsDefaultDamage(float passed, float dealer, int layer, int otherLayer, float expectedLoss) {
		Start();
		var unit = Obj("Unit");
		// Layer 0 counts as no team. In the last row both objects are on layer 8, so the hit is
		// ignored.
		unit.layer = layer;
		var stats = With<UnitStats>(unit, s => { s.maxHitPoints = 30f; s.hitPoints = 30f; });
		var damage = With<CollisionDamage>(unit, d => d.defaultDamage = 5f);
		var other = Obj("Other");
		other.layer = otherLayer;
		// A dealer value below zero means the other object has no DamageDealer. A dealer of 0
		// still wins over the passed value and gives no loss.
		if (dealer >= 0f) With<DamageDealer>(other, d => d.damage = dealer);
		Frames(1);
		// The loss is measured from 20, set after the first frame.
		stats.hitPoints = 20f;
		damage.HandleHit(other, passed);
		Assert.Equal(20f - expectedLoss, stats.hitPoints);
		Assert.Empty(TestGame.Errors());
	}

	// A lock with a timeout keeps other reasons out until it expires; one without holds until its
	// holder releases it.
	[Fact]
	public void AnimationLockExpiresOrWaitsForItsHolder() {
		Start();
		var lockOn = With<AnimationLock>(Obj("Locked"));
		Assert.True(lockOn.Lock("Attack", 0.2f));
		// Walk is refused while Attack holds the lock. Locking again for the same reason succeeds.
		Assert.False(lockOn.Lock("Walk"));
		Assert.True(lockOn.Lock("Attack", 0.2f));
		// Seven frames are past the 0.2 s timeout of about 6 frames.
		Frames(7);
		Assert.False(lockOn.IsLocked());
		// An unlocked lock reports an empty reason.
		Assert.Equal("", lockOn.LockReason());
		Assert.True(lockOn.Lock("Walk"));
		Frames(30);
		// A lock taken without a timeout still holds after 30 frames.
		Assert.True(lockOn.IsLockedFor("Walk"));
		// Only the reason holding the lock can release it.
		Assert.False(lockOn.Release("Attack"));
		Assert.False(lockOn.AvailableFor("Attack"));
		Assert.True(lockOn.Release("Walk"));
		Assert.True(lockOn.AvailableFor("Attack"));
		Assert.Empty(TestGame.Errors());
	}

	// 7. Logging picks the object's logger, filters by type and prints to console and screen.
	class Auditor : ILoggerProvider {
		public Logger logger;
		public Logger GetLogger() { return logger; }
		public string GetLogType() { return "Audit"; }
	}

	[Fact]
	public void LogGoesThroughTheObjectsLoggerFilteredByType() {
		Start();
		With<ScreenPrinter>(Obj("Screen"));
		var main = With<Logger>(Obj("Main logger"));
		var panel = With<ScreenPrinter>(Obj("Panel"), p => p.area = new Rect(10f, 200f, 600f, 100f));
		var guard = Obj("Guard");
		// The guard's logger is off by default, but its override named after the object turns it
		// on. Its lines go to the panel printer.
		With<Logger>(guard, l => { l.defaultEnabled = false; l.screenPrinter = panel; l.overrides.Add(new LogOption { name = "Guard" }); });
		var mute = Obj("Mute");
		// Mute's override turns its own messages off, so its verbose broadcast never appears.
		With<Logger>(mute, l => l.overrides.Add(new LogOption { name = "Mute", enabled = false }));
		foreach (var go in new[] { guard, mute })
			With<AnnounceOnTrigger>(go, a => { a.messageKey = "kit7-call"; a.scope = AnnouncementScope.LocalOnly; a.trigger = Trig(ActionTriggerType.Once); a.verbose = true; });

		int from = TestGame.log.Count;
		Frames(1);
		// Log on a provider goes through the logger it returns.
		new Auditor { logger = main }.Log("counted");
		"plain".Log("from nowhere");
		// Warning lines are left out, so only the three expected lines are compared.
		Assert.Equal(new[] { "Guard: broadcasts 'kit7-call' with scope LocalOnly", "Audit: counted", ": from nowhere" }, TestGame.log.Skip(from).Where(l => !l.StartsWith("Warning")).ToArray());
		Frames(1);
		var labels = ScreenRecord.controls.Where(c => c.kind == "Label").Select(c => c.text).ToList();
		Assert.Contains("Guard: broadcasts 'kit7-call' with scope LocalOnly", labels);
		// Both lines without a printer of their own share one label on the default screen printer,
		// joined by a newline.
		Assert.Contains("Audit: counted\n: from nowhere", labels);
		Assert.Empty(TestGame.Errors());
	}

	// 8. The example scene as a user plays it: two bolts from the turret kill the target, a
	// listener hears of the death, and the blast pushes the crate into the fence.
	[Fact]
	public void KitExampleSceneKillsTheTargetAndTellsTheListener() {
		Start();
		TestGame.Load("KitExample");
		// Two presses of F, 16 frames apart, fire two bolts from the turret.
		for (int i = 0; i < 2; i++) {
			Key(KeyCode.F, true);
			Frames(1);
			Key(KeyCode.F, false);
			Frames(15);
		}
		// Thirty more frames give the death announcement and the blast time to reach the listener
		// and the crate.
		Frames(30);
		Assert.True(GameObject.Find("Target") == null);
		Assert.Contains("Listener: broadcasts 'TargetDownHeard' with scope LocalOnly", TestGame.log);
		Assert.Contains("Crate: Collided with: Fence (UnityEngine.GameObject)", TestGame.log);
		Assert.Empty(TestGame.Errors());
	}
}

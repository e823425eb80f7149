/*
 * These xunit facts build small scenes through the Scene helper and place cars, smashable props,
 * weapons, roads, spawners and other map objects in them. They then step the engine a set number
 * of frames and assert the state that results. The helpers create objects inactive, inject private
 * fields through Scene.Set, and only then activate them, so each component starts up with its
 * fields already in place. Tests that count sounds clear MasterAudio.Played first, and tests that
 * subscribe to static events or create extra cars undo that in finally blocks. Frame counts are
 * tuned to the speeds and times each test configures, so changing one value means changing its
 * assertions too.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
	// A car as the match scene holds it, with a collider tagged Player; setup runs before it wakes.
	static Car NewCar(Scene scene, string name, Vector3 position, bool local = false, System.Action<Car> setup = null)
	{
		// Passing false keeps the object inactive until SetActive(true) below, so the injected
		// local flag and anything the setup callback sets are in place when the car starts.
		GameObject go = scene.New(name, false);
		go.transform.position = position;
		go.tag = Tags.Player;
		// The trigger tests pass this collider through GetComponent<Collider>(), so a car built
		// here always has exactly one collider.
		go.AddComponent<BoxCollider>();
		var car = go.AddComponent<Car>();
		Scene.Set(car, "m_isLocalPlayer", local);
		if (setup != null)
			setup(car);
		go.SetActive(true);
		return car;
	}

	// The match object with its camera rig, the camera tagged MainCamera.
	static Game NewGame(Scene scene)
	{
		var game = scene.Add<Game>("Game");
		GameObject camera = scene.New("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The Game keeps the GameCamera in a private field; C4 turns game.Camera and C12 reads its
		// field of view.
		Scene.Set(game, "m_camera", camera.AddComponent<GameCamera>());
		return game;
	}

	/// <summary>
	/// Builds an active static box. Its layer decides which queries see it: Ground and HigherGround
	/// for wheel height, SkidCollision with a tag for the surface type, Walls for rockets and the
	/// cannon drop.
	/// </summary>
	static GameObject Box(Scene scene, string name, Vector3 center, Vector3 size, int layer, string tag = "Untagged")
	{
		GameObject go = scene.New(name);
		go.transform.position = center;
		go.layer = layer;
		go.tag = tag;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	/// <summary>
	/// Builds an inactive Smashable with its collider, mesh and properties wired in, then activates
	/// it. Several tests later check whether this collider and mesh are enabled.
	/// </summary>
	static Smashable NewProp(Scene scene, string name, Vector3 position, SmashableProperties props)
	{
		GameObject go = scene.New(name, false);
		go.transform.position = position;
		var prop = go.AddComponent<Smashable>();
		Scene.Set(prop, "m_smashableCollider", go.AddComponent<BoxCollider>());
		Scene.Set(prop, "m_smashableMesh", go.AddComponent<MeshRenderer>());
		Scene.Set(prop, "m_smashProps", props);
		go.SetActive(true);
		return prop;
	}

	/// <summary>
	/// Counts recorded plays for one sound group. Weapon() names a weapon's groups as its name plus
	/// Fire or Hit, for example WeaponRocketsHit.
	/// </summary>
	static int Played(string soundGroup)
	{
		return MasterAudio.Played.FindAll(v => v.SoundGroup == soundGroup).Count;
	}

	[Fact]
	public void C1_CarSpringSettlesOnTargetAndChecksRange()
	{
		var spring = new CarSpring();
		// Fixes the frame delta before the first Update, so the stepped values are repeatable.
		EngineHost.Frame(1.0f / 30.0f);
		spring.SetDesired(1.0f);
		spring.Update(1.0f, 0.8f, 20.0f);
		Assert.True(spring.CurrentValue > 0.0f);
		for (int i = 0; i < 1000; i++)
			spring.Update(1.0f, 0.8f, 20.0f);
		// After 1000 identical steps the spring must have settled within 0.1 of the desired value
		// of 1.0.
		Assert.InRange(spring.CurrentValue, 0.9f, 1.1f);

		// A single step after the override must land at exactly 1.5. That value counts as out of
		// range but not completely out of range while the desired value is still 1.0.
		spring.OverrideOnce(1.4f, 50.0f);
		spring.Update(1.0f, 0.8f, 20.0f);
		Assert.Equal(1.5f, spring.CurrentValue);
		Assert.True(spring.IsOutOfRange());
		Assert.False(spring.IsCompletelyOutOfRange());
		spring.SetDesired(6.0f);
		// The same current value counts as completely out of range once the desired value moves to
		// 6.0, so this check depends on the desired value.
		Assert.True(spring.IsCompletelyOutOfRange());

		spring.Reset();
		Assert.Equal(0.0f, spring.CurrentValue);
		Assert.False(spring.IsOutOfRange());
	}

	[Fact]
	public void C2_CarWheelsFindGroundKerbsAndSkidSurfaces()
	{
		using (var scene = new Scene())
		{
			var suspension = Scene.Asset<PropCarSuspension>("Suspension");
			// Wheels sit at x = ±1 and z = ±1.5, in the order front-left, front-right, back-left,
			// back-right.
			var wheelPositions = new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) };
			Car car = NewCar(scene, "Car", Vector3.zero, false, c =>
			{
				var nodes = new Transform[3][];
				for (int kind = 0; kind < 3; kind++)
				{
					nodes[kind] = new Transform[4];
					for (int i = 0; i < 4; i++)
					{
						nodes[kind][i] = new GameObject("Node" + kind + i).transform;
						nodes[kind][i].SetParent(c.transform, false);
						// Kind 0 holds the wheel nodes, raised 0.3 above the wheel point. Kinds 1
						// and 2 hold the skid and shadow nodes, which stay at wheel height.
						nodes[kind][i].localPosition = wheelPositions[i] + (kind == 0 ? new Vector3(0, 0.3f, 0) : Vector3.zero);
					}
				}
				Scene.Set(c, "m_wheelNodes", nodes[0]);
				Scene.Set(c, "m_skidNodes", nodes[1]);
				Scene.Set(c, "m_shadowNodes", nodes[2]);
				Scene.Set(c, "m_suspensionSettings", suspension);
			});
			CarWheel fl = car.GetWheel(CarWheel.Index.FrontLeft), fr = car.GetWheel(CarWheel.Index.FrontRight);
			CarWheel bl = car.GetWheel(CarWheel.Index.BackLeft), br = car.GetWheel(CarWheel.Index.BackRight);

			// The ground box spans x from -2 to 0, so it is under the left wheels only. That is
			// why bl is grounded and br is not.
			Box(scene, "Ground", new Vector3(-1, -0.5f, 0), new Vector3(2, 1, 10), Layers.Ground);
			// The kerb's top is at y = 0.1 under the front-left wheel. Its node therefore rests at
			// 0.3 + 0.1 = 0.4 and its skid node at 0.1.
			GameObject kerb = Box(scene, "Kerb", new Vector3(-1, 0.05f, 1.5f), new Vector3(1, 0.1f, 1), Layers.HigherGround);
			// The grass box's top is at y = 0, under the back-left wheel. Its tag is what bl later
			// reports as its ground type.
			Box(scene, "Grass", new Vector3(-1, -0.05f, -1.5f), new Vector3(1, 0.1f, 1), Layers.SkidCollision, "Grass");

			Scene.Frames(1);
			Assert.True(bl.IsOnGround);
			Assert.False(br.IsOnGround);
			Assert.True(fl.IsUpOnGutter);
			Assert.False(fr.IsUpOnGutter);
			Assert.Equal(0.4f, fl.Node.localPosition.y, 4);
			Assert.Equal(0.1f, fl.SkidNode.localPosition.y, 4);
			// The shadow node, which starts at height 0, is asserted to follow the front-left
			// wheel up to 0.4 on the kerb.
			Assert.Equal(0.4f, Scene.Get<Transform[]>(car, "m_shadowNodes")[0].localPosition.y, 4);
			Scene.Frames(1);
			Assert.True(fl.IsUpOnGutter);
			// Once the kerb is gone, the front-left nodes drop back to their rest heights of 0.3
			// and 0.
			kerb.SetActive(false);
			Scene.Frames(1);
			Assert.False(fl.IsUpOnGutter);
			Assert.Equal(0.3f, fl.Node.localPosition.y, 4);
			Assert.Equal(0.0f, fl.SkidNode.localPosition.y, 4);

			GameObject skidPrefab = scene.New("SkidFx");
			skidPrefab.AddComponent<SelfDestroy>();
			var swap = skidPrefab.AddComponent<ParticleSwapKey>();
			var particles = new ParticleSystem[2];
			for (int i = 0; i < 2; i++)
			{
				// The particle systems are named after surface tags, one Grass and one
				// Tags.Ground. The assertions below expect only the one matching the wheel's
				// surface to play.
				particles[i] = new GameObject(i == 0 ? "Grass" : Tags.Ground).AddComponent<ParticleSystem>();
				particles[i].transform.SetParent(skidPrefab.transform, false);
			}
			Scene.Set(swap, "m_particleSystems", particles);
			bl.EnsureSkid(skidPrefab.transform);
			// A second call must not add a second skid; the next assertion requires exactly one
			// child.
			bl.EnsureSkid(skidPrefab.transform);
			Scene.Frames(1);
			Assert.True(bl.IsSkidding);
			Assert.Equal(1, bl.SkidNode.childCount);
			Transform skid = bl.SkidNode.GetChild(0);
			Assert.Equal("Skid", skid.name);
			// The copy under the skid node is renamed Skid and loses its SelfDestroy component.
			Assert.Null(skid.GetComponent<SelfDestroy>());

			Assert.Equal("Grass", bl.OnGroundType);
			// br touches no collider, yet it still reports Tags.Ground as its surface.
			Assert.Equal(Tags.Ground, br.OnGroundType);
			var skidParticles = skid.GetComponentsInChildren<ParticleSystem>();
			Assert.True(skidParticles[0].isPlaying);
			Assert.False(skidParticles[1].isPlaying);

			// Detaching the skid leaves it in world space at the back wheel's z of -1.5 and stops
			// its particles. The test then destroys it itself, because it no longer hangs under
			// the car.
			bl.ReparentSkid(null);
			Assert.False(bl.IsSkidding);
			Assert.Null(skid.parent);
			Assert.Equal(-1.5f, skid.position.z, 4);
			Assert.False(skidParticles[0].isPlaying);
			Object.Destroy(skid.gameObject);

			Assert.Equal(1.0f, fl.NodeRight.x, 4);
			Assert.Equal(-1.0f, br.NodeRight.x, 4);
		}
	}

	[Fact]
	public void C3_CarSmashesAPropOnceAndIsRewarded()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// One smashable event completes the Smasher combo. The test reads that progress after
			// the smash.
			Scene.Set(bootstrap.ComboManager, "m_combos", new List<ComboManager.Combo> { new ComboManager.Combo { m_name = "Smasher", m_event = "smashable", m_amount = 1, m_window = 5 } });
			Game game = NewGame(scene);
			Scene.Set(game, "m_selfReturnTime", 1.0f);
			var currency = Scene.Asset<PropCurrency>("Currency");
			// The car starts 5 units behind the bench, so the debris it knocks loose should move
			// toward +z.
			Car car = NewCar(scene, "Player", new Vector3(0, 0, -5), true, c => Scene.Set(c, "m_propCurrency", currency));

			GameObject hits = scene.New("Hits", false);
			var canvas = hits.AddComponent<RectTransform>();
			var number = new GameObject("Number").AddComponent<UIHitNumber>();
			number.transform.SetParent(hits.transform, false);
			number.m_damage = number.gameObject.AddComponent<Text>();
			Scene.Set(number, "m_canvas", canvas);
			Scene.Set(number, "m_parentCanvas", canvas);
			var crown = new GameObject("Crown");
			crown.transform.SetParent(hits.transform, false);
			game.m_hitMessage = hits.AddComponent<UIHitDamageMessages>();
			Scene.Set(game.m_hitMessage, "m_template", number);
			Scene.Set(game.m_hitMessage, "m_canvas", canvas);
			Scene.Set(game.m_hitMessage, "m_crownHitObject", crown);
			// The hit-number template and crown are wired before the UI object activates, so the
			// score popup has its Text to fill.
			hits.SetActive(true);

			var props = Scene.Asset<SmashableProperties>("Bench");
			props.m_hitForceEffect = Scene.Asset<ForceEffect>("Bump");
			// Fixed min and max pairs make the debris force and lifetime the same on every run.
			props.m_debrisDirectionForceMultiplier = new MinMax { Min = 1, Max = 1 };
			props.m_debrisTime = new MinMax { Min = 1, Max = 1 };
			props.m_debrisScale = AnimationCurve.Linear(0, 1, 1, 0);
			props.m_gemProps = Scene.Asset<CollectibleProperties>("Gem");
			props.m_gemProps.m_collectiblePrefab = scene.Add<Collectible>("GemPrefab", false);
			props.m_tokenProps = Scene.Asset<CollectibleProperties>("Token");
			props.m_tokenProps.m_collectiblePrefab = scene.Add<Collectible>("TokenPrefab", false);

			GameObject group = scene.New("Props");
			// The props group is scaled by 2. The bench keeps its world transform when reparented,
			// and a drop created at the smash point shows local scale 0.5, which is world scale 1
			// under that parent.
			group.transform.localScale = Vector3.one * 2;
			Smashable bench = NewProp(scene, "Bench", Vector3.zero, props);
			bench.transform.SetParent(group.transform, true);
			bench.m_points = 50;
			var debris = new GameObject("Plank").AddComponent<Rigidbody>();
			debris.gameObject.AddComponent<MeshRenderer>();
			debris.transform.SetParent(group.transform, false);
			debris.gameObject.SetActive(false);
			var smashPoint = new GameObject("SmashPoint").transform;
			smashPoint.SetParent(group.transform, false);
			Scene.Set(bench, "m_physicsObjects", new[] { debris });
			Scene.Set(bench, "m_smashParticle", scene.New("Dust", false));
			Scene.Set(bench, "m_smashParticleLocation", smashPoint);
			Scene.Set(bench, "m_collisionImpact", 1.0f);

			var master = scene.Add<SmashableMaster>("Smashables");
			master.m_smashables = new[] { bench };
			// Ids are assigned before the first frame. The SmashedSmashableEvent content is later
			// expected to be the bench's index, 0.
			master.AssignGuids();
			Scene.Frames(1);
			// Marking slot 0 as the gem spawner and setting NextTokenReady makes the smash drop
			// both a gem and a token.
			master.MarkGemSpawner(0);
			car.NextTokenReady = true;
			var events = new List<KeyValuePair<byte, object>>();
			// Records every Photon event raised during the test, so the assertions can require
			// exactly one smash event.
			PhotonNetwork.EventCallback listener = (code, content, sender) => events.Add(new KeyValuePair<byte, object>(code, content));
			PhotonNetwork.OnEventCall += listener;
			try
			{
				car.StartAccelerating();
				// Accelerating for two frames gives the car motion before the collision messages
				// arrive.
				Scene.Frames(2);
				car.SendMessage("OnCollisionEnter", new Collision(bench.GetComponent<BoxCollider>()));
				// The second collision with the same prop must not smash it again or score twice;
				// the single event and the score of 100 confirm it.
				car.SendMessage("OnCollisionEnter", new Collision(bench.GetComponent<BoxCollider>()));

				Assert.Equal(Smashable.SmashedState.SMASHED, bench.GetSmashedState);
				// A bench worth 50 points leaves the car's private score at 100.
				Assert.Equal(100, Scene.Get<int>(car, "m_score"));
				Assert.Equal("100", hits.GetComponentInChildren<UIHitNumber>().m_damage.text);
				Assert.True(bootstrap.ComboManager.GetComboProgress()["Smasher"]);
				Assert.False(bench.GetComponent<BoxCollider>().enabled);
				Assert.False(bench.GetComponent<MeshRenderer>().enabled);
				Assert.True(debris.gameObject.activeSelf);
				Assert.True(debris.velocity.z > 0);

				Collectible[] drops = smashPoint.GetComponentsInChildren<Collectible>();
				Assert.Equal(2, drops.Length);
				Assert.False(drops[0].m_isForToken);
				Assert.Equal(0, drops[0].m_smashableIndex);
				Assert.True(drops[1].m_isForToken);
				Assert.Equal(0.5f, drops[0].transform.localScale.x, 4);
				// Spending the token drop clears NextTokenReady. The only gem spawner is now
				// smashed, so no gem distance remains and MaxValue is returned.
				Assert.False(car.NextTokenReady);
				Assert.Equal(float.MaxValue, master.ClosestGemDistance());

				// After 40 frames the debris is switched off and its velocity zeroed, and the
				// smash event has been sent once.
				Scene.Frames(40);
				Assert.Single(events);
				Assert.Equal(Car.SmashedSmashableEvent, events[0].Key);
				Assert.Equal((short)0, events[0].Value);
				Assert.False(debris.gameObject.activeSelf);
				Assert.Equal(Vector3.zero, debris.velocity);
			}
			finally
			{
				// Removing the listener here keeps the static event from calling into a finished
				// test, even when an assertion above fails.
				PhotonNetwork.OnEventCall -= listener;
				ComboManager.Import("");
			}
		}
	}

	[Fact]
	public void C4_PropsRespawnOnceOffScreen()
	{
		using (var scene = new Scene())
		{
			Game game = NewGame(scene);
			var props = Scene.Asset<SmashableProperties>("Bin");
			props.m_respawnScale = AnimationCurve.Linear(0, 0, 1, 1);
			Smashable bin = NewProp(scene, "Bin", new Vector3(0, 0, 10), props);
			Smashable cone = NewProp(scene, "Cone", new Vector3(2, 0, 10), props);
			var master = scene.Add<SmashableMaster>("Smashables");
			master.m_smashables = new[] { bin, cone };
			Scene.Frames(1);
			int respawned = 0;
			// Counts respawns of the bin only, so the test can require that two Respawn calls
			// bring it back once.
			bin.RespawnCallback = () => respawned++;

			bin.ThrowObjects(Vector3.forward, 1.0f, null);
			Assert.Equal(Smashable.SmashedState.SMASHED, bin.GetSmashedState);
			master.Respawn(0);
			// A repeated Respawn request for the same slot must not restart or double the
			// recovery.
			master.Respawn(0);
			Scene.Frames(10);
			Assert.Equal(Smashable.SmashedState.RECOVERING, bin.GetSmashedState);

			// Turning the camera toward -z puts both props, at z = 10, behind it. They stay in
			// RECOVERING until then.
			game.Camera.transform.rotation = Quaternion.Euler(0, 180, 0);
			Scene.Frames(120);
			Assert.Equal(Smashable.SmashedState.APPEARING, bin.GetSmashedState);
			Assert.Equal(1, respawned);
			// A linear respawn scale curve from 0 to 1 means that partway through APPEARING the
			// bin's scale is strictly between 0 and 1.
			Assert.InRange(bin.transform.localScale.x, 0.01f, 0.99f);
			Scene.Frames(30);
			Assert.Equal(Smashable.SmashedState.ALIVE, bin.GetSmashedState);
			Assert.Equal(1.0f, bin.transform.localScale.x, 4);
			Assert.True(bin.GetComponent<BoxCollider>().enabled);
			Assert.True(bin.GetComponent<MeshRenderer>().enabled);

			bin.ThrowObjects(Vector3.forward, 1.0f, null);
			cone.ThrowObjects(Vector3.forward, 1.0f, null);
			// RespawnAll brings both smashed props back within 40 frames while the camera still
			// faces away.
			master.RespawnAll();
			Scene.Frames(40);
			Assert.Equal(Smashable.SmashedState.ALIVE, bin.GetSmashedState);
			Assert.Equal(Smashable.SmashedState.ALIVE, cone.GetSmashedState);

			bin.ThrowObjects(Vector3.forward, 1.0f, null);
			// ResetForUI returns a smashed prop to ALIVE at once, with no frames stepped.
			bin.ResetForUI();
			Assert.Equal(Smashable.SmashedState.ALIVE, bin.GetSmashedState);
		}
	}

	[Fact]
	public void C5_SmashableRegistryNumbersMarksAndChecks()
	{
		using (var scene = new Scene())
		{
			Game game = NewGame(scene);
			game.m_ROISize = 100;
			game.m_ROICount = new Vector2(3, 3);
			var props = Scene.Asset<SmashableProperties>("Crate");
			Smashable near = NewProp(scene, "Near", new Vector3(250, 0, 50), props);
			Smashable far = NewProp(scene, "Far", new Vector3(0, 0, 290), props);
			far.m_points = 20;
			// The player stands 3 units along x and 4 along z from the near prop, 5 units away in
			// all.
			NewCar(scene, "Player", new Vector3(253, 0, 54), true);
			var master = scene.Add<SmashableMaster>("Smashables");
			// The null middle slot checks that ids follow array slots: far gets 0 and near gets 2.
			master.m_smashables = new[] { far, null, near };
			Scene.Frames(1);

			master.AssignGuids();
			Assert.Equal(0, far.GetUniqueID());
			Assert.Equal(2, near.GetUniqueID());

			Assert.Equal(float.MaxValue, master.ClosestGemDistance());
			master.MarkGemSpawner(0);
			master.MarkGemSpawner(2);
			// Slot 7 is past the end of the three-entry array. The call returns normally, since
			// the test goes on.
			master.MarkGemSpawner(7);
			// 25 is the squared distance, 3² + 4², from the player to the near gem spawner. The
			// next assertion compares the square root with a real distance.
			Assert.Equal(25.0f, master.ClosestGemDistance(), 3);
			near.ThrowObjects(Vector3.forward, 1.0f, null);
			// With the near spawner smashed, the closest gem becomes the far prop. Its squared
			// distance's root must match the plain distance from the player.
			Assert.Equal(Vector3.Distance(far.transform.position, new Vector3(253, 0, 54)), Mathf.Sqrt(master.ClosestGemDistance()), 2);

			// Slot 0 passes only with 2 and 20 as the last two arguments. The null slot 1 passes
			// only with true, the smashed slot 2 fails, and slot 3, past the end, fails.
			Assert.True(master.Check(0, false, 0, 2, 20));
			Assert.False(master.Check(0, false, 0, 1, 20));
			Assert.False(master.Check(0, false, 0, 2, 10));
			Assert.True(master.Check(1, true, 0, 0, 0));
			Assert.False(master.Check(1, false, 0, 0, 0));
			Assert.False(master.Check(2, true, 2, 0, 0));
			Assert.False(master.Check(3, false, 0, 0, 0));
		}
	}

	[Fact]
	public void C6_RoadsAreNamedAndCorrectHeadings()
	{
		using (var scene = new Scene())
		{
			GameObject info = scene.New("RoadInfo");
			// Each road is a marker under RoadInfo with one child. The marker gives the start
			// point, and the child's name and position give the road name and end point.
			System.Action<string, Vector3, string, Vector3> road = (marker, a, name, b) =>
			{
				var start = new GameObject(marker).transform;
				start.SetParent(info.transform, false);
				start.position = a;
				var end = new GameObject(name).transform;
				end.SetParent(start, false);
				end.position = b;
			};
			road("Road_1", new Vector3(0, 0, 0), "Main Street", new Vector3(0, 0, 100));
			road("Road_2", new Vector3(50, 0, 50), "Cross Road", new Vector3(150, 0, 50));
			// A Fence marker without the Road_ prefix and the Road_3 marker, given a second child
			// below, both yield no name at their midpoints.
			road("Fence", new Vector3(300, 0, 300), "Fence End", new Vector3(300, 0, 400));
			road("Road_3", new Vector3(500, 0, 500), "Fork A", new Vector3(500, 0, 600));
			new GameObject("Fork B").transform.SetParent(info.transform.GetChild(3), false);
			var roads = scene.Add<RoadManager>("Roads", false);
			Scene.Set(roads, "m_roadInfo", info.transform);
			roads.gameObject.SetActive(true);
			Scene.Frames(1);

			Assert.Equal("Main Street", roads.GetRoadName(new Vector3(2, 0, 50), 5, 10));
			// Headings 5 and 185 both name Main Street, so a car facing either way along a road
			// gets its name.
			Assert.Equal("Main Street", roads.GetRoadName(new Vector3(2, 0, 50), 185, 10));
			Assert.Equal("Cross Road", roads.GetRoadName(new Vector3(100, 0, 52), 0, 10));
			Assert.Equal("", roads.GetRoadName(new Vector3(300, 0, 350), 0, 10));
			Assert.Equal("", roads.GetRoadName(new Vector3(500, 0, 550), 0, 10));

			// Against a tolerance of 30, a heading 10 off a road direction snaps to 0, 180 or 270.
			// A heading of 90 on Main Street is 90 off both of its directions and returns
			// float.MaxValue.
			Assert.Equal(0.0f, roads.GetCorrectionAngle(new Vector3(2, 0, 50), 10, 10, 30), 3);
			Assert.Equal(180.0f, roads.GetCorrectionAngle(new Vector3(2, 0, 50), 190, 10, 30), 3);
			Assert.Equal(270.0f, roads.GetCorrectionAngle(new Vector3(100, 0, 52), 260, 10, 30), 3);
			Assert.Equal(float.MaxValue, roads.GetCorrectionAngle(new Vector3(2, 0, 50), 90, 10, 30));
		}
	}

	[Fact]
	public void C7_SpawnPointsRegisterAndAreFound()
	{
		using (var scene = new Scene())
		{
			var west = scene.Add<PlayerSpawner>("West");
			west.transform.position = new Vector3(10, 0, 5);
			var east = scene.Add<PlayerSpawner>("East");
			east.transform.position = new Vector3(20, 0, 5);
			var debug = scene.Add<PlayerSpawner>("Debug");
			debug.transform.position = new Vector3(30, 0, 5);
			// The debug spawner is flagged; the assertions show it also joins the random pool.
			debug.m_isDebugSpawner = true;
			var north = scene.Add<PlayerSpawner>("North");
			north.transform.position = new Vector3(9, 0, 1005);
			Car car = NewCar(scene, "Player", Vector3.zero, true);
			Scene.Frames(1);

			// From (19, 0, 0), east at (20, 0, 5) is about 5.1 away and west about 10.3, so east
			// is closest.
			Assert.Equal(east.transform.position, PlayerSpawner.GetClosestPos(new Vector3(19, 0, 0)));
			Assert.Same(debug.transform, PlayerSpawner.GetDebugSpawner());
			Assert.Equal(north.transform.position, PlayerSpawner.GetClosestPos(new Vector3(9, 0, 1000)));
			Object.Destroy(north.gameObject);
			Scene.Frames(1);
			// The north spawner was destroyed a frame earlier. TeleportToE must place the car
			// exactly on the debug spawner.
			car.TeleportToE();
			Assert.Equal(debug.transform.position, car.transform.position);

			// A fixed seed makes the 60 random picks repeatable. They must cover exactly the three
			// live spawners and never return the destroyed north one.
			Random.InitState(3);
			var picked = new HashSet<Transform>();
			for (int i = 0; i < 60; i++)
				picked.Add(PlayerSpawner.GetRandomSpawner());
			Assert.Equal(new HashSet<Transform> { west.transform, east.transform, debug.transform }, picked);

			Object.Destroy(east.gameObject);
			Scene.Frames(1);
			// With east gone, west at about 10.3 beats debug at about 12.1 from (19, 0, 0).
			Assert.Equal(west.transform.position, PlayerSpawner.GetClosestPos(new Vector3(19, 0, 0)));
		}
		// Once the scene is disposed, no debug spawner remains registered.
		Assert.Null(PlayerSpawner.GetDebugSpawner());
	}

	[Fact]
	public void C8_CannonDestinationDropsToGroundAndRegisters()
	{
		using (var scene = new Scene())
		{
			// The ground's top is at y = 2. The awning above it, on the Walls layer, spans y from
			// 4.5 to 5.5.
			Box(scene, "Ground", new Vector3(5, 1.5f, 5), new Vector3(10, 1, 10), Layers.Ground);
			Box(scene, "Awning", new Vector3(5, 5, 5), new Vector3(2, 1, 2), Layers.Walls);
			var shop = scene.Add<ShopLaunchSequencer>("Shop");
			var spot = scene.Add<CannonDestination>("Landing", false);
			spot.transform.position = new Vector3(5, 0, 5);
			spot.m_shop = shop;
			spot.gameObject.SetActive(true);
			Scene.Frames(1);

			// Starting at y = 0, the landing spot is moved to the ground's top at y = 2 and not to
			// the awning, then it registers with the shop.
			Assert.Equal(new Vector3(5, 2, 5), spot.transform.position);
			Assert.Contains(spot, Scene.Get<List<CannonDestination>>(shop, "m_destinations"));
		}
	}

	[Fact]
	public void C9_PlayerRangeFiresForTheLocalCarOnly()
	{
		using (var scene = new Scene())
		{
			Car player = NewCar(scene, "Player", Vector3.zero, true);
			Car rival = NewCar(scene, "Rival", Vector3.zero);
			var range = scene.Add<MainPlayerRange>("Range");
			int entered = 0, left = 0;
			Scene.Get<UnityEngine.Events.UnityEvent>(range, "m_onEnter").AddListener(() => entered++);
			Scene.Get<UnityEngine.Events.UnityEvent>(range, "m_onExit").AddListener(() => left++);
			Scene.Frames(1);

			// A trigger from a non-local car changes neither counter; entry and exit fire only for
			// the local player's collider.
			range.SendMessage("OnTriggerEnter", rival.GetComponent<Collider>());
			Assert.Equal(0, entered);
			range.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
			Assert.Equal(1, entered);
			Assert.Equal(0, left);
			range.SendMessage("OnTriggerExit", rival.GetComponent<Collider>());
			range.SendMessage("OnTriggerExit", player.GetComponent<Collider>());
			Assert.Equal(1, left);
		}
	}

	[Fact]
	public void C10_TeamTriggerSpawnsTheTutorialAIOnce()
	{
		using (var scene = new Scene())
		{
			scene.Bootstrap();
			Game game = NewGame(scene);
			var ai = game.gameObject.AddComponent<AIManager>();
			GameObject prefab = scene.New("AICar", false);
			prefab.AddComponent<BoxCollider>();
			// The AI prefab is an inactive car with a collider. Spawned copies are tracked in the
			// manager's private list, read below.
			Scene.Set(ai, "m_aiCarPrefab", prefab.AddComponent<Car>());
			for (int i = 0; i < 2; i++)
			{
				GameObject spawner = scene.New("TutorialSpawn" + i);
				spawner.transform.position = new Vector3(i == 0 ? 10 : -10, 0, 0);
				game.m_AISpawnersTutorial.Add(spawner.transform);
			}
			Car player = NewCar(scene, "Player", Vector3.zero, true);
			GameObject gate = scene.New("TeamGate");
			gate.AddComponent<BoxCollider>().isTrigger = true;
			gate.AddComponent<ChooseTeamMapObject>();
			Scene.Frames(1);

			var created = Scene.Get<List<Car>>(ai, "m_aiCars");
			try
			{
				// A collider that belongs to no car must not spawn anything.
				gate.SendMessage("OnTriggerEnter", game.m_AISpawnersTutorial[0].gameObject.AddComponent<BoxCollider>());
				Assert.Empty(created);
				gate.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
				// Two entries by the player still spawn the tutorial AI only once, one car per
				// tutorial spawner.
				gate.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
				Assert.Equal(2, created.Count);
				for (int i = 0; i < 2; i++)
				{
					Assert.True(created[i].IsLocal);
					// Each spawned car takes its spawner's index as its team and starts on that
					// spawner's position.
					Assert.Equal(i, created[i].m_carDefinition.m_team);
					Assert.Equal(game.m_AISpawnersTutorial[i].position, created[i].transform.position);
				}
				Scene.Frames(30);
				// By 30 frames later the first AI car has driven past z = 1.
				Assert.True(created[0].transform.position.z > 1.0f);
			}
			finally
			{
				// The spawned cars are destroyed here even when an assertion fails.
				foreach (Car car in created)
					Object.Destroy(car.gameObject);
			}
		}
	}

	[Fact]
	public void C11_WaterMovesBothTextureLayers()
	{
		using (var scene = new Scene())
		{
			var water = scene.Add<WaterAnimate>("Water", false);
			var material = new Material(Shader.Find("Water"));
			Scene.Set(water, "m_waterMaterial", material);
			Scene.Set(water, "m_layer1Amplitude", 0.5f);
			water.gameObject.SetActive(true);

			// Two steps of 0.25 bring the elapsed time to 0.5. The main offset is asserted as the
			// sine and cosine of that, and the second layer is scaled by its 0.5 amplitude.
			Scene.Frames(2, 0.25f);
			Vector2 main = material.GetTextureOffset("_MainTex"), second = material.GetTextureOffset("_SecondaryTexture");
			Assert.Equal(Mathf.Sin(0.5f), main.x, 4);
			Assert.Equal(Mathf.Cos(0.5f), main.y, 4);
			Assert.Equal(0.5f * Mathf.Cos(0.45f), second.x, 4);
			Assert.Equal(0.5f * Mathf.Sin(0.45f), second.y, 4);
		}
	}

	[Fact]
	public void C12_ForceEffectKicksTheCarAndPushesTheCamera()
	{
		using (var scene = new Scene())
		{
			Game game = NewGame(scene);
			Transform body = null;
			Car car = NewCar(scene, "Player", Vector3.zero, true, c =>
			{
				body = new GameObject("Body").transform;
				body.SetParent(c.transform, false);
				Scene.Set(c, "m_body", body);
				Scene.Set(c, "m_suspensionSettings", Scene.Asset<PropCarSuspension>("Suspension"));
			});
			var effect = Scene.Asset<ForceEffect>("Bump");
			effect.m_direction = Vector3.forward;
			effect.m_suspensionDistance = 0.2f;
			effect.m_time = 0.5f;
			effect.m_hasPushCamera = true;
			effect.m_hasPushFOV = true;
			effect.m_pushFOVOffset = 10;
			effect.m_pushTime = 1;
			// A constant push curve of 1 holds the full field-of-view offset for the whole push
			// time.
			effect.m_pushCurve = AnimationCurve.Linear(0, 1, 1, 1);
			Scene.Frames(1);

			// The asserted 80 is 20 above the base 60 that returns later. That is twice the offset
			// of 10, matching the 2.0 passed to Apply.
			effect.Apply(car, 2.0f);
			Scene.Frames(1);
			// After one frame the body is tipped about 4 degrees by the suspension kick.
			Assert.InRange(Quaternion.Angle(body.localRotation, Quaternion.identity), 3.5f, 4.5f);
			Assert.Equal(80.0f, game.Camera.Camera.fieldOfView, 3);
			Scene.Frames(40);
			Assert.Equal(60.0f, game.Camera.Camera.fieldOfView, 3);
		}
	}

	/// <summary>
	/// Shared weapon setup. A crit chance of 0 and a constant speed curve keep shots repeatable,
	/// and the sound groups are named from the weapon so Played() can count them.
	/// </summary>
	static WeaponProperties Weapon(string name, WeaponProperties.WeaponType type)
	{
		var weapon = Scene.Asset<WeaponProperties>(name);
		weapon.m_weaponType = type;
		weapon.m_lockOnRange = 30;
		weapon.m_critChance = 0;
		weapon.m_projectileMaxSpeed = 20;
		weapon.m_projectileSpeedCurve = AnimationCurve.Linear(0, 1, 1, 1);
		weapon.m_projectileSpeedUpTime = 0.5f;
		weapon.m_tracerSpeed = 20;
		Scene.Set(weapon.m_fireAudioLink, "m_soundGroup", name + "Fire");
		Scene.Set(weapon.m_hitTargetAudioLink, "m_soundGroup", name + "Hit");
		return weapon;
	}

	static WeaponRocket RocketPrefab(Scene scene)
	{
		// The rocket prefab is created inactive, and its mesh and particles are wired before any
		// copy is made.
		var rocket = scene.Add<WeaponRocket>("Rocket", false);
		Scene.Set(rocket, "m_rocketMesh", rocket.gameObject.AddComponent<MeshRenderer>());
		Scene.Set(rocket, "m_rocketParticles", rocket.gameObject.AddComponent<ParticleSystem>());
		return rocket;
	}

	[Fact]
	public void C13_RocketSteersRoundAWallAndHitsOnce()
	{
		using (var scene = new Scene())
		{
			MasterAudio.Played.Clear();
			Game game = NewGame(scene);
			var weapon = Weapon("WeaponRockets", WeaponProperties.WeaponType.Projectile);
			weapon.m_projectilePrefab = RocketPrefab(scene);
			Scene.Get<List<WeaponProperties>>(game, "m_weapons").Add(weapon);
			Car source = NewCar(scene, "Shooter", Vector3.zero);
			Car target = NewCar(scene, "Target", new Vector3(0, 0, 20));
			// The wall is 4 wide, spanning x from -2 to 2, at z = 10, between the shooter at the
			// origin and the target at z = 20.
			GameObject wall = Box(scene, "Wall", new Vector3(0, 0, 10), new Vector3(4, 4, 1), Layers.Walls, Tags.Walls);
			Scene.Frames(1);

			source.GiveWeapon("WeaponRockets");
			source.m_currentWeapon.Fire();
			// The fired rocket is found as a child of the shooter.
			WeaponRocket rocket = source.GetComponentInChildren<WeaponRocket>();
			Assert.Equal(1, Played("WeaponRocketsFire"));

			float widest = 0;
			// Steps until the rocket is within 1 unit of the target, or 90 frames pass, while
			// recording its widest sideways offset.
			for (int i = 0; i < 90 && Vector3.Distance(rocket.transform.position, target.transform.position) > 1.0f; i++)
			{
				Scene.Frames(1);
				widest = Mathf.Max(widest, Mathf.Abs(rocket.transform.position.x));
				if (i == 10)
					rocket.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
			}
			// A widest offset between 3 and 4 means the rocket went round the wall's edge at x =
			// 2, not through it. The wall trigger at step 10 neither hid it nor played the hit
			// sound.
			Assert.InRange(widest, 3.0f, 4.0f);
			Assert.True(rocket.GetComponent<MeshRenderer>().enabled);
			Assert.Equal(0, Played("WeaponRocketsHit"));

			rocket.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
			Vector3 stopped = rocket.transform.position;
			Scene.Frames(10);
			// A second hit on the target 10 frames later must not play the hit sound again. The
			// rocket stays hidden, its particles stopped and its position frozen where the first
			// hit stopped it.
			rocket.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
			Assert.Equal(1, Played("WeaponRocketsHit"));
			Assert.False(rocket.GetComponent<MeshRenderer>().enabled);
			Assert.False(rocket.GetComponent<ParticleSystem>().isPlaying);
			Assert.Equal(stopped, rocket.transform.position);
			Scene.Frames(60);
			Assert.False(rocket.gameObject.activeSelf);
			// 60 frames after the hit, the rocket is inactive and parented under the Game object.
			Assert.Same(game.transform, rocket.transform.parent);
		}
	}

	[Fact]
	public void C13_MissedRocketEndsAtTheWallAndALockedOneHolds()
	{
		using (var scene = new Scene())
		{
			MasterAudio.Played.Clear();
			NewGame(scene);
			var weapon = Weapon("WeaponRockets", WeaponProperties.WeaponType.Projectile);
			weapon.m_projectilePrefab = RocketPrefab(scene);
			Car source = NewCar(scene, "Shooter", Vector3.zero);
			GameObject wall = Box(scene, "Wall", new Vector3(0, 0, 10), new Vector3(4, 4, 1), Layers.Walls, Tags.Walls);
			var missed = scene.Add<WeaponRocket>("Missed");
			var locked = scene.Add<WeaponRocket>("Locked");
			var trail = locked.gameObject.AddComponent<ParticleSystem>();
			trail.Play();
			// Both rockets are set up straight, without the Game weapon list, as misses aimed at z
			// = 30.
			missed.Setup(weapon, null, source, new Vector3(0, 0, 30), WeaponInstance.HitType.Miss, 0, null);
			locked.Setup(weapon, null, source, new Vector3(0, 0, 30), WeaponInstance.HitType.Miss, 0, null);
			missed.DoFireVisual();
			// Locking holds the rocket at its start position and stops its trail particles.
			locked.Lock();
			Scene.Frames(14);

			Assert.Equal(Vector3.zero, locked.transform.position);
			Assert.False(trail.isPlaying);
			Assert.True(missed.transform.position.z > 1.0f);
			// The missed rocket ends at the wall. It stops in place and plays the hit sound once.
			missed.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
			Vector3 stopped = missed.transform.position;
			Scene.Frames(5);
			Assert.Equal(stopped, missed.transform.position);
			Assert.Equal(1, Played("WeaponRocketsHit"));
		}
	}

	[Fact]
	public void C14_TracerGrowsHitsOnceShrinksAndReturns()
	{
		using (var scene = new Scene())
		{
			MasterAudio.Played.Clear();
			Game game = NewGame(scene);
			var weapon = Weapon("WeaponLaser", WeaponProperties.WeaponType.HitScan);
			var prefab = scene.Add<WeaponTracer>("Tracer", false);
			prefab.m_particleSystem = prefab.gameObject.AddComponent<ParticleSystem>();
			weapon.m_visualTracer = prefab.transform;
			Scene.Get<List<WeaponProperties>>(game, "m_weapons").Add(weapon);
			Car source = NewCar(scene, "Shooter", Vector3.zero);
			NewCar(scene, "Target", new Vector3(0, 0, 10));
			Scene.Frames(1);

			source.GiveWeapon("WeaponLaser");
			source.m_currentWeapon.Fire();
			// The hitscan shot's tracer is found in the scene. The same object is reused by the
			// later shots below.
			WeaponTracer tracer = Object.FindObjectOfType<WeaponTracer>();
			tracer.m_particleSystem.Play();
			Scene.Frames(2);
			// The tracer's length grows over the first frames while it travels toward the target
			// at z = 10.
			Assert.Equal(0.667f, tracer.transform.localScale.z, 2);
			Scene.Frames(2);
			Assert.Equal(1.5f, tracer.transform.localScale.z, 3);
			Assert.Equal(2.0f, tracer.transform.position.z, 2);
			Assert.Equal(0, Played("WeaponLaserHit"));
			Scene.Frames(5);
			Assert.Equal(0, Played("WeaponLaserHit"));
			Scene.Frames(8);
			// The hit sound plays only when the tracer reaches the target, at z = 10, and not at
			// firing.
			Assert.Equal(1, Played("WeaponLaserHit"));
			Assert.Equal(10.0f, tracer.transform.position.z, 3);
			Assert.Equal(0.833f, tracer.transform.localScale.z, 2);
			Scene.Frames(1);
			// A frame after the hit the tracer has shrunk to zero length and its particles have
			// stopped.
			Assert.Equal(0.0f, tracer.transform.localScale.z);
			Assert.False(tracer.m_particleSystem.isPlaying);
			Scene.Frames(61);
			Assert.Equal(1, Played("WeaponLaserHit"));
			Assert.False(tracer.gameObject.activeSelf);
			// Like the rocket, the finished tracer is inactive and parented under the Game object.
			Assert.Same(game.transform, tracer.transform.parent);

			// A shot shorter than the longest beam shrinks from its full length.
			weapon.m_maxTracerLength = 20;
			source.m_currentWeapon.Fire();
			Scene.Frames(19);
			Assert.Equal(8.0f, tracer.transform.localScale.z, 2);
			Scene.Frames(75);
			Assert.False(tracer.gameObject.activeSelf);

			source.m_currentWeapon.Fire();
			Assert.True(tracer.gameObject.activeSelf);
			Scene.Frames(3);
			// Locking a tracer in flight freezes its position for the following frames.
			tracer.Lock();
			Vector3 held = tracer.transform.position;
			Scene.Frames(10);
			Assert.Equal(held, tracer.transform.position);
		}
	}

	[Fact]
	public void C15_TargetingLaserStretchesTowardTheTarget()
	{
		using (var scene = new Scene())
		{
			var laser = scene.Add<WeaponTargettingLaser>("Laser");
			Scene.Set(laser, "m_maxDistance", 10.0f);
			Scene.Set(laser, "m_maxX", 2.0f);
			Scene.Set(laser, "m_extendCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Scene.Set(laser, "m_xCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Scene.Set(laser, "m_extendTime", 1.0f);
			laser.transform.localScale = new Vector3(0, 1, 0);
			Car source = NewCar(scene, "Shooter", Vector3.zero);
			Car target = NewCar(scene, "Target", new Vector3(0, 0, 15));
			// Each step advances time by 0.1 and updates the laser from shooter to target.
			System.Action<bool> step = canFire =>
			{
				EngineHost.Frame(0.1f);
				laser.UpdateLength(source, target, canFire);
			};

			step(true);
			float first = laser.transform.localScale.z;
			Assert.InRange(first, 0.5f, 2.0f);
			step(true);
			Assert.True(laser.transform.localScale.z > first);
			for (int i = 0; i < 12; i++)
				step(true);
			// After 14 steps, 1.4 past the extend time of 1.0, the beam is capped at the maximum
			// distance of 10 though the target is 15 away, and its width at the maximum of 2.
			Assert.Equal(10.0f, laser.transform.localScale.z, 3);
			Assert.Equal(2.0f, laser.transform.localScale.x, 3);

			target.transform.position = new Vector3(0, 0, 6);
			step(true);
			// Once the target is nearer than the maximum, the length follows its distance of 6 at
			// once.
			Assert.Equal(6.0f, laser.transform.localScale.z, 3);
			step(false);
			// When the shooter cannot fire, the beam collapses to zero length and width in one
			// step.
			Assert.Equal(0.0f, laser.transform.localScale.z);
			Assert.Equal(0.0f, laser.transform.localScale.x);
		}
	}

	[Fact]
	public void C16_WeaponIdIsTheCrcOfItsName()
	{
		using (var scene = new Scene())
		{
			Game game = NewGame(scene);
			var rockets = Scene.Asset<WeaponProperties>("WeaponRockets");
			var peashooter = Scene.Asset<WeaponProperties>("WeaponPeashooter");
			Scene.Get<List<WeaponProperties>>(game, "m_weapons").AddRange(new[] { rockets, peashooter });

			// The two ids are pinned as fixed values, and GetWeapon must return the matching asset
			// from the Game's list.
			Assert.Equal(675734480u, rockets.CRC);
			Assert.Equal(2770249735u, peashooter.CRC);
			Assert.Same(peashooter, game.GetWeapon(2770249735u));
		}
	}

	[Fact]
	public void C17_SnapshotOverlaySlidesAwayAndDisables()
	{
		using (var scene = new Scene())
		{
			var overlay = scene.Add<SwitchRTT>("Snapshot", false);
			var texture = new Texture2D(200, 100);
			overlay.m_texture = texture;
			overlay.m_backToMenuCurve = AnimationCurve.Linear(0, 0, 1, 1);
			overlay.Enable();
			Scene.Frames(2, 0.25f);
			// GUI.DrawnTextures records each draw. The first entry's rect x is the overlay's slide
			// offset.
			Assert.Equal(0.0f, GUI.DrawnTextures[0].Key.x);

			overlay.StartAnimating();
			Scene.Frames(2, 0.25f);
			// Half a time unit into the slide, the overlay is drawn 50 to the side, still with the
			// same texture.
			Assert.Equal(50.0f, GUI.DrawnTextures[0].Key.x, 3);
			Assert.Same(texture, GUI.DrawnTextures[0].Value);
			Scene.Frames(2, 0.25f);
			Assert.False(overlay.gameObject.activeSelf);
			// When the slide ends, the overlay deactivates its own object and drops the texture
			// reference.
			Assert.Null(overlay.m_texture);

			overlay.m_texture = texture;
			overlay.Enable();
			Scene.Frames(1, 0.25f);
			// Enabling the overlay again starts it back at x = 0, so no slide progress carries
			// over.
			Assert.Equal(0.0f, GUI.DrawnTextures[0].Key.x);
		}
	}
}

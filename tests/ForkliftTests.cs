/*
 * Drives the forklift game's player rig through scripted frames and checks driving, fork, jump,
 * fuel, power-ups, cameras, revive, scene exits, sounds and other vehicles. Build loads the game
 * scene, hangs the forklift components with their wheels, fork joint and audio sources on the
 * player, and runs three frames. Each test then sets input axes or buttons, fakes ground contact
 * through Ground or raycasts through Physics.Raycaster, and advances time with Frames or Seconds.
 * It then asserts on torques, positions, materials and played clips. Calling Build again within a
 * test reloads the scene through the same GameScene, so a test can check what survives a new
 * start.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;

public class ForkliftTests : GameTest
{
    /// <summary>
    /// Kept across Build calls, so a second call reloads the scene through SceneManager instead of
    /// loading it anew.
    /// </summary>
    GameScene s;
    GameObject p;
    Rigidbody rb;
    ForkliftCarControl car;
    WheelCollider[] w;
    ConfigurableJoint joint;
    ForkliftFuel fuel;
    float F { get { return fuel.fuelRemain; } }
    MeshRenderer tank;
    MeshRenderer[] wheelR;
    AudioSource se, engine, forkSrc, brakeSrc, skidSrc;
    /// <summary>
    /// Each clip is its own object, so the Played counts and the clip checks below can tell them
    /// apart.
    /// </summary>
    static AudioClip C(string n) { return AudioClip.Create(n, 4410, 1, 44100, false); }
    readonly AudioClip jumpC = C("Jump"), landC = C("Land"), forkMove = C("ForkMove"), forkStop = C("ForkStop"), engineC = C("Engine"),
        brakeC = C("Brake"), brakeT = C("BrakeTerrain"), skidR = C("SkidRoad"), skidT = C("SkidTerrain");
    readonly Material normal = new Material("Normal"), red = new Material("Red");

    /// <summary>
    /// Physics.Raycaster is static, so the fake set by the revive test is cleared here before it
    /// can reach later tests.
    /// </summary>
    public override void Dispose() { Physics.Raycaster = null; base.Dispose(); }

    /// <summary>Four wheel colliders with their visual wheels under go; the front axle drives, the rear steers.</summary>
    static List<AxleInfo> Axles(GameObject go, out WheelCollider[] ws)
    {
        ws = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject a = Obj("WheelCollider" + i, go);
            // Even indices sit at x -0.8 and odd ones at 0.8, and indices 0 and 1 sit at z 1, so
            // ws[0] and ws[1] form the front (driving) axle and ws[2] and ws[3] the rear
            // (steering) one.
            a.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1f : -1f);
            ws[i] = Add<WheelCollider>(a);
            // This child renderer is the visual wheel: wheelR collects it, and the steering test
            // reads its angle through GetChild(0).
            Add<MeshRenderer>(Obj("Wheel" + i, a));
        }
        return new List<AxleInfo> { new AxleInfo { leftWheel = ws[0], rightWheel = ws[1], motor = true }, new AxleInfo { leftWheel = ws[2], rightWheel = ws[3], steering = true } };
    }

    /// <summary>Loads the game scene (again, for the next start) with the forklift rig on its player, then runs its starts.</summary>
    void Build()
    {
        // LoadScene only records the scene name; the Frames(1) lets the host run the pending load
        // before the new player is read from s.
        if (s == null) s = GameScene.Load();
        else { SceneManager.LoadScene("FactoryInside"); Frames(1); }
        se = s.title.seSource;
        p = s.player;
        rb = p.GetComponent<Rigidbody>();
        Add<BoxCollider>(p);
        engine = Add<AudioSource>(p);
        car = Add<ForkliftCarControl>(p, new { axleInfos = Axles(p, out w), maxMotorTorque = 300f, maxSteeringAngle = 30f, maxForwardVelocity = 5f, maxBackwardVelocity = 3f, downForceMlp = 1f, brakeMlp = 0.5f });
        GameObject fork = Obj("Fork", p);
        Add<Rigidbody>(fork);
        joint = Add<ConfigurableJoint>(fork, new { connectedBody = rb });
        forkSrc = Add<AudioSource>(fork);
        Add<ForkControl>(p, new { forkJoint = joint, minPosLimit = -1.5f, maxPosLimit = 0f, forkMoveSound = forkMove, forkStopSound = forkStop, audioSource = forkSrc });
        Add<CheckGrounding>(p);
        Add<ForkliftJump>(p, new { jumpSound = jumpC, groundingSound = landC });
        fuel = Add<ForkliftFuel>(p);
        tank = Add<MeshRenderer>(Obj("Tank", p));
        wheelR = w.Select(x => x.GetComponentInChildren<MeshRenderer>()).ToArray();
        Add<ForkliftCustomizer>(p, new { normalTankMat = normal, redTankMat = red, tankMeshRenderer = tank, normalWheelMat = normal, redWheelMat = red, wheelRenderers = wheelR });
        Add<ForkliftStuckRevive>(p, new { distance = 2f, layerMask = (LayerMask)1 });
        Add<EngineSound>(p, new { wheels = w, maxRpm = 300f, engineSound = engineC });
        GameObject sounds = Obj("Sounds", p);
        brakeSrc = Add<AudioSource>(sounds);
        skidSrc = Add<AudioSource>(sounds);
        Add<BrakeSound>(sounds, new { checkWheelCollider = w[0], audioSource = brakeSrc, brakeClip = brakeC, brakeOnTerrainClip = brakeT, carRigidbody = rb });
        Add<WheelSlipSound>(p, new { skidAudioSource = skidSrc, roadSkidClip = skidR, terrainSkidClip = skidT, targetWheels = w });
        Add<CenterOfMassSetting>(p, new { centerPos = new Vector3(0f, -0.5f, 0.3f) });
        // These three frames let the added components wake and start; they also burn idle fuel,
        // which the fuel test's margin allows for.
        Frames(3);
    }

    void Ground(Collider c, float slip = 0f)
    {
        // A null collider makes every wheel airborne; otherwise each wheel reports a hit on c with
        // the given sideways slip.
        foreach (WheelCollider x in w) { x.isGrounded = c != null; x.groundHit = new WheelHit { collider = c, sidewaysSlip = slip }; }
    }

    /// <summary>One physics frame at forward speed vz with the Gas axis at gas; gives the motor torque.</summary>
    float Motor(float gas, float vz)
    {
        // The Gas axis stays set after this returns, so later frames keep using it until a test
        // resets it.
        rb.velocity = new Vector3(0f, 0f, vz);
        Input.SetAxis("Gas", gas);
        Frames(1);
        return w[0].motorTorque;
    }

    static void Near(Vector3 e, Vector3 a) { Assert.True((e - a).magnitude < 1e-3f, e + " != " + a); }

    [Fact]
    public void GasSteeringAndBrakeDriveTheWheels()
    {
        Build();
        // Half right steering is 0.5 × maxSteeringAngle 30 = 15 degrees. It is expected as -15 on
        // the rear steering wheel and as 345 (360 − 15) on that wheel's visual child, while front
        // wheel 0 does not steer.
        Input.SetAxis("Horizontal", 0.5f);
        Assert.Equal(300f, Motor(1f, 0f));
        Assert.Equal(300f, w[1].motorTorque);
        Assert.Equal(0f, w[2].motorTorque);
        Assert.Equal(-15f, w[3].steerAngle);
        Assert.Equal(0f, w[0].steerAngle);
        Assert.Equal(345f, w[3].transform.GetChild(0).eulerAngles.y, 3);
        Input.SetAxis("Brake", 1f);
        Frames(1);
        Assert.All(w, x => Assert.Equal(800f, x.brakeTorque));
    }

    [Fact]
    public void SpeedLimitsGasWhileRollingBackAndTheParkingBrake()
    {
        Build();
        // With maxForwardVelocity 5 and maxBackwardVelocity 3, full gas gives 300 at 4 m/s forward
        // and 0 at 6. Reverse gas while still rolling forward at 4 gives half torque, −150.
        // Reverse gas gives −300 at −2 and 0 at −4, past 3. Forward gas while rolling back at −4
        // gives 150, so the limit only cuts torque in the direction being driven.
        Assert.Equal(300f, Motor(1f, 4f));
        Assert.Equal(0f, Motor(1f, 6f));
        Assert.Equal(-150f, Motor(-1f, 4f));
        Assert.Equal(-300f, Motor(-1f, -2f));
        Assert.Equal(0f, Motor(-1f, -4f));
        Assert.Equal(150f, Motor(1f, -4f));
        Input.SetAxis("Horizontal", 1f);
        // With controls locked, every wheel gets the full brake of 800 and the rear wheel gets no
        // steering despite Horizontal 1; unlocking releases the brake.
        GeneralGameManager.isLockControl = true;
        Motor(0f, 0f);
        Assert.All(w, x => Assert.Equal(800f, x.brakeTorque));
        Assert.Equal(0f, w[3].steerAngle);
        GeneralGameManager.isLockControl = false;
        Motor(0f, 0f);
        Assert.All(w, x => Assert.Equal(0f, x.brakeTorque));
    }

    [Fact]
    public void RiseAndFallMoveTheForkWithinItsLimits()
    {
        Build();
        Input.HoldButton("Rise", true);
        // Thirty frames of Rise move the target to −0.5, which is 60 frames per unit. The next 90
        // frames would reach −2 but stop at minPosLimit −1.5, where the move sound has ended and
        // the stop sound has played on the title's effect source.
        Frames(30);
        Assert.Equal(-0.5f, joint.targetPosition.y, 3);
        Assert.True(forkSrc.isPlaying);
        Frames(90);
        Assert.Equal(-1.5f, joint.targetPosition.y, 3);
        Assert.False(forkSrc.isPlaying);
        Assert.Equal(1, Played(forkSrc, forkMove));
        Assert.Equal(1, Played(se, forkStop));
        Input.HoldButton("Rise", false);
        Input.HoldButton("Fall", true);
        // Fall needs 90 of these 120 frames to go from −1.5 back to maxPosLimit 0, which plays the
        // second stop sound.
        Frames(120);
        Assert.Equal(0f, joint.targetPosition.y, 3);
        Assert.Equal(2, Played(se, forkStop));
        GeneralGameManager.isLockControl = true;
        Input.HoldButton("Fall", false);
        Input.HoldButton("Rise", true);
        Frames(10);
        Assert.Equal(0f, joint.targetPosition.y, 3);
    }

    [Fact]
    public void JumpWhenGroundedWaitTheCoolTimeAndLand()
    {
        Build();
        var road = Add<BoxCollider>(Obj("Road"));
        Ground(road);
        Press("Jump");
        // The jump is expected to set an upward speed of 4 right after the press.
        Assert.Equal(4f, rb.velocity.y, 3);
        Assert.Equal(1, Played(se, jumpC));
        // Twenty airborne frames, followed by contact again at zero velocity, should give exactly
        // one landing sound.
        Ground(null);
        Frames(20);
        Ground(road);
        rb.velocity = Vector3.zero;
        Frames(1);
        Assert.Equal(1, Played(se, landC));
        // A press right after landing is expected to do nothing; after Seconds(1.5f) the next
        // press jumps again.
        Press("Jump");
        Assert.Equal(1, Played(se, jumpC));
        Seconds(1.5f);
        Press("Jump");
        Assert.Equal(2, Played(se, jumpC));
    }

    [Fact]
    public void NoJumpWhilePausedOrLocked()
    {
        Build();
        Ground(Add<BoxCollider>(Obj("Road")));
        // The first Pause press pauses and the second resumes; the jump pressed while paused and
        // the one pressed while locked should both do nothing.
        Press("Pause");
        Assert.True(PauseManager.Instance.isPause);
        Press("Jump");
        Press("Pause");
        GeneralGameManager.isLockControl = true;
        Press("Jump");
        Assert.Equal(0, Played(se, jumpC));
        Assert.Equal(0f, rb.velocity.y);
    }

    [Fact]
    public void FuelBurnsIdlingAndByMotorRefillsAndIsSaved()
    {
        Build();
        float f = F;
        // One idle frame is expected to burn 0.01, and one full-gas frame 0.6.
        Frames(1);
        Assert.Equal(f - 0.01f, F, 2);
        f = F;
        Motor(1f, 0f);
        Assert.Equal(f - 0.6f, F, 2);
        // Traced from f, the level is −0.6 after the gas frame and −1000.6 after consuming 1000.
        // It is then −990.6 after RefillFuel(600f), a rise of 10.
        fuel.ConsumeFuel(1000f);
        Assert.Equal(f - 1000.6f, F, 2);
        fuel.RefillFuel(600f);
        Assert.Equal(f - 990.6f, F, 2);
        fuel.Save();
        f = F;
        // Gas is reset so that the reloaded scene's frames burn only idle fuel: the load frame
        // plus Build's three, 4 × 0.01 = 0.04. That fits inside the 0.05 margin, which shows the
        // saved level came back.
        Input.SetAxis("Gas", 0f);
        Build();
        Assert.InRange(F, f - 0.05f, f);
    }

    [Fact]
    public void FuelStaysWithinTheTank()
    {
        Build();
        // Refill stops at the 50000 tank size and consumption stops at 0; a gas frame on an empty
        // tank leaves it at 0.
        fuel.RefillFuel(6000f);
        Assert.Equal(50000f, F);
        fuel.ConsumeFuel(60000f);
        Assert.Equal(0f, F);
        Motor(1f, 0f);
        Assert.Equal(0f, F);
    }

    [Fact]
    public void PowerUpsChangeTheForkliftAndAreRestoredAtTheNextStart()
    {
        Build();
        Assert.Same(normal, tank.sharedMaterial);
        var c = p.GetComponent<ForkliftCustomizer>();
        c.PowerUpTank();
        c.PowerUpJump();
        Assert.Same(red, tank.sharedMaterial);
        // After the rebuild both power-ups come back: a red tank and red wheels, a forward limit
        // between 7.5 and 8.5 instead of 5, and a jump of 7 instead of 4.
        Build();
        Assert.Same(red, tank.sharedMaterial);
        Assert.All(wheelR, r => Assert.Same(red, r.sharedMaterial));
        Assert.Equal(300f, Motor(1f, 7.5f));
        Assert.Equal(0f, Motor(1f, 8.5f));
        Ground(Add<BoxCollider>(Obj("Road")));
        rb.velocity = Vector3.zero;
        Press("Jump");
        Assert.Equal(7f, rb.velocity.y, 3);
    }

    [Fact]
    public void SwitchCamCyclesTheForkCamerasBackToTheDefault()
    {
        Build();
        // Each SwitchCam press steps through camera 0, camera 1, none, then camera 0 again;
        // SetDefaultCam turns them all off.
        Press("SwitchCam");
        Assert.True(s.forkCams[0].activeSelf);
        Press("SwitchCam");
        Assert.False(s.forkCams[0].activeSelf);
        Assert.True(s.forkCams[1].activeSelf);
        Press("SwitchCam");
        Assert.All(s.forkCams, c => Assert.False(c.activeSelf));
        Press("SwitchCam");
        Assert.True(s.forkCams[0].activeSelf);
        PlayerManager.Instance.SetDefaultCam();
        Assert.All(s.forkCams, c => Assert.False(c.activeSelf));
    }

    [Fact]
    public void ReviveMovesTheForkliftToTheFarthestFreeSpotButNotWhileTalking()
    {
        Build();
        // Rays pointing mostly toward −x (direction.x below −0.5) miss, and every other ray hits
        // at 0.5, so only the −x side is free.
        Physics.Raycaster = (ray, d, m) => ray.direction.x < -0.5f ? (RaycastHit?)null : new RaycastHit { point = ray.GetPoint(0.5f), distance = 0.5f };
        var button = Add<ReviveStuckButton>(Obj("ReviveButton", s.pauseCanvas));
        // While the talk window shows, Selected leaves the forklift at its start (10, 0, 5). After
        // Close it moves to (8, 1, 5), which is 2 (the distance field) toward −x and 1 up.
        TalkWindowManager.Instance.SetMessage("Hey");
        TalkWindowManager.Instance.Show();
        button.Selected();
        Near(new Vector3(10f, 0f, 5f), p.transform.position);
        TalkWindowManager.Instance.Close();
        button.Selected();
        Near(new Vector3(8f, 1f, 5f), p.transform.position);
    }

    [Fact]
    public void TheHellHolePutsThePlayerBackAtStartPosition0()
    {
        Build();
        p.transform.position = new Vector3(3f, -40f, 3f);
        rb.velocity = new Vector3(0f, -30f, 0f);
        // The trigger is sent by hand with the player's collider. Velocity is cleared at once, and
        // the move back to start position (10, 0, 5) shows a frame later.
        Add<HellHole>(Obj("HellHole")).gameObject.SendMessage("OnTriggerEnter", p.GetComponent<Collider>());
        Assert.Equal(Vector3.zero, rb.velocity);
        Frames(1);
        Near(new Vector3(10f, 0f, 5f), p.transform.position);
    }

    [Fact]
    public void TheSavedPositionIsRestoredOnceOnContinueThenTheEntryPointIsUsedAndSaved()
    {
        // The saved scene, position and angle set before the first Build are restored. After
        // SetNextScenePosNum(1), the second Build uses entry point 1 at (−20, 0, 40), facing 90,
        // and writes it back to the prefs.
        ObscuredPrefs.SetString("PlayerStartScene_", "FactoryInside");
        ObscuredPrefs.SetVector3("PlayerStartPos_", new Vector3(3f, 0f, 7f));
        ObscuredPrefs.SetVector3("PlayerStartAngle_", new Vector3(0f, 45f, 0f));
        Build();
        Near(new Vector3(3f, 0f, 7f), p.transform.position);
        Assert.Equal(45f, p.transform.eulerAngles.y, 3);
        GeneralGameManager.SetNextScenePosNum(1);
        Build();
        Near(new Vector3(-20f, 0f, 40f), p.transform.position);
        Assert.Equal(90f, p.transform.eulerAngles.y, 3);
        Near(new Vector3(-20f, 0f, 40f), ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero));
        Assert.Equal(90f, ObscuredPrefs.GetVector3("PlayerStartAngle_", Vector3.zero).y, 3);
    }

    SceneExit Exit(GameObject dialog)
    {
        SceneExit exit = Add<SceneExit>(Obj("Exit"), new { nextSceneName = "Warehouse", nextScenePosNum = 1, dialogCanvas = dialog });
        // One frame lets the exit start before the player's collider is sent into its trigger.
        Frames(1);
        exit.gameObject.SendMessage("OnTriggerEnter", p.GetComponent<Collider>());
        return exit;
    }

    [Fact]
    public void TheSceneExitFadesOutAndLoadsTheNextSceneAtItsEntryPoint()
    {
        Build();
        // Warehouse is built by the same builder, so the loaded scene has a player at entry point
        // 1 to check.
        Engine.SceneBuilders["Warehouse"] = Engine.SceneBuilders["FactoryInside"];
        Exit(Obj("ExitDialog", s.missionCanvas));
        Assert.True(ScreenFadeCanvas.Instance.isFading);
        // After 0.6 s of fade the scene has switched; 1.1 s more ends the loading and brings the
        // fade alpha back to 0.
        Seconds(0.6f);
        Assert.Equal("Warehouse", SceneManager.GetActiveScene().name);
        Seconds(1.1f);
        Near(new Vector3(-20f, 0f, 40f), s.player.transform.position);
        Assert.False(SceneLoading.Instance.isLoading);
        Assert.Equal(0f, s.title.fadeGroup.alpha);
    }

    [Fact]
    public void DuringAMissionTheExitShowsItsDialogAndCloseDialogClosesIt()
    {
        Build();
        var mission = Add<MissionControl>(Obj("Mission"));
        mission.enabled = false;
        // With a current mission set, the exit opens its dialog and locks control instead of
        // loading.
        MissionManager.Instance.SetCurrentMissionControl(mission);
        GameObject dialog = Obj("ExitDialog", s.missionCanvas);
        SceneExit exit = Exit(dialog);
        Assert.True(dialog.activeSelf);
        Assert.False(GeneralGameManager.IsControlEnable());
        // A second later the scene is unchanged. CloseDialog then hides the dialog, frees control
        // and plays Confirm as the effect source's last clip.
        Seconds(1f);
        Assert.Equal("FactoryInside", SceneManager.GetActiveScene().name);
        exit.CloseDialog();
        Assert.False(dialog.activeSelf);
        Assert.True(GeneralGameManager.IsControlEnable());
        Assert.Equal("Confirm", se.played[^1].name);
    }

    [Fact]
    public void EnginePitchBrakeAndSlipSoundsBySurface()
    {
        Build();
        // At rest the pitch is 0.65; with every wheel at maxRpm 300, 120 frames bring it to 1.1.
        Assert.Equal(0.65f, engine.pitch, 3);
        Assert.True(engine.isPlaying && engine.loop && engine.clip == engineC);
        foreach (WheelCollider x in w) x.rpm = 300f;
        Frames(120);
        Assert.Equal(1.1f, engine.pitch, 2);
        var dirt = Add<BoxCollider>(Obj("Dirt"));
        // The Terrain tag selects the terrain clips; the road collider keeps the default Untagged
        // tag.
        dirt.tag = "Terrain";
        Ground(Add<BoxCollider>(Obj("Road")), 0.5f);
        Input.SetAxis("Brake", 1f);
        Motor(0f, 5f);
        Assert.True(brakeSrc.isPlaying && brakeSrc.clip == brakeC);
        Assert.True(skidSrc.isPlaying && skidSrc.clip == skidR);
        Ground(dirt, 0.5f);
        Motor(0f, 5f);
        Assert.True(brakeSrc.clip == brakeT && skidSrc.clip == skidT);
        // Releasing the brake with no slip fades both sources: they are partway down after 6
        // frames and stopped after 12 more, with the road brake clip played once in all.
        Input.SetAxis("Brake", 0f);
        Ground(dirt);
        Frames(6);
        Assert.InRange(brakeSrc.volume, 0.1f, 0.9f);
        Assert.InRange(skidSrc.volume, 0.1f, 0.9f);
        Frames(12);
        Assert.False(brakeSrc.isPlaying || skidSrc.isPlaying);
        Assert.Equal(1, Played(brakeSrc, brakeC));
        // CenterOfMassSetting should have put its centerPos on the rigidbody.
        Near(new Vector3(0f, -0.5f, 0.3f), rb.centerOfMass);
    }

    [Fact]
    public void CollisionSoundOnceParticleAtTheContactAndTheBlinkerWhileItsNpcTalks()
    {
        Build();
        GameObject crate = Obj("Crate");
        AudioClip bang = C("Bang");
        Add<CollisionSoundPlayer>(crate, new { clip = bang });
        Add<CollisionPerticleEmitter>(crate, new { particlePf = Engine.Asset("Spark") });
        var hit = new Collision { collider = p.GetComponent<Collider>(), contacts = new[] { new ContactPoint { point = new Vector3(1f, 2f, 3f) } } };
        // The first hit comes before Seconds(1.1f) and makes no spark. Three hits in all play the
        // bang once, and the spark clone sits at the contact point.
        crate.SendMessage("OnCollisionEnter", hit);
        Assert.Null(GameObject.Find("Spark(Clone)"));
        Seconds(1.1f);
        crate.SendMessage("OnCollisionEnter", hit);
        crate.SendMessage("OnCollisionEnter", hit);
        Assert.Equal(1, Played(se, bang));
        Near(new Vector3(1f, 2f, 3f), GameObject.Find("Spark(Clone)").transform.position);

        GameObject npc = Obj("Npc");
        var light = Add<MeshRenderer>(npc);
        light.sharedMaterial = new Material("Light");
        // The emission starts white. While the NPC is the talk object, its red channel should
        // swing below 0.5 and above 1 within 30 frames, and read 1.5 a second later.
        light.sharedMaterial.SetColor("_EmissionColor", Color.white);
        Add<ForkliftLightBlinker>(npc, new { meshRenderer = light });
        TalkWindowManager.Instance.SetTalkObject(npc);
        TalkWindowManager.Instance.SetMessage("Hello there!");
        TalkWindowManager.Instance.Show();
        var seen = new List<float>();
        for (int i = 0; i < 30; i++) { Frames(1); seen.Add(light.material.GetColor("_EmissionColor").r); }
        Assert.True(seen.Min() < 0.5f && seen.Max() > 1f);
        Seconds(1f);
        Assert.Equal(1.5f, light.material.GetColor("_EmissionColor").r, 2);
    }

    [Fact]
    public void OtherVehiclesDriveAndTheDeliveredCarDrivesOffAndHides()
    {
        Build();
        GameObject ai = Obj("AiForklift");
        Add<Rigidbody>(ai);
        Add<AiForkliftControl>(ai, new { torque = 150f, axleInfos = Axles(ai, out WheelCollider[] aw) });
        GameObject mission = Obj("Mission");
        GameObject goal = Obj("DeliveryGoal", mission);
        goal.transform.position = new Vector3(50f, 0f, 20f);
        Add<MissionControl>(mission, new { deliveryGoalObj = goal }).enabled = false;
        GameObject truck = Obj("Truck", mission);
        Add<Rigidbody>(truck);
        var cc = Add<CommonCarControl>(truck, new { steeringRate = 0.5f, brakeRate = 1f, maxSteeringAngle = 40f, speedLimit = 10f, axleInfos = Axles(truck, out WheelCollider[] tw) });
        var delivered = Add<DeliveryItemCar>(truck, new { commonCarControl = cc });
        // After one frame the AI forklift drives its front wheels at its torque of 150 without
        // steering. The parked truck has no motor, steers 20 (0.5 × 40) and brakes at 500.
        Frames(1);
        Assert.Equal(150f, aw[0].motorTorque);
        Assert.Equal(0f, aw[3].steerAngle);
        Assert.Equal(0f, tw[0].motorTorque);
        Assert.Equal(20f, tw[3].steerAngle);
        Assert.Equal(500f, tw[0].brakeTorque);
        // ClearFirstTime puts the truck at the goal. After 2.05 s it drives with 200 and no rear
        // brake, cuts the motor at 11 (above its speedLimit of 10), and is hidden 3 s later.
        delivered.ClearFirstTime();
        Near(goal.transform.position, truck.transform.position);
        Seconds(2.05f);
        Assert.Equal(200f, tw[0].motorTorque);
        Assert.Equal(0f, tw[2].brakeTorque);
        truck.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 11f);
        Frames(1);
        Assert.Equal(0f, tw[0].motorTorque);
        Seconds(3f);
        Assert.False(truck.activeSelf);
    }
}

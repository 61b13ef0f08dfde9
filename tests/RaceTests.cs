/*
 * Runs xUnit tests against a stepped Unity-style simulation: each test gets a cleared Engine,
 * builds a fresh RaceScene, sets sliders, PlayerPrefs or transforms, advances frames with
 * Engine.Step and checks the car, timer, checkpoints and helper components. Engine, PlayerPrefs
 * and Time are static, so the assembly attribute turns off parallel runs to keep tests from
 * sharing that state. Timings below rely on each step adding 0.02 s of race time, as the timer
 * test shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a cleared engine.</summary>
public abstract class EngineTest
{
    /// <summary>
    /// The base constructor body runs before the RaceTests constructor body, so the engine is
    /// cleared before RaceScene creates its objects and state left by an earlier test cannot leak
    /// in.
    /// </summary>
    protected EngineTest()
    {
        Engine.Clear();
    }

    /// <summary>
    /// Advances the simulation frame by frame; zero or a negative count steps nothing.
    /// </summary>
    protected static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }
}

public class RaceTests : EngineTest
{
    RaceScene scene;

    public RaceTests()
    {
        scene = new RaceScene();
    }

    /// <summary>
    /// GameObject.Find returns null for an unknown name, so a misspelt tire name fails here with a
    /// NullReferenceException rather than in an assertion.
    /// </summary>
    static Rigidbody Tire(string name) => GameObject.Find(name).GetComponent<Rigidbody>();

    [Fact]
    public void DrivingSpinsTheWheelsUpToTheChassisCapAndSteersTheFrontHubs()
    {
        scene.input.throttleSlider.value = 1;
        scene.throttle.SetBool(true);
        scene.input.steeringSlider.value = 0.5f;
        scene.steering.SetBool(true);
        // Three frames only start the spin, so the speed must be moving yet still under the cap of
        // 40.
        Steps(3);
        Rigidbody wheel = Tire("TireBL");
        Assert.InRange(wheel.angularVelocity.magnitude, 0.1f, 40);
        // After 200 more frames the wheel sits exactly at the cap of 40 for chassis type 0, and a
        // steering value of 0.5 has turned the front-left hub to 15 degrees.
        Steps(200);
        Assert.Equal(40, wheel.angularVelocity.magnitude, 3);
        Assert.Equal(1.5f, scene.motor.source1.pitch, 3);
        Assert.Equal(15, GameObject.Find("FLSteering").GetComponent<ConfigurableJoint>().targetRotation.eulerAngles.z, 2);
        // With no prefs set, car 0 keeps its default lowered centre of mass of -0.6 and its first
        // car type.
        Assert.Equal(new Vector3(0, -0.6f, 0), scene.controls.mainRigidbody.centerOfMass);
        Assert.True(scene.controls.carTypes[0].activeSelf);
        Assert.False(scene.controls.carTypes[1].activeSelf);
    }

    [Fact]
    public void PartsAreLoadedFromThePrefsOfTheCurrentCar()
    {
        // Prefs keys carry the current car number as a prefix, so the "2…" keys pick part 1 for
        // car 2 while the "0bodyType" value must be ignored.
        PlayerPrefs.SetInt("currentCar", 2);
        foreach (string part in new[] { "chassisType", "bodyType", "spoilerType", "rimType" })
            PlayerPrefs.SetInt("2" + part, 1);
        PlayerPrefs.SetInt("0bodyType", 0);
        Engine.Step();
        Controls car = scene.controls;
        Assert.False(car.carTypes[0].activeSelf);
        Assert.True(car.carTypes[1].activeSelf);
        // The chosen body mesh feeds both the visible filter and the collider; chassis 1 raises
        // the wheel cap from 40 to 60.
        Assert.Same(car.carParts.bodies[1], car.bodyFilter.mesh);
        Assert.Same(car.carParts.bodies[1], car.bodyCollider.sharedMesh);
        Assert.Same(car.carParts.spoilers[1], car.spoilerCollider.sharedMesh);
        Assert.All(car.rimFilters, f => Assert.Same(car.carParts.rims[1], f.mesh));
        Assert.Equal(60, Tire("TireFR").maxAngularVelocity);
    }

    [Fact]
    public void AMicroCarIsHalfSizeWithAHigherCapAndASixthOfTheLoweredCentre()
    {
        // Current car defaults to 0 here, so the "0micro" key applies: scale 0.5, cap 40 × 1.9 =
        // 76 and a centre of -0.6 / 6 = -0.1 on both bodies.
        PlayerPrefs.SetInt("0micro", 1);
        Engine.Step();
        Assert.Equal(Vector3.one * 0.5f, scene.controls.driftController.transform.localScale);
        Assert.Equal(40 * 1.9f, Tire("TireFL").maxAngularVelocity, 3);
        Assert.Equal(new Vector3(0, -0.1f, 0), scene.controls.mainRigidbody.centerOfMass);
        Assert.Equal(new Vector3(0, -0.1f, 0), scene.controls.driftController.centerOfMass);
    }

    /// <summary>
    /// Places the car at a height, holds a throttle value for two frames, then sets a forward speed
    /// and steps once; the assertions read the returned x velocity as the brake's push, zero when
    /// none acts.
    /// </summary>
    float BrakePush(float throttle, float forwardSpeed, float height)
    {
        Rigidbody body = scene.controls.mainRigidbody;
        body.transform.position = Vector3.up * height;
        scene.input.throttleSlider.value = throttle;
        scene.throttle.SetBool(true);
        Steps(2);
        body.velocity = body.transform.TransformDirection(Vector3.forward) * forwardSpeed;
        Engine.Step();
        return body.velocity.x;
    }

    [Fact]
    public void TheBrakeActsOnlyOnTheGroundWithReverseInputWhileMovingForward()
    {
        // Only the first case meets every condition; the others lift the car, give forward
        // throttle or drive backwards.
        Assert.True(BrakePush(-1, 5, 0) > 0);
        Assert.Equal(0, BrakePush(-1, 5, 5));
        Assert.Equal(0, BrakePush(1, 5, 0));
        Assert.Equal(0, BrakePush(-1, -5, 0));
    }

    [Fact]
    public void UpsideDownSwapsTheBodyMaterialOnChangeAndALongSwipeFlipsTheCar()
    {
        Controls car = scene.controls;
        car.flipOverUp = 10;
        Engine.Step();
        // No roof is over the car yet, so no material has been assigned.
        Assert.Null(car.bodyCollider.sharedMaterial);
        // A layer-8 collider placed just above the car makes the next frame detect it as upside
        // down.
        GameObject roof = new GameObject("Roof") { layer = 8 };
        roof.AddComponent<Collider>();
        roof.transform.position = new Vector3(0, 0.7f, 0);
        roof.transform.localScale = new Vector3(1, 0.2f, 1);
        Engine.Step();
        Assert.True(car.upsideDown);
        Assert.Same(car.normal, car.bodyCollider.sharedMaterial);
        Assert.True(car.flipOverAnim.activeSelf);
        // Clearing the material shows it is set only when the upside-down state changes, not every
        // frame.
        car.bodyCollider.sharedMaterial = null;
        Engine.Mouse(Vector3.zero, true);
        Engine.Step();
        // A 30-unit drag is too short to flip: no material change and no upward velocity.
        Engine.Mouse(new Vector3(30, 0, 0), true);
        Steps(2);
        Assert.Null(car.bodyCollider.sharedMaterial);
        Assert.Equal(0, car.driftController.velocity.y);
        // Dragging on to 100 units is long enough to launch the car upward.
        Engine.Mouse(new Vector3(100, 0, 0), true);
        Steps(2);
        Assert.True(car.driftController.velocity.y > 0);
        // Removing the roof switches the car back, giving the slide material and hiding the
        // animation.
        roof.SetActive(false);
        Engine.Step();
        Assert.Same(car.slide, car.bodyCollider.sharedMaterial);
        Assert.False(car.flipOverAnim.activeSelf);
    }

    [Fact]
    public void AReleasedSliderEasesBackWhileAHeldOneStays()
    {
        scene.input.throttleSlider.value = 1;
        scene.throttle.SetBool(true);
        // The throttle axis is marked as held while steering is left released.
        scene.input.SetAxis1(true);
        scene.input.steeringSlider.value = 1;
        Engine.Step();
        Assert.Equal(1, scene.input.axis1);
        Assert.True(scene.input.onAxis1);
        Assert.False(scene.input.onAxis2);
        // One frame eases the released steering slider from 1 to 0.9, and 100 frames bring it to
        // almost 0 while the held throttle stays at 1.
        Assert.Equal(0.9f, scene.input.steeringSlider.value, 4);
        Steps(100);
        Assert.Equal(1, scene.input.throttleSlider.value);
        Assert.InRange(scene.input.axis2, 0, 0.01f);
    }

    [Fact]
    public void TheRaceTimeRunsUntilEveryCheckpointIsPassed()
    {
        // Ten frames at 0.02 s each give a race time of 0.20.
        Steps(10);
        Assert.Equal(3, scene.timer.totalCheckpoints);
        Assert.Equal("0.20", scene.timer.timeText.text);
        for (int i = 0; i < 3; i++) scene.Pass(i);
        // With all three checkpoints passed the timer stops, so ten more frames leave the text at
        // 0.20.
        Steps(10);
        Assert.Equal(3, scene.timer.passedCheckpoints);
        Assert.Equal("0.20", scene.timer.timeText.text);
        Assert.All(scene.checkpoints, c => Assert.Equal(Color.green, c.mat.materials[1].color));
        Assert.All(scene.checkpoints, c => Assert.True(c.ding.isPlaying));
    }

    [Fact]
    public void ACheckpointCountsOnceAndSoundFxOneKeepsItSilent()
    {
        // A SoundFX value of 1 mutes the checkpoint sound; passing the same checkpoint twice still
        // counts once.
        PlayerPrefs.SetInt("SoundFX", 1);
        Engine.Step();
        scene.Pass(0);
        scene.Pass(0);
        Assert.Equal(1, scene.timer.passedCheckpoints);
        Assert.False(scene.checkpoints[0].ding.isPlaying);
    }

    [Fact]
    public void RestartPutsTheCarBackBesideTheStartAndRestartsTheRace()
    {
        Steps(5);
        scene.Pass(1);
        Rigidbody car = scene.controls.mainRigidbody;
        car.transform.position = new Vector3(5, 0, 9);
        car.velocity = Vector3.one;
        scene.restart.startPosOffset = 1.3f;
        // OnClick is delayed 0.1 s; six frames give 0.12 s, enough for it to fire.
        scene.restart.Invoke("OnClick", 0.1f);
        Steps(6);
        // The car returns to the start shifted sideways by the 1.3 offset, with velocity, passed
        // count and time reset and checkpoint 1 back to red on the map.
        Assert.Equal(new Vector3(1.3f, 0, 0), car.transform.position);
        Assert.Equal(Vector3.zero, car.velocity);
        Assert.Equal(0, scene.timer.passedCheckpoints);
        Assert.True(scene.timer.raceTime < 0.1f);
        Assert.Equal(Color.red, scene.checkpoints[1].mapMat.material.color);
    }

    [Fact]
    public void RestartInFreeRoamMovesTheCarWithoutATimer()
    {
        // Without a race timer the restart only moves the car, and a direct call needs no frame
        // step.
        scene.restart.raceTimer = null;
        scene.restart.start.position = new Vector3(2, 0, 0);
        scene.controls.transform.position = new Vector3(9, 9, 9);
        scene.restart.OnClick();
        Assert.Equal(new Vector3(2, 0, 0), scene.controls.transform.position);
    }

    [Fact]
    public void PauseStopsTheRaceAndResumeRunsItAgain()
    {
        Steps(5);
        // The same button toggles pause; while time scale is 0, frames leave the race text
        // unchanged.
        scene.pause.OnClick(scene.pause.pauseButton);
        Assert.Equal(0, Time.timeScale);
        Assert.True(scene.pause.pauseMenu.activeSelf);
        string time = scene.timer.timeText.text;
        Steps(5);
        Assert.Equal(time, scene.timer.timeText.text);
        scene.pause.OnClick(scene.pause.pauseButton);
        Assert.Equal(1, Time.timeScale);
        Assert.False(scene.pause.pauseMenu.activeSelf);
    }

    [Fact]
    public void TheBoosterPushesOnlyABodyTaggedPlayer()
    {
        BoosterTrack booster = new GameObject("Booster").AddComponent<BoosterTrack>();
        booster.boostForce = 100;
        booster.transform.rotation = Quaternion.Euler(0, 90, 0);
        Rigidbody other = new GameObject("Crate").AddComponent<Rigidbody>();
        // The crate has no Player tag, so it gets no push.
        booster.gameObject.SendMessage("OnTriggerEnter", other.gameObject.AddComponent<Collider>());
        booster.gameObject.SendMessage("OnTriggerEnter", scene.controls.bodyCollider);
        Assert.Equal(Vector3.zero, other.velocity);
        booster.gameObject.SendMessage("OnTriggerEnter", scene.controls.mainRigidbody.gameObject.AddComponent<Collider>());
        // Only the tagged main body receives the boost, ending with a velocity of (0, 0, 2).
        Assert.Equal(new Vector3(0, 0, 2), scene.controls.mainRigidbody.velocity);
    }

    [Fact]
    public void CollisionFlagIsSetOnContactOnly()
    {
        CheckCollision check = new GameObject("Car").AddComponent<CheckCollision>();
        // Enter sets the flag and Stay clears it, so it is true only on the frame of first
        // contact.
        check.gameObject.SendMessage("OnCollisionEnter", new Collision());
        Assert.True(check.colliding);
        check.gameObject.SendMessage("OnCollisionStay", new Collision());
        Assert.False(check.colliding);
    }

    [Fact]
    public void MoveToSlidesAfterItsDelayAndRemovesItselfAtStopDelay()
    {
        MoveTo move = new GameObject("Panel").AddComponent<MoveTo>();
        move.position = new Vector3(10, 0, 0);
        move.delay = 0.1f;
        move.stopDelay = 0.3f;
        move.time = 5;
        // Four frames are 0.08 s, still inside the 0.1 s delay, so the panel has not moved.
        Steps(4);
        Assert.Equal(Vector3.zero, move.transform.localPosition);
        // By 0.18 s the slide toward x = 10 has begun, but over a 5 s duration it is far from
        // done.
        Steps(5);
        float x = move.transform.localPosition.x;
        Assert.InRange(x, 0.1f, 9.9f);
        // At 0.38 s, past the 0.3 s stop delay, the component has removed itself before the panel
        // reached its target.
        Steps(10);
        Assert.Null(move.gameObject.GetComponent<MoveTo>());
        Assert.True(move.transform.localPosition.x < 10);
    }
}

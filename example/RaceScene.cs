/*
 * Builds by hand the object graph a race scene would hold: a ground on layer 8, a car with its
 * Controls, two chassis of four wheel bodies each, the throttle and steering sliders, engine
 * sound, a timer with three checkpoints, and restart and pause canvases. Each component is added
 * first and filled after. So an Awake, which runs inside AddComponent, sees its fields still
 * unset, while Start, which the first Engine.Step runs, sees them filled. Pass imitates driving
 * through a checkpoint by sending the trigger message by hand.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the race scene: builds and wires the objects that the scene would hold.
/// </summary>
public class RaceScene
{
    public Controls controls;
    public InputHandler input;
    public CenterSlider throttle, steering;
    public MotorSound motor;
    public Timer timer;
    public CheckPoint[] checkpoints = new CheckPoint[3];
    public Restart restart;
    public PauseMenu pause;

    /// <summary>
    /// Returns the new component after its Awake has run. The parent setter keeps world position,
    /// and a new object sits at the origin, so a child made here lies at the world origin whatever
    /// its parent's position.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    public RaceScene()
    {
        // Layer 8 is the layer selected by the mask 1 << 8, which is 256, that is given to
        // controls.layerMask below.
        GameObject ground = new GameObject("Ground") { layer = 8 };
        ground.AddComponent<Collider>();
        ground.transform.localScale = new Vector3(100, 1, 100);
        ground.transform.position = new Vector3(0, -0.6f, 0);

        CarParts parts = Add<CarParts>("CarParts");
        parts.gameObject.tag = "CarParts";
        parts.bodies = new[] { new Mesh { name = "body0" }, new Mesh { name = "body1" } };
        parts.spoilers = new[] { new Mesh { name = "spoiler0" }, new Mesh { name = "spoiler1" } };
        parts.rims = new[] { new Mesh { name = "rim0" }, new Mesh { name = "rim1" } };

        // Restart.OnClick finds the car by this Player tag.
        GameObject car = new GameObject("Car") { tag = "Player" };
        // The model's local back points down, as the ground ray expects.
        car.transform.rotation = Quaternion.Euler(-90, 0, 0);
        controls = car.AddComponent<Controls>();
        controls.mainRigidbody = car.AddComponent<Rigidbody>();
        controls.carParts = parts;
        controls.speeds = new float[] { 40, 60 };
        controls.groundRayLength = new float[] { 0.5f, 0.5f };
        controls.motorForce = 20;
        controls.steeringAngle = 30;
        controls.brakeForce = 50;
        controls.throttleRotation = 1;
        controls.flipOverDelta = 50;
        controls.lowerCenterOfMass = new Vector3(0, -0.6f, 0);
        controls.layerMask = 1 << 8;
        controls.normal = new PhysicMaterial();
        controls.slide = new PhysicMaterial();
        controls.bodyFilter = Add<MeshFilter>("Body", car.transform);
        controls.bodyCollider = controls.bodyFilter.gameObject.AddComponent<MeshCollider>();
        controls.spoilerFilter = Add<MeshFilter>("Spoiler", car.transform);
        controls.spoilerCollider = controls.spoilerFilter.gameObject.AddComponent<MeshCollider>();
        controls.driftController = Add<Rigidbody>("Drift", car.transform);
        controls.driftRotater = controls.driftController.gameObject.AddComponent<ConfigurableJoint>();
        controls.normalRotation = Add<Transform>("NormalRotation", car.transform);
        controls.debugDirection = Add<Transform>("DebugDirection", car.transform);
        controls.debugDriftDirection = Add<Transform>("DebugDriftDirection", car.transform);
        controls.flipOverAnim = new GameObject("FlipOverAnim");
        // Starts inactive, so GameObject.Find and the engine's frame loop skip it until something
        // activates it.
        controls.flipOverAnim.SetActive(false);

        // Each chassis holds its own hubs and wheels under the names that StartCar finds.
        string[] tires = { "TireFR", "TireFL", "TireBR", "TireBL" };
        controls.carTypes = new GameObject[2];
        // Eight slots, one per wheel of both chassis, indexed chassis * 4 + wheel.
        controls.rimFilters = new MeshFilter[8];
        motor = car.AddComponent<MotorSound>();
        motor.wheels = new Rigidbody[4];
        for (int c = 0; c < 2; c++)
        {
            Transform chassis = new GameObject("Chassis" + c).transform;
            chassis.parent = car.transform;
            controls.carTypes[c] = chassis.gameObject;
            Add<ConfigurableJoint>("FLSteering", chassis);
            Add<ConfigurableJoint>("FRSteering", chassis);
            for (int w = 0; w < 4; w++)
            {
                Rigidbody wheel = Add<Rigidbody>(tires[w], chassis);
                // For chassis 1's fourth wheel, TireBL, c = 1 and w = 3 give slot 7, the last one.
                controls.rimFilters[c * 4 + w] = wheel.gameObject.AddComponent<MeshFilter>();
                // motor.wheels gets only chassis 0's four wheels.
                if (c == 0) motor.wheels[w] = wheel;
            }
        }

        input = Add<InputHandler>("Controls");
        input.snapAnalogSpeed = 5;
        input.throttleSlider = Add<Slider>("Throttle");
        input.steeringSlider = Add<Slider>("Steering");
        controls.input = input;
        throttle = input.throttleSlider.gameObject.AddComponent<CenterSlider>();
        throttle.slider = input.throttleSlider;
        steering = input.steeringSlider.gameObject.AddComponent<CenterSlider>();
        steering.slider = input.steeringSlider;
        // Both CenterSliders share the one InputHandler, which Controls also reads through
        // controls.input.
        throttle.input = steering.input = input;

        motor.parent = controls.mainRigidbody;
        motor.rcControls = controls;
        motor.source1 = Add<AudioSource>("MotorAudio");
        motor.source2 = motor.source1.gameObject.AddComponent<AudioSource>();
        motor.pitchMult = 1;
        motor.pitchStart = 0.5f;
        motor.volumeMult = 1;
        motor.rollingPitchMult = 0.05f;
        motor.rollingVolumeMult = 0.05f;

        timer = Add<Timer>("Timer");
        timer.timeText = Add<Text>("TimeText");
        for (int i = 0; i < checkpoints.Length; i++)
        {
            CheckPoint checkpoint = Add<CheckPoint>("CheckPoint" + i);
            checkpoint.raceTimer = timer;
            checkpoint.mat = checkpoint.gameObject.AddComponent<MeshRenderer>();
            checkpoint.mat.materials = new[] { new Material(), new Material() };
            checkpoint.mapMat = Add<MeshRenderer>("MapMarker" + i);
            checkpoint.ding = checkpoint.gameObject.AddComponent<AudioSource>();
            checkpoints[i] = checkpoint;
        }

        // startPosOffset stays 0 and start sits at the origin, so a restart puts the car at (0, 0,
        // 0) + right * 0, the origin itself.
        restart = Add<Restart>("RaceCanvas");
        restart.raceTimer = timer;
        restart.start = new GameObject("Start").transform;
        // The start copies the car's -90 degree pitch, so a restart restores the orientation the
        // car is built with.
        restart.start.rotation = car.transform.rotation;
        pause = Add<PauseMenu>("PauseCanvas");
        pause.pauseButton = new GameObject("PauseButton");
        pause.pauseMenu = new GameObject("PauseMenu");
        // Hidden at first; PauseMenu.OnClick shows it when it pauses.
        pause.pauseMenu.SetActive(false);
    }

    /// <summary>The car drives through a checkpoint's trigger.</summary>
    public void Pass(int checkpoint)
    {
        // SendMessage calls OnTriggerEnter on every MonoBehaviour of the checkpoint's object,
        // passing the body collider only to a method that takes a parameter; a behaviour without
        // that method is skipped.
        checkpoints[checkpoint].gameObject.SendMessage("OnTriggerEnter", controls.bodyCollider);
    }
}

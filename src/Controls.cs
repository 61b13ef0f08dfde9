/*
 * Drives the player car from joystick axes supplied by InputHandler. Start loads the saved parts
 * for the current car, then finds the wheels and steering hubs by name and sets limits and center
 * of mass. Update does the ground and upside-down raycasts, reads the axes, steers the front hubs
 * and handles the swipe gesture that starts a flip. FixedUpdate applies the flip, steering-assist,
 * drift, throttle, motor and brake forces, using the jumping, upsideDown, canHelp and canFlip
 * flags that Update keeps.
 */
using System.Globalization;
using UnityEngine;

public class Controls : MonoBehaviour
{

    //move
    public float[] speeds;
    /// <summary>
    /// speeds and groundRayLength are indexed by the chassis number, so each needs an entry for
    /// every chassis.
    /// </summary>
    public float[] groundRayLength;
    public float motorForce;
    //rotate
    public float steeringAngle;
    public float speedSteerDamp;
      //move
    public float baseAnalogSpeed;
    public float analogReturnSpeed;
    public float throttleRotation;
    public float brakeForce;
    [HideInInspector] public float axis1;
    //rotate
    [HideInInspector] public float axis2;
    bool PC;
    public Rigidbody mainRigidbody;
    public Rigidbody driftController;
    public MeshFilter bodyFilter;
    public MeshFilter spoilerFilter;
    public MeshFilter[] rimFilters;
    public MeshCollider bodyCollider;
    public MeshCollider spoilerCollider;
    public CarParts carParts;
    public GameObject[] carTypes;

    private Rigidbody[] wheels = new Rigidbody[4];
    private ConfigurableJoint[] steeringHubs = new ConfigurableJoint[2];

    //UI
    public GameObject gas;
    public GameObject brake;
    public GameObject right;
    public GameObject left;

    public Transform normalRotation;

    public float keepStraightForce, goingStraightSens, speedforceIncrease;
    public float counterActRotate;
    public float cARSteering;
    public float cARSpeedMult;
    public float steerHelp, steerHelpMult, driftAmount, driftSens, slideDampen;
    public float letOffResetTime;
    public Vector3 lowerCenterOfMass;
    /// <summary>
    /// canHelp gates the steering and straightening assists in FixedUpdate and is turned off
    /// briefly after the stick is released.
    /// </summary>
    bool canHelp = true;

    public float flipOverForce;
    /// <summary>
    /// canFlip is false while a flip is running; FixedUpdate pushes the car over until SetFlip sets
    /// it back.
    /// </summary>
    bool canFlip = true;
    public float flipOverUp;

    public bool jumping;
    public bool upsideDown;
    public PhysicMaterial normal;
    public PhysicMaterial slide;
    public ConfigurableJoint driftRotater;

    //Groundcheck

    public LayerMask layerMask;
    public InputHandler input;

    //debug
    public Transform debugDirection, debugDriftDirection;

    private float lastAxis;


    //flip over
    public float flipOverDelta;
    Vector3 lastMouse, delta;

    public GameObject flipOverAnim;
    Vector2 screenHalf;
    bool passMid;
    int currentCar, currentChassis;
    // Start is called before the first frame update
    void Start()
    {
        screenHalf = new Vector2(Screen.width / 2, Screen.height / 2);
        // LoadParts must run first because StartCar indexes speeds by the currentChassis it loads.
        LoadParts();
        StartCar();
    }
    void LoadParts()
    {
        currentCar = PlayerPrefs.GetInt("currentCar");
        // Part keys are prefixed by the car number, e.g. car 2 reads 2bodyType, and a missing key
        // reads as 0, the first part.
        currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
        int body = PlayerPrefs.GetInt(currentCar + "bodyType");
        int spoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
        int rim = PlayerPrefs.GetInt(currentCar + "rimType");
        bodyFilter.mesh = carParts.bodies[body];
        bodyCollider.sharedMesh = carParts.bodies[body];
        spoilerFilter.mesh = carParts.spoilers[spoiler];
        spoilerCollider.sharedMesh = carParts.spoilers[spoiler];
        foreach (MeshFilter filter in rimFilters)
        {
            filter.mesh = carParts.rims[rim];
        }
        // All chassis objects are switched off and only the saved one switched on, so exactly one
        // stays active.
        foreach (GameObject obj in carTypes)
        {
            obj.SetActive(false);
        }
        carTypes[currentChassis].SetActive(true);

    }
    Color StringToCol(string str)
    {
        Color c = Color.white;
        if (str != string.Empty)
        {
            string[] floats = str.Split(',');
            c = new Color(float.Parse(floats[0], CultureInfo.InvariantCulture), float.Parse(floats[1], CultureInfo.InvariantCulture), float.Parse(floats[2], CultureInfo.InvariantCulture), 1);
        }
        return c;
    }
    void StartCar()
    {
        // The hubs and tires are found by fixed object names, which must exist in the loaded scene
        // with these components.
        steeringHubs[0] = GameObject.Find("FLSteering").GetComponent<ConfigurableJoint>();
        steeringHubs[1] = GameObject.Find("FRSteering").GetComponent<ConfigurableJoint>();
        wheels[0] = GameObject.Find("TireFR").GetComponent<Rigidbody>();
        wheels[1] = GameObject.Find("TireFL").GetComponent<Rigidbody>();
        wheels[2] = GameObject.Find("TireBR").GetComponent<Rigidbody>();
        wheels[3] = GameObject.Find("TireBL").GetComponent<Rigidbody>();
        foreach (Rigidbody wheel in wheels)
        {
            // Wheel spin is capped per chassis, which sets the top speed the motor torque can
            // reach.
            wheel.maxAngularVelocity = speeds[currentChassis];
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PC = false;
        }
        else
        {
            PC = true;
        }

        if (PlayerPrefs.GetInt(currentCar+"micro") == 1)
        {
            // The drift body is disabled while it is rescaled and its center of mass changed, then
            // enabled again.
            driftController.gameObject.SetActive(false);
            print("Shrinkify!");
            driftController.transform.localScale = Vector3.one * 0.5f; 
            foreach (Rigidbody wheel in wheels)
            {
                // Micro cars spin their wheels up to 1.9 times faster, e.g. a cap of 50 becomes
                // 95.
                wheel.maxAngularVelocity = speeds[currentChassis]*1.9f;
            }
            // Micro cars lower their center of mass by one sixth of the full offset; others get
            // the whole offset, added to the current value.
            mainRigidbody.centerOfMass += (lowerCenterOfMass / 6);
            driftController.centerOfMass += (lowerCenterOfMass / 6);
            driftController.gameObject.SetActive(true);
        }
        else
        {
            mainRigidbody.centerOfMass += lowerCenterOfMass;
            driftController.centerOfMass += lowerCenterOfMass;
        }
    }
    void ChangeMat()
    {
        // Materials are only swapped when the body collider has no Rigidbody of its own.
        if (!bodyCollider.GetComponent<Rigidbody>())
        {
            if (upsideDown)
            {
                // Upside down the body uses the normal material, upright the slide material.
                bodyCollider.sharedMaterial = normal;
            }
            else
            {
                bodyCollider.sharedMaterial = slide;
            }
        }
    }
    void Update()
    {
        //check if car is upside down
        Vector3 forwardDirection = transform.TransformDirection(Vector3.back);
        Vector3 upDirection = transform.TransformDirection(Vector3.up);
        //ground check
        if (Physics.Raycast(transform.position, forwardDirection, groundRayLength[currentChassis], layerMask))
        {
            jumping = false;
        }
        else
        {
            jumping = true;
        }
        bool wasUpsideDown = upsideDown;
        //angle check
        if (Physics.Raycast(transform.position, -forwardDirection, 1, layerMask))
        {
            if (Physics.Raycast(transform.position, -forwardDirection, 1, layerMask) || Physics.Raycast(transform.position, upDirection, 1, layerMask) || Physics.Raycast(transform.position, -upDirection, 1, layerMask))
            {
                upsideDown = true;
            }
        }
        else
        {
            upsideDown = false;
        }
        // The material is only swapped when the upside-down state changes, not every frame.
        if (wasUpsideDown != upsideDown)
        {
            ChangeMat();
        }



        //First take input values from joystick
        axis1 = input.axis1;
        axis2 = input.axis2;

        //turn front wheels
        foreach (ConfigurableJoint hub in steeringHubs)
        {
            // Both front hubs turn about their local z axis in proportion to the stick, e.g. a 30
            // degree angle at 0.5 gives 15 degrees.
            hub.targetRotation = Quaternion.Euler(new Vector3(0, 0, steeringAngle * axis2));
        }

        // Dropping from above 0.5 to below 0.5 turns assists off and schedules SetHelpers; any
        // value beyond 0.1 turns them back on, so the pause only lasts when the stick returns near
        // center.
        if (lastAxis > 0.5f && axis2 < 0.5f)
        {
            Invoke("SetHelpers", letOffResetTime);
            canHelp = false;
        }
        if (Mathf.Abs(axis2) > 0.1f)
        {
            canHelp = true;
        }

        lastAxis = axis2;


        //flip over

        if (Input.GetMouseButtonDown(0))
        {
            lastMouse = Input.mousePosition;
        }
        if (upsideDown)
        {
            if (canFlip)
            {
                // lastMouse is reset to the mouse position at the end of every Update, so delta is
                // this frame's mouse movement, not the whole swipe.
                delta = lastMouse - Input.mousePosition;
            }
            if (!flipOverAnim.activeSelf)
            {
                flipOverAnim.SetActive(true);
            }
            // One frame of movement faster than flipOverDelta arms the flip with passMid.
            if (delta.magnitude > flipOverDelta && canFlip)
            {
                passMid = true;
            }
            // The flip starts only with both axes released and the mouse still held; canFlip then
            // stays false for 0.8 seconds while FixedUpdate pushes.
            if (!input.onAxis1 && !input.onAxis2)
            {
                if (passMid && canFlip)
                {
                    if (upsideDown && Input.GetMouseButton(0))
                    {
                        canFlip = false;
                        Invoke("SetFlip", .8f);
                    }
                    // passMid is cleared whether or not the flip started, so each flip needs a
                    // fresh fast swipe.
                    passMid = false;
                }
            }
        }
        else
        {
            if (flipOverAnim.activeSelf)
            {
                flipOverAnim.SetActive(false);
            }
        }

        lastMouse = Input.mousePosition;
    }
    void SetHelpers()
    {
        canHelp = true;
    }
    void SetFlip()
    {
        canFlip = true;
    }
    void FixedUpdate()
    {
        // While a flip runs the drift body gets a roll torque and an upward world force, which
        // stop once upsideDown clears or SetFlip runs.
        if (!canFlip && upsideDown)
        {
            driftController.AddRelativeTorque(Vector3.right * flipOverForce);
            driftController.AddForce(Vector3.up * flipOverUp);
        }
        // rotationRate is the drift body's spin about this object's local z axis.
        Vector3 localAngularVelocity = transform.InverseTransformDirection(driftController.angularVelocity);
        float rotationRate = localAngularVelocity.z;


        float standardizedRotation = (normalRotation.eulerAngles.y - 90) % 360;
        if (standardizedRotation < 0) standardizedRotation += 360;

        // Assist torques grow with speed through this factor, so a car at rest gets none.
        float speedForceController = driftController.velocity.magnitude * cARSpeedMult;
      

        //turn car to face direction of car

        float angle = Quaternion.FromToRotation(Vector3.forward, mainRigidbody.velocity.normalized).eulerAngles.y;


        // The drift target angle grows with both stick and speed, e.g. 0.5 times 2 times 10 gives
        // 10 degrees.
        float targetY = axis2 * driftAmount * mainRigidbody.velocity.magnitude;

        if (canHelp)
        {



            // Spin is opposed more or less strongly depending on whether the stick is near center,
            // using counterActRotate or cARSteering.
            if (Mathf.Abs(axis2) < 0.2f)
            {
                driftController.AddRelativeTorque(Vector3.forward * speedForceController * rotationRate * counterActRotate);
            }
            else
            {
                driftController.AddRelativeTorque(Vector3.forward * speedForceController * rotationRate * cARSteering);
            }

            if (!jumping)
            {
                Vector3 relativeVel = mainRigidbody.transform.InverseTransformDirection(mainRigidbody.velocity);
                // Drift help applies only on the ground and only while the body's local x velocity
                // is negative.
                if (relativeVel.x < 0)
                {

                    driftRotater.targetRotation = Quaternion.Euler(Vector3.right * targetY);

                    float speedFactor = driftController.velocity.magnitude * steerHelpMult;
                    driftController.AddRelativeTorque(Vector3.forward * axis2 * steerHelp * speedFactor);

                    // A force along local up, scaled by the local y velocity, damps the sideways
                    // slide.
                    mainRigidbody.AddRelativeForce(Vector3.up * relativeVel.y * slideDampen);
                }
            }


            if (Mathf.Abs(axis2) < 0.05f && Mathf.Abs(rotationRate) < goingStraightSens && Mathf.Abs(axis1) > 0.1f && !jumping)
            {
                // Yaw is snapped to the nearest multiple of 90 and the gap is pushed down, e.g. 97
                // targets 90 with a difference of 7, while 350 rounds to 360 with a difference of
                // minus 10.
                float targetAngle = Mathf.Round(normalRotation.eulerAngles.y / 90f) * 90f;
                float difference = normalRotation.eulerAngles.y - targetAngle;
                float speedFactor = mainRigidbody.velocity.magnitude * speedforceIncrease;
                driftController.AddRelativeTorque(Vector3.forward * keepStraightForce * difference * speedFactor);
            }
        }
        //debug directions
        debugDirection.eulerAngles = Vector3.up * angle;
        // The debug arrow shows the drift angle only when the stick passes driftSens.
        if (Mathf.Abs(axis2) > driftSens)
        {
            debugDriftDirection.eulerAngles = Vector3.up * (angle + targetY);
        }
        else
        {
            debugDriftDirection.eulerAngles = Vector3.up * angle;
        }

        //turn car
        mainRigidbody.AddRelativeTorque(Vector3.up * throttleRotation * axis1);
        // In the air and upright, the stick rolls both bodies at twice the throttle rotation.
        if (jumping && !upsideDown)
        {
            mainRigidbody.AddRelativeTorque(Vector3.forward * (throttleRotation * axis2 * 2));
            driftController.AddRelativeTorque(Vector3.forward * (throttleRotation * axis2 * 2));
        }
        //motor
        if (axis1 != 0)
        {


            for (int i = 0; i < wheels.Length; i++)
            {
                // Each tire gets the same torque about its local up axis; the negative sign sets
                // which way forward throttle spins it.
                wheels[i].AddRelativeTorque(Vector3.up * -motorForce * axis1);
            }

        }
        Vector3 localVelocity = transform.InverseTransformDirection(mainRigidbody.velocity);
        // Braking applies on the ground when throttle is negative but the car still moves forward
        // along local z; the force along local right scales with the pedal, e.g. axis1 of minus 1
        // gives the full brakeForce.
        if (!jumping && axis1 < 0 && localVelocity.z > 0)
        {
            mainRigidbody.AddRelativeForce(Vector3.right * brakeForce * -axis1);
        }
    }
}

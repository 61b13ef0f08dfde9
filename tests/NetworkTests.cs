/*
 * Runs the multiplayer scripts under xUnit: hosting and joining through the networking manager,
 * the level string shared through NetInfo, loading that string into LoadLevel, the networked car's
 * parts, paint and grid place, its wheel animation, and its easing between syncs. The constructor
 * runs again for each test, since xUnit makes a new instance per test. It builds what most tests
 * share (NetInfo, the restart and pause canvases and a Player-tagged car) and stores a user name
 * and a one-piece level in PlayerPrefs. Server and UI wire a HostServer and a MultiplayerUI to
 * those objects. Each test then steps frames and checks fields, active flags, the scene index and
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : EngineTest
{
    NetInfo info;
    Restart reset;
    PauseMenu pause;
    Rigidbody car;

    public NetworkTests()
    {
        info = RaceScene.Add<NetInfo>("NetInfo");
        reset = RaceScene.Add<Restart>("RaceCanvas");
        // A restart puts the car here, so the tests move the car away first and then check that it
        // came back.
        reset.start = new GameObject("Start").transform;
        reset.start.position = new Vector3(0, 0, 5);
        pause = RaceScene.Add<PauseMenu>("PauseCanvas");
        pause.pauseButton = new GameObject("PauseButton");
        pause.pauseMenu = new GameObject("PauseMenu");
        car = RaceScene.Add<Rigidbody>("Car");
        car.gameObject.tag = "Player";
        PlayerPrefs.SetString("UserName", "ann");
        // One level piece written as index,x,y,z,yaw; the join test shows it as prefab 0 at (1, 0,
        // 2.5) turned 90° about y. Pieces are separated by ';'.
        PlayerPrefs.SetString("tempLevel", "0,1,0,2.5,90");
    }

    HostServer Server()
    {
        HostServer server = RaceScene.Add<HostServer>("NetworkManager");
        server.replays = new GameObject("Replays");
        server.replayUserUI = new GameObject("ReplayUserUI");
        server.bestLaps = new GameObject("BestLaps");
        server.bestLapTime = new GameObject("BestLapTime");
        server.leaderboardButton = new GameObject("LeaderboardButton");
        server.onlineTime = new GameObject("OnlineTime");
        server.netInfo = info;
        server.reset = reset;
        server.pause = pause;
        server.level = RaceScene.Add<LoadLevel>("Level");
        // With a single prefab, piece index 0 can only mean Ramp.
        server.level.prefabs = new[] { new GameObject("Ramp") };
        return server;
    }

    MultiplayerUI UI(HostServer server)
    {
        MultiplayerUI ui = RaceScene.Add<MultiplayerUI>("MultiplayerUI");
        ui.manager = server;
        ui.pause = pause;
        ui.hostMenu = new GameObject("HostMenu");
        ui.joinMenu = new GameObject("JoinMenu");
        ui.connecting = new GameObject("Connecting");
        ui.startMenu = new GameObject("StartMenu");
        ui.hostText = RaceScene.Add<Text>("HostText");
        ui.connectingIP = RaceScene.Add<Text>("ConnectingIP");
        ui.joinIPText = RaceScene.Add<InputField>("JoinIP");
        ui.joinIPText.textComponent = RaceScene.Add<Text>("JoinIPText");
        // The host, join and connecting menus start hidden so the tests can see which one the UI
        // opens.
        foreach (GameObject menu in new[] { ui.hostMenu, ui.joinMenu, ui.connecting }) menu.SetActive(false);
        return ui;
    }

    [Fact]
    public void HostingSetsUpTheOnlineRaceAndALaterJoinerUnpausesIt()
    {
        HostServer server = Server();
        UI(server).Host();
        Assert.Equal("IP Adress:\n" + Network.player.ipAddress, GameObject.Find("HostText").GetComponent<Text>().text);
        Assert.False(server.replays.activeSelf);
        Assert.True(server.bestLaps.activeSelf);
        Assert.Equal(3000, server.connectionConfig.PacketSize);
        // Moved off the start so the restart after hosting can be seen.
        car.transform.position = Vector3.one;
        Steps(30);
        // After 30 frames the host has published its tempLevel as the shared level, listed itself
        // under its UserName and marked the game online. It builds no pieces itself, and its car
        // is back at the start.
        Assert.Equal("0,1,0,2.5,90", info.levelInfo);
        Assert.Equal(new List<string> { "ann" }, info.users);
        Assert.Equal(1, PlayerPrefs.GetInt("IsOnline"));
        Assert.Equal(0, server.level.transform.childCount);
        Assert.Equal(reset.start.position, car.transform.position);

        // The host pauses, the joiner's connection brings time back to 1 at once, and 15 frames
        // later two players are counted.
        pause.OnClick(pause.pauseButton);
        NetworkManager joiner = RaceScene.Add<NetworkManager>("Joiner");
        joiner.networkAddress = Network.player.ipAddress;
        joiner.StartClient();
        Assert.True(joiner.client.isConnected);
        Assert.Equal(1, Time.timeScale);
        Steps(15);
        Assert.Equal(2, info.playersJoined);
    }

    [Fact]
    public void JoiningARunningHostLoadsItsLevelAndRestartsTheRace()
    {
        Server().StartHost();
        Steps(30);
        LevelSelectJoin select = RaceScene.Add<LevelSelectJoin>("LevelSelect");
        select.joinIPText = RaceScene.Add<InputField>("JoinIP");
        Text typed = RaceScene.Add<Text>("TypedIP");
        typed.text = Network.player.ipAddress;
        // Join stores the typed address and the join attempt, then makes scene 2 active; the
        // race-side UI built below picks the attempt up.
        select.Join(typed);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("AttemptJoin"));
        Assert.Equal(typed.text, PlayerPrefs.GetString("LastJoinedIP"));
        select.gameObject.SetActive(false);

        // With tempLevel cleared, any piece that appears must come from the host's level string.
        PlayerPrefs.SetString("tempLevel", "");
        HostServer client = Server();
        MultiplayerUI ui = UI(client);
        car.transform.position = Vector3.one;
        // One frame on, the client is connected: the start menu is gone, the attempt flag is
        // cleared and time is running.
        Engine.Step();
        Assert.False(ui.startMenu.activeSelf);
        Assert.Equal("Connected!", ui.connectingIP.text);
        Assert.Equal(0, PlayerPrefs.GetInt("AttemptJoin"));
        Assert.Equal(1, Time.timeScale);
        Steps(15);
        // 15 frames later the host's level is marked as the temporary one and its single piece is
        // built from "0,1,0,2.5,90", and the car is put back at the start.
        Assert.Equal(1, PlayerPrefs.GetInt("UseTemp"));
        Transform piece = client.level.transform.GetChild(0);
        Assert.Equal("Ramp", piece.gameObject.name);
        Assert.Equal(new Vector3(1, 0, 2.5f), piece.position);
        Assert.Equal(90, piece.eulerAngles.y, 3);
        Assert.Equal(reset.start.position, car.transform.position);
    }

    [Fact]
    public void ALevelLoadReplacesThePiecesBefore()
    {
        LoadLevel level = Server().level;
        // The first load builds one piece from the constructor's string.
        level.UnSerializeTemp();
        Engine.Step();
        PlayerPrefs.SetString("tempLevel", "0,0,0,0,0;0,3,0,0,0");
        level.UnSerializeTemp();
        Engine.Step();
        // Two children, not three: loading the two-piece string removed the earlier piece. The
        // second child is the piece at x = 3.
        Assert.Equal(2, level.transform.childCount);
        Assert.Equal(new Vector3(3, 0, 0), level.transform.GetChild(1).position);
    }

    [Fact]
    public void ASkateparkHostSendsTheJoinerToFreeRoamOrBackToTheMenu()
    {
        HostServer client = Server();
        // The Skatepark name is handled apart from piece strings: with free roam locked it makes
        // scene 4 active.
        info.levelInfo = "Skatepark";
        client.Invoke("LoadLevel", 0);
        Engine.Step();
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        PlayerPrefs.SetInt("FreeRoamUnlocked", 1);
        // Scene 2 is made active again and free roam is now unlocked, so the second load makes
        // scene 5 active and sets AttemptJoin to 1.
        SceneManager.LoadScene(2);
        client.Invoke("LoadLevel", 0);
        Engine.Step();
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("AttemptJoin"));
    }

    [Fact]
    public void AJoinWithNoHostTimesOutAfterSixSecondsBackToLevelSelect()
    {
        // A join attempt is pending for this machine's address, but no host is started.
        PlayerPrefs.SetInt("AttemptJoin", 1);
        PlayerPrefs.SetString("LastJoinedIP", Network.player.ipAddress);
        MultiplayerUI ui = UI(Server());
        // With 0.7 s frames, 8 frames make 5.6 s, under the six-second limit, so the UI still
        // shows connecting with time stopped. The ninth frame makes 6.3 s, and the UI gives up.
        Time.unscaledDeltaTime = 0.7f;
        Steps(8);
        Assert.Equal(0, Time.timeScale);
        Assert.True(ui.connecting.activeSelf);
        Assert.Equal(Network.player.ipAddress, ui.connectingIP.text);
        Engine.Step();
        Assert.False(ui.connecting.activeSelf);
        // Giving up drops the client and makes scene 3 active.
        Assert.Null(ui.manager.client);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
    }

    NetCarParts NetCar(bool local)
    {
        CarParts parts = RaceScene.Add<CarParts>("CarParts");
        parts.gameObject.tag = "CarParts";
        // Each part list holds two meshes, so indexes 0 and 1 are valid and 2 or -1 are not.
        parts.bodies = new[] { new Mesh(), new Mesh() };
        parts.spoilers = new[] { new Mesh(), new Mesh() };
        parts.rims = new[] { new Mesh(), new Mesh() };
        NetCarParts net = RaceScene.Add<NetCarParts>("NetCar");
        net.isLocalPlayer = local;
        net.carTypes = new[] { new GameObject("Chassis0"), new GameObject("Chassis1") };
        net.bodyFilter = net.gameObject.AddComponent<MeshFilter>();
        net.mainRender = net.gameObject.AddComponent<MeshRenderer>();
        net.spoilerFilter = RaceScene.Add<MeshFilter>("Spoiler");
        net.spoilerRender = net.spoilerFilter.gameObject.AddComponent<MeshRenderer>();
        net.rimFilters = new[] { RaceScene.Add<MeshFilter>("Rim") };
        // The rim renderer has two materials; the rim colour is expected on the second.
        net.rimFilters[0].gameObject.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        // Each part material gets its own colour so the checks can tell which renderer took which.
        net.bodyMat = new Material { color = Color.red };
        net.rimMat = new Material { color = Color.green };
        net.spoilerMat = new Material { color = new Color(0, 0, 1) };
        return net;
    }

    [Fact]
    public void TheLocalCarSharesItsPartsColoursAndPaintAndTakesItsGridPlace()
    {
        // Reuses the garage setup to paint the texture the networked car is expected to carry.
        CombineTextures combine = GarageTests.Combine(GarageTests.Picker().editor);
        Engine.Step();
        combine.SetTextures();
        // Car slot 1 keys its settings with a "1" prefix: chassis, body, rim and micro are 1,
        // while the spoiler type is unset and reads 0.
        PlayerPrefs.SetInt("currentCar", 1);
        foreach (string key in new[] { "1chassisType", "1bodyType", "1rimType", "1micro" })
            PlayerPrefs.SetInt(key, 1);
        // ann is second in the user list, which gives the 1.3 offset the last check expects.
        info.users.AddRange(new[] { "bob", "ann" });
        NetCarParts net = NetCar(true);
        Steps(15);
        Assert.False(net.carTypes[0].activeSelf);
        Assert.True(net.carTypes[1].activeSelf);
        Assert.Same(net.carParts.bodies[1], net.bodyFilter.mesh);
        Assert.Same(net.carParts.spoilers[0], net.spoilerFilter.mesh);
        Assert.Same(net.carParts.rims[1], net.rimFilters[0].mesh);
        Assert.Equal(Color.red, net.mainRender.material.color);
        Assert.Equal(new Color(0, 0, 1), net.spoilerRender.material.color);
        Assert.Equal(Color.green, net.rimFilters[0].GetComponent<MeshRenderer>().materials[1].color);
        // micro set to 1 halves the car's scale.
        Assert.Equal(Vector3.one * 0.5f, net.transform.localScale);
        Assert.Equal(1, net.currentChassis);
        // The blank's blue, unpainted above the decals, arrives as it was painted.
        Assert.Equal(new Color(0, 0, 1), ((Texture2D)net.mainRender.material.mainTexture).GetPixel(0, 40));
        // The start (0, 0, 5) plus 1.3 along x for the second grid place.
        Assert.Equal(new Vector3(1.3f, 0, 5), car.transform.position);
    }

    [Fact]
    public void PlayersAlternateAcrossTheGridAndOutOfRangePartsAreIgnored()
    {
        NetCarParts net = NetCar(false);
        Engine.Step();
        // Grid offsets by place in the user list: 0, then 1.3 to one side, 1.3 to the other, then
        // 2.6.
        float[] offsets = { 0, 1.3f, -1.3f, 2.6f };
        info.users.Add("ann");
        for (int k = 0; k < offsets.Length; k++)
        {
            net.Invoke("GetPlayerPosition", 0);
            Engine.Step();
            Assert.Equal(offsets[k], reset.startPosOffset, 3);
            // Putting a name ahead of ann moves her one place down the list for the next round.
            info.users.Insert(0, "player" + k);
        }
        // The values 2 and -1 lie outside the two-entry arrays, and neither call changes the body
        // mesh or the chassis objects.
        net.RpcUpdateParts(0, 2, 0, 0, 0, Color.red, Color.red, Color.red, 0, new byte[0]);
        net.CmdUpdateParts(0, 0, 0, 0, -1, Color.red, Color.red, Color.red, 0, new byte[0]);
        Assert.Null(net.bodyFilter.mesh);
        Assert.True(net.carTypes[1].activeSelf);
    }

    [Fact]
    public void TheNetworkedCarsWheelsSpinWithDistanceAndItsHubsSteerWithTurning()
    {
        NetCarParts net = RaceScene.Add<NetCarParts>("NetCar");
        // Kept inactive, this object only supplies currentChassis 1, which selects the second
        // animParts entry.
        net.gameObject.SetActive(false);
        net.currentChassis = 1;
        AnimatePlayer anim = RaceScene.Add<AnimatePlayer>("Animator");
        anim.parts = net;
        anim.baseRot = car.transform;
        anim.spinSpeed = 10;
        anim.steerAmount = 50;
        anim.carTypes = new AnimatePlayer.animParts[2];
        anim.carTypes[1].rHub = new GameObject("RHub").transform;
        anim.carTypes[1].lHub = new GameObject("LHub").transform;
        anim.carTypes[1].wheels = new[] { new GameObject("Wheel").transform };
        Engine.Step();
        // Moved 1 unit and turned 10° in one frame: the wheel turns 10°, matching the distance
        // times spinSpeed 10, and the hub's 340 is a tilt of -20° about z.
        car.transform.position = new Vector3(0, 0, 1);
        car.transform.rotation = Quaternion.Euler(0, 10, 0);
        Engine.Step();
        Assert.Equal(10, anim.carTypes[1].wheels[0].localEulerAngles.y, 2);
        Assert.Equal(340, anim.carTypes[1].rHub.localEulerAngles.z, 2);
        // Turning on to 50° tilts the left hub to 305, that is -55° about z.
        car.transform.rotation = Quaternion.Euler(0, 50, 0);
        Engine.Step();
        Assert.Equal(305, anim.carTypes[1].lHub.localEulerAngles.z, 2);
    }

    [Fact]
    public void TheNetworkedCarEasesFromOneSyncToTheNext()
    {
        NetworkTransform nwt = RaceScene.Add<NetworkTransform>("NetPlayer");
        LerpMovement lerp = RaceScene.Add<LerpMovement>("Model");
        lerp.nwt = nwt;
        // A sync 10 units away: one frame later the model has covered 0.2 units, 2% of the
        // distance.
        nwt.targetSyncPosition = new Vector3(10, 0, 0);
        nwt.lastSyncTime = 1;
        Engine.Step();
        Assert.Equal(0.2f, lerp.transform.position.x, 3);
        // A new target 0.1 s later: one frame puts the model at 12, and five more bring it onto
        // 20.
        nwt.targetSyncPosition = new Vector3(20, 0, 0);
        nwt.lastSyncTime = 1.1f;
        Engine.Step();
        Assert.Equal(12, lerp.transform.position.x, 3);
        Steps(5);
        Assert.Equal(20, lerp.transform.position.x, 3);
    }
}

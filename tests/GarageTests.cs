/*
 * Runs the garage-side scripts (main menu, colour picker, decal texture combiner, ads and online
 * leaderboard) under xUnit by building each scene by hand. RaceScene.Add creates the components
 * and the tests fill in their public fields. Engine.Step then advances frames, and the checks read
 * fields, active flags and PlayerPrefs. Clicks go through Engine.Mouse and reach button colliders
 * along the UI camera's orthographic ray, so a button's world x and the click's screen x must
 * agree through the 72-pixels-a-unit scale. The leaderboard tests fetch scores from a loopback TCP
 * listener that answers one HTTP request. Picker and Combine are internal so the network tests can
 * reuse the painted car they set up.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GarageTests : EngineTest
{
    /// <summary>
    /// A clickable target is only a collider on the x axis: a box of its transform's scale centred
    /// at (x, 0, 0), which the camera's forward ray meets at that x.
    /// </summary>
    static GameObject Button(string name, float x)
    {
        Collider button = RaceScene.Add<Collider>(name);
        button.transform.position = new Vector3(x, 0, 0);
        return button.gameObject;
    }

    // The UI camera looks along +z from z = -10 with orthographicSize 5: 72 pixels a unit.
    static void Click(float x, float y = 0)
    {
        // x units right of centre is 640 + 72x pixels on the 1280×720 screen, so Click(2) presses
        // at (784, 360), on the button placed at x = 2.
        Vector3 point = new Vector3(Screen.width / 2f + x * 72, Screen.height / 2f + y * 72, 0);
        // Press and release go on separate steps, so a script watching for the button going down
        // and one watching for it coming up each get a frame that shows the change.
        Engine.Mouse(point, true);
        Engine.Step();
        Engine.Mouse(point, false);
        Engine.Step();
    }

    static Camera UICamera()
    {
        Camera cam = RaceScene.Add<Camera>("UICam");
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>
    /// Play, Edit and About sit 2 units apart at x = 0, 2 and -2, so a click at one button's x
    /// misses the others. editControls starts hidden so the tests can see the menu turn it on.
    /// </summary>
    static MainMenu Menu()
    {
        MainMenu menu = RaceScene.Add<MainMenu>("Menu");
        menu.UICam = UICamera();
        menu.playButton = Button("Play", 0);
        menu.editButton = Button("Edit", 2);
        menu.aboutButton = Button("About", -2);
        menu.editControls = new GameObject("EditControls");
        menu.editControls.SetActive(false);
        menu.splashScreen = new GameObject("Splash");
        // The point the camera eases toward after Play, and jumps to straight away on a return
        // from a game.
        menu.editPosition = new Vector3(0, 5, -10);
        return menu;
    }

    [Fact]
    public void PlayEasesTheCameraToTheEditorAndOpensItAfterHalfASecond()
    {
        MainMenu menu = Menu();
        Click(0);
        // Right after the release the vehicle editor is chosen, but its controls stay off until
        // the camera move is done.
        Assert.True(menu.editVehicle);
        Assert.False(menu.editControls.activeSelf);
        Engine.Step();
        Assert.True(menu.UICam.transform.position.y > 0);
        Assert.True(menu.UICam.orthographicSize < 5);
        // Counting the two click frames, 28 frames have run; at 0.02 s a frame that is 0.56 s,
        // past the half second.
        for (int i = 0; i < 25; i++) Engine.Step();
        Assert.True(menu.editControls.activeSelf);
    }

    [Fact]
    public void EditLoadsTheEditorSceneAndAReturnFromAGameSkipsTheSplash()
    {
        MainMenu menu = Menu();
        // x = 2 hits Edit: the choice is stored as PlayOrEdit 1 and scene 3 is made active, with
        // the in-menu editor flag left false.
        Click(2);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayOrEdit"));
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.False(menu.editVehicle);

        // A new menu built with FromGame set stands for a return from a race. Its first frame
        // skips the splash, opens the editor at once, clears the flag so it acts only once, and
        // puts the camera exactly at editPosition with no easing.
        PlayerPrefs.SetInt("FromGame", 1);
        MainMenu back = Menu();
        Engine.Step();
        Assert.False(back.splashScreen.activeSelf);
        Assert.True(back.editControls.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("FromGame"));
        Assert.Equal(back.editPosition, back.UICam.transform.position);
    }

    /// <summary>
    /// Fills row by row: index i is pixel (i % width, i / width), the layout GetPixel reads, so
    /// with a width of 4, i = 6 is pixel (2, 1).
    /// </summary>
    static Texture2D Tex(int width, int height, Func<int, int, Color> pixel)
    {
        Texture2D tex = new Texture2D(width, height);
        tex.SetPixels(Enumerable.Range(0, width * height).Select(i => pixel(i % width, i / width)).ToArray());
        return tex;
    }

    internal static ColorPicker Picker()
    {
        ColorPicker picker = RaceScene.Add<ColorPicker>("Picker");
        picker.UICam = UICamera();
        picker.pickerCollision = Button("PickerCollision", 0);
        // Scaled 2 by 2, the picker's box spans -1 to 1 in x and y around the origin, a 144-pixel
        // square at the screen centre.
        picker.pickerCollision.transform.localScale = new Vector3(2, 2, 0.2f);
        picker.picker = new GameObject("PickerMark").transform;
        picker.pickerSize = new Vector2(2, 2);
        // Each pixel's colour records its own column in red and its row in green, so the colour
        // read back tells which pixel was picked.
        picker.pickerTex = Tex(4, 4, (x, y) => new Color(x / 4f, y / 4f, 0));
        picker.buyColor = new GameObject("BuyColor");
        CarEditor editor = picker.editor = RaceScene.Add<CarEditor>("Editor");
        editor.bodyButton = new GameObject("Body");
        editor.rimButton = new GameObject("Rim");
        editor.spoilerButton = new GameObject("Spoiler");
        editor.decalButton = new GameObject("Decal");
        // New materials start white, so a part that was not picked still reads Color.white.
        editor.bodyMat = new Material();
        editor.rimMat = new Material();
        editor.spoilerMat = new Material();
        return picker;
    }

    [Fact]
    public void ClickingThePickerColoursTheSelectedPartWithThePixelUnderThePoint()
    {
        ColorPicker picker = Picker();
        picker.editor.Select(picker.editor.rimButton);
        // 36 pixels right of centre and 36 below is half a unit each way, inside the picker. The
        // button stays held through the step.
        Engine.Mouse(new Vector3(Screen.width / 2f + 36, Screen.height / 2f - 36, 0), true);
        Engine.Step();
        // Local (0.5, -0.5) on a picker 2 wide is (0.75, 0.25) across it: pixel (3, 1) of 4.
        Assert.Equal(new Color(0.75f, 0.25f, 0), picker.editor.rimMat.color);
        Assert.Equal(Color.white, picker.editor.bodyMat.color);
        // While the button is held the colour is already applied, but buyColor only appears after
        // the release.
        Assert.False(picker.buyColor.activeSelf);
        Engine.Mouse(Vector3.zero, false);
        Engine.Step();
        Assert.True(picker.buyColor.activeSelf);
    }

    internal static CombineTextures Combine(CarEditor editor)
    {
        CombineTextures combine = editor.combine = RaceScene.Add<CombineTextures>("Combine");
        combine.carColor = new Material();
        // The blank is opaque blue in its left half (x < 128) and fully transparent in its right
        // half.
        combine.blank = Tex(256, 512, (x, y) => x < 128 ? new Color(0, 0, 1) : new Color(0, 0, 0, 0));
        combine.parts = RaceScene.Add<CarParts>("CarParts");
        // Two white decals of one group: the first covers rows below 256 at alpha 0.25, the second
        // covers rows below 128 at alpha 1.
        combine.parts.decals = new[] { new DecalGroup { textures = new[] {
            Tex(256, 512, (x, y) => new Color(1, 1, 1, y < 256 ? 0.25f : 0)),
            Tex(256, 512, (x, y) => new Color(1, 1, 1, y < 128 ? 1 : 0)) } } };
        // Each decal is found by its group index into decals and its layer index into that group's
        // textures. colors tints them: red for the first, black for the second.
        combine.groups = new System.Collections.Generic.List<int> { 0, 0 };
        combine.layers = new System.Collections.Generic.List<int> { 0, 1 };
        combine.colors = new System.Collections.Generic.List<Vector3> { new Vector3(1, 0, 0), new Vector3(0, 0, 0) };
        return combine;
    }

    [Fact]
    public void PickingADecalColourRepaintsTheCarAndSavesItsTextureForSharing()
    {
        ColorPicker picker = Picker();
        CombineTextures combine = Combine(picker.editor);
        picker.editor.Select(picker.editor.decalButton);
        Engine.Mouse(new Vector3(Screen.width / 2f + 36, Screen.height / 2f - 36, 0), true);
        Engine.Step();
        Engine.Mouse(Vector3.zero, false);
        Engine.Step();
        // Unlike the rim case, picking a decal colour does not bring up buyColor.
        Assert.False(picker.buyColor.activeSelf);
        // The second decal, last in the lists, takes the picked colour.
        Assert.Equal(new Vector3(0.75f, 0.25f, 0), combine.colors[1]);
        // Pixel (0, 0) is below row 128, where the second decal is opaque, so it shows the new
        // colour unmixed.
        Assert.Equal(new Color(0.75f, 0.25f, 0), ((Texture2D)combine.carColor.mainTexture).GetPixel(0, 0));
        // 8192 bytes is 32 × 64 pixels at 4 bytes each, one eighth of the 256 × 512 texture on
        // each side.
        Assert.Equal(32 * 64 * 4, Convert.FromBase64String(PlayerPrefs.GetString("MPTexture")).Length);
    }

    [Fact]
    public void DecalsMixByTheirAlphaInListOrder()
    {
        CombineTextures combine = Combine(Picker().editor);
        Engine.Step();
        combine.SetTextures();
        Texture2D tex = (Texture2D)combine.carColor.mainTexture;
        // Row 200 lies under the first decal only: red at alpha 0.25 over opaque blue gives 0.25
        // red and 0.75 blue at full alpha.
        Color mixed = tex.GetPixel(0, 200);
        Assert.Equal(new Color(0.25f, 0, 0.75f, 1).ToString(), mixed.ToString());
        // Over the transparent half the same decal keeps its full red and its own alpha of 0.25.
        // The colour is weighted by alpha, not darkened toward the empty background.
        Assert.Equal(new Color(1, 0, 0, 0.25f), tex.GetPixel(200, 200));
        // Row 50 lies under both decals; the second, opaque black and laid after the first, hides
        // the first completely.
        Assert.Equal(new Color(0, 0, 0, 1), tex.GetPixel(200, 50));
        // Row 400 is above both decals, so the blank's blue shows unchanged.
        Assert.Equal(new Color(0, 0, 1), tex.GetPixel(0, 400));
    }

    [Fact]
    public void ARewardedAdPaysOnceAndBothAdsWaitFifteenSeconds()
    {
        RaceScene.Add<Analytics>("Analytics");
        Ads ads = RaceScene.Add<Ads>("Ads");
        ads.coinReward = 10;
        ads.coinText = RaceScene.Add<Text>("Coins");
        ads.ShowVideoAd();
        // A second video straight after the first pays nothing, because the 15-second wait is
        // already running.
        ads.ShowVideoAd();
        Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("10", ads.coinText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Watched Add"));
        // Each frame now counts a whole second of unscaled time, so 16 frames pass the 15-second
        // wait.
        Time.unscaledDeltaTime = 1;
        for (int i = 0; i < 16; i++) Engine.Step();
        // A plain ad starts the shared wait again, so the video right after it still pays nothing.
        ads.ShowAd();
        ads.ShowVideoAd();
        Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
        for (int i = 0; i < 16; i++) Engine.Step();
        ads.ShowVideoAd();
        Assert.Equal(20, PlayerPrefs.GetInt("Coins"));
    }

    /// <summary>
    /// Binding port 0 lets the system choose a free port. The task accepts one connection, reads
    /// whatever arrives of the request without parsing it, writes a fixed 200 reply that closes the
    /// connection, and then stops listening, so any later request to the URL is refused.
    /// </summary>
    static string Serve(string body)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                stream.ReadAtLeast(new byte[4096], 1);
                byte[] reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                stream.Write(reply, 0, reply.Length);
            }
            listener.Stop();
        });
        return "http://" + IPAddress.Loopback + ":" + ((IPEndPoint)listener.LocalEndpoint).Port + "/scores";
    }

    static CreateLeaderBoard Board(string url)
    {
        // The template tile sits at y = 10 under its own Board parent, where the board's copies
        // appear as its siblings.
        LevelTile tile = RaceScene.Add<LevelTile>("Tile", new GameObject("Board").transform);
        tile.transform.position = new Vector3(0, 10, 0);
        tile.Name = RaceScene.Add<Text>("Name", tile.transform);
        tile.Title = RaceScene.Add<Text>("Title", tile.transform);
        tile.downloadButton = new GameObject("Download");
        tile.downloadButton.transform.parent = tile.transform;
        // The download button and the template itself both start inactive; the inactive template
        // is how Tiles tells it apart from the tiles the board makes.
        tile.downloadButton.SetActive(false);
        tile.gameObject.SetActive(false);
        CreateLeaderBoard board = RaceScene.Add<CreateLeaderBoard>("Leaderboard");
        board.baseTile = tile.gameObject;
        board.seperationDistance = 2;
        board.scoreDownloader = board.gameObject.AddComponent<OnlineScores>();
        board.scoreDownloader.url = url;
        Engine.Step();
        return board;
    }

    static LevelTile[] Tiles(CreateLeaderBoard board)
    {
        Transform parent = board.baseTile.transform.parent;
        // Keeps the active children in sibling order, which drops the inactive template.
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).Where(g => g.activeSelf).Select(g => g.GetComponent<LevelTile>()).ToArray();
    }

    [Fact]
    public void TheLeaderboardShowsOneTilePerDownloadedScore()
    {
        // bob's line has no score and gets no tile.
        CreateLeaderBoard board = Board(Serve("ann|125.4567\nbob|\ncid|61.5\n"));
        board.CreateBoard();
        // Any second request to the listener is refused, yet after two builds there are still
        // exactly two tiles, so a rebuild does not add tiles beside the old ones.
        Engine.Step();
        board.CreateBoard();
        Engine.Step();
        LevelTile[] tiles = Tiles(board);
        Assert.Equal(2, tiles.Length);
        Assert.Equal(new[] { "ann", "cid" }, tiles.Select(t => t.Name.text));
        // Titles read minutes:seconds:fraction: 125.4567 is 2 min 5 s with the fraction cut to
        // 456, and 61.5 is 1 min 1 s with 5.
        Assert.Equal(new[] { "2:5:456", "1:1:5" }, tiles.Select(t => t.Title.text));
        // cid's tile is 4 below y = 10, two separations of 2, which is the slot of its third line;
        // bob's slot stays empty. levelNumber 2 matches that index.
        Assert.Equal(new[] { 10f, 6f }, tiles.Select(t => t.transform.position.y));
        Assert.Equal(2, tiles[1].levelNumber);
        Assert.True(tiles[1].downloadButton.activeSelf);
        Assert.False(board.baseTile.activeSelf);

        CultureInfo culture = CultureInfo.CurrentCulture;
        // InvariantCulture is read-only, so a clone is given a comma decimal point and a dot group
        // separator. Under these, parsing in the current culture would read 125.4567 differently
        // and the titles would change.
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator = ".";
        try
        {
            board.CreateBoard();
            Engine.Step();
            Assert.Equal(new[] { "2:5:456", "1:1:5" }, Tiles(board).Select(t => t.Title.text));
        }
        finally
        {
            // The culture is restored even if an assert fails, so later code on this thread runs
            // in its old culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AFailedDownloadKeepsTheScoresItHad()
    {
        // Starting and stopping a listener leaves a loopback port that nothing listens on, so
        // requests to it fail.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        closed.Stop();
        string nothingThere = "http://" + IPAddress.Loopback + ":" + ((IPEndPoint)closed.LocalEndpoint).Port + "/scores";
        OnlineScores scores = Board(nothingThere).scoreDownloader;
        Assert.Empty(scores.UserNames);
        scores.url = Serve("ann|1\n");
        // No frame is stepped after either call, so each download has finished or failed by the
        // time DownloadScores returns.
        scores.DownloadScores();
        scores.url = nothingThere;
        scores.DownloadScores();
        // The failed second download leaves ann's score in place instead of emptying the lists.
        Assert.Equal(new[] { "ann" }, scores.UserNames);
        Assert.Equal(new[] { "1" }, scores.Scores);
    }
}

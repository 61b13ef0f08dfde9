/*
 * Shows the online leaderboard by cloning a template tile once for each downloaded entry with a
 * non-empty score. Start records the template's position, so it must run before CreateBoard. Rows
 * stack downward from there by seperationDistance. Each score is read as seconds and shown as
 * minutes, seconds and fraction.
 */
using System.Globalization;
using UnityEngine;

public class CreateLeaderBoard : MonoBehaviour
{
    public GameObject baseTile;
    public float seperationDistance;
    public OnlineScores scoreDownloader;
    Vector3 startPosition;
    // Start is called before the first frame update
    void Start()
    {
        startPosition = baseTile.transform.position;
        
    }
    public void CreateBoard()
    {
        // DeleteBoard runs while the template is still inactive from the last build, so the
        // template is not destroyed with the rows.
        DeleteBoard();
        baseTile.SetActive(true);
        // Scores is read at every index of UserNames, so it must be at least as long.
        for (int i = 0; i < scoreDownloader.UserNames.Length; i++)
        {
            if(scoreDownloader.Scores[i] != null && scoreDownloader.Scores[i] != string.Empty)
            {
                // The offset uses the entry index, so a skipped empty score leaves a blank row's
                // gap.
                GameObject spawned = GameObject.Instantiate(baseTile, startPosition - Vector3.up * (seperationDistance * i), Quaternion.identity);
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one below.
                spawned.transform.parent = baseTile.transform.parent;
                LevelTile tile = spawned.GetComponent<LevelTile>();
                tile.Name.text = scoreDownloader.UserNames[i];
                // Scores are parsed with the invariant culture, so the decimal point must be a
                // dot.
                tile.Title.text = ConvertTime(float.Parse(scoreDownloader.Scores[i], CultureInfo.InvariantCulture));
                // The tile keeps its entry index as levelNumber, matching the position in the
                // downloaded arrays.
                tile.levelNumber = i;
                tile.downloadButton.SetActive(true);
                spawned.transform.localScale = Vector3.one;
            }
        }
        // Hiding the template afterwards keeps it out of view and marks it apart from the active
        // rows.
        baseTile.SetActive(false);
    }
    string ConvertTime(float input)
    {
        // Whole minutes and leftover whole seconds are separate, e.g. 75.25 gives 1 and 15;
        // seconds are not zero-padded.
        string minutes = Mathf.FloorToInt(input / 60F).ToString();
        string seconds = Mathf.FloorToInt(input % 60F).ToString();
        string milli = "0";
        if(input.ToString(CultureInfo.InvariantCulture).Contains("."))
        {
            // The fraction is taken from the decimal text, at most three digits, so 75.25 shows as
            // 1:15:25.
            milli = input.ToString(CultureInfo.InvariantCulture).Split('.')[1];
        }
        if(milli.Length > 3)
        {
            milli = milli.Substring(0, 3);
        }
        return minutes + ":" + seconds + ":" + milli;
    }
    void DeleteBoard()
    {
        for (int i = 0; i < baseTile.transform.parent.childCount; i++)
        {
            // Only active children are removed; Destroy takes effect at the end of the frame, so
            // child indices stay stable during the loop.
            if (baseTile.transform.parent.GetChild(i).gameObject.activeSelf)
            {
                Destroy(baseTile.transform.parent.GetChild(i).gameObject);
            }
        }
    }
}

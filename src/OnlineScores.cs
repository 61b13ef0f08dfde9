/*
 * Downloads a score list from url on Start and splits it into the parallel UserNames and Scores
 * arrays.
 */
using System;
using System.Net.Http;
using UnityEngine;

public class OnlineScores : MonoBehaviour
{
    public string url;
    public string[] UserNames = new string[0];
    public string[] Scores = new string[0];

    void Start()
    {
        DownloadScores();
    }

    public void DownloadScores()
    {
        try
        {
            string[] lines;
            using (HttpClient client = new HttpClient())
            {
                // Result blocks until the whole response arrives; empty lines are dropped by the
                // split.
                lines = client.GetStringAsync(url).Result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            string[] names = new string[lines.Length];
            string[] scores = new string[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                // Each line is name|score, so "p1|120" gives name p1 and score "120"; a line
                // without '|' throws at entry[1], which the catch reports.
                string[] entry = lines[i].TrimEnd('\r').Split('|');
                names[i] = entry[0];
                scores[i] = entry[1];
            }
            // Both arrays are swapped in only after every line parsed, so a failed download keeps
            // the previous lists.
            UserNames = names;
            Scores = scores;
        }
        catch (Exception e)
        {
            print("Score download failed: " + e.Message);
        }
    }
}

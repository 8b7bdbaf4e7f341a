// Stand-in for the platform's sign-in, cloud save and leaderboard service: no real service. Sign-in goes
// through the Social stand-in; the cloud slot of an account is a file under the data folder, and a load
// replaces every PlayerPrefs entry with the slot's.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class GoogleManager
{
    public static GoogleManager Instance { get; internal set; } = new GoogleManager();

    public bool Authenticated => Social.localUser.authenticated;
    public bool isNowLogin;
    public bool CloudSave, CloudLoad, CloudFail;
    public Progress mProgress = new Progress();

    public class Progress
    {
        public void SaveToDisk() => PlayerPrefs.Save();
    }

    private static string Slot => Path.Combine(Application.persistentDataPath, "cloud-" + Social.localUser.id + ".json");

    public void Login()
    {
        Social.localUser.Authenticate(success =>
        {
            isNowLogin = success;
            Manager.Instance.loading = false;
            Manager.Instance.OnLoading(false);
        });
    }

    public void SignOut()
    {
        Social.SignOut();
        isNowLogin = false;
        Debug.Log("signed out");
    }

    public void ShowLeaderboard() => Social.ShowLeaderboardUI();

    public void ShowAchievements() => Social.ShowAchievementsUI();

    public void ReportScore(long score, string board, System.Action<bool> callback) => Social.ReportScore(score, board, callback);

    public void AutoSave()
    {
        if (Authenticated)
        {
            File.WriteAllText(Slot, JsonSerializer.Serialize(PlayerPrefs.Entries));
            CloudSave = true;
        }
        else
        {
            CloudFail = true;
        }
        MyObject.myChar.m_flagCloud = true;
    }

    public void AutoLoad()
    {
        CloudLoad = true;
        if (Authenticated && File.Exists(Slot))
        {
            PlayerPrefs.Entries.Clear();
            foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Slot)))
                PlayerPrefs.Entries[entry.Key] = entry.Value;
            PlayerPrefs.Save();
            Object.Destroy(MyObject.myChar.gameObject);
        }
        else
        {
            CloudFail = true;
        }
        MyObject.myChar.m_flagCloud = true;
    }
}

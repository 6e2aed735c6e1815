/*
 * Fetches remote game settings through Parse and checks that the required fields are present and
 * well formed. Later it pushes them into player preferences and into the level, ad, ad-policy,
 * mission and force-update singletons. Start calls FetchConfig, which skips the network request
 * when the stored check interval hasn't passed yet. The async callback keeps the result in
 * gameConfig and, unless the server flags an edit in progress, runs ValidateConfig. A passing
 * validation only raises isUpdateAvailable, and nothing is applied until ApplyUpdateIfAvailable is
 * called; a failing one mails and logs the error stored in errorConfig.
 */
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using UnityEngine;
using System.Collections.Generic;
using Core;
using Parse;
using System;
using System.Globalization;

public class RideIndiaConfig : Singleton<RideIndiaConfig>
{
    /// <summary>
    /// Set when FetchConfig runs; ApplyUpdate stores this fetch time as the last check date, not
    /// the time the config is applied.
    /// </summary>
    private long currentEpochSeconds;
    /// <summary>
    /// Holds the message for the latest failed check; validation stops at the first failure, so
    /// that failure is the one reported.
    /// </summary>
    private string errorConfig;
    private ParseConfig gameConfig;
    /// <summary>
    /// A field checked with type "list" must have exactly this many entries.
    /// </summary>
    private const int GAME_LEVELS = 10;
    public bool isFetchCompleted;
    public bool isUpdateAvailable;

    void Awake()
    {
        // The installed flag makes the first-launch defaults run once per install; it is written
        // only after they are set.
        if (PlayerPrefs.GetInt("RideIndiaConfig.Installed", 0) == 0)
        {
            OnGameFirstLaunch();
            PlayerPrefs.SetInt("RideIndiaConfig.Installed", 1);
        }
    }

    private void OnGameFirstLaunch()
    {
        // Zero intervals make every start fetch, until a valid config supplies the server's
        // values.
        PlayerPrefs.SetInt("configCheckFrequencyInDays", 0);
        PlayerPrefs.SetInt("userInfoLogFrequencyInDays", 0);
    }

    public void FetchConfig()
    {
        long configLastFetchedDate = 0;
        try
        {
            // If no date is stored or it fails to parse, the catch leaves 0, so elapsed time
            // counts from the epoch and the fetch goes ahead.
            configLastFetchedDate = long.Parse(PlayerPrefs.GetString("configLastCheckDate"));
        }
        catch (Exception) { }

        // Seconds since the Unix epoch in UTC, the same unit as the stored check date.
        currentEpochSeconds = (long)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);

        // Example: an interval of 3 days gives 259200 seconds; a last check at 1000000 and now
        // 1200000 differ by 200000, so the fetch is skipped.
        int configFetchFrequency = PlayerPrefs.GetInt("configCheckFrequencyInDays");

        // Fetched again only once that many days have passed since the last applied config; a
        // frequency of 0 fetches on every start.
        if (currentEpochSeconds - configLastFetchedDate < configFetchFrequency * 86400L)
        {
            return;
        }

        // The continuation runs when the request finishes; a faulted task is ignored and leaves
        // any earlier gameConfig in place.
        ParseConfig.GetAsync().ContinueWith(configTask =>
        {
            if (!configTask.IsFaulted)
            {
                // Stored before the in-progress check, so isConfigLoaded reports true even when
                // validation is skipped.
                gameConfig = configTask.Result;

                if (!gameConfig.Get<bool>("isConfigUpdateInProgress"))
                {
                    ValidateConfig();
                }
            }
        });
    }

    void Start()
    {
        FetchConfig();
    }

    /// <summary>
    /// Reads a field from a nested map and tests it against a type name: int and float expect the
    /// value as a string, string must be non-empty, and bool must be a boxed bool.
    /// </summary>
    private bool checkFieldValidity(string mapName, string field, string type)
    {
        bool isValid = false;
        object value = null;
        value = getFieldValue(mapName, field);
        try
        {
            if (type == "int")
            {
                int isInt = 0;
                // A non-string value makes the cast throw, which the catch turns into a failure; a
                // null value just fails TryParse.
                isValid = int.TryParse((string)value, out isInt);
            }

            if (type == "float")
            {
                float isFloat = 0;
                // Invariant culture makes "1.5" parse the same on devices that use a comma as the
                // decimal separator.
                isValid = float.TryParse((string)value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out isFloat);
            }

            if (type == "string")
            {
                isValid = ((string)value != null && ((string)value).Length > 0);
            }

            if (type == "bool")
            {
                isValid = value != null && ((bool)value || ((bool)value == false));
            }
        }
        catch (Exception e)
        {
            errorConfig = mapName + "." + field + " of type " + type + " - INVALID Config";
        }

        // This also covers a type name that matched no branch, which leaves isValid false.
        if (isValid == false)
        {
            errorConfig = mapName + "." + field + " of type " + type + " - INVALID Config";
        }
        return isValid;
    }

    /// <summary>
    /// Checks a top-level config key; an unrecognised type name fails.
    /// </summary>
    private bool checkValidity(string fieldName, string type)
    {
        bool isValid = false;

        if (type == "list")
        {
            List<System.Object> list = null;
            isValid = gameConfig.TryGetValue<List<System.Object>>(fieldName, out list);
            if (isValid == true)
            {
                // A list of 9 or 11 entries fails even though the key exists.
                isValid = (list.Count == GAME_LEVELS);
            }
        }
        else if (type == "int")
        {
            int i = 0;
            isValid = gameConfig.TryGetValue<int>(fieldName, out i);
        }
        else if (type == "float")
        {
            float i = 0;
            isValid = gameConfig.TryGetValue<float>(fieldName, out i);
        }

        if (isValid == false)
        {
            errorConfig = fieldName + " - Config is invalid";
        }
        return isValid;
    }

    private void ValidateConfig()
    {
        float configCheckFrequencyInDays, userInfoLogFrequencyInDays;
        bool isValid = true;

        // Each check runs only while every earlier one passed, so the manager validators are
        // reached only when the local fields are sound.
        if (isValid) isValid = checkFieldValidity("ForcedUpdate", "force", "bool");
        if (isValid) isValid = checkFieldValidity("ForcedUpdate", "localNotif", "bool");
        if (isValid) isValid = checkFieldValidity("ForcedUpdate", "version", "float");
        if (isValid) isValid = checkFieldValidity("ForcedUpdate", "build", "int");

        if (isValid) isValid = checkFieldValidity("Levels", "Level1", "string");
        if (isValid) isValid = checkValidity("configCheckFrequencyInDays", "int");
        if (isValid) isValid = checkValidity("userInfoLogFrequencyInDays", "int");

        if (isValid) isValid = Singleton<AdManager>.Instance.ValidateParseData(gameConfig);
        if (isValid) isValid = Singleton<AdPolicyManager>.Instance.ValidateParseData(gameConfig);
        if (isValid) isValid = MissionManager.Instance.ValidateParseData(gameConfig);

        if (isValid)
        {
            // This only flags the update; the config is applied when something calls
            // ApplyUpdateIfAvailable.
            isUpdateAvailable = true;
        }
        else
        {
            ReportInvalidConfig();
        }
    }

    public void ApplyUpdateIfAvailable()
    {
        if (isUpdateAvailable)
        {
            ApplyUpdate();
        }
    }

    private void ApplyUpdate()
    {
        // These overwrite the first-launch zeros and set the interval that the next FetchConfig
        // uses.
        PlayerPrefs.SetInt("configCheckFrequencyInDays", gameConfig.Get<int>("configCheckFrequencyInDays"));
        PlayerPrefs.SetInt("userInfoLogFrequencyInDays", gameConfig.Get<int>("userInfoLogFrequencyInDays"));
        PlayerPrefs.SetString("configLastCheckDate", currentEpochSeconds.ToString());

        // The getters used here assume the ForcedUpdate fields passed validation.
        Singleton<ForceUpdate>.Instance.SetForceUpdate(isForcedUpdate(), isLocalNotification(), getUpgradeVersion(), getUpgradeBuild());

        // Cleared so that a second call doesn't apply the same config again.
        isUpdateAvailable = false;

        Singleton<LevelManager>.Instance.CoinFactor = gameConfig.Get<int>("CoinFactor");
        Singleton<LevelManager>.Instance.CoinSpacing = gameConfig.Get<int>("CoinSpacing");
        Singleton<LevelManager>.Instance.CoinProbabilityBetweenObstacles = gameConfig.Get<float>("CoinProbabilityBetweenObstacles");
        Singleton<LevelManager>.Instance.CoinProbabilityObstacles = gameConfig.Get<float>("CoinProbabilityObstacles");
        Singleton<LevelManager>.Instance.HeartCount = gameConfig.Get<int>("HeartCount");
        Singleton<LevelManager>.Instance.MysteryBoxCount = gameConfig.Get<int>("MysteryBoxCount");

        Singleton<LevelManager>.Instance.UpdateLevelDetails(gameConfig);
        Singleton<AdManager>.Instance.UpdateAdConfiguration(gameConfig);
        Singleton<AdPolicyManager>.Instance.UpdateAdPolicy(gameConfig);
        MissionManager.Instance.UpdateMissions(gameConfig);

        var combinations = gameConfig.Get<Dictionary<string, System.Object>>("Combinations");
        var numberOfCombinations = 0;
        string[] combinationValues = new string[combinations.Count];
        // Each key of the Combinations map is saved to player preferences under its own name, with
        // its string value.
        foreach (var combination in combinations.Keys)
        {
            combinationValues[numberOfCombinations] = getString("Combinations", combination);
            saveCombinations(combinationValues[numberOfCombinations], combination);
            numberOfCombinations++;
        }

        // Runs only after the coin settings and level details above are updated.
        Singleton<LevelManager>.Instance.OnScoreBoardDisplay();
    }

    /// <summary>
    /// Sends the error text over SMTP on port 587 with TLS, then logs it; Send blocks until the
    /// server responds.
    /// </summary>
    private void ReportInvalidConfig()
    {
        MailMessage mail = new MailMessage();
        mail.From = new MailAddress("crash.reports@studio.example");
        mail.Subject = "The Ark Collector:Invalid Config";
        mail.Body = errorConfig + ". Please validate the configuration settings.";
        mail.To.Add("crash.reports@studio.example");
        SmtpClient smtpServer = new SmtpClient("smtp.gmail.com");
        smtpServer.Port = 587;
        smtpServer.EnableSsl = true;
        smtpServer.Credentials = new NetworkCredential("crash.reports@studio.example", "SMTP_PASSWORD_PLACEHOLDER");
        // Replaces the process-wide certificate callback so that a server certificate is accepted
        // only when it has no policy errors.
        ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
        smtpServer.Send(mail);
        Debug.LogError(mail.Body);
    }

    /// <summary>
    /// Only logs the stored check settings and, for levels 1 to 10, the per-level powerup values
    /// read from player preferences; it applies nothing.
    /// </summary>
    public void DebugApplyUpdateIfAvailable()
    {
        string configUpdateStatus = "------------------------------\n";
        configUpdateStatus += "configCheckFrequencyInDays: " + PlayerPrefs.GetInt("configCheckFrequencyInDays") + "\n";
        configUpdateStatus += "configLastCheckDate: " + PlayerPrefs.GetString("configLastCheckDate") + "\n";
        Debug.Log(configUpdateStatus);

        for (int i = 0; i < GAME_LEVELS; i++)
        {
            int currentLevel = i + 1;
            configUpdateStatus = "------------------------------\n";
            configUpdateStatus += "level" + currentLevel + "PowerupsCount: " + PlayerPrefs.GetInt("level" + currentLevel + "PowerupsCount") + "\n";
            configUpdateStatus += "level" + currentLevel + "EMPProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "EMPProbability") + "\n";
            configUpdateStatus += "level" + currentLevel + "ShootProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "ShootProbability") + "\n";
            configUpdateStatus += "level" + currentLevel + "MagnetProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "MagnetProbability") + "\n";
            configUpdateStatus += "level" + currentLevel + "SkydriveProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "SkydriveProbability") + "\n";
            configUpdateStatus += "level" + currentLevel + "MultiplierProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "MultiplierProbability") + "\n";
            configUpdateStatus += "level" + currentLevel + "MysteryCrateProbability: " + PlayerPrefs.GetFloat("level" + currentLevel + "MysteryCrateProbability") + "\n";
            Debug.Log(configUpdateStatus);
        }
    }

    public bool isConfigLoaded()
    {
        // True after any successful fetch, whether or not the config passed validation.
        return (gameConfig != null);
    }

    //Auto Update Methods

    public bool isForcedUpdate()
    {
        return getBool("ForcedUpdate", "force");
    }

    public bool isLocalNotification()
    {
        return getBool("ForcedUpdate", "localNotif");
    }

    public float getUpgradeVersion()
    {
        // The version is stored as a string; invariant parsing turns "2.1" into 2.1 on any locale.
        float upgradeVersion = float.Parse((string)getFieldValue("ForcedUpdate", "version"), CultureInfo.InvariantCulture);
        return upgradeVersion;
    }

    public int getUpgradeBuild()
    {
        int upgradeBuild = int.Parse((string)getFieldValue("ForcedUpdate", "build"));
        return upgradeBuild;
    }

    /// <summary>
    /// Returns null when no config has loaded or when the field is absent from the named map.
    /// </summary>
    public object getFieldValue(string mapName, string field)
    {
        object value = null;
        if (gameConfig != null)
        {
            var map = gameConfig.Get<Dictionary<string, System.Object>>(mapName);
            map.TryGetValue(field, out value);
        }
        return value;
    }

    public bool getBool(string mapName, string field)
    {
        // Unboxing a null or non-bool value throws, so callers depend on validation having
        // confirmed the field.
        return ((bool)getFieldValue(mapName, field));
    }

    public string getString(string mapName, string field)
    {
        return ((string)getFieldValue(mapName, field));
    }

    /// <summary>
    /// Splits a slash-separated value, so "a/b/c" gives three entries; an empty name gives null.
    /// </summary>
    public string[] getStringArray(string name)
    {
        if (!name.Equals(string.Empty))
        {
            string[] levelString = name.Split('/');
            return levelString;
        }
        return null;
    }

    public void saveCombinations(string config, string name)
    {
        PlayerPrefs.SetString(name, config);
    }
}

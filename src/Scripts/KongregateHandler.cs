using UnityEngine;

public class KongregateHandler : MonoBehaviour {
  /// <summary>
  /// Best values per danger category. UpToDate false means at least one field is newer than what
  /// was last submitted.
  /// </summary>
  public struct DangerSensitiveStat {
    public int Any;
    public int LowDanger;
    public int Default;//i.e. MediumDanger
    public int MaxDanger;
    public bool UpToDate;
  }
  
  //static fields
  static bool _OtherStatsUpToDate = true;
  static bool _KongregateEnabled;
  static int _UserId;//by the way, assuming we are using kong for just high score purposes, we don't actually need this
  static string _UserName;//this doesn't actually seem to have the expected difference with user name
  static string _GameAuthToken;//and neither does this
  static DangerSensitiveStat _Score;
  static DangerSensitiveStat _ComboLength;
  static DangerSensitiveStat _SurvivalTime;
  static int _CitiesDestroyed;
  static int _SwarmSize;
  static bool _SurvivedSwarm;
  static bool _SurvivedSeismicAlert;
  static bool _AllCitiesDestroyed;
  
  //accessors
  public static bool KongregateEnabled { get { return _KongregateEnabled; } }
  
  // Use this for initialization
  void Start () {
    // Nothing is pending before any report. The two script calls below route callbacks to a
    // GameObject named 'APIHandler', so this component only receives them when it sits on an
    // object of that name.
    _Score.UpToDate = true;//assume Kongregate is initialized immediately...tough luck if it isn't
    _ComboLength.UpToDate = true;
    _SurvivalTime.UpToDate = true;//same
    //register with Kongregate Unity support
    Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){ kongregateUnitySupport.initAPI('APIHandler', 'OnKongregateAPILoaded');};");
    //register with Kongregate api (for this, we need to register for the extension's 'login' event)
    Application.ExternalEval("kongregate.services.addEventListener('login', function(){\tvar services = kongregate.services;\tvar params=[services.getUserId(), services.getUsername(), services.getGameAuthToken()].join('|');\tkongregateUnitySupport.getUnityObject().SendMessage('APIHandler', 'OnKongregateUserSignedIn', params);});");
  }
  
  // Update is called once per frame
  void Update () {
  
  }
  
  /// <summary>
  /// Reached by name through SendMessage, so the name and the single string parameter must stay as
  /// they are. It expects "userId|userName|token".
  /// </summary>
  void OnKongregateAPILoaded(string user_info_string) {//absence of access modifier => private here
    //this is where the game receives all the authoritative information it needs from Kongregate
    _KongregateEnabled = true;//although the API has been loaded by Kongregate, there's no way to tell if the game was loaded up through the site itself or when embedding the player into an off-site page (in which case no stat updates can be made to Kongregate's servers)
    string[] split_str = user_info_string.Split('|');
    // int.Parse throws on a non-numeric id, and fewer than three fields throw on indexing.
    _UserId = int.Parse(split_str[0]);
    _UserName = split_str[1];
    _GameAuthToken = split_str[2];
    // Flushes values that were reported before the API became available.
    UpdateStats();//just in case
  }
  
  void OnKongregateUserSignedIn(string user_info_string) {//after this, every function goes straight to Kongregate's servers (or tries to anyway, shouldn't be a problem because actually talking to Kong's servers is usually fast)
    _KongregateEnabled = true;
    string[] split_str = user_info_string.Split('|');
    _UserId = int.Parse(split_str[0]);
    _UserName = split_str[1];
    _GameAuthToken = split_str[2];
    UpdateStats();
  }
  
  /// <summary>
  /// Only groups marked stale are sent, and each is then marked current. A group is always sent
  /// whole, including fields that did not change.
  /// </summary>
  static void UpdateStats() {
    //all the stats should be pushed up at once...this call is buried in some other functions below as well, but I think it's easier to understand the flow of control this way
    if(!_Score.UpToDate) {
      Application.ExternalCall("kongregate.stats.submit", "ScoreAny", _Score.Any);
      Application.ExternalCall("kongregate.stats.submit", "ScoreLowDanger", _Score.LowDanger);
      Application.ExternalCall("kongregate.stats.submit", "ScoreMaxDanger", _Score.MaxDanger);
      Application.ExternalCall("kongregate.stats.submit", "ScoreDefault", _Score.Default);
      _Score.UpToDate = true;
    }
    if(!_ComboLength.UpToDate) {
      Application.ExternalCall("kongregate.stats.submit", "ComboLengthAny", _ComboLength.Any);
      Application.ExternalCall("kongregate.stats.submit", "ComboLengthLowDanger", _ComboLength.LowDanger);
      Application.ExternalCall("kongregate.stats.submit", "ComboLengthMaxDanger", _ComboLength.MaxDanger);
      Application.ExternalCall("kongregate.stats.submit", "ComboLengthDefault", _ComboLength.Default);
      _ComboLength.UpToDate = true;
    }
    if(!_SurvivalTime.UpToDate) {
      Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeAny", _SurvivalTime.Any);
      Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeLowDanger", _SurvivalTime.LowDanger);
      Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeMaxDanger", _SurvivalTime.MaxDanger);
      Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeDefault", _SurvivalTime.Default);
      _SurvivalTime.UpToDate = true;
    }
    if(!_OtherStatsUpToDate) {
      Application.ExternalCall("kongregate.stats.submit", "CitiesDestroyed", _CitiesDestroyed);
      Application.ExternalCall("kongregate.stats.submit", "BiggestSwarmSurvived", _SwarmSize);
      // The bools are passed directly here, while the Report methods submit 1.
      Application.ExternalCall("kongregate.stats.submit", "SurvivedSwarm", _SurvivedSwarm);
      Application.ExternalCall("kongregate.stats.submit", "SurvivedSeismicAlert", _SurvivedSeismicAlert);
      Application.ExternalCall("kongregate.stats.submit", "AllCitiesDestroyed", _AllCitiesDestroyed);
      _OtherStatsUpToDate = true;
    }
  }
  
  public static void ReportScore(int new_score, bool is_danger_low, bool is_danger_max) {
    // Any is checked regardless of the danger flags, and only a higher value replaces it.
    if(new_score > _Score.Any) {
      _Score.Any = new_score;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ScoreAny", _Score.Any);
      }
      else {
        // While disabled, the value is kept and flagged so UpdateStats can send it later.
        _Score.UpToDate = false;
      }
    }
    // The danger categories are exclusive. Low wins if both flags are set, and Default applies
    // only when neither is.
    if(is_danger_low && new_score > _Score.LowDanger) {
      _Score.LowDanger = new_score;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ScoreLowDanger", _Score.LowDanger);
      }
      else {
        _Score.UpToDate = false;
      }
    }
    else if(is_danger_max && new_score > _Score.MaxDanger) {
      _Score.MaxDanger = new_score;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ScoreMaxDanger", _Score.MaxDanger);
      }
      else {
        _Score.UpToDate = false;
      }
    }
    else if(!is_danger_low && !is_danger_max && new_score > _Score.Default) {
      _Score.Default = new_score;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ScoreDefault", _Score.Default);
      }
      else {
        _Score.UpToDate = false;
      }
    }
  }
  
  public static void ReportComboLength(int new_length, bool is_danger_low, bool is_danger_max) {
    if(new_length > _ComboLength.Any) {
      _ComboLength.Any = new_length;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ComboLengthAny", _ComboLength.Any);
      }
      else {
        _ComboLength.UpToDate = false;
      }
    }
    if(is_danger_low && new_length > _ComboLength.LowDanger) {
      _ComboLength.LowDanger = new_length;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ComboLengthLowDanger", _ComboLength.LowDanger);
      }
      else {
        _ComboLength.UpToDate = false;
      }
    }
    else if(is_danger_max && new_length > _ComboLength.MaxDanger) {
      _ComboLength.MaxDanger = new_length;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ComboLengthMaxDanger", _ComboLength.MaxDanger);
      }
      else {
        _ComboLength.UpToDate = false;
      }
    }
    else if(!is_danger_low && !is_danger_max && new_length > _ComboLength.Default) {
      _ComboLength.Default = new_length;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "ComboLengthDefault", _ComboLength.Default);
      }
      else {
        _ComboLength.UpToDate = false;
      }
    }
  }
  
  public static void ReportSurvivalTime(float time, bool is_danger_low, bool is_danger_max) {
    // Stored in floored hundredths of a second, so 12.345 becomes 1234.
    int int_time = Mathf.FloorToInt(time * 100F);
    if(int_time > _SurvivalTime.Any) {
      _SurvivalTime.Any = int_time;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeAny", _SurvivalTime.Any);
      }
      else {
        _SurvivalTime.UpToDate = false;
      }
    }
    if(is_danger_low && int_time > _SurvivalTime.LowDanger) {
      _SurvivalTime.LowDanger = int_time;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeLowDanger", _SurvivalTime.LowDanger);
      }
      else {
        _SurvivalTime.UpToDate = false;
      }
    }
    else if(is_danger_max && int_time > _SurvivalTime.MaxDanger) {
      _SurvivalTime.MaxDanger = int_time;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeMaxDanger", _SurvivalTime.MaxDanger);
      }
      else {
        _SurvivalTime.UpToDate = false;
      }
    }
    else if(!is_danger_low && !is_danger_max && int_time > _SurvivalTime.Default) {
      _SurvivalTime.Default = int_time;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivalTimeDefault", _SurvivalTime.Default);
      }
      else {
        _SurvivalTime.UpToDate = false;
      }
    }
  }
  
  public static void ReportCitiesDestroyed(int new_high) {
    // Keeps only the highest count seen.
    if(new_high > _CitiesDestroyed) {
      _CitiesDestroyed = new_high;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "CitiesDestroyed", _CitiesDestroyed);
      }
      else {
        _OtherStatsUpToDate = false;
      }
    }
  }
  
  public static void ReportSwarmSize(int new_high) {
    if(new_high > _SwarmSize) {
      _SwarmSize = new_high;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "BiggestSwarmSurvived", _SwarmSize);
      }
      else {
        _OtherStatsUpToDate = false;
      }
    }
  }
  
  public static void ReportSwarmSurvival() {
    // A one-shot flag that is never cleared, so it is submitted at most once.
    if(!_SurvivedSwarm) {
      _SurvivedSwarm = true;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivedSwarm", 1);
      }
      else {
        _OtherStatsUpToDate = false;
      }
    }
  }
  
  public static void ReportAlertSurvival() {
    if(!_SurvivedSeismicAlert) {
      _SurvivedSeismicAlert = true;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "SurvivedSeismicAlert", 1);
      }
      else {
        _OtherStatsUpToDate = false;
      }
    }
  }
  
  public static void ReportAllCitiesDestroyed() {
    if(!_AllCitiesDestroyed) {
      _AllCitiesDestroyed = true;
      if(_KongregateEnabled) {
        Application.ExternalCall("kongregate.stats.submit", "AllCitiesDestroyed", 1);
      }
      else {
        _OtherStatsUpToDate = false;
      }
    }
  }
}

using UnityEngine;
using System.Collections;//required for iterator (IEnumerator) feature

//note: this class is written in such a way that it thrashes memory....many temporary values are defined (in Update for instance), when CLR safe could theoretically be defined only once as fields and reused again and again...should perhaps be rewritten in the future if possible
public class AsteroidGenerator : MonoBehaviour {
  //fields
  [System.Serializable]
  public class AsteroidGeneratorConfiguration {
    public bool DestroyOnBurstEnd;//only relevant to Burst mode generators
    public float MinimumDelay = 1F;
    public float MaximumDelay = 2F;
    public int AsteroidSoftLimit = 3;
    public float DelayWhenLimitExceeded = 30F;
    public float Spread = 15F;
    public float Offset = 1F;
    public float AsteroidSpeed = .5F;
    public SpawnMode UseSpread = SpawnMode.Normal;
    public SpawnMode UseOffset = SpawnMode.Swarm;
    public float SwarmIntensityMultiplier = 2F;
    public bool SwarmAllowedDuringWave = true;
    public int BurstSize = 5;
  }
  
  public const int ASTEROID_POOL_SIZE = 16;
  public const float IMPACT_VECTOR_MULTIPLIER = .125F;
  /// <summary>
  /// 0.5 * 3 / 4 = 0.375, so a fragment leaves at 37.5% of the parent's speed per unit of impact
  /// vector length.
  /// </summary>
  public const float IMPACT_DAMPING = .5F * 3F / 4F;//should essentially be equal to a 0's restitution times another damping coefficient (the second part accounts for timing errors, when an asteroid just barely... misses or hits a city)
  [SerializeField]
  public AsteroidGeneratorConfiguration Config;//not an attempt at some Hungarian notation...look up the attribute for Inspector Clean-up
  public GameObject AsteroidArchetype;
  private GameObject MyAsteroidArchetype;
  public GameObject SplittingArchetype;
  private GameObject MySplittingArchetype;
  public GameObject SwarmArchetype;
  private GameObject MySwarmArchetype;
  private float NextGenerationTime;
  private int num_Asteroids = 0;//keeps track of how many asteroids are currently alive
  private bool isON = false;
  /// <summary>
  /// Pool slots 0 to num_Asteroids-1 hold the live asteroids and every slot past them is null.
  /// Removal keeps this by moving the last entry into the gap.
  /// </summary>
  private Asteroid [] Pool = new Asteroid[ASTEROID_POOL_SIZE];
  private SpawnMode CurrentMode = SpawnMode.Normal;
  private int SwarmCounter = 0;
  private int BurstCounter = 0;
  /// <summary>
  /// Counts generators that are ON and in Swarm or SwarmAutoSwitch. Every change of isON or
  /// CurrentMode has to adjust it while isON and CurrentMode still hold their old values.
  /// </summary>
  private static int _numSwarms = 0;//keep track of how many currently alive generators are using swarm mode
  
  //accessors
  public bool is_ON { get { return isON; } }
  public SpawnMode Mode { get { return CurrentMode; } }
  /// <summary>
  /// True once GameLogic.SwarmSize asteroids have been spawned since the last switch into a swarm
  /// mode.
  /// </summary>
  public bool SwarmDepleted { get { return SwarmCounter >= GameLogic.SwarmSize; } }
  public static int NumSwarms { get { return _numSwarms; } }
  
  // Use this for initialization
  void Start () {
    MyAsteroidArchetype = AsteroidArchetype;
    MySplittingArchetype = SplittingArchetype;
    MySwarmArchetype = SwarmArchetype;
    if(isON) {
      NextGenerationTime = CalculateNextGenerationTime();
      if(CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) {
        ++_numSwarms;
      }
    }
  }
  
  void Update() {
    // CreateAsteroid may change the mode or turn the generator off, so the next time is computed
    // afterwards from the updated mode and count.
    if(isON && Time.time >= NextGenerationTime) {
      CreateAsteroid();
      NextGenerationTime = CalculateNextGenerationTime();
    }
  }
  
  public void TurnON(){
    // Repeated calls must not count this generator in _numSwarms twice.
    if(isON) {
      return;
    }
    isON = true;
    if(CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) {
      ++_numSwarms;
    }
    // Each activation starts a fresh burst.
    BurstCounter = 0;
    NextGenerationTime = CalculateNextGenerationTime();
    if(renderer != null) {
      renderer.enabled = true;
    }
  }
  
  public void TurnOFF(bool destroy_existing_asteroids){
    // Only the live range of the pool is visited. The count is zeroed afterwards rather than the
    // slots being cleared.
    if(destroy_existing_asteroids) {
      for(int i = 0; i < num_Asteroids; ++i) {
        if(Pool[i] != null) {
          Destroy(Pool[i].gameObject);
        }//hopefully, when one is destroyed, the others will automatically be disabled from colliding with a null entity via Unity's delayed destruction mechanism...otherwise, we'll have to do more work to make sure they aren't
      }
      num_Asteroids = 0;
      // Destroy takes effect at the end of the frame, so the rest of this method still runs on
      // this object.
      if(CurrentMode == SpawnMode.Burst && Config.DestroyOnBurstEnd) {
        Destroy(gameObject);
        GameLogic.NotifyBurstGeneratorDestroyed(this);
      }
      else if(CurrentMode != SpawnMode.Burst) {//'CurrentMode' will never be Both
        // Decrement only if it was counted, that is while ON. This check reads CurrentMode, so it
        // has to come before the reset to Normal.
        if(isON) {
          if(CurrentMode == SpawnMode.SwarmAutoSwitch || CurrentMode == SpawnMode.Swarm) {
            --_numSwarms;
          }
        }
        SwarmCounter = 0;
        CurrentMode = SpawnMode.Normal;
      }
    }
    else if(CurrentMode == SpawnMode.SwarmAutoSwitch) {
      CurrentMode = SpawnMode.Normal;
      if(isON) {
        --_numSwarms;
      }
    }//I think the other modes can be left as they are without any worry
    else if(CurrentMode == SpawnMode.Swarm) {
      if(isON) {
        --_numSwarms;
      }
    }
    else if(CurrentMode == SpawnMode.Burst) {
      if(isON) {
        GameLogic.NotifyBurstEnd();
      }
    }
    // Cleared last so the checks above can still see whether the generator was ON.
    isON = false;
    if(renderer != null) {
      renderer.enabled = false;
    }
  }
  
  //helper
  private float CalculateNextGenerationTime() {
    if(CurrentMode == SpawnMode.Normal) {
      // The soft limit only stretches the delay. The hard cap on spawning is ASTEROID_POOL_SIZE.
      if(num_Asteroids < Config.AsteroidSoftLimit) {
        return Time.time + Random.Range(Config.MinimumDelay, Config.MaximumDelay);
      }
      else {
        return Time.time + Config.DelayWhenLimitExceeded;
      }
    }
    if(CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) {
      if(num_Asteroids < GameLogic.SwarmSize) {
        // Example: delays 1..2 with a multiplier of 2 give 0.5..1 seconds between swarm spawns.
        // The cap compares all live asteroids, fragments included, against SwarmSize.
        return Time.time + Random.Range(Config.MinimumDelay, Config.MaximumDelay) / Config.SwarmIntensityMultiplier;
      }
      else {
        // 1e4 seconds halts spawning until SetMode or TurnON recomputes the time.
        return Time.time + 1e4F;//forever in game terms
      }
    }
    if(CurrentMode == SpawnMode.Burst) {
      if(BurstCounter < Config.BurstSize) {
        return Time.time + Random.Range(Config.MinimumDelay, Config.MaximumDelay);
      }
      else {
        return Time.time + 1e4F;//asteroid generation effectively halts until manually changed again by GameLogic
      }
    }
    //may never reach here, but the compiler needs a return value on every path
    return Time.time + 1e4F;
  }
  
  //helper
  private bool UseOffset() {
    // Burst uses the Normal setting, and a Config value of Both enables it in every mode.
    return ((CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) && (Config.UseOffset == SpawnMode.Swarm || Config.UseOffset == SpawnMode.Both))
      || ((CurrentMode == SpawnMode.Normal || CurrentMode == SpawnMode.Burst) && (Config.UseOffset == SpawnMode.Normal || Config.UseOffset == SpawnMode.Both));//extra parenthesis are just there to make it slightly harder to misread I suppose
  }
  
  //helper
  private bool UseSpread() {
    return ((CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) && (Config.UseSpread == SpawnMode.Swarm || Config.UseSpread == SpawnMode.Both))
      || ((CurrentMode == SpawnMode.Normal || CurrentMode == SpawnMode.Burst) && (Config.UseSpread == SpawnMode.Normal || Config.UseSpread == SpawnMode.Both));
  }

  private void CreateAsteroid() {
    //if the archetype is null, then we haven't been initialized: this function will never be called...if we're beyond LIMIT, then we're not allowed to spawn anything
    if(MyAsteroidArchetype == null || num_Asteroids >= ASTEROID_POOL_SIZE || ((CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) && SwarmCounter >= GameLogic.SwarmSize) || (CurrentMode == SpawnMode.Burst && BurstCounter >= Config.BurstSize)) {
      return;
    }
    //First, instantiate the object as required
    GameObject ast;
    // Only Normal mode can produce splitting asteroids. Burst always uses the plain archetype, and
    // the swarm modes use the swarm archetype.
    if(CurrentMode == SpawnMode.Normal) {
      if(Random.Range(0f, 1f) <= GameLogic.SplittingChance) {
        ast = MySplittingArchetype;
      }
      else {
        ast = MyAsteroidArchetype;
      }
    }
    else if(CurrentMode == SpawnMode.Burst) {
      ast = MyAsteroidArchetype;
    }
    else {
      ast = MySwarmArchetype;
    }
    if(UseOffset()) {
      // Shifts the spawn point along the generator's right axis by up to plus or minus Offset.
      Pool[num_Asteroids] = (Instantiate(ast, transform.position + transform.right * Random.Range(-Config.Offset, Config.Offset), transform.rotation) as GameObject).GetComponent<Asteroid>();
    }
    else {
      Pool[num_Asteroids] = (Instantiate(ast, transform.position, transform.rotation) as GameObject).GetComponent<Asteroid>();
    }
    if(UseSpread()) {
      Pool[num_Asteroids].transform.Rotate(new Vector3(0F, 0F, Random.Range(-Config.Spread, Config.Spread)));// generator's local rotation
    }
    // Velocity is read from the up axis after the spread rotation, and the rotation is reset right
    // after. Swapping these two lines would lose the spread.
    Pool[num_Asteroids].InitialVelocity = new Vector2(Pool[num_Asteroids].transform.up.x, Pool[num_Asteroids].transform.up.y).normalized * Config.AsteroidSpeed;//while it should be the asteroids *local* up, there would be risk of messing up the world positions when controlling the object...just in case, constrain all asteroids to rotate in (0,0,whatever) to prevent non-uniform scax issues when transforming from the local rotation space to world space
    Pool[num_Asteroids].transform.rotation = Quaternion.identity;
    // The asteroid stores its slot index. It must equal num_Asteroids before the increment below.
    Pool[num_Asteroids].RegisterGenerator(this, num_Asteroids);
    if(CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) {
      ++SwarmCounter;
      // SetMode(Normal) does not leave this branch, so the last asteroid of an auto-switching
      // swarm is still marked as swarm.
      if(SwarmCounter >= GameLogic.SwarmSize && CurrentMode == SpawnMode.SwarmAutoSwitch) {
        SetMode(SpawnMode.Normal);
      }
      Pool[num_Asteroids].isSwarm = true;
    }
    else if(CurrentMode == SpawnMode.Burst) {
      ++BurstCounter;
      if(BurstCounter >= Config.BurstSize) {
        // Called while still ON, so TurnOFF's Burst branch notifies GameLogic of the burst end.
        TurnOFF(false);
      }
    }
    // Incremented last so every write above addresses the new slot.
    ++num_Asteroids;
  }
  
  /// <summary>
  /// Replaces split_me with up to three fragments and returns how many were made. It returns 0
  /// without touching the pool when the archetype has no Asteroid component.
  /// </summary>
  public int SplitIntoFragments(Asteroid split_me, Vector3 impact_vector, GameObject fragment_archetype) {
    GameObject frag;
    Asteroid asteroid_fragment;
    int return_value = 0;
    asteroid_fragment = fragment_archetype.GetComponent<Asteroid>();
    if(asteroid_fragment == null) {
      return 0;
    }
    // Removing the parent first frees its slot for a fragment.
    RemoveFromPool(split_me);
    if(num_Asteroids >= ASTEROID_POOL_SIZE) {
      return 0;
    }
    // The three fragments aim within 15 degrees of the impact vector, then 15..75 and -75..-15
    // degrees. Example: an impact vector of length 1 and a parent speed of 2 put a fragment 0.125
    // units away, moving at 0.75.
    Vector3 new_vector = Quaternion.Euler(0F, 0F, Random.Range(-15F, 15F)) * impact_vector;
    Vector2 new_location = split_me.transform.position + new_vector * IMPACT_VECTOR_MULTIPLIER;
    Vector2 new_velocity = new Vector2(new_vector.x, new_vector.y) * split_me.CurrentVelocity.magnitude * IMPACT_DAMPING;
    // Fragments predicted to hit a city are skipped, so fewer than three can be returned.
    if(SpaceEntity.CalculateFinalState(new_location, new_velocity, 0.1F, 0F, 5F) != SpaceEntityState.HitCity) {
      frag = Instantiate(fragment_archetype, new_location, split_me.transform.rotation) as GameObject;
      Pool[num_Asteroids] = frag.GetComponent<Asteroid>();
      Pool[num_Asteroids].RegisterGenerator(this, num_Asteroids);
      Pool[num_Asteroids].InitialVelocity = new_velocity;
      ++num_Asteroids;
      ++return_value;
    }
    
    if(num_Asteroids >= ASTEROID_POOL_SIZE) {
      return return_value;
    }
    new_vector = Quaternion.Euler(0F, 0F, Random.Range(15F, 75F)) * impact_vector;
    new_location = split_me.transform.position + new_vector * IMPACT_VECTOR_MULTIPLIER;
    new_velocity = new Vector2(new_vector.x, new_vector.y) * split_me.CurrentVelocity.magnitude * IMPACT_DAMPING;
    if(SpaceEntity.CalculateFinalState(new_location, new_velocity, 0.1F, 0F, 5F) != SpaceEntityState.HitCity) {
      frag = Instantiate(fragment_archetype, new_location, split_me.transform.rotation) as GameObject;
      Pool[num_Asteroids] = frag.GetComponent<Asteroid>();
      Pool[num_Asteroids].RegisterGenerator(this, num_Asteroids);
      Pool[num_Asteroids].InitialVelocity = new_velocity;
      // Sibling fragments ignore each other so they do not collide as they spawn.
      if(return_value > 0) {
        Pool[num_Asteroids].IgnoreThis(Pool[num_Asteroids - 1].gameObject);
        Pool[num_Asteroids - 1].IgnoreThis(Pool[num_Asteroids].gameObject);
      }
      ++num_Asteroids;
      ++return_value;
    }

    if(num_Asteroids >= ASTEROID_POOL_SIZE) {
      return return_value;
    }
    new_vector = Quaternion.Euler(0F, 0F, Random.Range(-75F, -15F)) * impact_vector;
    new_location = split_me.transform.position + new_vector * IMPACT_VECTOR_MULTIPLIER;
    new_velocity = new Vector2(new_vector.x, new_vector.y) * split_me.CurrentVelocity.magnitude * IMPACT_DAMPING;
    if(SpaceEntity.CalculateFinalState(new_location, new_velocity, 0.1F, 0F, 5F) != SpaceEntityState.HitCity) {
      frag = Instantiate(fragment_archetype, new_location, split_me.transform.rotation) as GameObject;
      Pool[num_Asteroids] = frag.GetComponent<Asteroid>();
      Pool[num_Asteroids].RegisterGenerator(this, num_Asteroids);
      Pool[num_Asteroids].InitialVelocity = new_velocity;
      if(return_value > 0) {
        Pool[num_Asteroids].IgnoreThis(Pool[num_Asteroids - 1].gameObject);
        Pool[num_Asteroids - 1].IgnoreThis(Pool[num_Asteroids].gameObject);
        if(return_value > 1) {
          Pool[num_Asteroids].IgnoreThis(Pool[num_Asteroids - 2].gameObject);
          Pool[num_Asteroids - 2].IgnoreThis(Pool[num_Asteroids].gameObject);
        }
      }
      ++num_Asteroids;
      ++return_value;
    }
    return return_value;
  }
  
  /// <summary>
  /// index is the slot the asteroid registered under. Mismatched reports and reports against an
  /// empty pool are dropped.
  /// </summary>
  public void NotifyAsteroidDestroyed(Asteroid is_no_more, int index) {
    if(Pool[index] != is_no_more || num_Asteroids == 0) {//there's still something wrong with this guards...I ideally want ot prevent race conditions with OnDestroy, but this just can't be right...going to look at it using Unity's Destroy call delay feature in the future for safety....note that this only appears to be possible when using Asteroid explicitly, so we can revert to Collider when the Destroy problem gets resolved
      return;
    }
    RemoveFromPool(is_no_more, index);
    // Example: with a soft limit of 3, reaching the limit at t=10 sets the next time to 40. A loss
    // at t=25 with a fresh delay of 1.5 gives 26.5 + 40 - 30 - 25 = 11.5, which is the time the
    // limit was hit plus the fresh delay. Because 11.5 has already passed, the next Update spawns
    // at once.
    if(CurrentMode == SpawnMode.Normal && num_Asteroids == Config.AsteroidSoftLimit - 1) {//early release logic...prevents player frustration by dumping on top of them when in a general 'lull'
      float new_time = CalculateNextGenerationTime();
      NextGenerationTime = new_time + NextGenerationTime - Config.DelayWhenLimitExceeded - Time.time;
    }
    // The burst is finished and its last asteroid is gone, so the generator removes itself.
    if(CurrentMode == SpawnMode.Burst && Config.DestroyOnBurstEnd && BurstCounter >= Config.BurstSize && num_Asteroids <= 0) {
      //we don't have to wait for the generator anymore, the destroy generator is [was] the last asteroids outside...destroy generator, and notify subsequent logic that this generator is no longer ON
      Destroy(gameObject);
      GameLogic.NotifyBurstGeneratorDestroyed(this);
    }
  }
  
  /// <summary>
  /// Linear search that returns false when the asteroid is not in the live range.
  /// </summary>
  private bool RemoveFromPool(Asteroid remove_me) {
    for(int i = 0; i < num_Asteroids; ++i) {
      if(Pool[i] == remove_me) {
        return RemoveFromPool(remove_me, i);
      }
    }
    return false;
  }
  
  /// <summary>
  /// Requires 0 &lt;= index &lt; num_Asteroids. The moved asteroid is re-registered so that its
  /// later notifications carry the new index.
  /// </summary>
  private bool RemoveFromPool(Asteroid remove_me, int index) {
    if(index != num_Asteroids - 1) {//if this is the last Asteroid, a swap would be entirely pointless
      Pool[index] = Pool[num_Asteroids - 1];
      Pool[index].RegisterGenerator(this, index);
    }
    Pool[num_Asteroids - 1] = null;
    --num_Asteroids;
    return true;
  }
  
  public void SetMode(SpawnMode new_mode) {//although easily implemented as a Property, it was awkward to use in other scripts...explicit functions work better/more simply
    // Both is only a Config value and never becomes CurrentMode. Repeating the current mode
    // returns early, so the counters are not reset.
    if(new_mode == SpawnMode.Both || new_mode == CurrentMode) {
      return;
    }
    // An OFF generator is not counted, so _numSwarms changes here only while ON.
    if(isON) {
      if((CurrentMode != SpawnMode.Swarm && CurrentMode != SpawnMode.SwarmAutoSwitch)
         && (new_mode == SpawnMode.Swarm || new_mode == SpawnMode.SwarmAutoSwitch)) {
        ++_numSwarms;
      }
      else if((CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch)
         && !(new_mode == SpawnMode.Swarm || new_mode == SpawnMode.SwarmAutoSwitch)) {
        --_numSwarms;
      }
    }
    CurrentMode = new_mode;
    // Entering a swarm or burst mode starts its quota from zero.
    if(CurrentMode == SpawnMode.Swarm || CurrentMode == SpawnMode.SwarmAutoSwitch) {
      SwarmCounter = 0;
    }
    else if(CurrentMode == SpawnMode.Burst) {
      BurstCounter = 0;
    }
    if(isON) {
      NextGenerationTime = CalculateNextGenerationTime();
    }
  }
}

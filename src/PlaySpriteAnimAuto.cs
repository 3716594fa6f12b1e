/*
 * Plays a frame-by-frame sprite animation. Awake uses this object's SpriteRenderer or, when
 * sourceTexturePath is set, hides it, creates a child with its own renderer and loads sprites from
 * Resources. OnEnable, the frame setters and the loaders reset the frame index and schedule the
 * next change, and LateUpdate then advances one frame per 1/frameRate seconds. A non-looping run
 * ends by destroying the spawned child or, if there is none, deactivating this object. The setter,
 * stop and logging methods each come in near-identical variants that differ only in their log
 * output.
 */
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
public class PlaySpriteAnimAuto : MonoBehaviour
{
  [UnityEngine.SerializeField]
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
  private string sourceTexturePath;
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public float frameRate = 10f;
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public bool isLoop;
  /// <summary>
  /// Cleared by ResetToFirstFrame, Pause and the stop methods; set again by OnEnable and
  /// BeginPlayback.
  /// </summary>
  private bool isPlaying = true;
  /// <summary>
  /// Exists only when Awake built a child; decides whether finishing destroys the child or
  /// deactivates this object.
  /// </summary>
  private GameObject spawnObj;
  /// <summary>
  /// Points at this object's renderer, or at the child's renderer once Awake creates one.
  /// </summary>
  private SpriteRenderer spriteRenderer;
  /// <summary>
  /// Time.time at or after which LateUpdate shows the next frame.
  /// </summary>
  private float nextFrameTime;
  private int currentFrame;
  /// <summary>
  /// Null or empty leaves LateUpdate idle.
  /// </summary>
  private Sprite[] frames;

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void Awake()
  {
    this.spriteRenderer = this.GetComponent<SpriteRenderer>();
    if (!string.IsNullOrEmpty(this.sourceTexturePath))
    {
      this.spriteRenderer.enabled = false;
      // The child sits at this object's origin and on its layer, so the same cameras draw it in
      // the same place as the hidden renderer.
      this.spawnObj = new GameObject(Strings.StringTable.slt());
      this.spawnObj.transform.SetParent(this.transform, false);
      this.spawnObj.transform.localPosition = Vector3.zero;
      this.spawnObj.layer = this.gameObject.layer;
      this.spriteRenderer = this.spawnObj.AddComponent<SpriteRenderer>();
      // LoadFrames shows frame 0 and starts playback; OnEnable, which runs after Awake, then
      // resets the index and deadline again.
      this.LoadFrames(this.sourceTexturePath);
    }
    else
    {
      if (this.spriteRenderer == null)
        return;
      this.spriteRenderer.enabled = true;
    }
  }

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void OnEnable()
  {
    // Re-enabling restarts from index 0 with a fresh deadline, which also restarts a non-looping
    // run whose end deactivated this object.
    this.currentFrame = 0;
    this.nextFrameTime = Time.time + 1f / this.frameRate;
    this.isPlaying = true;
    Debug.Log((object) $"OnEnable: 开始播放动画, isPlaying={this.isPlaying}, Frames={this.frames?.Length ?? 0}");
  }

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void LateUpdate()
  {
    // At most one frame advances per call, even if several intervals have passed.
    if (!this.isPlaying || this.frames == null || this.frames.Length == 0 || (double) Time.time < (double) this.nextFrameTime)
      return;
    // The index advances before display and wraps: with 4 frames, successive calls show 1, 2, 3,
    // 0, so the frame 0 shown by a setter is followed by frame 1.
    this.currentFrame = (this.currentFrame + 1) % this.frames.Length;
    if (this.spriteRenderer != null && this.frames[this.currentFrame] != null)
      this.spriteRenderer.sprite = this.frames[this.currentFrame];
    // The deadline is measured from now, not from the previous deadline, so late calls push all
    // later frames back.
    this.nextFrameTime = Time.time + 1f / this.frameRate;
    // A non-looping run stops once the last index is shown, e.g. index 3 of 4. After the child is
    // destroyed it compares equal to null in Unity, so reaching the last frame again deactivates
    // this object instead.
    if (this.isLoop || this.currentFrame != this.frames.Length - 1)
      return;
    if (this.spawnObj != null)
      Object.Destroy(this.spawnObj);
    else
      this.gameObject.SetActive(false);
  }

  /// <summary>
  /// Shows frame 0 at once and restarts timing. Null or empty frames leave the current sprite and
  /// LateUpdate does nothing.
  /// </summary>
  public void SetFrames(Sprite[] frames, float frameRate = 10f)
  {
    this.frames = frames;
    this.frameRate = frameRate;
    this.currentFrame = 0;
    Debug.Log((object)$"PlaySprite: Frames={this.frames?.Length ?? 0}, FrameRate={this.frameRate}");
    if (this.frames != null && this.frames.Length != 0)
      this.spriteRenderer.sprite = this.frames[0];
    this.BeginPlayback();
  }

  /// <summary>
  /// Same steps as SetFrames; only the log message differs.
  /// </summary>
  public void ApplyFrames(Sprite[] frames, float frameRate = 10f)
  {
    this.frames = frames;
    this.frameRate = frameRate;
    this.currentFrame = 0;
    Debug.Log((object) string.Format(Strings.StringTable.snh(), (object) (this.frames?.Length ?? 0), (object) this.frameRate));
    if (this.frames != null && this.frames.Length != 0)
      this.spriteRenderer.sprite = this.frames[0];
    this.BeginPlayback();
  }

  /// <summary>
  /// Same steps as SetFrames; only the log message differs.
  /// </summary>
  public void AssignFrames(Sprite[] frames, float frameRate = 10f)
  {
    this.frames = frames;
    this.frameRate = frameRate;
    this.currentFrame = 0;
    Debug.Log((object) string.Format(Strings.StringTable.snj(), (object) (this.frames?.Length ?? 0), (object) this.frameRate));
    if (this.frames != null && this.frames.Length != 0)
      this.spriteRenderer.sprite = this.frames[0];
    this.BeginPlayback();
  }

  /// <summary>
  /// Same steps as LoadFrames; only the method name differs.
  /// </summary>
  public void LoadFramesFromResources(string resourcePath)
  {
    Debug.Log((object) ("开始从路径加载资源: " + resourcePath));
    this.frames = Resources.LoadAll<Sprite>(resourcePath);
    if (this.frames == null || this.frames.Length == 0)
    {
      Debug.LogError((object) ("无法从路径加载精灵帧: " + resourcePath));
    }
    else
    {
      this.currentFrame = 0;
      if (this.spriteRenderer != null && this.frames.Length != 0)
        this.spriteRenderer.sprite = this.frames[0];
      this.BeginPlayback();
    }
  }

  public void LoadFrames(string resourcePath)
  {
    Debug.Log((object) ("开始从路径加载资源: " + resourcePath));
    // LoadAll returns every Sprite at that path under a Resources folder. On an empty result,
    // frames is left empty and the index and timing stay unchanged.
    this.frames = Resources.LoadAll<Sprite>(resourcePath);
    if (this.frames == null || this.frames.Length == 0)
    {
      Debug.LogError((object) ("无法从路径加载精灵帧: " + resourcePath));
    }
    else
    {
      this.currentFrame = 0;
      if (this.spriteRenderer != null && this.frames.Length != 0)
        this.spriteRenderer.sprite = this.frames[0];
      this.BeginPlayback();
    }
  }

  /// <summary>
  /// Keeps currentFrame, so playback resumes from wherever it stopped; the first advance is due one
  /// interval from now.
  /// </summary>
  public void BeginPlayback()
  {
    this.isPlaying = true;
    this.nextFrameTime = Time.time + 1f / this.frameRate;
    Debug.Log((object) string.Format(Strings.StringTable.snr(), (object) this.isPlaying));
  }

  /// <summary>
  /// A later BeginPlayback continues with frame 1, because LateUpdate advances before showing.
  /// </summary>
  public void ResetToFirstFrame()
  {
    this.isPlaying = false;
    this.currentFrame = 0;
    if (this.frames != null && this.frames.Length != 0)
      this.spriteRenderer.sprite = this.frames[0];
    Debug.Log((object) "PlayFromStop: 停止播放并重置帧");
  }

  /// <summary>
  /// Like StopPlayback, HaltAnimation and Pause, this only clears isPlaying and keeps the current
  /// frame and deadline.
  /// </summary>
  public void StopAnimation()
  {
    this.isPlaying = false;
    Debug.Log((object) Strings.StringTable.slw());
  }

  public void StopPlayback()
  {
    this.isPlaying = false;
    Debug.Log((object) Strings.StringTable.sni());
  }

  public void HaltAnimation()
  {
    this.isPlaying = false;
    Debug.Log((object) Strings.StringTable.sno());
  }

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
  public void Pause()
  {
    this.isPlaying = false;
    Debug.Log((object) "Pause: 暂停目标动画");
  }

  /// <summary>
  /// The four logging methods differ only in the header and format strings they pass.
  /// </summary>
  public void DebugPrintState()
  {
    Debug.Log((object) this.BuildStateReport(Strings.StringTable.slx(), Strings.StringTable.sly(), Strings.StringTable.slz(), Strings.StringTable.sma(), Strings.StringTable.smb(), Strings.StringTable.smc(), Strings.StringTable.smd(), Strings.StringTable.sme()));
  }

  public void LogStateVerbose()
  {
    Debug.Log((object) this.BuildStateReport(Strings.StringTable.smf(), Strings.StringTable.smg(), Strings.StringTable.smh(), Strings.StringTable.smi(), Strings.StringTable.smj(), Strings.StringTable.smk(), Strings.StringTable.sml(), Strings.StringTable.smm()));
  }

  public void LogDiagnostics()
  {
    Debug.Log((object) this.BuildStateReport(Strings.StringTable.smo(), Strings.StringTable.smp(), Strings.StringTable.smq(), Strings.StringTable.smr(), Strings.StringTable.sms(), Strings.StringTable.smt(), Strings.StringTable.smu(), Strings.StringTable.smv()));
  }

  public void LogDetails()
  {
    Debug.Log((object) this.BuildStateReport(Strings.StringTable.smw(), Strings.StringTable.smx(), Strings.StringTable.smy(), Strings.StringTable.smz(), Strings.StringTable.sna(), Strings.StringTable.snb(), Strings.StringTable.snc(), Strings.StringTable.snd()));
  }

  /// <summary>
  /// No separators are added between pieces, so each format string must supply its own. Each format
  /// gets one argument, except framesFormat, which gets whether frames is non-null as {0} and the
  /// count as {1}.
  /// </summary>
  private string BuildStateReport(string header, string rendererFormat, string framesFormat, string playingFormat, string frameIndexFormat, string frameRateFormat, string nextFrameFormat, string timeFormat)
  {
    bool hasRenderer = this.spriteRenderer != null;
    int frameCount = this.frames?.Length ?? 0;
    return header
      + string.Format(rendererFormat, (object) hasRenderer)
      + string.Format(framesFormat, (object) (this.frames != null), (object) frameCount)
      + string.Format(playingFormat, (object) this.isPlaying)
      + string.Format(frameIndexFormat, (object) this.currentFrame)
      + string.Format(frameRateFormat, (object) this.frameRate)
      + string.Format(nextFrameFormat, (object) this.nextFrameTime)
      + string.Format(timeFormat, (object) Time.time);
  }
}

/*
 * Central audio manager for the scene. It owns the music and sound AudioSource pools taken from
 * the children named Music and Sounds, and loads id-to-resource names from the Config/sounds XML
 * into SoundsTable. Static helpers play, stop, pause and fade clips through the single Instance.
 * Volumes are stored on the current profile on a 0–100 scale, applied to sources as 0–1, and kept
 * in step with two UI scrollbars. Awake must run before the static helpers are used, and Start
 * before anything touches the source arrays.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class HF_AudioController : MonoBehaviour {

	private bool loweredVolume;
	
	public static HF_AudioController Instance {get; private set;}
	
	/// <summary>
	/// These arrays are static so the static helpers can reach them; Start fills them from the
	/// AudioSource components on the Music and Sounds children.
	/// </summary>
	private static AudioSource[] _musicSources = null;
	private static AudioSource[] _soundsSources = null;
	/// <summary>
	/// Maps sound ids from the XML to resource names under Resources/Sounds.
	/// </summary>
	public Hashtable SoundsTable;
	/// <summary>
	/// Null means no phrase is active. Once a phrase starts, this becomes a list of later phrases,
	/// each waiting to fade the phrase source into its clip.
	/// </summary>
	private List<HF_AudioSourceFade> _inFade;
	private AudioSource _phrasesSource;
	
	/// <summary>
	/// KillAllSounds leaves sources holding a clip with one of these names playing.
	/// </summary>
	private string[] soundToExclude = new string[]
	{
		"3_button_push_mp3"
	};
	
	/// <summary>
	/// Holds playback positions saved by PauseOrResume while the app is unfocused; they are
	/// restored when sound resumes.
	/// </summary>
	private Dictionary<AudioSource, float> storedSoundTimes = new Dictionary<AudioSource, float>();

	/// <summary>
	/// Represents one queued phrase: the source to fade out and the clip to start on it once it is
	/// quiet.
	/// </summary>
	private class HF_AudioSourceFade {
		public AudioSource source;
		public AudioClip toPlay;
		
		public HF_AudioSourceFade(){}
		
		public HF_AudioSourceFade(AudioSource s, AudioClip c) {
			source = s;
			toPlay = c;
		}
	}

	private void Awake() {
		Instance = this;
		HF_AppFocus.OnChange += OnFocusChange;
	}
	
	private void OnDestroy() {
		Instance = null;
		StopAllCoroutines();
		CancelInvoke();
		if(HF_AppFocus.OnChange != null)
			HF_AppFocus.OnChange -= OnFocusChange;
		if(HF_UIController.Instance) {
			if(HF_UIController.Instance.Sound)
				HF_UIController.Instance.Sound.OnScroll -= OnSoundScroll;
			if(HF_UIController.Instance.Music)
				HF_UIController.Instance.Music.OnScroll -= OnMusicScroll;
		}
		if(HF_ProfileController.Instance)
			HF_ProfileController.Instance.ProfileChanged -= OnProfileChange;
	}
	
	public float MusicVolume {
		get{
			// Without a profile, the getter reports full volume (100).
			if(!HF_ProfileController.Instance.CurrentProfile) return 100;
			return HF_ProfileController.Instance.CurrentProfile.MusicVolume;
		}
		set{
			if(HF_ProfileController.Instance.CurrentProfile) HF_ProfileController.Instance.CurrentProfile.MusicVolume = value;
			foreach(AudioSource src in _musicSources){
				// Maps 0–100 to 0–1, then scales by the total music multiplier. For example, a
				// value of 50 gives 0.5 times TotalMusicVolumeMultiplier.
				src.volume = Mathf.InverseLerp(0, 100, value) * HF_Constants.TotalMusicVolumeMultiplier;
				if (loweredVolume)
				{
					src.volume *= HF_Constants.PausesMusicVolumeMultiplier;
				}
			}
		}
	}
	public float SoundsVolume {
		get{
			if(!HF_ProfileController.Instance.CurrentProfile) return 100;
			return HF_ProfileController.Instance.CurrentProfile.SoundsVolume;
		}
		set{
			if(HF_ProfileController.Instance.CurrentProfile) HF_ProfileController.Instance.CurrentProfile.SoundsVolume = value;
			foreach(AudioSource src in _soundsSources){
				src.volume = Mathf.InverseLerp(0, 100, value);
				if (loweredVolume)
				{
					src.volume *= HF_Constants.PausesMusicVolumeMultiplier;
				}
			}
		}
	}

	public float CurrentMusicVolume(){
		// Reverses the setter's mapping using the first music source. For example, volume 0.3 with
		// a multiplier of 0.5 gives 30 / 0.5 = 60.
		return Mathf.Lerp(0, 100, _musicSources[0].volume) / HF_Constants.TotalMusicVolumeMultiplier;
	}

	public float CurrentSoundVolume(){
		return Mathf.Lerp(0, 100, _soundsSources[0].volume);
	}
	
	void OnFocusChange(bool f){
		// Pauses and silences all audio globally while the app lacks focus.
		AudioListener.pause = !f;
		AudioListener.volume = f ? 1 : 0;
	}
	
	private void Start(){
		// Both children must exist, and the arrays must be filled before the scroll handlers below
		// write volumes into them.
		_musicSources = transform.FindChild("Music").GetComponents<AudioSource>();
		_soundsSources = transform.FindChild("Sounds").GetComponents<AudioSource>();
		HF_UIController.Instance.Sound.OnScroll += OnSoundScroll;
		HF_UIController.Instance.Music.OnScroll += OnMusicScroll;
		HF_ProfileController.Instance.ProfileChanged += OnProfileChange;
		InitNames();
		// Pushes stored profile volumes to the scrollbars; the two handler calls then push the
		// scrollbar values back onto the sources.
		OnUpdate();
		OnSoundScroll(HF_UIController.Instance.Sound);
		OnMusicScroll(HF_UIController.Instance.Music);
	}
	
	private void InitNames(){
		// Loading runs only once: a non-null table stops it, even if the table is still empty.
		if(SoundsTable!=null)return;
		SoundsTable = new Hashtable();
		// On an inactive object the coroutine is not started, so the table stays empty.
		if(gameObject.activeInHierarchy)StartCoroutine(InitNames_co());
	}
	
	private IEnumerator InitNames_co (){
		TextAsset soundsConfig = Resources.Load("Config/sounds") as TextAsset;
		XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(soundsConfig.text));
		reader.XmlResolver = null;
		reader.WhitespaceHandling = WhitespaceHandling.Significant;
		while(reader.Read()){
			if(reader.NodeType == XmlNodeType.Element && reader.Name == "sound"){
				string id = reader.GetAttribute("id");
				string name = reader.GetAttribute("name");
				// Hashtable.Add throws on a repeated id, which ends the read at that element.
				SoundsTable.Add(id, name);
			}
		}
		reader.Close();
		yield break;
	}
	
	private void OnProfileChange(){
		OnUpdate();
	}
	
	private void OnUpdate(){
		HF_UIController.Instance.Sound.Value = Mathf.InverseLerp(0, 100, SoundsVolume);
		HF_UIController.Instance.Music.Value = Mathf.InverseLerp(0, 100, MusicVolume);
	}
	
	private void OnSoundScroll(tk2dUIScrollbar source){
		SoundsVolume = Mathf.Lerp(0,100,source.Value);
		// Values under 1.6 out of 100 snap to silence; for example, a scrollbar value of 0.01
		// gives 1, which becomes 0.
		if (SoundsVolume < 1.6f)
			SoundsVolume = 0;
	}
	
	private void OnMusicScroll(tk2dUIScrollbar source){
		MusicVolume = Mathf.Lerp(0,100,source.Value);
		if (MusicVolume < 1.6f)
			MusicVolume = 0;
	}
	
	public AudioSource[] GetAllSources(){
		return _soundsSources;
	}
	
	/// <summary>
	/// Returns the first source that is stopped, unmuted and not waiting on a fade, after setting
	/// it to the current sound level; returns null when none qualify. Muted sources are skipped, so
	/// sources that PauseOrResume paused are not reused.
	/// </summary>
	public AudioSource GetFreeSource(AudioSource[] sources){
		if(sources == null) return null;
		for(int i = 0; i < sources.Length; i++){
			if(!sources[i].isPlaying && !sources[i].mute
			&& (_inFade == null || _inFade.Find(t => t.source == sources[i]) == null)) {
				if (loweredVolume)
				{
					sources[i].volume = Instance.SoundsVolume / 100 * HF_Constants.PausesMusicVolumeMultiplier;
				}
				else
				{
					sources[i].volume = Instance.SoundsVolume / 100;
				}
				return sources[i];
			}
		}
		return null;
	}
	
	public static int Play(AudioClip clip, bool loop = false){
		int result = -1;
		if(!CheckForErrors() || clip == null)return result;
		// While two copies of a listed sound are playing, every play request is refused, whatever
		// clip it asks for.
		if(NeedToPreventMultiSound()) return result;
		AudioSource src = Instance.GetFreeSource(_soundsSources);
		if(src != null)
		{
			// The returned value is the chosen source's index in the pool, which Stop can use
			// later; it is -1 when nothing played.
			for (int ii = 0; ii < _soundsSources.Length; ii++)
			{
				if (src == _soundsSources[ii])
				{
					result = ii;
					break;
				}
			}
			src.loop = loop;
			src.clip = clip;
			src.time = 0;
			src.Play();
		}
		return result;
	}
	
	public static void Stop(AudioClip clip, bool loop = false, int s = -1){
		if(!CheckForErrors() || clip == null)return;
		if (s == -1)
		{
			foreach(AudioSource src in Instance.GetAllSources()){
				if(src.clip == clip){
					src.loop = false;
					src.Stop();
					break;
				}
			}
		}
		else
		{
			int j =0;
			foreach(AudioSource src in Instance.GetAllSources()){
				// With an index, only the source at that pool position is stopped, and only if it
				// still holds the same clip.
				if(j == s && src.clip == clip){
					src.loop = false;
					src.Stop();
					break;
				}
				j++;
			}
		}
	}
	
	public static void Stop(string clipName){
		string resource = Instance.SoundsTable[clipName] as string;
		if(!CheckForErrors() || resource == null)return;
		AudioClip clip = Resources.Load("Sounds/" + resource, typeof(AudioClip)) as AudioClip;
		if(clip == null) return;
		// Stops every source holding the clip, whereas Stop(AudioClip) with no index stops only
		// the first.
		foreach(AudioSource src in Instance.GetAllSources()){
			if(src.clip == clip){
				src.loop = false;
				src.Stop();
			}
		}
	}
	
	public static AudioSource Find(AudioClip clip){
		foreach(AudioSource src in Instance.GetAllSources()){
			if(src.clip == clip) {
				return src;
			}
		}
		return new AudioSource();
	}
	
	private static string[] soundsThatCannotMultiply = new string[]
	{
		"menu_open_pack"
	};
	
	private static bool NeedToPreventMultiSound()
	{
		// Returns true only when at least two sources are playing a listed clip at once. A single
		// playing copy still allows a second to start, but not a third.
		bool detected = false;;
		foreach(AudioSource src in Instance.GetAllSources()){
			foreach (string ss in soundsThatCannotMultiply)
			{
	            if (src.clip && src.clip.name == ss && src.isPlaying )
	            {
					if (!detected)
					{
						detected = true;
					}
					else
					{
						return true;
					}
	            }
			}
		}
		return false;
	}
	
	public static AudioSource Play(string clipName, bool loop = false){
		// A window_close request is dropped while one is already playing.
		if (clipName == "window_close")
		{
			for (int i = 0; i < _soundsSources.Length; ++i)
			{
				if(_soundsSources[i].clip && _soundsSources[i].clip.name == "window_close" && _soundsSources[i].isPlaying)
				{
					return null;
				}
			}
		}
		if(NeedToPreventMultiSound()) return null;
		// With sound volume at 0, nothing starts and null is returned.
		if(Instance.SoundsVolume <= 0) return null;
		if(Instance.SoundsTable == null) Instance.InitNames();
		string resource = Instance.SoundsTable[clipName] as string;
		if(!CheckForErrors() || resource == null)return null;
		AudioSource src = Instance.GetFreeSource(_soundsSources);
		AudioClip clip = Resources.Load("Sounds/" + resource, typeof(AudioClip)) as AudioClip;
		if(clip == null || src == null) return null;
		src.loop = loop;
		src.clip = clip;
		src.time = 0;
		src.Play();
		return src;
	}
	
	public static AudioSource PlayMusic(string clipName, bool loop = true, int sourceNumber = 0){
		if(Instance.SoundsTable == null) Instance.InitNames();
		string resource = Instance.SoundsTable[clipName] as string;
		if(!CheckForErrors() || resource == null)return null;
		AudioClip clip = Resources.Load("Sounds/" + resource, typeof(AudioClip)) as AudioClip;
		if(clip == null) return null;
		// Replaces whatever the chosen music source held and starts it immediately; sourceNumber
		// must be a valid index into the music pool.
		_musicSources[sourceNumber].clip = clip;
		_musicSources[sourceNumber].loop = loop;
		_musicSources[sourceNumber].Play();
		return _musicSources[sourceNumber];
	}
	
	public static AudioSource PlayMusic(AudioClip clip, bool loop = true, int sourceNumber = 0)
	{
		if(!CheckForErrors() || clip == null)return null;
		// Returns null without restarting when a clip with the same name is already playing on
		// that source.
		if(_musicSources[sourceNumber].clip != null &&  _musicSources[sourceNumber].clip.name == clip.name && _musicSources[sourceNumber].isPlaying){
			return null;
		}
		_musicSources[sourceNumber].clip = clip;
		_musicSources[sourceNumber].loop = loop;
		// Playback starts one frame later via DelayedPlayMusic, so the source is returned before
		// it plays.
		Instance.StartCoroutine(DelayedPlayMusic(sourceNumber));
		return _musicSources[sourceNumber];
	}
	
	static IEnumerator DelayedPlayMusic(int sourceNumber)
	{
		yield return null;
		_musicSources[sourceNumber].Play();
	}

	public void StopMusic(){
		foreach(AudioSource src in _musicSources){
			if(src) {
				src.clip = null;
				src.Stop();
			}
		}
 	}
	
	public bool IsMusicPlaying(AudioClip clip)
	{
		for (int i = 0; i < _musicSources.Length; ++i)
		{
			if (_musicSources[i].clip && _musicSources[i].clip.name == clip.name && _musicSources[i].isPlaying)
			{
				return true;
			}
		}
		return false;
	}
	
	public void KillAllSounds(){
		HF_Particles.ClearAll();
		// Also clears particles. Sources holding an excluded clip are skipped and keep playing.
		bool excluded = false;
		foreach(AudioSource src in _soundsSources){
			excluded = false;
			foreach (string ss in soundToExclude)
			{
				if (src.clip && src.clip.name == ss)
				{
					excluded = true;
				}
			}
			if (excluded)
			{
				continue;
			}
			if(src != null) {
				src.Stop();
				src.clip = null;
				src.loop = false;
			}
		}
	}
	
	public void KillAllSounds(float delay){
		// Schedules the parameterless overload by name after delay seconds; CancelInvoke in
		// OnDestroy drops a pending call.
		Invoke("KillAllSounds", delay);
	}

	public void PauseOrResume(bool pause = true)
	{
		foreach(AudioSource src in _soundsSources)
		{
			// Pausing pauses and mutes each running source except the button-push clip; the mute
			// flag is what marks a source for resume. Any other muted source is unmuted, gets back
			// its stored time if one was saved, and plays again.
			if (src.isPlaying || (!HF_AppFocus.isFocus && src.clip && src.time > 0 && src.time < src.clip.length)) //if application is not on focus we check if sound started playing
			{
				if (pause && src.clip.name != "3_button_push_mp3")
				{
					if (!HF_AppFocus.isFocus)
					{
						storedSoundTimes.Add(src, src.time);
					}
					src.Pause();
					src.mute = true;
					continue;
				}
			}
			if (src.mute)
			{
				src.mute = false;
				if (storedSoundTimes.ContainsKey(src))
				{
					src.time = storedSoundTimes[src];
					storedSoundTimes.Remove(src);
				}
				src.Play();
			}
		}
	}
	
	public void WrongAction(){
		Play("wrong_action");
		if(HF_UISwitchCursor.Instance)
			HF_UISwitchCursor.Instance.InvokeWrongAction();
	}
	
	public static bool CheckForErrors () {
		return Instance != null;
	}

	private void Update () {
		if(_inFade == null) return;
		foreach(HF_AudioSourceFade t in _inFade) if(t != null && t.source != null){
			// Each frame, the source's volume drops by deltaTime times the fade multiplier. Once
			// it falls under 0.1, the source switches to the queued clip at the current sound
			// volume. Removing the entry ends the loop, so at most one entry finishes per frame.
			if(t.source.volume >= 0.1f) {
				t.source.volume -= Time.deltaTime * HF_Constants.CutScenesFadeSpeedMultiplier;
			} else {
				t.source.Stop();
				t.source.clip = t.toPlay;
				t.source.time = 0;
				t.source.volume = SoundsVolume / 100;
				t.source.Play();
				_inFade.Remove(t);
				break;
			}
		}
	}
	
	public void PlayPhrase(AudioClip clip){
		// With sound at 0, phrases are neither started nor queued.
		if(SoundsVolume <= 0) return;
		// A null clip cancels phrase playback: it stops the current phrase, restores its volume
		// and drops the queue.
		if (clip == null && _phrasesSource != null)
		{
			_phrasesSource.Stop();
			_phrasesSource.volume = SoundsVolume / 100;
			_phrasesSource.clip = null;
			_phrasesSource = null;
			_inFade = null;
		  return;
		}
	    // The first phrase plays at once on a free source; while the list exists, later phrases
	    // are queued to fade that same source into them.
	    if(_inFade == null) {
	        AudioSource src = GetFreeSource(_soundsSources);
	        if(src != null) {
	            _phrasesSource = src;
	            _phrasesSource.volume = SoundsVolume / 100;
	        } else {
	            // With no free source, the phrase is dropped.
	            return;
	        }
	        _phrasesSource.clip = clip;
			_phrasesSource.time = 0;
	        _phrasesSource.Play();
	        _inFade = new List<HF_AudioSourceFade>();
	    } else
		{
			_inFade.Add(new HF_AudioSourceFade(_phrasesSource, clip));
		}
	}
}

using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Records the player, camera, watched objects, spawns and sounds once per frame, and replays them
/// as a demo by setting transforms and animation states straight from the log.
/// </summary>
public class KeyRecorder : MonoBehaviour
{
	public enum Mode
	{
		Record,
		Playback,
		/// <summary>
		/// Plays back only when an intro sequence controller is in the scene; otherwise the
		/// recorder removes itself.
		/// </summary>
		ConditionalPlayback,
	}
	
    public string filename = "Event Log";
	public bool loadFromResources = false;
    public Mode mode;
    public GameObject player;
    public Animation playerAnim;
    public GameObject[] objectsToWatch;
    public GameObject[] spawnsToWatch;
    public AudioClip[] audioToWatch;
	    
	// Events are saved as a list with the following structure
	
    [System.Serializable]
    class EventEntry
    {
        public float time; // occur at a specific time
        public float positionX;
        public float positionY;
        public float positionZ;
        public float rotationX;
        public float rotationY;
        public float rotationZ;
        public float cameraX;
        public float cameraY;
        public float cameraZ;
        public float cameraRotX;
        public float cameraRotY;
        public float cameraRotZ;
        public List<AnimationRecord> animations; // global animation parameters
        public bool[] objectActivation;          // activation state of single objects
        /// <summary>
        /// Spawn and audio stay null when nothing happened in that frame, so playback checks them
        /// for null.
        /// </summary>
        public SpawnRecord[] spawn;              // (optional)  objects geneated here
        public AudioRecord[] audio;              // (optional) SFX to play here
        public bool endLoopingNow;
    }

    [System.Serializable]
    class AnimationRecord
    {
        public string name;
        public float time;
        public float weight;
        public int layer;
    }

    [System.Serializable]
    class SpawnRecord
    {
        public int prefabIndex; // index into list of object prefabs
        public float x;
        public float y;
        public float z;
    }

    [System.Serializable]
    class AudioRecord
    {
        public int clipIndex; // index into list of audio clips
        public bool loop;
    }
	
	// Recording List, etc.
	
    List<EventEntry> eventList = null;                // list of all recorded events
    List<SpawnRecord> spawnThisFrame;                 // objects spawned this frame
    List<AudioRecord> audioThisFrame;                 // sounds to be played this frame
	bool endLoopThisFrame = false;                    // sounds to end looping this frame

    // Playback
	
	AudioMixer playerAudio;
    AudioDirector audioDirector;
    /// <summary>
    /// Entries are in time order, so playback picks up from here and never runs an entry twice.
    /// </summary>
    int lastIndex = 0;                                // last frame we played (record is ordered)
    float playbackStartTime;                          // time on the deck when playback started (timeScale > 0)
	bool firstFrame = true;                           // is this the first frame of playback?

	// MonoBehaviour
	
    void Start()
    {
        if (mode == Mode.Record)  // setup before recording
        {
			// Adds a counter to the name until it is free, so "Event Log" becomes "Event Log 1",
			// then "Event Log 2".
			int i = 1;
			string base_filename = filename;
			while (File.Exists(filename))
			{
				filename = base_filename + " " + i;
				i++;
			}
			
            eventList = new List<EventEntry>();
            spawnThisFrame = new List<SpawnRecord>();
            audioThisFrame = new List<AudioRecord>();
        
			// need to register animation and audio for capturing
            player.GetComponent<KnightAnimation>().Recorder = this;
        }
        else if ((mode == Mode.Playback) || (mode == Mode.ConditionalPlayback))  // setup before playback
        {
            if (loadFromResources) { ReadFileFromResources(); }
            else { ReadFile(); }
            // A negative value means the playback clock has not started yet.
            playbackStartTime = -1.0f;
            audioDirector = AudioDirector.GetDirector();
			
			if (mode == Mode.ConditionalPlayback) {
				// Playback mode stays off for one frame, so LateUpdate does nothing until
				// DelayedPlayback decides.
				StartCoroutine(DelayedPlayback());
			}
        }
    }
	
	IEnumerator DelayedPlayback() {
		// give objects in the scene one frame to initialize before messing with them
		yield return null; 
		
		GameObject introController = GameObject.Find("Intro Sequence Controller");
		
		if (introController) {
			mode = Mode.Playback;
		} else {
			Object.Destroy(gameObject);
		}
	}

	// if sound plays, register it -- make sure we're doing before
	// (only registers if audio is found in the list of audio we can record)
	
    public void RecordAudio(AudioClip clip, bool loop)
    {
        AudioRecord a = new AudioRecord();
        a.loop = loop;

        // Clips are matched by name against audioToWatch, and the first match wins; clips not in
        // the list are dropped.
        a.clipIndex = -1;
        for (int i = 0; i < audioToWatch.Length; i++)
        {
            if (string.Compare(audioToWatch[i].name, clip.name) == 0)
            {
                a.clipIndex = i;
                break;
            }
        }
        if (a.clipIndex != -1) { audioThisFrame.Add(a); }
    }

	// if an object is spawned, register with position
	// (only registers if the object is found in the list of spawns we can record)
	
    public void RecordSpawn(GameObject go, Vector3 point)
    {
        SpawnRecord sr = new SpawnRecord();
        sr.x = point.x;
        sr.y = point.y;
        sr.z = point.z;

        // Spawns are matched by name, so a spawned object whose name differs from its prefab's
        // name will not be recorded.
        sr.prefabIndex = -1;
        for (int i = 0; i < spawnsToWatch.Length; i++)
        {
            if (string.Compare(spawnsToWatch[i].name, go.name) == 0)
            {
                sr.prefabIndex = i;
                break;
            }
        }
        if (sr.prefabIndex != -1) { spawnThisFrame.Add(sr); }
    }

	// if end of a loop is registered with the playback system
	
	public void RecordLoopEnd()
	{
		endLoopThisFrame = true;
	}

	// creates a new single entry (with space to handle animations, etc.)
	
    private EventEntry CreateEntry(float timeStep)
    {
        EventEntry entry = new EventEntry();
        entry.time = timeStep;
        entry.positionX = player.transform.position.x;
        entry.positionY = player.transform.position.y;
        entry.positionZ = player.transform.position.z;
        entry.rotationX = player.transform.rotation.eulerAngles.x;
        entry.rotationY = player.transform.rotation.eulerAngles.y;
        entry.rotationZ = player.transform.rotation.eulerAngles.z;

        entry.animations = new List<AnimationRecord>();
        // Activation is stored by position, so objectsToWatch must keep the same order and length
        // when the log is played back.
        entry.objectActivation = new bool[objectsToWatch.Length];
        for (int i = 0; i < objectsToWatch.Length; i++)
        {
            entry.objectActivation[i] = objectsToWatch[i].activeSelf;
        }
        
		entry.cameraX = Camera.main.transform.position.x;
        entry.cameraY = Camera.main.transform.position.y;
        entry.cameraZ = Camera.main.transform.position.z;
        entry.cameraRotX = Camera.main.transform.rotation.eulerAngles.x;
        entry.cameraRotY = Camera.main.transform.rotation.eulerAngles.y;
        entry.cameraRotZ = Camera.main.transform.rotation.eulerAngles.z;

        entry.endLoopingNow = false;

        return entry;
    }

	// each frame we add an event for replay and/or run recording

	void LateUpdate()
	{
		float timeStep = Time.time;
		
		if (mode == Mode.Record)
		{
        	// record events
        	EventEntry entry = null;
			
        	foreach (AnimationState animState in playerAnim)
        	{
            	// only record animations that are active
            	if (animState.enabled)
            	{
                	// An entry is created only when some animation is enabled, so sounds, spawns
                	// and loop ends from frames with no active animation wait for a later entry.
                	if (entry == null)
                	{ // if not created yet, do
                    	entry = CreateEntry(timeStep);
                    	eventList.Add(entry);
                	}

                	AnimationRecord record = new AnimationRecord();
                	record.name = animState.name;
                	record.time = animState.time;
                	record.weight = animState.weight;
                	record.layer = animState.layer;
                
					entry.animations.Add(record);
            	}
        	}
        
        	if (entry != null)
        	{
            	// if we found animations, (and created an entry) add sounds permitted this frame
				
            	if (spawnThisFrame.Count > 0)
            	{
                	entry.spawn = spawnThisFrame.ToArray();
                	spawnThisFrame.Clear();
            	}
				
            	if (audioThisFrame.Count > 0)
            	{
                	entry.audio = audioThisFrame.ToArray();
                	audioThisFrame.Clear();
            	}
            
				entry.endLoopingNow = endLoopThisFrame;
				endLoopThisFrame = false;
			}

			// Pause writes the whole log so far; pressing it again overwrites the file with the
			// longer log.
			if (InputManager.Instance.GetTriggered(InputManager.KeyType.Pause))
			{
				// write recording
				WriteFile();
			}
		}
		else if (mode == Mode.Playback)
		{
			// setup replay
			
			if (firstFrame) {
				// On the first frame the motion is swapped for a dummy that keeps the two volume
				// settings, and the animation, camera follow and physics are switched off so they
				// do not fight the recorded values.
				DummyKnightMotion dummyMotion = player.AddComponent<DummyKnightMotion>();
				KnightMotion motion = player.GetComponent<KnightMotion>();
				dummyMotion.shieldUpVolume = motion.shieldUpVolume;
				dummyMotion.swordVolume = motion.swordVolume;
				playerAudio = player.GetComponent<AudioMixer>();
				
				Destroy(motion);
				Destroy(player.GetComponent<KnightAnimation>());
				Destroy(Camera.main.GetComponent<FollowCameraScript>());
				player.rigidbody.isKinematic = true;
				
				GameObject hud = GameObject.Find("HUD");
				if (hud) {
					hud.SetActive(false);
				}
				
				firstFrame = false;
			}
			
			// Timing starts only once the time scale is above zero, so time spent paused before
			// the demo starts is not counted.
			if (playbackStartTime < 0.0f)
			{
				// wait until timeScale has been set by interface
				if (Time.timeScale > 0.0f)
				{
					GameObject touchController = GameObject.Find("TouchController");
					if (touchController) {
						touchController.SetActive(false);
					}
					playbackStartTime = timeStep;
				}
			}
			else
			{
				// find all events that should be played this frame
				int index;
				// Runs every entry whose recorded time is before the time elapsed since playback
				// began, so a slow frame catches up on several entries in order.
				for (index = lastIndex; (index < eventList.Count) && 
									 	(eventList[index].time < (timeStep - playbackStartTime)); 
						 index++)
				{
					// set player and camera to same position
					EventEntry entry = eventList[index];
					player.transform.position = new Vector3(entry.positionX, entry.positionY, entry.positionZ);
					player.transform.rotation = Quaternion.Euler(entry.rotationX, entry.rotationY, entry.rotationZ);
					Camera.main.transform.position = new Vector3(entry.cameraX, entry.cameraY, entry.cameraZ);
					Camera.main.transform.rotation = Quaternion.Euler(entry.cameraRotX, entry.cameraRotY, entry.cameraRotZ);

					for (int i = 0; i < objectsToWatch.Length; i++)
					{
						// Assumes the entry has one flag for each watched object.
						objectsToWatch[i].SetActive(entry.objectActivation[i]);
					}
					
                	if (entry.spawn != null)
                	{
                    	foreach (SpawnRecord sr in entry.spawn)
                    	{
                        	Instantiate(spawnsToWatch[sr.prefabIndex], 
										new Vector3(sr.x, sr.y, sr.z), 
										Quaternion.identity);
                    	}
                	}
				
	                // Looping is ended before the new sounds of this entry play, so a loop that
	                // starts in the same entry is not faded out.
	                if (entry.endLoopingNow) {
						playerAudio.EndLooping(AudioMixer.PlayMode.Fade);
					}
					
                	if (entry.audio != null)
                	{
                    	foreach (AudioRecord ar in entry.audio)
                    	{
                        	AudioClip clip = audioToWatch[ar.clipIndex];
                        	if (ar.loop)
                        	{
								playerAudio.PlayLooping(clip, AudioMixer.PlayMode.Fade);
                           	}
                        	else
                        	{
						    	audioDirector.PlayOneShot(clip, true);
                        	}
                    	}
                	}

                	// set all useful animation parameters
					playerAnim.Stop();
                	foreach (AnimationRecord record in entry.animations)
                	{
                    	AnimationState animState = playerAnim[record.name];
                    	animState.enabled = true;
                    	animState.weight = record.weight;
                    	animState.time = record.time;
                    	animState.layer = record.layer;
                	}
            	}
				lastIndex = index;
			}
		}
	}

	// keeps track of I/O operations (sequentialized since recording information is small)
	
    void WriteFile()
    {
        try
        {
            using (Stream file_stream = File.Open(filename, FileMode.Create))
            {
                BinaryFormatter binary_formatter = new BinaryFormatter();
                binary_formatter.Serialize(file_stream, eventList);
                Logger.Log("Event log wrote " + eventList.Count + " events.");
            }
        }
        catch (IOException e)
        {
            Logger.Log("Event log write failed: " + e);
        }
    }

    void ReadFile()
    {
        try
        {
            using (Stream file_stream = File.Open(filename, FileMode.Open))
            {
                BinaryFormatter binary_formatter = new BinaryFormatter();
                // If the read fails, playback plays an empty list.
                eventList = (List<EventEntry>)binary_formatter.Deserialize(file_stream);
                Logger.Log("Event log read " + eventList.Count + " events.");
            }
        }
        catch (IOException e)
        {
            Logger.Log("Event log read failed: " + e);
            eventList = new List<EventEntry>();
        }
    }
	
	void ReadFileFromResources() {
		try
        {
			string prefix = "Data/";
			// Loads from a "Data/" folder in Resources; a missing asset makes ta null and raises
			// an exception that this catch does not handle.
			TextAsset ta = Resources.Load(prefix + filename) as TextAsset;
			
            using (Stream file_stream = new MemoryStream(ta.bytes))
            {
                BinaryFormatter binary_formatter = new BinaryFormatter();
                eventList = (List<EventEntry>)binary_formatter.Deserialize(file_stream);
                Logger.Log("Event log read " + eventList.Count + " events.");
            }
        }
        catch (IOException e)
        {
            Logger.Log("Event log read failed: " + e);
        }
	}
} // end KeyRecorder

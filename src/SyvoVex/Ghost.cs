/*
 * Records a bird's pose every stepDeltaTime seconds and can replay such a recording on this
 * object. LateUpdate drives a state machine. In record and end_record it appends GhostRecord
 * entries from bodyTrans and the BirdAnim facing. In play it reads the next entry and moves an
 * interpolated target, which Update eases the body toward. Recordings serialize to a
 * GhostRecordsTable, as a base64 string or as a file under persistentDataPath; playback decodes
 * one from the plugin's additional data. GameScript pause and game-over events pause only a
 * running recording.
 */
using System;
using System.IO;
using UnityEngine;
using Polenter.Serialization;

namespace SyvoVex
{
    public class Ghost : MonoBehaviour
    {
        public enum State
        {
            idle,
            record,
            play,
            end_record,
            finish
        }

        /// <summary>
        /// Shared by all instances; each Awake sets it to persistentDataPath with a trailing slash.
        /// </summary>
        static string docsPath = string.Empty;
        static string filename = "ghost_test";
        /// <summary>
        /// Seconds between recorded or played entries; it also sets the initial buffer size and the
        /// playback step.
        /// </summary>
        public const float stepDeltaTime = 0.1f;
        public float interpolationSpeed = 16f;
        public Transform bodyTrans;
        public State state;
        /// <summary>
        /// Interpolation fraction between the previous and next played entry; GetRecord resets it
        /// and each LateUpdate advances it.
        /// </summary>
        float step;
        float stepDelta;
        float nextUpdateTime;

        bool record;
        bool play;

        GhostRecord[] ghostData;
        GhostRecord currentGhostRecord;

        Vector3 currentTargetBodyPosition;
        Vector3 nextTargetBodyPosition;
        Vector3 prevTargetBodyPosition;
        Quaternion currentTargetBodyRotation;
        Quaternion nextTargetBodyRotation;
        Quaternion prevTargetBodyRotation;
        Vector3 scale0 = new Vector3(1f, 1f, 1f);
        Vector3 scale1 = new Vector3(-1f, 1f, 1f);
        BirdAnim myBirdAnim;
        bool currentBirdDirection;
        bool lastBirdDirection;
        public Action OnPlaybackStop;
        /// <summary>
        /// Number of entries written while recording, or position of the entry being read while
        /// playing.
        /// </summary>
        int ghostDataIndex;
        /// <summary>
        /// Extra ticks still to record after StopRecording.
        /// </summary>
        int endRecordsLength = 0;
        /// <summary>
        /// Set only when a game event paused a recording, so UnpauseGhost resumes just that case.
        /// </summary>
        bool needToUnpause;


        void AddRecord()
        {
            // A full buffer, or a shorter one left by Play, grows instead of overflowing.
            if (ghostDataIndex == ghostData.Length)
            {
                Array.Resize(ref ghostData, ghostData.Length * 2 + 1);
            }
            // Stores the world position, the z angle in degrees and whether the bird faces right.
            ghostData[ghostDataIndex++] = new GhostRecord(bodyTrans.position,
                bodyTrans.rotation.eulerAngles.z, myBirdAnim.rightDirection);   
        }

        /// <summary>
        /// Advances to the next entry: the old next target becomes prev and the new entry becomes
        /// next. Past the last entry it stops playback, which raises OnPlaybackStop.
        /// </summary>
        void GetRecord()
        {
            if (ghostDataIndex > 0)
            {
                prevTargetBodyPosition = nextTargetBodyPosition;
                prevTargetBodyRotation = nextTargetBodyRotation;
            }
            else
            {
            }
            ghostDataIndex++;
            if (ghostDataIndex < ghostData.Length)
            {
                currentGhostRecord = ghostData[ghostDataIndex];
            }
            else
            {
                Stop();
                return;
            }
            nextTargetBodyPosition.x = currentGhostRecord.BodyPosition_x;
            nextTargetBodyPosition.y = currentGhostRecord.BodyPosition_y;
            nextTargetBodyPosition.z = currentGhostRecord.BodyPosition_z;
            nextTargetBodyRotation = Quaternion.Euler(0, 0, currentGhostRecord.RotationZ);
            currentBirdDirection = currentGhostRecord.Direction;
            // On the first read of a playback, prev and current are set equal to next, so motion
            // starts at that entry instead of blending from a stale pose.
            if (ghostDataIndex == 1)
            {
                prevTargetBodyPosition = nextTargetBodyPosition;
                prevTargetBodyRotation = nextTargetBodyRotation;
                currentTargetBodyPosition = nextTargetBodyPosition;
                currentTargetBodyRotation = nextTargetBodyRotation;
            }
            // Starts halfway into the first step: with a stepDelta of 0.2 the first target lies
            // 10% of the way from prev to next.
            step = stepDelta/2;
        }

        public void EditorSave()
        {
            Debug.Log("Ghost: EditorSave");
            needToUnpause = false;
            SaveToFile(ghostData, ghostDataIndex);
        }

        /// <summary>
        /// Writes only when docsPath is an existing directory; the table stores _count entries of
        /// _data.
        /// </summary>
        public void SaveToFile(GhostRecord[] _data, int _count)
        {
            if (Directory.Exists(docsPath))
            {
                string filePath = docsPath + filename + ".bin";
                Debug.Log("SAVING AT " + filePath + ":DATA = " + _data.ToString());
                GhostRecordsTable records = new GhostRecordsTable(_count, _data);
                Debug.Log("NEW RECORDS IS " + records.ToString());
                byte[] bytes = Serializer.Serialize(records);
                File.WriteAllBytes(filePath, bytes);
            }
        }

        /// <summary>
        /// Scans only entries written so far; with none it returns float.MinValue.
        /// </summary>
        public float FindHighestPosition()
        {
            float y = float.MinValue;
            for (int i = 0; i < ghostDataIndex; i++)
            {
                if (ghostData[i].BodyPosition_y > y)
                {
                    y = ghostData[i].BodyPosition_y;
                }
            }
            return y;
        }

        /// <summary>
        /// The serialized table of count and buffer, base64-encoded so it can be passed as text.
        /// </summary>
        public string GetStringData()
        {
            GhostRecordsTable t = new GhostRecordsTable(ghostDataIndex, ghostData);
            byte[] bytes = Serializer.Serialize(t);
            return Convert.ToBase64String(bytes);
        }

        public static GhostRecordsTable LoadFromAdditionalData()
        {
            byte[] bytes = Convert.FromBase64String(PluginsBinding.Instance.currentAdditionalData);
            return Serializer.Deserialize<GhostRecordsTable>(bytes);
        }

        /// <summary>
        /// Returns null when no file exists at the path.
        /// </summary>
        public static GhostRecordsTable LoadFromFile()
        {
            string filePath = docsPath + filename + ".bin";
            if (File.Exists(filePath))
            {
                byte[] bytes = File.ReadAllBytes(filePath);
                return Serializer.Deserialize<GhostRecordsTable>(bytes);
            }
            return null;
        }

        static string BinarySerializeObject(System.Object data)
        {
            return null;
        }

        static System.Object BinaryDeserializeObject(string data)
        {
            return null;
        }

        void UpdateCurrentTargetPosition()
        {
            currentTargetBodyPosition = Vector3.Lerp(prevTargetBodyPosition, nextTargetBodyPosition, step);
            currentTargetBodyRotation = Quaternion.Lerp(prevTargetBodyRotation, nextTargetBodyRotation, step);
            step += stepDelta;
        }

        /// <summary>
        /// A null or empty data returns without starting playback. Otherwise the table is decoded
        /// from PluginsBinding's current additional data and copied into a buffer sized to its
        /// count. The body is then placed at the first target and playback starts.
        /// </summary>
        public void Play(string data = null)
        {
            needToUnpause = false;
            ghostDataIndex = 0;
            GhostRecordsTable t = null;
            if (string.IsNullOrEmpty(data))
            {
                Debug.Log("loadedGhostData == null, name = " + gameObject.name);
                return;
            }
            else
            {
                t = LoadFromAdditionalData();
            }
            if (t == null)
            {
                return;
            }
            ghostData = new GhostRecord[t.Count];
            for (int i = 0; i < ghostData.Length; i++)
            {
                ghostData[i] = t.Data[i];
            }
            Debug.Log("ghostData.Length = " + ghostData.Length + ", name = " + gameObject.name);
            if (ghostData.Length > 0)
            {
                GetRecord();
                bodyTrans.position = nextTargetBodyPosition;
                bodyTrans.rotation = nextTargetBodyRotation;
                play = true;
                state = State.play;
                enabled = true;
            }
        }

        /// <summary>
        /// OnPlaybackStop fires only when playback ends, not when a recording's tail finishes.
        /// </summary>
        public void Stop()
        {
            Debug.Log("Ghost STOP; " + name + ", currentStte = " + state);
            if (state == State.play && OnPlaybackStop != null)
            {
                OnPlaybackStop();
            }
            needToUnpause = false;
            state = State.idle;
            play = false;
            enabled = false;
        }

        public void Record()
        {
            Debug.Log("Ghost RECORD; " + name);
            needToUnpause = false;
            // Overwrites the existing buffer from its start.
            ghostDataIndex = 0;
            record = true;
            state = State.record;
            enabled = true;
        }

        /// <summary>
        /// Keeps recording for a short tail instead of stopping at once; LateUpdate calls Stop when
        /// the tail runs out.
        /// </summary>
        public void StopRecording()
        {
            if (state == State.record)
            {
                endRecordsLength = 30;
                state = State.end_record;
            }
        }

        /// <summary>
        /// Drops an active recording with no tail; in other states it only turns the component off.
        /// </summary>
        public void Cancel()
        {
            if (state == State.record)
            {
                state = State.idle;
            }
            enabled = false;
        }

        void Awake()
        {
            docsPath = Application.persistentDataPath + "/";
            myBirdAnim = GetComponent<BirdAnim>();
            step = 0;
            // Playback step per LateUpdate, fixedDeltaTime / stepDeltaTime: 0.02 / 0.1 gives 0.2.
            stepDelta = Time.fixedDeltaTime / stepDeltaTime;
            prevTargetBodyRotation = new Quaternion(0, 0, 0, 1f);
            nextTargetBodyRotation = new Quaternion(0, 0, 0, 1f);
            currentTargetBodyRotation = new Quaternion(0, 0, 0, 1f);
            float ghostRecordTime = 10f;
            // 6000 slots, 60 times the 10 s this variable names; at 0.1 s steps that holds 600 s
            // before AddRecord grows it.
            ghostData = new GhostRecord[(int)((ghostRecordTime * 60f) / stepDeltaTime)];
            state = State.idle;
            enabled = false;
        }

        void Start()
        {
            GameScript.Instance.OnGameOverPopup += PauseGhost;
            GameScript.Instance.OnResumeGameAfterGameOver += UnpauseGhost;
            GameScript.Instance.OnGamePause += PauseGhost;
            GameScript.Instance.OnGameUnpause += UnpauseGhost;
        }

        /// <summary>
        /// Only a running recording is paused; playback and the end_record tail carry on.
        /// </summary>
        void PauseGhost()
        {
            if (state == State.record)
            {
                needToUnpause = true;
                enabled = false;
            }
        }

        void UnpauseGhost()
        {
            if (needToUnpause)
            {
                needToUnpause = false;
                state = State.record;
                enabled = true;
            }
        }

        void LateUpdate()
        {
            // Ticks at most once per stepDeltaTime of game time. Because the next deadline is
            // counted from the frame that passed the old one, gaps are at least 0.1 s and fall on
            // frame boundaries.
            if (nextUpdateTime < Time.time)
            {
                nextUpdateTime = Time.time + stepDeltaTime;
                switch (state)
                {
                    case State.play:
                        GetRecord();
                        break;
                    case State.record:
                        AddRecord();
                        break;
                    case State.end_record:
                        AddRecord();
                        // The post-decrement compares the old value: starting from 30, the tail
                        // adds 31 entries, one per tick, and stops on the tick where the old value
                        // is 0.
                        if (endRecordsLength-- <= 0)
                        {
                            Stop();
                        }
                        break;
                }
            }
            // Interpolation advances every frame, not only on ticks; Lerp clamps step at 1, so the
            // target holds at next until the following read.
            if (play)
            {
                UpdateCurrentTargetPosition();
            }
        }

        void Update()
        {
            if (play)
            {
                // Eases toward the target by Time.deltaTime × interpolationSpeed, about 27% of the
                // gap per frame at 60 fps with 16.
                bodyTrans.position = Vector3.Lerp(bodyTrans.position, currentTargetBodyPosition, 
                    Time.deltaTime * interpolationSpeed);
                bodyTrans.rotation = Quaternion.Lerp(bodyTrans.rotation, currentTargetBodyRotation,
                     Time.deltaTime * interpolationSpeed);
                // True, meaning facing right, mirrors x, matching BirdAnim's right-facing scale.
                if (currentBirdDirection)
                {
                    bodyTrans.localScale = scale1;
                }
                else
                {
                    bodyTrans.localScale = scale0;
                }
                lastBirdDirection = currentBirdDirection;
            }
        }
    }
}

/*
 * Records up to ten seconds of microphone audio at 8000 Hz, compresses it with the NSpeex
 * narrowband codec into a self-describing byte array, and decodes such arrays back into a clip
 * played on one shared AudioSource. StartRecord opens the microphone and starts a timer whose
 * completion calls StopRecord. StopRecord encodes the samples and passes them to the caller's
 * callback with a random ID and the duration. Encoded voices can be saved to and read from a cache
 * folder under persistentDataPath, which CleanUpVoiceCache prunes by file-name prefix. Init must
 * run first, because it creates the source, the codecs and the cache path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.Load;
using Assets.Scripts.Core.Utils;

namespace Assets.Scripts.Core.Audio
{
    public class VoiceManager : BaseManager
    {
        /// <summary>
        /// Holds the microphone's clip while recording and the decoded clip during playback, so
        /// playing a voice replaces a recorded clip.
        /// </summary>
        public AudioSource RecordAudio;
        /// <summary>
        /// Sets the microphone buffer length, the timer length and the upper duration limit.
        /// </summary>
        private const int RECORD_DURATION_SEC = 10;
        private NSpeex.SpeexEncoder encoder;
        private NSpeex.SpeexDecoder decoder;
        private float recordStartTime;
        private float recordDuration;
        private string cachePath;
        /// <summary>
        /// Stops StartRecord from starting twice and stops OnStopRecord from encoding when nothing
        /// is being recorded.
        /// </summary>
        bool recording = false;
      
        private string TIMERCLOCK_VOICE = "TIMERCLOCK_VOICE";

        TimerClock clock;

        /// <summary>
        /// Callbacks passed to StartRecord; RecordComplete is cleared after it is called once.
        /// </summary>
        System.Action<long, byte[], float> RecordComplete = null;
        System.Action<float> RecordUpdate = null;

        public static VoiceManager Instance
        {
            get { return SingletonProvider<VoiceManager>.Instance; }
        }

        public override void Init()
        {    
            GameObject main = GameObject.Find("Main");
            GameObject go = new GameObject();
            go.transform.parent = main.transform;
            go.name = "RecordAudioSource";
            go.transform.localPosition = Vector3.zero;
            
            RecordAudio = go.AddComponent<AudioSource>();

            // A codec failure is only logged, and encoder and decoder then stay null.
            try
            {
                this.encoder = new NSpeex.SpeexEncoder(NSpeex.BandMode.Narrow);
                this.decoder = new NSpeex.SpeexDecoder(NSpeex.BandMode.Narrow, true);
            }
            catch (Exception e)
            {
                Logger.Log("Exception on initialization audio codec: " + e.Message);
            }

            this.cachePath = Path.Combine(Application.persistentDataPath, "GameVoiceCache");
        }

        public override void Reset()
        {
            if (RecordAudio != null)
            {
                RecordAudio.Stop();
            }

            //清空声音缓存目录下文件
            CleanUpVoiceCache();
        }

        public override void Destroy()
        {
            Reset();
        }


        public void StartRecord(System.Action<long, byte[], float> RecordComplete = null, System.Action<float> RecordUpdate = null)
        {
            if (!this.recording)
            {
                // The callbacks are stored before the device check, so they remain set even when
                // no microphone is found and nothing is recorded.
                this.RecordComplete = RecordComplete;
                this.RecordUpdate = RecordUpdate;

                if (Microphone.devices.Length == 0)
                {
                    Logger.Log("<color=yellow>Failed to find a recording device</color>");
                    return;
                }

                Logger.Log("Start recording.");
                // null selects the default device; the clip does not loop and holds 10 seconds at
                // 8000 Hz.
                this.RecordAudio.clip = Microphone.Start(null, false, RECORD_DURATION_SEC, 8000);
                this.recordStartTime = Time.time;

                this.recording = true;

                StartVoiceTimer();
            }
        }

        public bool IsCanRecord
        {
            get { return Microphone.devices.Length > 0; }
        }

        private void StartVoiceTimer()
        {
            StopVoiceTimer();
            // Any earlier clock is stopped first. On completion the timer calls StopRecord, so
            // recording ends on its own, and OnUpdate receives the caller's progress callback.
            clock = TimerManager.Instance.Add(TIMERCLOCK_VOICE, RECORD_DURATION_SEC, -1, 1, 1000);
            clock.OnComplete += StopRecord;
            clock.OnUpdate += RecordUpdate;
        }

        private void StopVoiceTimer()
        {
            if (clock != null)
            {
                // The handlers are removed before stopping, so the old clock cannot call
                // StopRecord later.
                clock.OnComplete -= StopRecord;
                clock.OnUpdate -= RecordUpdate;
                clock.Stop();
            }
        }


        /// <summary>
        /// The caller or the timer can call this; a second call finds recording false, gets null
        /// and does nothing.
        /// </summary>
        public void StopRecord()
        {
            StopVoiceTimer();

            byte[] voice = OnStopRecord();
            if (voice != null)
            {
                // The ID is the first eight bytes of a new GUID read as a long, so it can be
                // negative.
                var voiceId = CreateVoiceID;
                if (RecordComplete != null)
                {
                    RecordComplete(voiceId, voice, this.recordDuration);
                    RecordComplete = null;
                }
            }
        }

        private byte[] OnStopRecord()
        {
            if (this.recording)
            {
                this.recording = false;
                this.recordDuration = Time.time - this.recordStartTime;

                Logger.Log("Stop recording." + this.recordDuration);
                Microphone.End(null);
                // Durations under one second are dropped. The (int) cast truncates, so the upper
                // check passes anything below 11 seconds; for example, 10.9 becomes 10.
                if (this.recordDuration < 1.0f)
                {
                    Logger.Log("时间太短(<1s)");
                    return null;
                }

                if ((int)this.recordDuration > RECORD_DURATION_SEC)
                {
                    Logger.Log("时间太长(>1s)");
                    return null;
                }


                // Reads only the recorded share of the 10-second clip: with 80000 samples, one
                // channel and 3.5 s, (int)(280000) / 10 gives 28000 samples.
                var samples = (int)(this.RecordAudio.clip.samples * this.RecordAudio.clip.channels * this.recordDuration) / RECORD_DURATION_SEC;
                var rawData = new float[samples];
                this.RecordAudio.clip.GetData(rawData, 0);
               

                var speexData = new short[this.encoder.FrameSize];
                var encodedData = new List<byte>();
                var encodedLen = new List<int>();

                for (int i = 0; i < rawData.Length; i += this.encoder.FrameSize)
                {
                    // Only whole frames are encoded; a trailing partial frame is dropped.
                    if (i + this.encoder.FrameSize <= rawData.Length)
                    {
                        for (int j = 0; j < this.encoder.FrameSize; j++)
                        {
                            // Floats in -1..1 are scaled to 16-bit PCM values for the encoder.
                            speexData[j] = (short)(rawData[i + j] * 32767);
                        }
                        // The output buffer holds two bytes per input sample, and encLen reports
                        // how many of them the frame used.
                        byte[] encoded = new byte[this.encoder.FrameSize * 2];
                        int encLen = this.encoder.Encode(speexData, 0, this.encoder.FrameSize, encoded, 0, encoded.Length);
                        for (int j = 0; j < encLen; j++)
                        {
                            encodedData.Add(encoded[j]);
                        }

                        // Each frame's length is stored so PlayVoice can find where one encoded
                        // frame ends and the next begins.
                        encodedLen.Add(encLen);
                    }
                }

                int countEncodedData = encodedData.Count;
                int countEncodedLen = encodedLen.Count;
                // The layout is an int32 byte count, then the encoded bytes, then one int32 length
                // per frame, all in BitConverter's machine byte order; three 20-byte frames give 4
                // + 60 + 3*4 = 76 bytes.
                var totalAddLen = 4 + countEncodedData + countEncodedLen * 4;
                var combiner = new List<byte>(totalAddLen);
                var countEncodedDataByte = BitConverter.GetBytes(countEncodedData);
                combiner.Add(countEncodedDataByte[0]);
                combiner.Add(countEncodedDataByte[1]);
                combiner.Add(countEncodedDataByte[2]);
                combiner.Add(countEncodedDataByte[3]);
    	        
    	        combiner.AddRange(encodedData);

                foreach(var len in encodedLen)
                {
                    var lenByte = BitConverter.GetBytes(len);
                    combiner.Add(lenByte[0]);
                    combiner.Add(lenByte[1]);
                    combiner.Add(lenByte[2]);
                    combiner.Add(lenByte[3]);
                }
                return combiner.ToArray();
            }

            return null;
        }

        public void SaveVoice(long voiceId, byte[] encodedBytes)
        {
            // The file is named with the local prefix, so id 42 becomes "L_Audio-000000042.au"; an
            // existing file is overwritten.
            string localPath = this.GetLocalCachePathOfAudioID(voiceId);
            Logger.Log(localPath);
            if (!Directory.Exists(this.cachePath))
                Directory.CreateDirectory(this.cachePath);

            File.WriteAllBytes(localPath, encodedBytes);
        }

        public byte[] ReadVoice(long voiceId)
        {
            var localPath = this.GetLocalCachePathOfAudioID(voiceId);
            // Returns null rather than throwing when no file exists for the ID.
            if (!File.Exists(localPath))
                return null;
            return File.ReadAllBytes(localPath);
        }

        private long CreateVoiceID
        {
            get
            {
                var guid = Guid.NewGuid().ToByteArray();
                return BitConverter.ToInt64(guid, 0);
            }
        }

        public float PlayVoice(byte[] voice)
        {
            var encodedLen = new List<int>();
            var encodedData = new List<byte>();
            // Input too short for the header, or whose byte count is negative or larger than the
            // bytes after it, returns 0 seconds and leaves the source untouched.
            if (voice == null || voice.Length < 4)
                return 0f;
            int encodeDataLen = BitConverter.ToInt32(voice, 0);
            if (encodeDataLen < 0 || encodeDataLen > voice.Length - 4)
                return 0f;
            for (int i = 4; i < encodeDataLen + 4; i++)
                encodedData.Add(voice[i]);

            // Every remaining whole 4-byte group is read as a frame length; a trailing partial
            // group is ignored.
            for (int i = encodeDataLen + 4; i + 4 <= voice.Length; i += 4)
            {
                var len = BitConverter.ToInt32(voice, i);
                encodedLen.Add(len);
            }

            var rawData = new List<float>();
            // Scratch buffer of 80000 shorts (ten seconds at 8000 Hz), reused for every frame.
            var decoded = new short[80000];
            var encodedBytes = encodedData.ToArray();
            int index = 0;
            for (int i = 0; i < encodedLen.Count; i++)
            {
                // Decoding stops at the first length that is negative or would run past the
                // encoded bytes; frames already decoded are still played.
                if (encodedLen[i] < 0 || encodedLen[i] > encodedBytes.Length - index)
                    break;

                int readSamples = this.decoder.Decode(encodedBytes, index, encodedLen[i], decoded, 0, false);
                if (readSamples > decoded.Length)
                    readSamples = decoded.Length;
                for (int j = 0; j < readSamples; j++)
                {
                    rawData.Add(decoded[j] / 32767f);
                }

                index += encodedLen[i];
            }

            // No decoded samples: there is nothing to play, and a clip cannot be empty.
            if (rawData.Count == 0)
                return 0f;

            // The clip is mono at 8000 Hz, matching the recording, so 28000 samples last 3.5 s,
            // which is the value returned.
            this.RecordAudio.clip = AudioClip.Create("playRecordClip", rawData.Count, 1, 8000, false, false);


            this.RecordAudio.clip.SetData(new float[rawData.Count], 0);
            this.RecordAudio.clip.SetData(rawData.ToArray(), 0);
            
            this.RecordAudio.volume = 1.0f;

            this.RecordAudio.Play();

            return this.RecordAudio.clip.length;
        }

        public bool IsPlaying()
        {
            if (RecordAudio != null && RecordAudio.clip != null)
            {
                return RecordAudio.isPlaying;
            }

            return false;
        }

        public void PlayVoice(long voiceId)
        {
            var bytes = this.ReadVoice(voiceId);
            if (bytes == null) return;

            PlayVoice(bytes);
        }

        public void CleanUpVoiceCache()
        {
            try
            {
                if (Directory.Exists(this.cachePath))
                {
                    // Remote files ("Audio-") and local files ("L_Audio-") are matched separately,
                    // and the two prefixes never match the same file because StartsWith tests the
                    // start of the name.
                    var localFiles = Directory.GetFiles(this.cachePath).ToList();

                    var cachedFiles = localFiles.FindAll(path => IsCacheAudioFile(path)).ToList();
                    cachedFiles.Sort();
                    // Sorting by name puts the first names in order first, and all but the last 15
                    // are removed; for example, 40 files lose 25. With 15 or fewer, Take gets zero
                    // or less and deletes none.
                    var oldFiles = cachedFiles.Take(cachedFiles.Count - 20 + 5).ToList();
                    Logger.Log("Cached remote audios to remove: \n" + string.Join("\n", oldFiles.ToArray()));

                    try
                    {
                        // A failed delete ends this loop and leaves the later files in place; the
                        // error is logged.
                        oldFiles.ForEach(file =>
                        {
                            File.Delete(file);
                        });
                    }
                    catch(Exception e)
                    {
                        Logger.Log("Error on clean up remote cache: " + e.Message);
                    }

                    var localCachedFiles = localFiles.FindAll(path => IsCacheLocalAudioFile(path)).ToList();
                    localCachedFiles.Sort();

                    // Take(count + 5) covers the whole list, so every local file is deleted.
                    var local = localCachedFiles.Take(localCachedFiles.Count + 5).ToList();
                    Logger.Log("Cached local audios to remove: \n" + string.Join("\n", local.ToArray()));

                    try
                    {
                        local.ForEach(file =>
                        {
                            File.Delete(file);
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.Log("Error on clean up local cache: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log("Failed on cleaning up cache: " + e.Message);
            }
        }

        public static bool IsCacheAudioFile(string path)
        {
            var fileName = Path.GetFileName(path);
            return (fileName.StartsWith("Audio-") && fileName.EndsWith(".au"));
        }

        public static bool IsCacheLocalAudioFile(string path)
        {
            var fileName = Path.GetFileName(path);
            return (fileName.StartsWith("L_Audio-") && fileName.EndsWith(".au"));
        }

        /// <summary>
        /// {0:000000000} pads to at least nine digits; longer IDs print in full, and negative IDs
        /// keep their minus sign.
        /// </summary>
        public string GetCachePathOfAudioID(long id)
        {
            return GetCachePathOfFileName(string.Format("Audio-{0:000000000}.au", id));
        }

        public string GetLocalCachePathOfAudioID(long id)
        {
            return GetCachePathOfFileName(string.Format("L_Audio-{0:000000000}.au", id));
        }

        public string GetCachePathOfFileName(string fileName)
        {
            return Path.Combine(this.cachePath, fileName);
        }

        /// <summary>
        /// Multiplies (byte + 1) over the sixteen GUID bytes, wrapping on overflow in the default
        /// unchecked context. It then subtracts the current tick count and formats the result as
        /// lowercase hex.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= (b + 1);
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Joins the 14-digit local time stamp with a random number from 10000 to 99999, giving 19
        /// characters.
        /// </summary>
        private string GenerateUniqueID()
        {
            var orderId = new StringBuilder();
            var currTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            var rm = new System.Random(Guid.NewGuid().GetHashCode());
            var strRandom = rm.Next(10000, 100000).ToString();
            return orderId.Append(currTime).Append(strRandom).ToString();
        }
    }
}

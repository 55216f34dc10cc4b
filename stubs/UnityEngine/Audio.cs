// Plain stand-in for Unity's audio: clips with real samples, sources that play for a clip's length, and the microphone.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float[] data;

        public int channels { get; private set; }
        public int frequency { get; private set; }

        // Samples per channel.
        public int samples
        {
            get { return data.Length / channels; }
        }

        public float length
        {
            get { return (float)samples / frequency; }
        }

        /// <summary>
        /// The _3D and stream arguments are ignored; the clip always holds lengthSamples times
        /// channels zeroed samples in memory.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        // Reads a PCM16 WAV file.
        internal static AudioClip ReadWav(string file, string name)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                reader.ReadBytes(12);
                int channels = 1;
                int frequency = 8000;
                while (true)
                {
                    string id = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        reader.ReadInt16();
                        channels = reader.ReadInt16();
                        frequency = reader.ReadInt32();
                        reader.ReadBytes(size - 8);
                    }
                    else if (id == "data")
                    {
                        AudioClip clip = Create(name, size / 2 / channels, channels, frequency, false, false);
                        for (int i = 0; i < clip.data.Length; i++)
                        {
                            clip.data[i] = reader.ReadInt16() / 32768f;
                        }
                        return clip;
                    }
                    else
                    {
                        reader.ReadBytes(size + (size & 1));
                    }
                }
            }
        }
    }

    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }

        // True from Play() until the clip's length of game time has passed, unless it loops.
        public bool isPlaying
        {
            // Pitch does not change how long playback lasts here, unlike Unity, where a source at
            // pitch 2 finishes a clip in half its length.
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    // The one device exists only while env MICROPHONE_WAV names a WAV file; it "records" that file.
    public static class Microphone
    {
        static bool recording;

        public static string[] devices
        {
            get { return File.Exists(Environment.GetEnvironmentVariable("MICROPHONE_WAV")) ? new[] { "stand-in microphone" } : new string[0]; }
        }

        /// <summary>
        /// The whole WAV is copied in at once, from its first channel only and without resampling,
        /// and loop and deviceName are ignored. In Unity the clip fills as time passes and a
        /// non-looping recording ends when the clip is full, but IsRecording here stays true until
        /// End.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (devices.Length == 0)
            {
                return null;
            }
            AudioClip source = AudioClip.ReadWav(Environment.GetEnvironmentVariable("MICROPHONE_WAV"), "Microphone");
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
            for (int i = 0; i < clip.data.Length && i < source.samples; i++)
            {
                clip.data[i] = source.data[i * source.channels];
            }
            recording = true;
            return clip;
        }

        public static void End(string deviceName)
        {
            recording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            return recording;
        }
    }
}

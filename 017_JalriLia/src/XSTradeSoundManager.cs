/*
 * Plays trade notification sounds on a background loop through the Windows MCI API, and stores the
 * user's chosen sound list as JSON under the install folder's USER\Sound directory. Login resolves
 * the paths, loads the list and starts the loop. AddToPlayList queues a file with an alias and
 * wakes the loop, which plays queued items in order. Logout stops the loop and closes every alias
 * queued since Login. One shared instance is reached through SoundManager, and Login must run
 * before queueing because it creates the queue.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrideMex.Interface.Manager;
using BrideMex.Utilities.Logger;

namespace JalriLia
{
    public class XSTradeSoundManager
    {
        public string SoundDefaultFolder { get; private set; } = "";

        public readonly int MaxSoundCount = 21;

        private readonly string _soundFileName = "ATSoundPath.json";
        private readonly string _defaultSoundFileName = "Notify.wav";

        private string _soundFilePath = "";
        private string _defaultSoundPath = "";
        private List<string> _soundPathList = new List<string>();
        /// <summary>
        /// Pairs of file path and MCI alias waiting to play; concurrent because callers enqueue
        /// while the player thread dequeues.
        /// </summary>
        private ConcurrentQueue<Tuple<string, string>> _playingQueue;
        /// <summary>
        /// Every alias queued since Login, kept so Logout can close each one once.
        /// </summary>
        private HashSet<string> _playSet;
        /// <summary>
        /// Auto-reset, so a Set made while the loop is not waiting stays signaled and the next
        /// WaitOne returns at once; an item queued between the empty check and the wait is
        /// therefore not missed.
        /// </summary>
        private AutoResetEvent _wakeNotify = new AutoResetEvent(false);

        private bool _isPlaying;

        /// <summary>
        /// Created on first access to SoundManager; Lazy's default mode makes that creation
        /// thread-safe.
        /// </summary>
        private static readonly Lazy<XSTradeSoundManager> _soundManager = new Lazy<XSTradeSoundManager>(() => new XSTradeSoundManager());

        [DllImport("winmm.dll", EntryPoint = "mciSendString")]

        private static extern int mciSendString(string command,

                                        StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

        private XSTradeSoundManager()
        {
        }

        public static XSTradeSoundManager SoundManager
        {
            get { return _soundManager.Value; }
        }

        public void Login(IXQAppInfoManager xqAppMgr)
        {
            var instFolder = "";

            if (xqAppMgr != null)
            {
                instFolder = xqAppMgr.GetApInfo("InstallFolder");
            }

            // Without an install folder the paths stay empty: LoadSoundFile then falls back to the
            // default marker and SaveSoundFile writes nothing.
            if (!String.IsNullOrEmpty(instFolder))
            {
                var dirPath = Path.Combine(instFolder, "USER", "Sound");
                SoundDefaultFolder = Path.GetFullPath(dirPath);
                _soundFilePath = Path.Combine(SoundDefaultFolder, _soundFileName);
                _defaultSoundPath = Path.Combine(SoundDefaultFolder, _defaultSoundFileName);
            }

            // Recreated on each Login, so items still pending from an earlier session are dropped.
            _playingQueue = new ConcurrentQueue<Tuple<string, string>>();
            _playSet = new HashSet<string>();
            LoadSoundFile();
            StartPlayer();
        }

        public void Logout()
        {
            EndPlayer();
            StopAllSound();
        }

        public bool AddToPlayList(string soundPath, string id, string buySell)
        {
            // The resource marker stands for the default file in SoundDefaultFolder.
            if (soundPath.Equals(global::JalriLia.Properties.Resource.DefaultSound))
            {
                soundPath = _defaultSoundPath;
            }

            if (File.Exists(soundPath))
            {
                // The alias joins id and side, so a later sound for the same id and side closes
                // and replaces the earlier one when it plays.
                var alias = id + buySell;
                var newItem = new Tuple<string, string>(soundPath, alias);
                _playingQueue.Enqueue(newItem);

                _playSet.Add(alias);
                _wakeNotify.Set();
            }
            else
            {
                Logger.LogManager.Error("SoundFileNotFound : " + soundPath);
                return false;
            }
            return true;
        }

        public bool AddToPlayList(string soundPath, string id)
        {
            // This overload matches the literal text, not the resource marker the other overload
            // uses.
            if (soundPath.Equals("DefaultSound"))
            {
                soundPath = _defaultSoundPath;
            }
            // Tried second, so a relative name resolves inside SoundDefaultFolder; for example
            // "buy.wav", when not found as given, becomes SoundDefaultFolder\buy.wav.
            var fullPath = Path.Combine(this.SoundDefaultFolder, soundPath);

            string filePath = string.Empty;
            if (File.Exists(soundPath))
            {
                filePath = soundPath;

            }
            else if (File.Exists(fullPath))
            {
                filePath = fullPath;

            }
            else
            {
                Logger.LogManager.Error("XSPlaySoundFileNotFound : " + soundPath);
                return false;
            }

            // The XS suffix keeps these aliases apart from the id-plus-side aliases of the other
            // overload.
            var alias = id + "XS";
            var newItem = new Tuple<string, string>(filePath, alias);
            _playingQueue.Enqueue(newItem);
            _playSet.Add(alias);
            _wakeNotify.Set();
            return true;
        }

        public bool SaveSounds(List<string> soundPaths)
        {
            _soundPathList = new List<string>(soundPaths);
            return SaveSoundFile();
        }

        /// <summary>
        /// Returns the held list itself, so a caller's changes alter it without being saved.
        /// </summary>
        public List<string> LoadSounds()
        {
            return _soundPathList;
        }

        private void LoadSoundFile()
        {
            // A missing file yields a single default marker entry; an unreadable file leaves the
            // list empty.
            _soundPathList.Clear();
            if (File.Exists(_soundFilePath))
            {
                try
                {
                    var json = File.ReadAllText(_soundFilePath, Encoding.UTF8);
                    var sounds = JsonConvert.DeserializeObject<List<string>>(json);
                    if (sounds != null)
                        _soundPathList = sounds;
                }
                catch (Exception ex)
                {
                    Logger.LogManager.Error(ex);
                }
            }
            else
            {
                _soundPathList.Add(global::JalriLia.Properties.Resource.DefaultSound);
            }
        }

        private bool SaveSoundFile()
        {
            var json = JsonConvert.SerializeObject(_soundPathList);
            // With no known path nothing is written, yet true is still returned.
            if (!String.IsNullOrEmpty(json) && !String.IsNullOrEmpty(_soundFilePath))
            {
                try
                {
                    // CreateText replaces any previous file.
                    using (StreamWriter sw = File.CreateText(_soundFilePath))
                    {
                        sw.Write(json);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogManager.Error(ex);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Closing the alias first lets it be reopened for the new file, and the quotes keep paths
        /// with spaces intact. Play is sent without wait, so the loop moves straight on; return
        /// codes are ignored.
        /// </summary>
        private void playSound(string soundPath, string alias)
        {
            var closeDevice = "close " + alias;
            var openDevice = "open \"" + soundPath + "\" type waveaudio alias " + alias;
            var sound = "play " + alias;
            mciSendString(closeDevice, null, 0, IntPtr.Zero);
            mciSendString(openDevice, null, 0, IntPtr.Zero);
            mciSendString(sound, null, 0, IntPtr.Zero);
        }

        private void StopAllSound()
        {
            foreach (var allias in _playSet)
            {
                var closeDevice = "close " + allias;
                mciSendString(closeDevice, null, 0, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Task.Run puts the loop on a pool thread; the flag check keeps a second Login from
        /// starting another loop while one runs.
        /// </summary>
        private async void StartPlayer()
        {
            if (_isPlaying)
                return;
            _isPlaying = true;
            await Task.Run(() =>
            {
                while (_isPlaying)
                {
                    Tuple<string, string> dataItem = new Tuple<string, string>("", "");
                    if (_playingQueue.TryDequeue(out dataItem))
                    {
                        playSound(dataItem.Item1, dataItem.Item2);
                    }

                    // Sleeps only once the queue is empty, so queued items play back to back.
                    if (_playingQueue.Count <= 0)
                    {
                        _wakeNotify.WaitOne();
                    }
                }
            });
        }
        private void EndPlayer()
        {
            // Clearing the flag before signaling lets a waiting loop wake, see the flag and exit.
            _isPlaying = false;
            _wakeNotify.Set();
        }
    }
}

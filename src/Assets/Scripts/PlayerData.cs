/*
 * Keeps one scene-persistent copy of the player's progress and settings. It loads that copy on
 * Start and writes it back through FileUtils under a fixed key. Saved text is a version line
 * followed by the encrypted JSON of PlayerInfo. A save is accepted only if its first line matches
 * GameSetting.Version and, for encrypted data, its stored device id matches this device. When no
 * save exists or parsing fails, a bundled plain-text default from Resources is parsed instead. Map
 * progress lives in an array that SetMapInfo grows by one whenever a new map id is recorded, and
 * UnlockMap saves after every change.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Audio;
using Assets.Scripts.Wind.Utils;
using System.Text;
using System.IO;
using System;

namespace Assets.Scripts
{
    public class PlayerData : DontDestroyOnLoadSingleton<PlayerData>
    {
        private const string RESOURCE_DATA_PATH = "data/player";
        private const string SAVE_KEY = "player.data";

        public int MapId = 0;

        private PlayerInfo _info;

        /// <summary>
        /// Stored as a string inside PlayerInfo. The getter falls back to 0.4 when the string is
        /// null or not a parseable float, so a default save without this key still yields a volume.
        /// </summary>
        public float AudioValue
        {
            get { float tmp; return float.TryParse(Info.AudioValue, out tmp) ? tmp : 0.4f; }
            set { Info.AudioValue = value.ToString(); }
        }

        /// <summary>
        /// Same string storage and 0.4 fallback as AudioValue.
        /// </summary>
        public float MusicValue
        {
            get { float tmp; return float.TryParse(Info.MusicValue, out tmp) ? tmp : 0.4f; }
            set { Info.MusicValue = value.ToString(); }
        }

        public PlayerInfo Info
        {
            get { return _info; }
            set { _info = value; }
        }


        #region Functions

        // Use this for initialization
        void Start()
        {
            LoadData();
        }

        /// <summary>
        /// Stamps this device's identifier into Info before serializing, so the device check in
        /// _loadDataSaveDataStream passes on the same device. The output is two lines: the version,
        /// then the encrypted JSON.
        /// </summary>
        string _getSaveData()
        {
            Info.DevicedId = SystemInfo.deviceUniqueIdentifier;

            var datastr = ParseUtils.Encrypt(JsonUtility.ToJson(Info));
            var sb = new StringBuilder();

            sb.AppendLine(GameSetting.Version);
            sb.AppendLine(datastr);


            return sb.ToString();
        }

        /// <summary>
        /// Receives the whole save text, including the version line already checked by
        /// ParsePlayerData, and discards that first line. Only encrypted saves are decrypted and
        /// device-checked. The bundled default is plain JSON. An empty result returns false and
        /// leaves Info untouched.
        /// </summary>
        bool _loadDataSaveDataStream(string stream, bool isDecrypt)
        {
            var sr = new StringReader(stream);
            try
            {
                sr.ReadLine(); // skip version

                stream = sr.ReadToEnd();
                if (isDecrypt)
                {
                    stream = ParseUtils.Decrypt(stream);
                }

                if (string.IsNullOrEmpty(stream))
                {
                    return false;
                }

                stream = stream.Replace("\"", "\"").Replace("\n", string.Empty);
                Info = JsonUtility.FromJson<PlayerInfo>(stream);

                // Check deviced id
                if (isDecrypt && Info.DevicedId != SystemInfo.deviceUniqueIdentifier)
                {
                    Info = null;
                    return false;
                }

                return true;
            }
            finally
            {
                sr.Close();
            }
        }

        /// <summary>
        /// Reads the first line, trims it and compares it with GameSetting.Version. Empty data
        /// (null first line) or another version returns false without touching Info. Any exception
        /// from decrypting or from JSON parsing is logged together with the raw text and also
        /// becomes false.
        /// </summary>
        public bool ParsePlayerData(string data, bool isDecrypt)
        {
            try
            {
                var sr = new StringReader(data);
                var version = sr.ReadLine();

                if(version != null)
                {
                    var ver = version.Trim();
                    if (ver == GameSetting.Version)
                    {
                        return _loadDataSaveDataStream(data, isDecrypt);
                    }
                }
            }
            catch (Exception ex)
            {
                GameDebug.LogError("Parse Save Data Error :" + data);
                GameDebug.LogError(ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Falls back to defaults when the file is missing, empty or rejected. If the default asset
        /// is also missing or rejected, Info keeps whatever it held before, possibly null.
        /// </summary>
        public void LoadData()
        {
            var data = FileUtils.ReadData(SAVE_KEY);

            if (string.IsNullOrEmpty(data))
            {
                _loadDefaultData();
            }
            else if (!ParsePlayerData(data, true))
            {
                _loadDefaultData();
            }
        }

        public void SaveData()
        {
            // Flushes Unity's PlayerPrefs before the save file is written.
            PlayerPrefs.Save();
            FileUtils.SaveData(SAVE_KEY, _getSaveData());
        }

        // First load
        private void _loadDefaultData()
        {
            var dataText = Resources.Load<TextAsset>(RESOURCE_DATA_PATH);

            if (dataText == null)
            {
                GameDebug.LogError("Not found default playerdata");
                return;
            }

            // Passes false, so the asset must be plain JSON and skips the device check. It still
            // needs a first line equal to GameSetting.Version.
            ParsePlayerData(dataText.text, false);
        }

        /// <summary>
        /// CurrentMapOpen only grows. With CurrentMapOpen 3, finishing map 3 sets it to 4, while
        /// finishing map 1 leaves it at 3. The map is then recorded as finished with numStar, and
        /// the file is saved at once.
        /// </summary>
        public void UnlockMap(int mapid, int numStar)
        {
            if (Info.CurrentMapOpen <= mapid)
            {
                Info.CurrentMapOpen = mapid + 1;
            }

            var map = new MapInfo();
            map.Id = mapid;
            map.Star = numStar;
            map.IsFinish = true;
            SetMapInfo(map);
            SaveData();
        }

        /// <summary>
        /// Linear scan that returns the first entry with a matching id, or null. ListMapInfos must
        /// be non-null, because foreach over a null array throws.
        /// </summary>
        public MapInfo GetMapInfo(int id)
        {
            foreach (var item in Info.ListMapInfos)
            {
                if (item.Id == id) return item;
            }

            return null;
        }

        /// <summary>
        /// For an existing id the star count is kept as the maximum: stored 3 with new 2 stays 3.
        /// IsFinish is always overwritten.
        /// </summary>
        public void SetMapInfo(MapInfo map)
        {
            foreach (var item in Info.ListMapInfos)
            {
                if (item.Id == map.Id)
                {
                    if (item.Star < map.Star)
                    {
                        item.Star = map.Star;
                    }

                    item.IsFinish = map.IsFinish;
                    return;
                }
            }

            // An unknown id is appended by copying into an array one longer, so entries stay in
            // the order they were first recorded.
            var maptmp = new MapInfo[Info.ListMapInfos.Length + 1];
            for (var i = 0; i < Info.ListMapInfos.Length; i++)
            {
                maptmp[i] = Info.ListMapInfos[i];
            }

            maptmp[Info.ListMapInfos.Length] = map;

            Info.ListMapInfos = maptmp;
        }

        #endregion

        /// <summary>
        /// Serialized with JsonUtility, whose JSON keys are these field names. Renaming a field
        /// makes existing saves and the default asset lose that value.
        /// </summary>
        [System.Serializable]
        public class PlayerInfo
        {
            public string HeroSelect;
            public string DevicedId;
            public string PlayerName;
            public string Id;
            public string Data;

            public int NumPlay;
            public bool IsFirst;
            public bool IsRating;

            public int NumGold;
            public int NumGem;
            public int UserBestScore;
            public bool IsNotAd;

            public string AudioValue;
            public string MusicValue;

            public int CurrentMapOpen;
            public int LastMapPlay;
            public MapInfo[] ListMapInfos;
        }

        /// <summary>
        /// Per-map progress record. Id is the key used by GetMapInfo and SetMapInfo.
        /// </summary>
        [System.Serializable]
        public class MapInfo
        {
            public int Id;
            public int Star;
            public bool IsFinish;
        }
    }
}

/*
 * Keeps one object alive across scene loads that starts the analytics and attribution SDKs, holds
 * the player's saved UserData and loads the GameData asset on first use. The first instance's
 * Awake creates a fresh UserData, and LoadUser then fills it from the encrypted save file; any
 * later copy of the object destroys itself. SaveUser writes the whole UserData back through
 * CryptoSystem whenever skins are added or the user is reset. A purchase whose id contains noads
 * marks the user VIP and broadcasts a VIPUpdateEvent.
 */
using Facebook.Unity; 
using GameAnalyticsSDK;
using Stores;
using UnityEngine;
using UnityEngine.U2D;

namespace Bloop
{
	public class VIPUpdateEvent
    {
    }

    public class Game : MonoBehaviour
    {
        static string TenjinKey = "YOUR_TENJIN_API_KEY"; // Tenjin key

        /// <summary>
        /// Set only by the first Awake, and Data dereferences it, so Data must not be read before
        /// that Awake has run.
        /// </summary>
        static Game Instance;
        public static bool AutoStart;

        static UserData _user;
        public static UserData User
        {
            get { return _user; }
        }

        GameData _data;
        public static GameData Data
        {
            get
            {
                // Loaded from Resources on first access, then cached on the instance for later
                // calls.
                if (Instance._data == null)
                {
                    Instance._data = Resources.Load<GameData>("GameData");
                }
                return Instance._data;
            }
        }

        void Awake()
        {
            // Only the first instance runs setup and registers as Instance; any later copy takes
            // the else branch and is destroyed.
            if (Instance == null)
            {
                // Tenjin
                BaseTenjin instance = Tenjin.getInstance(TenjinKey);
                instance.Connect();

                // Game Analytics
                GameAnalytics.Initialize();

                // Facebook Analytics
                FB.Init();

                Instance = this;
                Application.targetFrameRate = 60;
                DontDestroyOnLoad(gameObject);

                NotificationSystem.Subscribe(this);

                // _user must exist before LoadUser because FromJsonOverwrite fills the existing
                // object, so any field absent from the save keeps its new UserData default.
                _user = new UserData();
                LoadUser();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void HandleEvent(PurchaseEvent p_event)
        {
            // Contains matches the substring anywhere in the product id and is case-sensitive.
            if (p_event.m_id.Contains("noads"))
            {
                User.m_vip = true;
                NotificationSystem.Publish(new VIPUpdateEvent());
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == false)
            {
                // Reconnect Tenjin when the game regains focus
                BaseTenjin instance = Tenjin.getInstance(TenjinKey);
                instance.Connect();
            }

            // The pause state is forwarded to IronSource on both pause and resume, unlike the
            // Tenjin reconnect, which runs on resume only.
            IronSource.Agent.onApplicationPause(pauseStatus);
        }

        public static void LoadUser()
        {
            string jsonUserData = string.Empty;
            // A missing file or empty text leaves _user untouched, so a first run keeps the
            // defaults.
            if (System.IO.File.Exists(UserData.Path))
            {
              jsonUserData = System.IO.File.ReadAllText(UserData.Path);
            }
            else
            {
                // no save file found
            }

            if (!string.IsNullOrEmpty(jsonUserData))
            {
                string decrypted = CryptoSystem.Decryption(jsonUserData);
                JsonUtility.FromJsonOverwrite(decrypted, _user);
            }
        }

        public static void ResetUser()
        {
            // Replaces the object so that every field returns to its default, then overwrites the
            // save file with it.
            _user = new UserData();
            SaveUser();
        }

        public static void SaveUser()
        {
            if (System.IO.File.Exists(UserData.Path))
            {
                System.IO.File.Delete(UserData.Path);
            }

            string json = JsonUtility.ToJson(_user);
            string encrypted = CryptoSystem.Encryption(json);

            System.IO.File.WriteAllText(UserData.Path, encrypted);

            // The same encrypted string is also stored under the key save through KeychainWrapper.
            KeychainWrapper.SetValue(encrypted, "save");
        }

        public static void AddSkin(int p_skinId)
        {
            // Calls made before the first Game has woken are ignored, and a skin already owned is
            // neither added twice nor saved again.
            if (Bloop.Game.Instance != null)
            {
                if (!HasSkin(p_skinId))
                {
                    _user.m_skins.Add(p_skinId);
                    SaveUser();
                }
            }
        }

        public static void AddSkin(SkinSetting p_setting)
        {
            if (Bloop.Game.Instance != null && p_setting != null)
            {
                if (!HasSkin(p_setting.m_id))
                {
                    _user.m_skins.Add(p_setting.m_id);
                    SaveUser();
                }
            }
        }

        public static bool HasSkin(int p_skinId)
        {
            return (_user.m_skins.Contains(p_skinId));
        }
    }
}

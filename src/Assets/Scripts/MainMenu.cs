/*
 * Drives the main menu screen. An Animator bool, named by _isShow, slides the main panel in or
 * out. The map and shop panels open only after a 1.2 second coroutine wait, which lets the hide
 * animation play first. The clicked flag blocks further Play or Shop taps while that wait is
 * pending, and it is cleared once the panel appears. Player data is loaded in Start and saved
 * before a map scene loads and on quit. Single touches on the main panel are raycast to fire tap
 * events on 2D sprites.
 */
using System.Collections;
using Assets.Scripts.Wind.Mono;
using Assets.Scripts.Wind.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
    sealed class                    MainMenu : MonoBehaviour {

        /// <summary>
        /// Animator parameter shared by every show/hide check; renaming it in the animator
        /// controller breaks all of them at once.
        /// </summary>
        private readonly string        _isShow = "isShow";
        /// <summary>
        /// True from a Play or Shop tap until the end of its delay coroutine.
        /// </summary>
        private bool                    clicked;

        public GameObject               AudioGameObject;
        public GameObject               Bg;
        public GameObject               MainPanel;
        public GameObject               MapPanel;
        public GameObject               MusicGameObject;
        public GameObject               ShopPanel;

        [SerializeField]
        public RateMyApp                _rate;

        [SerializeField]
        public GameSettingMono          _setting;

        private Animator                _animator;

        //Start của Main Menu
        public void                 Start () {
            _animator = MainPanel.GetComponent<Animator>();
            // Loaded before anything reads Info, since OpenMapPanel and GotoMap both depend on
            // CurrentMapOpen.
            DontDestroyOnLoadSingleton<PlayerData>.Instance.LoadData();
            MapPanel.SetActive(false);
            _animator.SetBool(_isShow, true);
        }

        public bool                     IsMainPanelActive()
        {
            // Both conditions must hold, so the rate and social buttons are ignored during the
            // hide animation and while the map or shop panel is showing.
            return MainPanel.activeSelf && _animator.GetBool(_isShow);
        }

        // Chơi game
        public void                     PlayGameClick()
        {
            if (clicked) return;

            // A tap while the panel is already hiding does nothing, so at most one open coroutine
            // is started per show.
            if (_animator.GetBool(_isShow))
            {
                clicked = true;
                _animator.SetBool(_isShow, false);
                StartCoroutine(OpenMapPanel());
            }
        }

        // Mở màn hình chơi game
        public IEnumerator              OpenMapPanel()
        {
            yield return new WaitForSeconds(1.2f);

            MapPanel.SetActive(true);
            // The list gets a back reference to this menu before CreateMap builds entries from the
            // highest unlocked map and the total map count.
            MapPanel.transform.FindChild("listitem/content").GetComponent<UIMapList>().Menu = this;
            MapPanel.transform.FindChild("listitem/content").GetComponent<UIMapList>().CreateMap(DontDestroyOnLoadSingleton<PlayerData>.Instance.Info.CurrentMapOpen, GameSetting.TotalMap);
            clicked = false;
        }

        // Tắt dialog chơi game lại
        public void                     ExitPlayGameClick()
        {
            MapPanel.SetActive(false);
            // Setting the bool back replays the show animation; clicked needs no reset because the
            // open coroutine already cleared it.
            _animator.SetBool(_isShow, true);
        }

        // Mở dialog của Shop
        public void                     ShopMenuClick()
        {
            if (clicked) return;
            if (!MainPanel.activeSelf) return;
            if (_animator.GetBool(_isShow))
            {
                clicked = true;
                _animator.SetBool(_isShow, false);
                StartCoroutine(OpenShopPanel());
            }
        }

        public IEnumerator              OpenShopPanel()
        {
            yield return new WaitForSeconds(1.2f);

            ShopPanel.SetActive(true);
            clicked = false;
        }

        public void                     ExitShopPanelClick()
        {
            ShopPanel.SetActive(false);
            _animator.SetBool(_isShow, true);
        }

        public void                     GotoMap(int num)
        {
            // Data is saved even when the map is locked. With CurrentMapOpen at 3, num 3 stores
            // MapId 3 and loads the game scene, while num 4 only saves.
            DontDestroyOnLoadSingleton<PlayerData>.Instance.SaveData();
            if (num <= DontDestroyOnLoadSingleton<PlayerData>.Instance.Info.CurrentMapOpen)
            {
                DontDestroyOnLoadSingleton<PlayerData>.Instance.MapId = num;
                SceneManager.LoadScene("game");
            }
        }

        public void                 OnApplicationQuit()
        {
            if (DontDestroyOnLoadSingleton<PlayerData>.Instance != null)
            {
                // Each quit adds one to NumPlay, and the count is persisted right away.
                DontDestroyOnLoadSingleton<PlayerData>.Instance.Info.NumPlay++;
                DontDestroyOnLoadSingleton<PlayerData>.Instance.SaveData();
            }
        }

        void                        Update()
        {
            // Touches are ignored whenever the main panel is hidden, such as while the map or shop
            // panel is up.
            if (!MainPanel.activeSelf) return;

            // Only a single touch triggers sprite tap events, once as it begins; multi-touch is ignored.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                TapPlayGame(Input.GetTouch(0).position);
            }
        }

        void                    TapPlayGame(Vector3 position)
        {
            var ray = Camera.main.ScreenPointToRay(position);
            // Casts from the ray origin along its direction for at most 10 units, so sprites
            // farther than that are not hit.
            var hit = Physics2D.Raycast(ray.origin, ray.direction, 10f);

            if (hit)
            {
                if (hit.collider.gameObject.GetComponent<Sprite2DTapEvent>())
                {
                    var tapEvent = hit.collider.gameObject.GetComponent<Sprite2DTapEvent>();
                    tapEvent.DoTapEvent();
                }
            }
        }

        public void         GotoRate()
        {
            if (IsMainPanelActive())
            {
                _rate.GotoRate();
            }
        }

        public void         GotoFacebook()
        {
            if (!IsMainPanelActive()) return;
            _setting.GotoFacebook();
        }

        public void         GotoTwitter()
        {
            if (!IsMainPanelActive()) return;
            _setting.GotoTwitter();
        }
    }
}

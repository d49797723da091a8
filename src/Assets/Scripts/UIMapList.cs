/*
 * Rebuilds the map menu with one button per map. Each button shows a lock or the stars earned from
 * PlayerData and is wired to open its map through Menu.
 */
using Assets.Scripts.Wind.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    sealed class UIMapList : MonoBehaviour
    {
        public MainMenu Menu;

        [SerializeField]
        private Button _itemPrefab;

        public void CreateMap(int currentMapOpen, int totalMap)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }

            for (var id = 0; id < totalMap; id++)
            {
                var item = Instantiate(_itemPrefab.gameObject);
                item.transform.SetParent(transform);
                item.name = id.ToString();
                // With currentMapOpen 1 and totalMap 3, maps 0 and 1 are open and map 2 shows the
                // lock.
                item.transform.FindChild("lock").gameObject.SetActive(id > currentMapOpen);

                var map = DontDestroyOnLoadSingleton<PlayerData>.Instance.GetMapInfo(id);
                var star = map != null ? map.Star : 0;
                for (var n = 1; n <= 3; n++)
                {
                    item.transform.FindChild("star" + n).gameObject.SetActive(n <= star);
                }

                // The copy gives each listener its own id; capturing the loop variable would hand
                // every listener the final value of id.
                var mapId = id;
                item.GetComponent<Button>().onClick.AddListener(() => Menu.GotoMap(mapId));
            }
        }
    }
}

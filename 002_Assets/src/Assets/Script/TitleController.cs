/*
 * Waits each frame until ManagerManager reports all managers ready and InputManager2 exists, then
 * downloads four resource zips one after another. After that it shows the title and subscribes to
 * button-up. The first tap unsubscribes and loads the "Main" scene.
 */
using UnityEngine;
using System.Collections;

public class TitleController : MonoBehaviour
{
    const string GAME_SCENE = "Main";
    static readonly string[] RESOURCE_ZIPS = { "se.zip", "icon.zip", "item_popup.zip", "chara.zip" };

    // マネージャの準備ができたらリソースを落としてタップ表示、タップでゲームへ
    IEnumerator Start()
    {
        do
        {
            yield return null;
        } while (ManagerManager.instance == null || !ManagerManager.instance.isInitedAllManager || InputManager2.instance == null);

        foreach (string zip in RESOURCE_ZIPS)
        {
            ServerManager.instance.Download(VelriNex.Server.AMS_DOWNLOAD, zip, "zip", 0f);
            while (ServerManager.instance.status == 1)
            {
                yield return null;
            }
        }

        GetComponent<TitleView>().Init();
        InputManager2.instance.OnButtonUp += OnTap;
    }

    void OnTap(GameObject obj)
    {
        // Unsubscribing first means a second tap before the load does nothing.
        InputManager2.instance.OnButtonUp -= OnTap;
        Application.LoadLevel(GAME_SCENE);
    }
}

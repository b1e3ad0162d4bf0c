using UnityEngine;
using System.Collections;

public class TitleController : MonoBehaviour
{
    const string GAME_SCENE = "Main";

    // マネージャの準備ができたらタップ表示、タップでゲームへ
    IEnumerator Start()
    {
        do
        {
            yield return null;
        } while (ManagerManager.instance == null || !ManagerManager.instance.isInitedAllManager || InputManager2.instance == null);

        GetComponent<TitleView>().Init();
        InputManager2.instance.OnButtonUp += OnTap;
    }

    void OnTap(GameObject obj)
    {
        InputManager2.instance.OnButtonUp -= OnTap;
        Application.LoadLevel(GAME_SCENE);
    }
}

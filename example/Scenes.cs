/*
 * Builds the Start, Title and Main scenes as plain object trees and registers each builder with
 * Host under its scene name. Root makes an inactive top-level object and records it, and Child,
 * Box, Ui and Icon hang objects under a parent. Activate switches the recorded roots on in
 * creation order. Positions are world units on a 640 by 1136 screen whose top left is the origin,
 * with y going down.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The three Unity scenes of the game, built as their scene files held them: every object is made and wired
    // first, then the roots are activated in order, so that Awake sees the whole scene as in Unity.
    public static class Scenes
    {
        public const string Start = "Start";
        public const string Title = "Title";
        public const string Game = "Main";

        public const int CharaIcons = 20;
        public const int BossIcons = 20;

        /// <summary>
        /// Holds the roots made since the last Activate. Each Build method must end with Activate,
        /// or its roots stay inactive and carry over into the next scene.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        public static void Register()
        {
            Host.RegisterScene(Start, BuildStart);
            Host.RegisterScene(Title, BuildTitle);
            Host.RegisterScene(Game, BuildGame);
        }

        public static void BuildStart()
        {
            // CameraUtility: HomeScene (320,-568,-15) is where the camera starts
            var cam = Root("Main Camera", 320f, -568f, -15f);
            // Camera.main looks for this tag.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            Root("ManagerManager").AddComponent<ManagerManager>();
            Root("StartBehaviour").AddComponent<StartBehaviour>();
            Root("IDManager").AddComponent<IDManager>();
            Root("Noah").AddComponent<AD_NoahManager>();
            Root("AD_IGAWorks").AddComponent<AD_IGAWorks>();
            Activate();
        }

        public static void BuildTitle()
        {
            // the whole screen is the tap area InputManager2 hits
            var title = Root("Title", 320f, -568f);
            title.AddComponent<BoxCollider2D>().size = new Vector2(640f, 1136f);
            title.AddComponent<TitleController>();
            title.AddComponent<TitleModel>();
            // The view's tap image is the Image on the same object, which Program's ToTitle
            // watches turn off and then on again.
            title.AddComponent<TitleView>().uiImage_Tap = title.AddComponent<Image>();
            Activate();
        }

        public static void BuildGame()
        {
            Root("InputManager").AddComponent<InputManager>();
            var tutorial = Root("TutorialController");
            tutorial.AddComponent<TutorialController>();
            tutorial.AddComponent<NaviController>();
            tutorial.AddComponent<TutorialSPAttackEnd>();
            Root("StoryManager").AddComponent<StoryManager>();
            Root("SoundManager").AddComponent<SoundManager>();
            Root("BackGroundManager").AddComponent<BackGroundManager>();
            Root("CaptureScreenShotManager").AddComponent<CaptureScreenShotManager>();
            Root("CheckPointCaller").AddComponent<CheckPointCaller>();
            // BuildHome and BuildStory add their roots to the same list, so one Activate turns on
            // the whole game scene.
            BuildHome();
            BuildStory();
            Activate();
        }

        // HomeScene: world x 0..640, y 0..-1136 (the camera at 320,-568)
        static void BuildHome()
        {
            Transform home = Root("HomeScene").transform;
            home.gameObject.AddComponent<BattleController>();

            // At z 5 the background is behind the boss (z 1) and the special animation (z -1).
            var bg = Child("StageBG", home, 320f, -568f, 5f);
            bg.AddComponent<SpriteRenderer>();
            bg.AddComponent<StageBGChanger>();
            // the boss: 460 px wide, pivot at its left edge, centred on screen, so that InputManager's damage numbers
            // (position - bounds centre + (460, 90)) show just above its centre
            var boss = Child("BOSS", home, 90f, -440f, 1f).AddComponent<SpriteRenderer>();
            // A blank 460x460 texture at 1 pixel per unit gives a 460-unit sprite. The pivot
            // (0,0.5) puts its left edge at x 90, so it spans x 90..550 with its centre at x 320.
            boss.sprite = Sprite.Create(new Texture2D(460, 460), new Rect(0f, 0f, 460f, 460f), new Vector2(0f, 0.5f), 1f);
            Box("TouchProd", home, 320f, -500f, 640f, 500f).AddComponent<TouchProd>();
            var special = Child("SpecialAnimation", home, 320f, -500f, -1f);
            special.AddComponent<Animator>();
            special.AddComponent<SpecialAnimation>();

            Ui<Image>("EnemyHP", home, 320f, -60f).gameObject.AddComponent<EnemyHP>();
            Ui<Text>("EnemyHPText", home, 320f, -90f).gameObject.AddComponent<EnemyHPText>();
            Ui<Image>("FriendHP", home, 320f, -130f).gameObject.AddComponent<FriendHP>();
            Ui<Text>("FriendHPText", home, 320f, -160f).gameObject.AddComponent<FriendHPText>();

            var fight = Ui<Image>("FightBoss", home, 540f, -240f).gameObject;
            fight.AddComponent<Button>();
            Ui<Text>("fight_boss_text", fight.transform, 0f, 0f);
            fight.AddComponent<FightBoss>();

            // SP gauge: the Image is the gauge, the child SpriteRenderer its icon, SPTimer the cooldown text
            var gage = Box("EffectGage", home, 560f, -805f, 100f, 80f);
            gage.AddComponent<Image>();
            Child("icon", gage.transform, 0f, 0f).AddComponent<SpriteRenderer>();
            Ui<Text>("SPTimer", gage.transform, 0f, -30f).gameObject.AddComponent<SPTimer>();
            gage.AddComponent<EffectGage>();

            // character icons: two rows of 10 (y -890, -950), the bosses one row below (y -1020)
            var charas = Child("CharaContents", home, 0f, 0f);
            for (int i = 0; i < CharaIcons; i++)
            {
                // Columns are 64 apart starting at x 32 and rows 60 apart, so icon 13 sits in
                // column 3, row 1, at (224,-950).
                var icon = Icon("AutoProd" + i, charas.transform, 32f + 64f * (i % 10), -890f - 60f * (i / 10), 56f);
                Ui<Text>("Text", icon.transform, 0f, -20f);
            }
            for (int i = 0; i < BossIcons; i++)
            {
                // Boss icons run in one row 32 apart starting at x 16, so icon 19 sits at x 624,
                // inside the 640 width.
                Icon("BOSS" + i, charas.transform, 16f + 32f * i, -1020f, 30f);
            }
            // CharaContents is added only after all CharaIcons + BossIcons icons exist under it.
            charas.AddComponent<CharaContents>();

            var footer = Child("Footer", home, 320f, -1096f);
            string[] buttons = { "bt_home", "bt_shop", "bt_history", "bt_share" };
            for (int i = 0; i < buttons.Length; i++)
            {
                // Buttons are 160 apart around the footer centre, so bt_home lands at world x 80
                // and bt_share at 560.
                Box(buttons[i], footer.transform, -240f + 160f * i, 0f, 150f, 80f).AddComponent<SpriteRenderer>();
            }
            // the home button's two sprites (blank placeholders of its size)
            var homeRect = new Rect(0f, 0f, 150f, 80f);
            // Transform.Find searches only direct children, which is enough because the buttons
            // were just parented to footer.
            footer.transform.Find("bt_home").gameObject.AddComponent<DispHomeButtonChange>().sprites = new[]
            {
                Sprite.Create(new Texture2D(150, 80), homeRect, new Vector2(0.5f, 0.5f)),
                Sprite.Create(new Texture2D(150, 80), homeRect, new Vector2(0.5f, 0.5f)),
            };
        }

        // StoryModeScene: camera at (4220,-6418), so the StoryController sits at its top left (3900,-5850)
        static void BuildStory()
        {
            // With the story root at (3900,-5850), its children use HomeScene's screen layout, so
            // bg_stage at local (320,-568) lands at (4220,-6418), under the story camera.
            var story = Root("StoryController", 3900f, -5850f);
            Child("bg_stage", story.transform, 320f, -568f, 1f).AddComponent<SpriteRenderer>();
            var mes = Box("bg_story_mes", story.transform, 320f, -950f, 600f, 300f);
            mes.AddComponent<SpriteRenderer>();
            // bg_story_mes carries its own Text, which StoryController.Parse finds by this name
            // and fills with the message.
            mes.AddComponent<Text>();
            Box("bt_skip", story.transform, 560f, -80f, 120f, 80f).AddComponent<SpriteRenderer>();
            // StoryController is added after its children, so they already exist when its Awake
            // runs on activation.
            story.AddComponent<StoryController>();
        }

        static GameObject Icon(string name, Transform parent, float x, float y, float size)
        {
            // The icon gets a square collider of the given size plus Image, Button and
            // CharaIconTouch, so touching it records it unless the button is disabled.
            var icon = Box(name, parent, x, y, size, size);
            icon.AddComponent<Image>();
            icon.AddComponent<Button>();
            icon.AddComponent<CharaIconTouch>();
            return icon;
        }

        static GameObject Root(string name, float x = 0f, float y = 0f, float z = 0f)
        {
            var go = new GameObject(name);
            // The object is inactive from creation, so components added later do not run Awake
            // until Activate.
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, z);
            roots.Add(go);
            return go;
        }

        static GameObject Child(string name, Transform parent, float x, float y, float z = 0f)
        {
            var go = new GameObject(name);
            // Passing false keeps the local values, and localPosition is then set, so x and y are
            // offsets from the parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static GameObject Box(string name, Transform parent, float x, float y, float w, float h)
        {
            var go = Child(name, parent, x, y);
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            return go;
        }

        static T Ui<T>(string name, Transform parent, float x, float y) where T : Component
        {
            return Child(name, parent, x, y).AddComponent<T>();
        }

        static void Activate()
        {
            // The list is copied and cleared before activating, so it is empty for the next
            // scene's builder.
            GameObject[] list = roots.ToArray();
            roots.Clear();
            foreach (GameObject go in list)
            {
                go.SetActive(true);
            }
        }
    }
}

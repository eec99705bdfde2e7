// The game's two scenes, built in code as Unity's scene files would: placeholder objects with no
// art, the scripts on them and their serialized fields set, private ones by reflection.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, BuildLoader);
        Engine.RegisterScene(1, BuildGame);
    }

    /// <summary>
    /// Scene 0, kept while scene 1 reloads: the ad networks, the rating popup and the store
    /// handler. Once built it loads the gameplay scene beside it.
    /// </summary>
    static void BuildLoader()
    {
        // All four ad scripts share one object. Their links to AdsManager, and AdMob's link to
        // IronSource, go through Set, which reaches private fields as well as public ones.
        var adsObject = new GameObject("AdsManager");
        var ads = adsObject.AddComponent<AdsManager>();
        var admob = adsObject.AddComponent<AdmobLoadAds>();
        var facebook = adsObject.AddComponent<FacebookLoadAds>();
        var iron = adsObject.AddComponent<IronSourceLoadAds>();
        ads.showBannerAtBottom = true;
        Set(admob, "adsManager", ads);
        Set(admob, "ironLoadAds", iron);
        Set(facebook, "adsManager", ads);
        Set(iron, "adsManager", ads);

        var rate = new GameObject("RateMeNow").AddComponent<RateMeNow>();
        rate.id_android = "YOUR_ANDROID_APP_ID";
        rate.id_ios = "YOUR_IOS_APP_ID";
        new GameObject("AppstoreHandler").AddComponent<AppstoreHandler>();

        // Additive, so the objects built here stay loaded beside the gameplay scene; a single-mode
        // load would unload them.
        SceneManager.LoadScene(1, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Scene 1, the gameplay. Main's children keep this order, as Enemy, Pool and AudioManager
    /// look them up by index.
    /// </summary>
    static void BuildGame()
    {
        // Main, MainUI, GameManager and LeaderBoard share the root. That is why Game.Press can
        // reach Main and LeaderBoard through MainUI.GetComponent.
        var root = new GameObject("Main");
        var main = root.AddComponent<Main>();
        var ui = root.AddComponent<MainUI>();
        var manager = root.AddComponent<GameManager>();
        root.AddComponent<LeaderBoard>();

        var playerRoot = Child("PlayerRoot", root);
        // The craft: BoatPlayer with a Rigidbody and a 2 by 2 by 2 box collider, tagged Player.
        var player = Child("Player", playerRoot, typeof(BoatPlayer), typeof(Rigidbody), typeof(BoxCollider));
        player.tag = "Player";
        player.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        var mesh = Child("Mesh", Child("Model", player), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        var speedTrail = Child("SpeedTrail", player, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Child("Electric", player, typeof(ParticleSystem));
        // The craft starts inactive, so Show prints no craft line until something activates it.
        player.SetActive(false);

        // Nothing is added under Objects here; Show lists the active colliders it finds under this
        // object.
        Child("Objects", root);
        var pool = Child("Pool", root, typeof(Pool)).GetComponent<Pool>();
        var effects = Child("Effects", root);
        // Seven hidden effect objects go under Effects in this order: five named Explosion, then
        // Death and Pickup. GameManager receives their parent.
        foreach (var name in new[] { "Explosion", "Explosion", "Explosion", "Explosion", "Explosion", "Death", "Pickup" })
        {
            Child(name, effects).SetActive(false);
        }
        var sea = Child("Sea", root, typeof(MoveBackground));
        var audio = Child("Audio", root, typeof(AudioManager), typeof(AudioSource));
        var music = Child("Music", audio);
        // The ring, tagged Ring, has a sphere collider of radius 5 that starts disabled.
        var ring = Child("Ring", root, typeof(SphereCollider));
        ring.tag = "Ring";
        ring.GetComponent<SphereCollider>().radius = 5f;
        ring.GetComponent<SphereCollider>().enabled = false;
        Child("RingParticles", ring, typeof(ParticleSystem));
        // The warning area's sphere has radius 6, one more than the ring's.
        var warning = Child("Warning", root, typeof(WanringScript), typeof(SpriteRenderer), typeof(SphereCollider));
        warning.GetComponent<SphereCollider>().radius = 6f;
        var camera = Child("Camera", root, typeof(Camera), typeof(CameraFollow), typeof(Fps));
        // Placed 20 above and 11 behind the origin. CameraFollow gets the craft as its target
        // further down.
        camera.transform.position = new Vector3(0, 20, -11);

        var boat = player.GetComponent<BoatPlayer>();
        boat.warningObject = warning;
        boat.ring = ring;
        boat.particalWhenSpeed = speedTrail;
        boat.mobileMat = new Material { name = "Mobile" };
        boat.transparentMat = new Material { name = "Transparent" };
        boat.audioManager = audio.GetComponent<AudioManager>();
        // The mesh starts on the same Material object stored as mobileMat, not on transparentMat.
        mesh.material = boat.mobileMat;

        manager.player = player;
        manager.effect = effects;
        main.player = player;
        main.gameManager = manager;
        Set(main, "cameraBg", camera.GetComponent<Camera>());
        // Five background colours, each with alpha 1. Show prints the camera's background colour
        // as it stands.
        Set(main, "BackgroundsColors", new[] { new Color(0.1f, 0.3f, 0.6f, 1), new Color(0.1f, 0.5f, 0.5f, 1), new Color(0.3f, 0.2f, 0.5f, 1), new Color(0.0f, 0.4f, 0.7f, 1), new Color(0.2f, 0.4f, 0.3f, 1) });

        // SmallRocket carries the tag Rocket, while the medium and big rockets use their own names
        // as tags.
        pool.prefabSmallRocket = Rocket("SmallRocket", "Rocket");
        pool.prefabMediumRocket = Rocket("MediumRocket", "MediumRocket");
        pool.prefabBigRocket = Rocket("BigRocket", "BigRocket");
        pool.prefabBackground = Engine.MakeAsset(new GameObject("SeaTile"));
        pool.prefabArrayMeteor = Meteors();
        pool.prefabItemMaxEnergy = Item("ItemMaxEnergy");
        pool.prefabItemHealth = Item("ItemHealth");
        pool.prefabItemRandom = Item("ItemRandom");
        pool.prefabItemSpeed = Item("ItemSpeed");
        pool.prefabItemTangHinh = Item("ItemTangHinh");
        // backgroudShaker receives the Sea object, which also carries MoveBackground.
        pool.backgroudShaker = sea;

        var background = sea.GetComponent<MoveBackground>();
        background.player = player.transform;
        // MoveBackground is given the Pool's GameObject, not the Pool component.
        background.poolObject = pool.gameObject;
        var audioManager = audio.GetComponent<AudioManager>();
        Set(audioManager, "source", audio.GetComponent<AudioSource>());
        // Each clip is named after the field it fills, and Set finds the field by that same
        // string, so the names must match AudioManager's fields exactly.
        foreach (var clip in new[] { "audioGetItem", "audioSpeedUp", "audioHit", "audioBoom" })
        {
            Set(audioManager, clip, new AudioClip { name = clip });
        }
        warning.GetComponent<WanringScript>().player = player.transform;
        camera.GetComponent<CameraFollow>().target = player;
        camera.GetComponent<Fps>().color = new Color(1, 1, 1, 1);

        // The music object under Audio is passed on so MainUI can receive it as musicBackground.
        BuildCanvas(Child("Canvas", root), ui, player, warning, music);
    }

    /// <summary>
    /// A panel or widget for every MainUI field. The buttons are found by name by the host.
    /// </summary>
    static void BuildCanvas(GameObject canvas, MainUI ui, GameObject player, GameObject warning, GameObject music)
    {
        // The menu is the only canvas panel left active. At start, then, only its buttons, such as
        // PlayButton, can be found by the host.
        var menu = Child("MainMenu", canvas, typeof(Animator));
        var playButton = Child("PlayButton", menu, typeof(Button));
        var bestScoreDown = Widget<Text>("BestScore", menu);
        // Widget adds the Button with the object and returns the Image. MainUI gets that Image as
        // imgAudio, paired with the SoundOn and SoundOff sprites.
        var imgAudio = Widget<Image>("SoundButton", menu, typeof(Button));
        var imgVibrate = Widget<Image>("VibrateButton", menu, typeof(Button));
        Child("RateButton", menu, typeof(Button));
        Child("LeaderboardButton", menu, typeof(Button));

        var gamePlay = Child("GamePlay", canvas);
        ui.txtScore = Widget<Text>("Score", gamePlay);
        ui.imgHealth = Widget<Image>("Health", gamePlay);
        // The health bar starts at a fill of 0.2, which Show prints as "fill 0.20".
        ui.imgHealth.fillAmount = 0.2f;
        ui.imagePowerBar = Widget<Image>("PowerBar", gamePlay);
        ui.imagePowerBorder = Widget<Image>("PowerBorder", gamePlay, typeof(Animator));
        ui.animBlinkPowerBorder = ui.imagePowerBorder.GetComponent<Animator>();
        var introDoubleTap = Widget<Text>("DoubleTapHint", gamePlay);
        introDoubleTap.text = "DOUBLE TAP TO BLAST";
        introDoubleTap.gameObject.SetActive(false);
        Child("PauseButton", gamePlay, typeof(Button));
        // Hiding GamePlay also hides PauseButton, so pause reports no button until the panel is
        // shown.
        gamePlay.SetActive(false);

        var continuePanel = Child("Continue", canvas);
        ui.imgContinueRound = Widget<Image>("ContinueRing", continuePanel);
        // The continue ring starts empty, at a fill of 0.
        ui.imgContinueRound.fillAmount = 0f;
        Child("ContinueButton", continuePanel, typeof(Button));
        Child("NoThanksButton", continuePanel, typeof(Button));
        continuePanel.SetActive(false);

        var network = Child("NetworkDialog", canvas);
        ui.txtNotify = Widget<Text>("Notify", network);
        // btnTryAgain gets the Button component, not its GameObject.
        ui.btnTryAgain = Child("TryAgainButton", network, typeof(Button)).GetComponent<Button>();
        Child("CloseButton", network, typeof(Button));
        network.SetActive(false);

        var countDown = Child("CountDown", canvas);
        ui.txtCountDown = Widget<Text>("CountDownText", countDown);
        countDown.SetActive(false);

        var gameOver = Child("GameOver", canvas, typeof(Animator));
        var bestScoreUp = Widget<Text>("NewBestScore", gameOver);
        var yourScore = Widget<Text>("YourScore", gameOver);
        Child("ReplayButton", gameOver, typeof(Button));
        // GameOver keeps its Animator while hidden; MainUI receives it as GameOverAnim.
        gameOver.SetActive(false);

        ui.UIMainMenu = menu;
        ui.UIGamePlay = gamePlay;
        ui.UIGameContinue = continuePanel;
        ui.DialogNetwork = network;
        ui.DialogCountDown = countDown;
        ui.boatPlayer = player;
        // The rest are MainUI fields set by name through Set; a misspelled name fails inside Set,
        // not here.
        Set(ui, "introDoubleTap", introDoubleTap.gameObject);
        Set(ui, "bestScoreUp", bestScoreUp);
        Set(ui, "bestScoreDown", bestScoreDown);
        Set(ui, "yourScore", yourScore);
        Set(ui, "MainAnim", menu.GetComponent<Animator>());
        Set(ui, "GameOverAnim", gameOver.GetComponent<Animator>());
        Set(ui, "PlayButton", playButton);
        Set(ui, "warningArea", warning);
        Set(ui, "imgAudio", imgAudio);
        Set(ui, "spriteAudioOn", new Sprite { name = "SoundOn" });
        Set(ui, "spriteAudioOff", new Sprite { name = "SoundOff" });
        Set(ui, "musicBackground", music);
        Set(ui, "imgVibrate", imgVibrate);
        Set(ui, "spriteVibrateOn", new Sprite { name = "VibrateOn" });
        Set(ui, "spriteVibrateOff", new Sprite { name = "VibrateOff" });
    }

    // ---------------------------------------------------------------- prefabs

    static GameObject Rocket(string name, string tag)
    {
        var rocket = new GameObject(name, typeof(Enemy), typeof(Rigidbody), typeof(SphereCollider));
        rocket.tag = tag;
        rocket.GetComponent<SphereCollider>().radius = 0.5f;
        return Engine.MakeAsset(rocket);
    }

    // An active group of inactive meteors in a row across the craft's path.
    static GameObject Meteors()
    {
        var group = new GameObject("Meteors");
        // i runs from -2 to 2, placing five meteors at x = -12, -6, 0, 6 and 12. Neighbours are 6
        // apart centre to centre, so with radius 1.5 each they leave a gap of 3.
        for (int i = -2; i <= 2; i++)
        {
            var meteor = Child("Meteor", group, typeof(SphereCollider));
            meteor.tag = "Meteor";
            meteor.GetComponent<SphereCollider>().radius = 1.5f;
            meteor.transform.localPosition = new Vector3(i * 6, 0, 0);
            meteor.SetActive(false);
        }
        return Engine.MakeAsset(group);
    }

    static GameObject Item(string tag)
    {
        // Name and tag are the same string; each item has a sphere of radius 1 and starts
        // inactive.
        var item = new GameObject(tag, typeof(SphereCollider));
        item.tag = tag;
        item.GetComponent<SphereCollider>().radius = 1f;
        item.SetActive(false);
        return Engine.MakeAsset(item);
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        // The listed components are added as the object is made. SetParent then puts it last among
        // the parent's children, which fixes the child indexes Show relies on.
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// The extra types come with the object and T is added after them. So
    /// Widget&lt;Image&gt;("SoundButton", menu, typeof(Button)) gives an object with a Button and
    /// an Image, and returns the Image.
    /// </summary>
    static T Widget<T>(string name, GameObject parent, params Type[] more) where T : Component
    {
        var go = Child(name, parent, more);
        return go.AddComponent<T>();
    }

    // Sets a serialized field, private ones too, as Unity's scene loader does.
    static void Set(object target, string field, object value)
    {
        // GetField finds the runtime type's own fields, private or public, but not a private field
        // declared in a base class. A wrong name gives null, and SetValue on it throws
        // NullReferenceException. A value of the wrong type makes SetValue throw
        // ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

using System.Collections.Generic;
using Ixvonex.FPSController;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The game's scene, built in code as the editor would have saved it: managers, spawning zone, vegetoid
/// prefabs, camera, in-game display, player and physics tester.
/// </summary>
public class GameScene
{
    public GameFlowManager GameFlow;
    public PoolManager Pool;
    public SoundEffectManager Sounds;
    public AudioSource EffectSource;
    public SpawningZone Zone;
    public VegetoidType Carrot, Potato;
    public GameUI Display;
    public FPSMovement Player;
    public FPSInputData InputData;
    public Transform Hand;
    public PhysicsTester Tester;
    public readonly Dictionary<string, InputAction> Actions = new Dictionary<string, InputAction>();

    public static GameScene Build()
    {
        Random.InitState(7);
        var scene = new GameScene();
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.center = new Vector3(0, -0.5f, 0);
        floor.size = new Vector3(60, 1, 60);

        var grunt = Bank("Grunt", "grunt");
        var yelling = Bank("Yelling", "yell-a", "yell-b");
        var splat = Bank("Splat", "splat");
        var impact = PoolPrefab("ImpactParticles", ImpactParticles());
        var softBody = PoolPrefab("SoftBody", SoftBody("SoftBody", yelling, splat));
        scene.Carrot = ScriptableObject.CreateInstance<VegetoidType>();
        scene.Carrot.name = "Carrot";
        scene.Potato = ScriptableObject.CreateInstance<VegetoidType>();
        scene.Potato.name = "Potato";
        scene.Carrot.GroundPrefabToSpawn = PoolPrefab("Carrot", Vegetoid("Carrot", scene.Carrot, softBody, impact, yelling));
        scene.Potato.GroundPrefabToSpawn = PoolPrefab("Potato", Vegetoid("Potato", scene.Potato, softBody, impact, yelling));
        var throwable = PoolPrefab("Throwable", Vegetoid("Throwable", scene.Carrot, softBody, impact, yelling));

        var zoneObject = new GameObject("SpawningZone") { layer = 2 };
        zoneObject.transform.position = new Vector3(0, 0.5f, 10);
        scene.Zone = zoneObject.AddComponent<SpawningZone>();
        scene.Zone.SpawningBox = zoneObject.AddComponent<BoxCollider>();
        scene.Zone.SpawningBox.size = new Vector3(12, 1, 12);
        scene.Zone.VegetoidTypes.Add(new SpawnSettings { typeToSpawn = scene.Carrot, MinAmount = 2, MaxAmount = 5 });
        scene.Zone.VegetoidTypes.Add(new SpawnSettings { typeToSpawn = scene.Potato, MinAmount = 1, MaxAmount = 3 });

        scene.BuildPlayer();
        scene.BuildDisplay();

        var managers = new GameObject("Managers");
        managers.SetActive(false);
        managers.AddComponent<ManagersParent>();
        Child(managers, "UIManager").AddComponent<UIManager>();
        scene.Pool = Child(managers, "PoolManager").AddComponent<PoolManager>();
        Engine.SetField(scene.Pool, "poolPrefabs", new List<PoolPrefab> { scene.Carrot.GroundPrefabToSpawn, scene.Potato.GroundPrefabToSpawn, throwable, impact });
        scene.Sounds = Child(managers, "SoundEffectManager").AddComponent<SoundEffectManager>();
        scene.EffectSource = scene.Sounds.gameObject.AddComponent<AudioSource>();
        Engine.SetField(scene.Sounds, "soundEffectBanks", new List<SoundEffectBankData> { grunt, yelling, splat });
        Engine.SetField(scene.Sounds, "effectSource", scene.EffectSource);
        scene.GameFlow = Child(managers, "GameFlowManager").AddComponent<GameFlowManager>();
        scene.GameFlow.HasRoundTime = true;
        scene.GameFlow.RoundTime = 60f;
        scene.GameFlow.SpawnZones.Add(scene.Zone);
        scene.GameFlow.interactPoint = scene.Hand;
        scene.GameFlow.throwablePoolPrefab = throwable;
        managers.SetActive(true);

        var testerObject = new GameObject("PhysicsTester");
        scene.Tester = testerObject.AddComponent<PhysicsTester>();
        scene.Tester.prefab = TestThrowable(yelling, splat);
        scene.Tester.Vegetoid = Object.Instantiate(scene.Tester.prefab, new Vector3(-4, 1, 4), Quaternion.identity).GetComponent<VegetoidThrowable>();
        return scene;
    }

    private void BuildPlayer()
    {
        var playerObject = new GameObject("Player");
        playerObject.SetActive(false);
        var aim = Child(playerObject, "AimY").transform;
        Child(aim.gameObject, "Camera").AddComponent<Camera>();
        Hand = Child(aim.gameObject, "InteractPoint").transform;
        Hand.localPosition = new Vector3(0, 0, 1.5f);

        var data = ScriptableObject.CreateInstance<FPSData>();
        InputData = ScriptableObject.CreateInstance<FPSInputData>();
        Engine.SetField(data, "inputData", InputData);
        playerObject.AddComponent<CharacterController>().radius = 0.25f;
        var player = playerObject.AddComponent<FPSPlayer>();
        Engine.SetField(player, "data", data);
        Engine.SetField(player, "aimAxisYTransform", aim);
        Player = playerObject.AddComponent<FPSMovement>();
        Engine.SetField(Player, "data", data);
        Engine.SetField(Player, "aimYTransform", aim);
        foreach (var (action, field) in new[] { ("Move", "moveAction"), ("Jump", "jumpAction"), ("Crouch", "crouchAction"), ("Sprint", "sprintAction") })
        {
            Actions[action] = new InputAction(action);
            Engine.SetField(player.GetComponent<FPSInput>(), field, InputActionReference.Create(Actions[action]));
        }
        playerObject.SetActive(true);
    }

    private void BuildDisplay()
    {
        var displayObject = new GameObject("GameUI");
        displayObject.SetActive(false);
        Display = displayObject.AddComponent<GameUI>();
        var sliderObject = Child(displayObject, "ProgressSlider");
        var visual = Child(sliderObject, "Visual");
        var slider = sliderObject.AddComponent<AnimatedSlider>();
        slider.BaseSlider = Child(visual, "Base").AddComponent<Slider>();
        slider.BaseSliderSprite = slider.BaseSlider.gameObject.AddComponent<Image>();
        slider.SecondarySlider = Child(visual, "Secondary").AddComponent<Slider>();
        slider.SecondarySliderSprite = slider.SecondarySlider.gameObject.AddComponent<Image>();
        slider.TextValueTMPLabel = Child(visual, "Value").AddComponent<TextMeshProUGUI>();
        slider.ShowValueInTextAsPercentage = true;
        Display.ProgressSlider = slider;
        Display.ClockImage = Child(displayObject, "Clock").AddComponent<Image>();
        Display.GameStateText = Child(displayObject, "State").AddComponent<TextMeshProUGUI>();
        displayObject.SetActive(true);
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    public static SoundEffectBankData Bank(string identifier, params string[] clips)
    {
        var bank = ScriptableObject.CreateInstance<SoundEffectBankData>();
        bank.clipIdentifier = identifier;
        foreach (var clip in clips)
            bank.soundEffectList.Add(new SoundEffect { clipToPlay = new AudioClip { name = clip }, effectVolume = 0.8f });
        return bank;
    }

    public static PoolPrefab PoolPrefab(string identifier, GameObject prefab)
    {
        var poolPrefab = ScriptableObject.CreateInstance<PoolPrefab>();
        poolPrefab.identifier = identifier;
        poolPrefab.prefab = prefab;
        return poolPrefab;
    }

    private static GameObject ImpactParticles()
    {
        var prefab = Engine.Prefab("ImpactParticles");
        prefab.AddComponent<PooledObject>();
        prefab.AddComponent<ParticleSystem>();
        return prefab;
    }

    /// <summary>Eight bones on the corners of a cube, a core body, a yelling and a splat source, and a dissolver.</summary>
    public static GameObject SoftBody(string name, SoundEffectBankData yelling, SoundEffectBankData splat)
    {
        var prefab = Engine.Prefab(name);
        var bones = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            bones[i] = Child(prefab, "Bone" + i);
            bones[i].transform.localPosition = new Vector3(i % 2 == 0 ? -0.25f : 0.25f, i / 4 == 0 ? 0.25f : -0.25f, (i / 2) % 2 == 0 ? 0.25f : -0.25f);
        }
        var core = Child(prefab, "Core").AddComponent<Rigidbody>();
        core.isKinematic = true;
        var line = Engine.Prefab("SpringLine").AddComponent<LineRenderer>();
        var renderer = Child(prefab, "Mesh").AddComponent<Renderer>();

        var softBody = prefab.AddComponent<VegetoidSoftBody>();
        (softBody.FrontTopLeft, softBody.FrontTopRight, softBody.BackTopLeft, softBody.BackTopRight) = (bones[0], bones[1], bones[2], bones[3]);
        (softBody.FrontBottomLeft, softBody.FrontBottomRight, softBody.BackBottomLeft, softBody.BackBottomRight) = (bones[4], bones[5], bones[6], bones[7]);
        softBody.ExtraJointsToConnect.Add(new VegetoidSoftBody.AdditionalJoint { PrimaryBone = bones[0], ConnectedBone = bones[7] });
        softBody.defaultBodies.Add(core);
        softBody.Shape = Softbody.ColliderShape.Sphere;
        softBody.PrefabLine = line;
        softBody.YellingSource = prefab.AddComponent<AudioSource>();
        softBody.YellingClips = yelling;
        softBody.SplatSource = prefab.AddComponent<AudioSource>();
        softBody.SplatClips = splat;
        var dissolver = prefab.AddComponent<VegetoidDissolver>();
        dissolver.DissolveCurve = new AnimationCurve(new Keyframe(0, 1, -1, -1), new Keyframe(1, 0, -1, -1));
        dissolver.renderersToDissolveFor.Add(renderer);
        return prefab;
    }

    /// <summary>A vegetoid as the pool hands it out: resting, kinematic, its collider off.</summary>
    public static GameObject Vegetoid(string name, VegetoidType type, PoolPrefab softBody, PoolPrefab impact, SoundEffectBankData yelling)
    {
        var prefab = Engine.Prefab(name);
        var model = Child(prefab, "Model");
        var joint = Child(prefab, "Joint");
        var vegetoid = prefab.AddComponent<Vegetoid>();
        vegetoid.type = type;
        vegetoid.SoftBodyPrefab = softBody;
        vegetoid.PhysicsFollower = prefab.AddComponent<PhysicsFollower>();
        Engine.SetField(vegetoid.PhysicsFollower, "forceResponseCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
        vegetoid.MainRigidBody = prefab.GetComponent<Rigidbody>();
        vegetoid.MainRigidBody.isKinematic = true;
        vegetoid.MainCollider = prefab.AddComponent<BoxCollider>();
        vegetoid.MainCollider.enabled = false;
        vegetoid.ModelFollower = model.AddComponent<PhysicsFollower>();
        model.GetComponent<Rigidbody>().isKinematic = true;
        vegetoid.renderersToDissolveFor.Add(model.AddComponent<Renderer>());
        vegetoid.JointBodies.Add(joint.AddComponent<Rigidbody>());
        vegetoid.YellingSource = prefab.AddComponent<AudioSource>();
        vegetoid.YellingClips = yelling;

        var collisionEvents = prefab.AddComponent<CollisionEvents>();
        var effects = prefab.AddComponent<InteractableEffects>();
        Engine.SetField(effects, "impactParticlesPrefab", impact);
        Engine.SetField(effects, "particleLifetime", 2f);
        Engine.SetField(effects, "effectActivators", new List<CollisionEvents> { collisionEvents });
        return prefab;
    }

    /// <summary>The physics tester's throwable: a soft body that follows a hand until it is tossed.</summary>
    public static GameObject TestThrowable(SoundEffectBankData yelling, SoundEffectBankData splat)
    {
        var prefab = SoftBody("TestThrowable", yelling, splat);
        var throwable = prefab.AddComponent<VegetoidThrowable>();
        throwable.softBodyScript = prefab.GetComponent<VegetoidSoftBody>();
        throwable.follower = prefab.AddComponent<PhysicsFollower>();
        throwable.rigidbody = prefab.GetComponent<Rigidbody>();
        throwable.rigidbody.isKinematic = true;
        return prefab;
    }
}

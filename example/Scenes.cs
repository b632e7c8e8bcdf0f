// The engine's part for this game: builds the "Encounter" and "Menu" scenes in code, with the
// values a designer would set in the editor. All art is blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The panels of the scene last built, by the name the host reports.</summary>
    public static readonly Dictionary<string, GameObject> Panels = new Dictionary<string, GameObject>();

    /// <summary>Registers both scenes and loads "Encounter", as the engine does when the game starts.</summary>
    public static void Start()
    {
        // Both names must be registered before any load. Begin builds Encounter at once, and later
        // loads by name find their builders here.
        Engine.RegisterScene("Encounter", BuildEncounter);
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.Begin("Encounter");
    }

    static void BuildMenu()
    {
        // Clearing on every build makes the previous scene's panels vanish from Panels, which
        // Program then reports as hidden.
        Panels.Clear();
        Make("Menu", Vector3.zero).AddComponent<GameOverManager>();
    }

    static void BuildEncounter()
    {
        Panels.Clear();
        // A 240 by 240 slab on layer 13 whose top face lies at y 0. With no drag given it gets no
        // rigid body, so it stays where it is.
        Box("Ground", new Vector3(100, -0.5f, 100), new Vector3(240, 1, 240), 13);
        // Layer 14 then passes through layer 10, where creatures are put below, and layer 15
        // passes through layer 8, the player's layer.
        Physics.IgnoreLayerCollision(14, 10);
        Physics.IgnoreLayerCollision(15, 8);

        // The player is on layer 8, the layer SpeedUpManager checks for on contact. The drag of
        // 1.2 adds a rigid body.
        var playerObject = Box("Player", new Vector3(0, 0.5f, 0), Vector3.one, 8, drag: 1.2f);
        var player = playerObject.AddComponent<PlayerManager>();
        player.turnSpeed = 90;
        player.forwardSpeed = 600;
        player.reverseSpeed = 300;
        player.power = 30;
        player.toughness = 10;
        player.normalMaterial = new Material("Player");
        player.captureMaterial = new Material("Capture");
        // The body renderer starts with the normal material. The Core child has a renderer and
        // material of its own.
        player.myRenderer = playerObject.AddComponent<MeshRenderer>();
        player.myRenderer.material = player.normalMaterial;
        player.capturedRenderer = Child<MeshRenderer>("Core", playerObject.transform);
        player.capturedRenderer.material = new Material("Core");

        var cameraObject = Make("Main Camera", new Vector3(0, 1.5f, -3));
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraFollow>().toFollow = player;

        var gameManager = Make("GameManager", Vector3.zero).AddComponent<GameManager>();
        // Sixteen clips, cry0 to cry15, one per index.
        gameManager.identimonCries = new AudioClip[16];
        for (int i = 0; i < 16; i++)
        {
            gameManager.identimonCries[i] = new AudioClip("cry" + i);
        }
        var floater = Make("Floater", Vector3.zero).AddComponent<Floater>();
        floater.myText = floater.gameObject.AddComponent<Text>();
        // Prefab takes the floater out of the scene, so it is never awoken, and Program's search
        // finds only copies made later.
        gameManager.floaterPrefab = Prefab(floater);
        gameManager.hitParticles = Particles("HitParticles");
        // Only killParticles is stored as its ParticleSystem component. The other effects are kept
        // as whole objects.
        gameManager.killParticles = Particles("KillParticles").GetComponent<ParticleSystem>();
        gameManager.captureParticles = Particles("CaptureParticles");
        gameManager.levelUpParticles = Particles("LevelUpParticles");
        gameManager.hpUpParticles = Particles("HpUpParticles");
        gameManager.mpUpParticles = Particles("MpUpParticles");
        gameManager.speedUpParticles = Particles("SpeedUpParticles");
        gameManager.powerupParticles = Particles("PowerupParticles");
        gameManager.goldBarParticles = Particles("GoldBarParticles");

        // The creature template is on layer 10 and has a rigid body with drag 1.
        var creature = Box("Identimon", Vector3.zero, Vector3.one, 10, drag: 1f);
        var identimon = creature.AddComponent<Identimon>();
        identimon.myRenderer = creature.AddComponent<MeshRenderer>();
        identimon.baseMaterial = new Material("Identimon");
        identimon.blockSound = new AudioClip("block");
        // The billboard sits one unit above the creature and carries its name, type and HP
        // widgets.
        var board = Make("Billboard", new Vector3(0, 1, 0), creature.transform);
        board.AddComponent<Billboard>();
        identimon.nameText = Child<Text>("Name", board.transform);
        identimon.typeText = Child<Text>("Type", board.transform);
        identimon.hpSlider = Child<Slider>("HP", board.transform);
        // This comes after all children exist, because KeepAsPrefab removes the object's whole
        // current tree from the scene.
        gameManager.identimonPrefab = Prefab(identimon);

        var health = Drop("Health");
        health.AddComponent<HealthReplenishManager>();
        var mana = Drop("Mana");
        mana.AddComponent<ManaReplenishManager>();
        var armour = Drop("Armour");
        armour.AddComponent<ArmorManager>().toughness = 5;
        var speedUp = Drop("SpeedUp");
        speedUp.AddComponent<SpeedUpManager>();
        var goldBar = Drop("GoldBar");
        goldBar.AddComponent<GoldBarManager>();
        // Health fills two of the six entries, so a uniform pick by index returns it two times in
        // six.
        gameManager.drops = new[] { health, mana, armour, speedUp, health, goldBar };

        var hit = gameManager.hitParticles;
        // Skill's own comment gives -1 as the neutral type CalculateDamage skips. Spark, Comet and
        // Dash carry it.
        gameManager.skills = new[]
        {
            MissileSkill("Spark", 60, -1, 3, hit),
            MissileSkill("WarBolt", 80, 0, 3, hit),
            MissileSkill("Comet", 100, -1, 4, hit),
            AreaSkill("DeathField", 80, 12, 5, hit),
            AreaSkill("Eruption", 80, 6, 5, hit),
            DashSkill("Dash", 4),
            HealSkill("Mend", 30, 6),
            MissileSkill("Wave", 80, 7, 3, hit),
        };

        // Only the two caption texts get fixed words here. Program prints the research and
        // cooldown parts only while their value texts are active.
        var hudObject = Make("HUD", Vector3.zero);
        var hud = hudObject.AddComponent<HudManager>();
        hud.levelText = Child<Text>("Level", hudObject.transform);
        hud.hpSlider = Child<Slider>("HP", hudObject.transform);
        hud.mpSlider = Child<Slider>("MP", hudObject.transform);
        hud.xpSlider = Child<Slider>("XP", hudObject.transform);
        hud.identidexText = Child<Text>("Identidex", hudObject.transform);
        hud.ipsCaptionText = Child<Text>("IpsCaption", hudObject.transform);
        hud.ipsCaptionText.text = "Research";
        hud.ipsText = Child<Text>("Ips", hudObject.transform);
        hud.timeText = Child<Text>("Time", hudObject.transform);
        hud.cooldownText = Child<Text>("Cooldown", hudObject.transform);
        hud.cooldownCaptionText = Child<Text>("CooldownCaption", hudObject.transform);
        hud.cooldownCaptionText.text = "Skill ready in";

        // The pause script sits on the player, so a defeated player cannot pause over the
        // game-over panel, whose Escape loads the menu.
        var pausePanel = Panel("Pause");
        // Panel leaves each panel inactive and records it under its short name, such as Pause.
        playerObject.AddComponent<PauseManager>().root = pausePanel;
        gameManager.gameOverUI = Panel("Game over");
        gameManager.gameOverUI.AddComponent<GameOverManager>();
        gameManager.winUI = Panel("Win");
        gameManager.winUI.AddComponent<GameOverManager>().nextScene = "";

        var fader = Make("Fader", Vector3.zero);
        var image = fader.AddComponent<Image>();
        // The fader starts fully transparent, so nothing covers the screen until SceneTransition
        // fades it out toward alpha 1.
        image.color = Color.clear;
        fader.AddComponent<SceneTransition>().image = image;

        // A 2 by 2 by 2 trigger with no rigid body, centred at (-6, 1, 6).
        Box("ResearchStation", new Vector3(-6, 1, 6), new Vector3(2, 2, 2), 0, isTrigger: true).AddComponent<ResearchTrigger>();
        // Both spawners point at prefab drops, which stay out of the scene themselves.
        Make("GoldBarSpawner", new Vector3(-6, 0.25f, -6)).AddComponent<ItemSpawner>().template = goldBar;
        Make("HealthSpawner", new Vector3(6, 0.25f, -6)).AddComponent<ItemSpawner>().template = health;

        // The Popper's box is a trigger with no drag, so it has no rigid body.
        var popper = Box("Popper", new Vector3(6, 1, 6), new Vector3(3, 2, 3), 0, isTrigger: true).AddComponent<Popper>();
        popper.poppedObject = Make("Sign", new Vector3(0, 1, 0), popper.transform).transform;
        // The sign starts at zero scale, so it is invisible until something scales it up.
        popper.poppedObject.localScale = Vector3.zero;

        // The ball gets a rigid body with drag 0.5. The Resetter holds that body and the ball's
        // own transform.
        var ball = Box("Ball", new Vector3(-2, 2, -6.4f), Vector3.one, 0, drag: 0.5f);
        var resetter = ball.AddComponent<Resetter>();
        resetter.resetObject = ball.transform;
        resetter.myRigidbody = ball.GetComponent<Rigidbody>();

        // The engine is still building here, so these creatures are not awoken until Load awakes
        // the whole scene after this method returns.
        gameManager.SpawnIdentimon(new Vector3(15, 0, 20), 1, 255);
        gameManager.SpawnIdentimon(new Vector3(-15, 0, 25), 2, 255);
        gameManager.SpawnIdentimon(new Vector3(30, 0, 60), 4, 255);
    }

    static GameObject Make(string name, Vector3 localPosition, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        // A null parent leaves the object at the top level.
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    static T Child<T>(string name, Transform parent) where T : Component, new() => Make(name, Vector3.zero, parent).AddComponent<T>();

    /// <summary>A box collider, and a rigid body with that drag when a drag is given.</summary>
    static GameObject Box(string name, Vector3 position, Vector3 size, int layer, bool isTrigger = false, float drag = -1)
    {
        var go = Make(name, position, null, layer);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = isTrigger;
        // The default drag of -1 means no rigid body. A drag of 0 still adds one, with no drag.
        if (drag >= 0)
        {
            go.AddComponent<Rigidbody>().drag = drag;
        }
        return go;
    }

    /// <summary>Takes a finished object with its children out of the scene.</summary>
    static T Prefab<T>(T part) where T : Object
    {
        // Accepts a GameObject or a component. For a component, it is the component's object tree
        // that leaves the scene, and the component itself is returned.
        Engine.KeepAsPrefab(part as GameObject ?? (part as Component).gameObject);
        return part;
    }

    static GameObject Particles(string name)
    {
        var go = Make(name, Vector3.zero);
        go.AddComponent<ParticleSystem>();
        return Prefab(go);
    }

    static GameObject Drop(string name) => Prefab(Box(name, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), 0, drag: 1f));

    static GameObject Panel(string name)
    {
        var panel = Make(name + " panel", Vector3.zero);
        panel.SetActive(false);
        // The key is the short name, without " panel", and that is the name Program prints.
        Panels[name] = panel;
        return panel;
    }

    static Skill NewSkill(GameObject go, int power, int type, float cooldown)
    {
        var skill = go.AddComponent<Skill>();
        skill.power = power;
        skill.type = type;
        skill.cooldown = cooldown;
        return skill;
    }

    static Skill MissileSkill(string name, int power, int type, float cooldown, GameObject hitEffect)
    {
        // A 0.5-unit trigger box that moves at speed 10 and shows the shared hit effect.
        var skill = NewSkill(Box(name, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), 0, isTrigger: true), power, type, cooldown);
        var missile = skill.gameObject.AddComponent<Missile>();
        missile.skill = skill;
        missile.hitEffect = hitEffect;
        missile.speed = 10;
        return Prefab(skill);
    }

    static Skill AreaSkill(string name, int power, int type, float cooldown, GameObject hitEffect)
    {
        // A 6 by 2 by 6 trigger box, with no speed set.
        var skill = NewSkill(Box(name, Vector3.zero, new Vector3(6, 2, 6), 0, isTrigger: true), power, type, cooldown);
        var area = skill.gameObject.AddComponent<AreaOfEffect>();
        area.skill = skill;
        area.hitEffect = hitEffect;
        return Prefab(skill);
    }

    static Skill DashSkill(string name, float cooldown)
    {
        // No collider, power 0 and the neutral type -1.
        var skill = NewSkill(Make(name, Vector3.zero), 0, -1, cooldown);
        skill.gameObject.AddComponent<Dash>().skill = skill;
        return Prefab(skill);
    }

    static Skill HealSkill(string name, int power, float cooldown)
    {
        // Heal skills use type 13 and have no collider.
        var skill = NewSkill(Make(name, Vector3.zero), power, 13, cooldown);
        skill.gameObject.AddComponent<Heal>().skill = skill;
        return Prefab(skill);
    }
}

// The game's two scenes, laid out in code in place of the engine's scene files. Prefabs are objects left inactive.
using System;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// An action's index here is its scene number: Lobby is 0 and Arena 1.
    /// </summary>
    public static readonly Action[] all = { Lobby, Arena };

    /// <summary>
    /// Coordinates are local to the parent, since SetParent keeps no world position; an object left
    /// inactive serves as a prefab that Instantiate copies.
    /// </summary>
    static GameObject Make(string sName, Transform parent = null, float x = 0, float y = 0, float z = 0, bool bActive = true)
    {
        GameObject g = new GameObject(sName);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        g.SetActive(bActive);
        return g;
    }

    /// <summary>
    /// A root object whose collider spans the full width, height and depth around its position;
    /// Ground at y -0.5 with height 1 has its top at y 0.
    /// </summary>
    static GameObject Box(string sName, float x, float y, float z, float fWidth, float fHeight, float fDepth)
    {
        GameObject g = Make(sName, null, x, y, z);
        g.AddComponent<BoxCollider>().size = new Vector3(fWidth, fHeight, fDepth);
        return g;
    }

    /// <summary>
    /// Writes a private field as the inspector fills a serialized one; a name not declared on that
    /// exact type finds no field and throws.
    /// </summary>
    static void Set(object target, string sField, object value) =>
        target.GetType().GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The component's private text field points at a TMP_Text on the same inactive object, and
    /// Instantiate redirects it to each copy's own.
    /// </summary>
    static GameObject ListItem<T>(string sName) where T : MonoBehaviour, new()
    {
        GameObject g = Make(sName, bActive: false);
        Set(g.AddComponent<T>(), "text", g.AddComponent<TMP_Text>());
        return g;
    }

    public static void Lobby()
    {
        Menu[] arrMenus = new[] { "main_menu", "loading_menu", "room_menu", "error_menu" }.Select(s =>
        {
            Menu menu = Make(s, bActive: false).AddComponent<Menu>();
            menu.name = s;
            return menu;
        }).ToArray();
        Set(Make("MenuManager").AddComponent<MenuManager>(), "menus", arrMenus);

        Transform main = arrMenus[0].transform, room = arrMenus[2].transform;
        Launcher launcher = Make("Launcher").AddComponent<Launcher>();
        Set(launcher, "usernameField", Make("UsernameField", main).AddComponent<TMP_InputField>());
        Set(launcher, "roomNameField", Make("RoomNameField", main).AddComponent<TMP_InputField>());
        Set(launcher, "roomListContent", Make("RoomList", main).transform);
        Set(launcher, "errorText", Make("ErrorText", arrMenus[3].transform).AddComponent<TMP_Text>());
        Set(launcher, "roomNameText", Make("RoomNameText", room).AddComponent<TMP_Text>());
        Set(launcher, "playerListContent", Make("PlayerList", room).transform);
        Set(launcher, "startGameButton", Make("StartGameButton", room));
        Set(launcher, "roomListItemPrefab", ListItem<RoomListItem>("RoomListItem"));
        Set(launcher, "playerListItemPrefab", ListItem<PlayerListItem>("PlayerListItem"));
    }

    /// <summary>
    /// Each gun is an inactive child of the camera, so it moves and turns with the view and stays
    /// hidden until something activates it.
    /// </summary>
    static T Item<T>(GameObject cam, string sName, float fFireRate, int nDamage, int nMagSize, float fReloadTime) where T : Item, new()
    {
        GameObject g = Make(sName, cam.transform, bActive: false);
        T item = g.AddComponent<T>();
        item.itemInfo = new GunInfo { name = sName, fFireRate = fFireRate, nDamage = nDamage, nMagSize = nMagSize, fReloadTime = fReloadTime,
            image = new Sprite { name = sName + "Icon" }, fireSound = new AudioClip { name = sName + "Fire" } };
        item.itemGameObject = g;
        return item;
    }

    public static void Arena()
    {
        // Ground spans x -50..50 and z -100..100 with its top at y 0; the four walls, 200 high
        // from y 0, stand on its edges.
        Box("Ground", 0, -0.5f, 0, 100, 1, 200).AddComponent<MeshRenderer>().material = new Material { name = "GroundMaterial" };
        Box("Wall", -50, 100, 0, 1, 200, 200);
        Box("Wall", 50, 100, 0, 1, 200, 200);
        Box("Wall", 0, 100, -100, 100, 200, 1);
        Box("Wall", 0, 100, 100, 100, 200, 1);

        GameObject explosion = Make("Explosion", bActive: false), starBullet = Make("StarBullet", bActive: false);
        explosion.AddComponent<DestroyAfterSeconds>().fTime = 1;
        // A mask of 1 selects layer 0 only, and no object here sets a layer, so it covers every
        // collider.
        starBullet.AddComponent<StarBullet>().touchMask = 1;
        Star star = Make("Star", bActive: false).AddComponent<Star>();
        star.bulletPrefab = starBullet;
        star.explosionPrefab = explosion;
        GameObject bouncyBullet = Make("BouncyBullet", bActive: false), rocket = Make("Rocket", bActive: false);
        // Prefab chain: BouncyBullet holds Star, which holds StarBullet and Explosion; Rocket
        // holds Explosion too.
        bouncyBullet.AddComponent<BouncyBullet>().starPrefab = star.gameObject;
        rocket.AddComponent<Rocket>().explosionPrefab = explosion;
        rocket.AddComponent<Rigidbody>().useGravity = false;
        rocket.AddComponent<BoxCollider>();

        GameObject player = Make("Player"), cam = Make("PlayerCam", player.transform, 0, 1.5f, 0);
        // The view's owner is the local player, so IsMine holds and PlayerController.Awake makes
        // this player the instance.
        player.AddComponent<PhotonView>();
        player.AddComponent<AudioSource>();
        Inventory inventory = player.AddComponent<Inventory>();
        PlayerController controller = player.AddComponent<PlayerController>();
        cam.AddComponent<Camera>();
        controller.playerCam = cam;

        // Arguments: seconds between uses, damage, magazine size, reload seconds.
        Heavy heavy = Item<Heavy>(cam, "Heavy", 0.1f, 5, 10, 1);
        LaserBlaster laser = Item<LaserBlaster>(cam, "LaserBlaster", 0.5f, 10, 0, 0);
        heavy.shootMask = laser.shootMask = 1;
        laser.laserLine = laser.gameObject.AddComponent<LineRenderer>();
        laser.laserSource = laser.transform;
        ReflectorGun reflector = Item<ReflectorGun>(cam, "ReflectorGun", 1, 0, 3, 2);
        reflector.bulletHole = Make("BulletHole", reflector.transform, 0, 0, 1).transform;
        RocketLauncher launcher = Item<RocketLauncher>(cam, "RocketLauncher", 1, 0, 2, 2);
        launcher.rocketSpawnpoint = Make("RocketSpawnpoint", launcher.transform, 0, 0, 1).transform;
        // Euler(90, 0, 0) turns local up (0, 1, 0) into (0, 0, 1), so the spawn point's up axis
        // lies along the launcher's forward.
        launcher.rocketSpawnpoint.localRotation = Quaternion.Euler(90, 0, 0);
        launcher.rocketPrefab = rocket;
        AcceleratorGun accelerator = Item<AcceleratorGun>(cam, "AcceleratorGun", 0.5f, 0, 1, 0);
        accelerator.bulletHole = Make("BulletHole", accelerator.transform, 0, 0, 1).transform;
        reflector.bulletPrefab = accelerator.bulletPrefab = bouncyBullet;
        // List order gives the item indices; PlayerController.Start equips index 0, the Heavy.
        inventory.lstItems.AddRange(new Item[] { heavy, laser, reflector, launcher, accelerator });

        GameObject nameTag = Make("NameTag", player.transform, 0, 2.2f, 0);
        nameTag.AddComponent<NameTag>().text = nameTag.AddComponent<TextMesh>();
        // Five slots, i = 1 to 5, at x 100 to 500 and y 50, one per item.
        inventory.arrInventoryImages = Enumerable.Range(1, 5).Select(i => Make("Slot" + i, null, i * 100, 50).AddComponent<Image>()).ToArray();
        // Built with RectTransform in the type list, since the plain Transform that Make gives
        // would fail this cast.
        inventory.highlight = (RectTransform)new GameObject("Highlight", typeof(RectTransform)).transform;
        inventory.ammoSlider = Make("AmmoSlider").AddComponent<Slider>();
        Set(controller, "touchField", Make("TouchField").AddComponent<FixedTouchField>());

        foreach ((string sName, float z) in new[] { ("Barrel1", 10f), ("Barrel2", 13f) })
        {
            GameObject barrel = Box(sName, 0, 1, z, 1, 2, 1);
            barrel.AddComponent<Rigidbody>();
            barrel.AddComponent<PhotonView>();
            barrel.AddComponent<ExplosiveBarrel>().explosionPrefab = explosion;
        }

        // The charge starts with its base at y 1.75, clear of the barrels in x, so it falls under
        // gravity until it lands on the ground.
        GameObject c4 = Box("C4", 2, 2, 12, 0.5f, 0.5f, 0.5f);
        c4.AddComponent<Rigidbody>();
        c4.AddComponent<PhotonView>();
        C4 charge = c4.AddComponent<C4>();
        charge.explosionPrefab = explosion;
        charge.hideOnStuck = new[] { c4.AddComponent<MeshRenderer>() };
    }
}

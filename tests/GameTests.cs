/*
 * Xunit tests that load the lobby (scene 0) or the arena (scene 1), drive them frame by frame
 * through Engine.Step, and assert on objects found by name in Engine.objects. SceneTests loads the
 * scene in its constructor. Xunit builds a new test-class instance for each test, so each test
 * starts from a fresh load. Tests feed input by setting Input.buttons, Input.mousePosition and
 * Input.touches, or by calling component methods directly, then step the engine and check the
 * results. PhotonNetwork state such as NickName and CurrentRoom is static and carries from one
 * test to the next unless a test resets it.
 */
using System;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads a scene as the host lays it out, out of any room, and finds objects by name.
public abstract class SceneTests
{
    /// <summary>
    /// A static constructor runs once, before the first instance, so the scenes are added to
    /// SceneManager only once.
    /// </summary>
    static SceneTests() => SceneManager.scenes.AddRange(Scenes.all);

    protected SceneTests(int nScene) => Load(nScene);

    protected static void Load(int nScene)
    {
        // PhotonNetwork is static, so a room joined in an earlier test would otherwise still be
        // current here.
        if (PhotonNetwork.CurrentRoom != null)
            PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene(nScene);
        // Tests read scene state right after this call, for example the restored username and open
        // main menu after Load(0).
        Engine.Step(5);
    }

    /// <summary>
    /// LINQ First throws when no object has the name, which fails the test; use Count to check that
    /// an object is gone.
    /// </summary>
    protected static GameObject Obj(string sName) => Engine.objects.First(g => g.name == sName);
    protected static T Get<T>(string sName) => Obj(sName).GetComponent<T>();
    protected static int Count(string sName) => Engine.objects.Count(g => g.name == sName);
    /// <summary>
    /// activeInHierarchy is false if the object or any of its parents is inactive.
    /// </summary>
    protected static bool Open(string sName) => Obj(sName).activeInHierarchy;
    protected static string Text(string sName) => Get<TMP_Text>(sName).text;

    /// <summary>
    /// Checks done before every step and stops after 500 steps. If done first holds after 3 steps,
    /// it returns true; if it never holds, it returns false after 500 steps.
    /// </summary>
    protected static bool StepUntil(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
            Engine.Step();
        return done();
    }
}

public class LobbyTests : SceneTests
{
    Launcher m_launcher;

    public LobbyTests() : base(0) => m_launcher = Get<Launcher>("Launcher");

    /// <summary>
    /// nFrames lets a caller wait longer for a result, such as the 4 frames the failing create
    /// needs to reach the error menu.
    /// </summary>
    void CreateRoom(string sName, int nFrames = 1)
    {
        Get<TMP_InputField>("RoomNameField").text = sName;
        m_launcher.CreateRoom();
        Engine.Step(nFrames);
    }

    [Fact]
    public void SetUsernameIsSavedAndStartRestoresItAndOpensTheMainMenu()
    {
        m_launcher.SetUsername("Ann");
        Assert.Equal("Ann", PhotonNetwork.NickName);
        // Clearing the nickname before reloading means the values checked next must come from what
        // SetUsername stored.
        PhotonNetwork.NickName = "";
        Load(0);
        Assert.Equal(new[] { "Ann", "Ann" }, new[] { Get<TMP_InputField>("UsernameField").text, PhotonNetwork.NickName });
        Assert.True(Open("main_menu"));
    }

    [Fact]
    public void CreateRoomOpensTheRoomAndFailsOnATakenName()
    {
        // A whitespace-only name leaves the main menu open.
        CreateRoom(" ");
        Assert.True(Open("main_menu"));
        CreateRoom("Create");
        Assert.True(Open("room_menu") && Open("StartGameButton"));
        Assert.Equal(new[] { "Create", PhotonNetwork.NickName }, new[] { Text("RoomNameText"), Text("PlayerListItem(Clone)") });
        m_launcher.LeaveRoom();
        // The room made earlier still exists after leaving, so creating it again under the same
        // name fails.
        CreateRoom("Create", 4);
        Assert.True(Open("error_menu"));
        Assert.Equal("Failed to Create Room: A room named 'Create' already exists.", Text("ErrorText"));
    }

    [Fact]
    public void RoomListIsRebuiltWithoutRemovedRooms()
    {
        // The same update is sent twice. The concatenated text "A" proves the list was rebuilt
        // rather than appended to, and that B, marked removed, was dropped.
        for (int i = 0; i < 2; i++)
            m_launcher.OnRoomListUpdate(new[] { new RoomInfo("A"), new RoomInfo("B") { RemovedFromList = true } }.ToList());
        Engine.Step();
        Assert.Equal("A", string.Concat(Obj("RoomList").transform.Cast<Transform>().Select(t => t.GetComponent<TMP_Text>().text)));
    }

    [Fact]
    public void LeavingListsTheRoomAgainAndJoiningItFromTheListMakesTheJoinerMaster()
    {
        CreateRoom("Join");
        m_launcher.LeaveRoom();
        Engine.Step(3);
        Assert.True(Open("main_menu"));
        // Most objects have no RoomListItem, so r is null and the conditional access yields null,
        // which never equals "Join".
        Engine.objects.Select(g => g.GetComponent<RoomListItem>()).First(r => r?.GetComponent<TMP_Text>().text == "Join").OnClick();
        Engine.Step();
        Assert.True(Open("room_menu") && Open("StartGameButton"));
        Assert.Equal("Join", Text("RoomNameText"));
    }

    [Fact]
    public void EnteringPlayersAreListedAndAMasterSwitchAwayHidesTheStartButton()
    {
        CreateRoom("Events");
        Player eve = new Player("Eve");
        m_launcher.OnPlayerEnteredRoom(eve);
        Assert.Equal(2, Obj("PlayerList").transform.childCount);
        // Leaving first means the local player is no longer master when the switch to Eve is
        // reported.
        PhotonNetwork.LeaveRoom();
        m_launcher.OnMasterClientSwitched(eve);
        Assert.False(Open("StartGameButton"));
    }

    [Fact]
    public void StartGameLoadsTheArena()
    {
        CreateRoom("Start");
        m_launcher.StartGame();
        Assert.Equal(1, Count("Player"));
    }

    [Fact]
    public void MenusOpenByNameOrMenuAndGoBack()
    {
        MenuManager manager = Get<MenuManager>("MenuManager");
        // Names of every object whose Menu is open, joined by commas, so each assert also checks
        // that only one menu is open.
        string OpenMenus() => string.Join(",", Engine.objects.Where(g => g.GetComponent<Menu>()?.open == true).Select(g => g.name));
        manager.OpenMenu("error_menu");
        Assert.Equal("error_menu", OpenMenus());
        manager.LoadPrev();
        Assert.Equal("main_menu", OpenMenus());
        manager.OpenMenu(Get<Menu>("room_menu"));
        Assert.Equal("room_menu", OpenMenus());
    }
}

public class ArenaTests : SceneTests
{
    Inventory m_inventory;

    public ArenaTests() : base(1) => m_inventory = Get<Inventory>("Player");

    static ExplosiveBarrel Barrel(int n) => Get<ExplosiveBarrel>("Barrel" + n);
    static Vector3 Velocity(string sName) => Get<Rigidbody>(sName).velocity;

    /// <summary>
    /// Setting fUseTimer to 10 lets a single one-frame press fire at once. The button is held for
    /// exactly one Engine.Step.
    /// </summary>
    void Fire(int nButton = 0)
    {
        m_inventory.CurrentItem.fUseTimer = 10;
        Input.buttons[nButton] = true;
        Engine.Step();
        Input.buttons[nButton] = false;
    }

    [Fact]
    public void EquipShowsTheItemMovesTheHighlightAndIsFollowedByOtherCopies()
    {
        Assert.Equal("ReflectorGunIcon", Get<Image>("Slot3").sprite.name);
        // Equipping the same index twice and then an out-of-range 9 both leave the reflector gun
        // shown. Index 2 maps to Slot3.
        m_inventory.EquipItem(2);
        m_inventory.EquipItem(2);
        m_inventory.EquipItem(9);
        Assert.True(Open("ReflectorGun") && !Open("Heavy"));
        Assert.Equal(Obj("Slot3").transform.position, m_inventory.highlight.position);
        Assert.Equal(2, PhotonNetwork.LocalPlayer.CustomProperties["itemIndex"]);
        Player other = new Player("Other");
        // Giving the view another owner and setting that owner's itemIndex to 1 shows the laser,
        // so non-local copies follow their owner's property.
        Get<PhotonView>("Player").Owner = other;
        other.SetCustomProperties(new Hashtable { { "itemIndex", 1 } });
        Engine.Step();
        Assert.True(Open("LaserBlaster"));
    }

    [Fact]
    public void AmmoBarShowsTheMagazine()
    {
        Fire();
        Engine.Step();
        Slider slider = Get<Slider>("AmmoSlider");
        // One shot from a 10-round magazine leaves the slider at 9 of 10.
        Assert.Equal(new[] { 10f, 9f }, new[] { slider.maxValue, slider.value });
    }

    [Fact]
    public void HeldButtonUsesAtTheFireRateAndPlaysTheSound()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Input.buttons[0] = true;
        Engine.Step(30);
        Input.buttons[0] = false;
        // Heavy holds 10 rounds, so the shots fired are 10 minus what remains. Holding for 30
        // frames gives 5 or 6, and the range absorbs frame timing.
        int nShots = 10 - ((Heavy)m_inventory.CurrentItem).m_nBullets;
        Assert.InRange(nShots, 5, 6);
        // Splitting on the marker gives one more piece than there are occurrences, so each shot
        // must have logged exactly one sound.
        Assert.Equal(nShots, log.ToString().Split("sound: HeavyFire").Length - 1);
    }

    [Fact]
    public void DraggingTurnsThePlayerAndCameraUntilReleased()
    {
        FixedTouchField field = Get<FixedTouchField>("TouchField");
        // Pointer id -1 takes the mouse path. Moving the mouse to (50, 25) turns the view right
        // and up.
        field.OnPointerDown(new PointerEventData { pointerId = -1 });
        Input.mousePosition = new Vector3(50, 25, 0);
        Engine.Step(2);
        Vector3 vecLook = Obj("PlayerCam").transform.forward;
        Assert.True(vecLook.x > 0.1f && vecLook.y > 0.05f);
        field.OnPointerUp(null);
        Engine.Step(2);
        Assert.Equal(vecLook, Obj("PlayerCam").transform.forward);
        // For a touch pointer, the touch with the matching fingerId is used. This one never moves,
        // so the distance stays the zero vector.
        field.OnPointerDown(new PointerEventData { pointerId = 1 });
        Input.touches = new[] { new Touch { fingerId = 1 } };
        Engine.Step();
        Assert.Equal(default, field.TouchDist);
    }

    [Fact]
    public void NameTagShowsTheNicknameAndFacesTheCameraDirection()
    {
        PhotonNetwork.NickName = "Tagged";
        // The nickname is set before reloading because the tag's text is asserted right after the
        // load.
        Load(1);
        Assert.Equal("Tagged", Get<TextMesh>("NameTag").text);
        Obj("PlayerCam").transform.Rotate(-20, 60, 0);
        Engine.Step();
        Assert.True(Vector3.Distance(Obj("PlayerCam").transform.forward, Obj("NameTag").transform.forward) < 1e-3f);
    }

    [Fact]
    public void HeavyHitsInRangeAndMaskOnlyAndReloadsWhenEmpty()
    {
        // The first shot hits Barrel1. After Barrel1 moves to layer 8 it is skipped, so the next
        // shot hits Barrel2. The third finds Barrel2 at z 85, out of reach. Each barrel therefore
        // takes exactly one hit.
        Fire();
        Barrel(1).gameObject.layer = 8;
        Fire();
        Barrel(2).transform.position = new Vector3(0, 1, 85);
        Fire();
        Assert.Equal(new[] { 15, 15 }, new[] { Barrel(1).nHealth, Barrel(2).nHealth });
        Heavy heavy = (Heavy)m_inventory.CurrentItem;
        heavy.m_nBullets = 0;
        Fire();
        Assert.True(heavy.m_bReloading);
        // Firing with 0 rounds starts a reload, which has refilled all 10 rounds by 50 frames
        // later.
        Engine.Step(50);
        Assert.Equal(10, heavy.m_nBullets);
    }

    [Fact]
    public void LaserDrawsABeamToTheHitForATenthOfASecond()
    {
        m_inventory.EquipItem(1);
        Fire();
        LineRenderer line = Get<LineRenderer>("LaserBlaster");
        Assert.True(line.enabled);
        // The beam ends at z 9.5, where the shot met Barrel1, and one laser hit leaves that barrel
        // at 10.
        Assert.Equal(new[] { 9.5f, 10 }, new[] { line.GetPosition(1).z, Barrel(1).nHealth });
        Engine.Step(5);
        Assert.False(line.enabled);
        // Pitching the camera up 90 degrees aims at empty sky, so no beam is drawn.
        Obj("PlayerCam").transform.Rotate(-90, 0, 0);
        Fire();
        Assert.False(line.enabled);
    }

    [Fact]
    public void ReflectorSpawnsItsPelletsPerRound()
    {
        m_inventory.EquipItem(2);
        Fire();
        // One round spawns 20 pellets and leaves 2 rounds.
        Assert.Equal(new[] { 20, 2 }, new[] { Count("BouncyBullet(Clone)"), ((Gun)m_inventory.CurrentItem).m_nBullets });
    }

    [Fact]
    public void RocketFliesToTheBarrelAndExplodes()
    {
        m_inventory.EquipItem(3);
        Fire();
        Engine.Step(6);
        // Six frames after launch the rocket moves at 10 along z, checked to 3 decimal places.
        Assert.Equal(10, Velocity("Rocket(Clone)").z, 3);
        Assert.True(StepUntil(() => Count("Rocket(Clone)") == 0));
        Assert.True(Barrel(1).nHealth <= 0 && Velocity("Barrel2").magnitude > 0);
    }

    [Fact]
    public void AcceleratorHoldsOneBulletAtTheGunUntilReleased()
    {
        m_inventory.EquipItem(4);
        Fire();
        Fire();
        // The held bullet is parented to the hole at the gun's muzzle.
        Transform bullet = Obj("BouncyBullet(Clone)").transform, hole = bullet.parent;
        Obj("Player").transform.Rotate(0, 90, 0);
        Assert.Equal(hole.position, bullet.position);
        // Button 1 releases the held bullet, so turning back no longer carries it along.
        Fire(1);
        Obj("Player").transform.Rotate(0, -90, 0);
        Assert.NotEqual(hole.position, bullet.position);
        Assert.True(StepUntil(() => Count("BouncyBullet(Clone)") == 0));
        Fire();
        // Once the first bullet is gone, one more shot yields exactly one bullet again.
        Assert.Equal(1, Count("BouncyBullet(Clone)"));
    }

    [Fact]
    public void BouncyBulletBecomesAStarThatBurstsIntoStarBullets()
    {
        Object.Instantiate(Obj("StarBullet"), new Vector3(0, 1, 5), Quaternion.identity);
        Object.Instantiate(Obj("StarBullet"), new Vector3(0, 1, 9.2f), Quaternion.identity);
        Engine.Step();
        // After one frame Barrel1 has lost 5 from its start of 20, and one of the two star bullets
        // remains.
        Assert.Equal(new[] { 15, 1 }, new[] { Barrel(1).nHealth, Count("StarBullet(Clone)") });
        Object.Destroy(Obj("StarBullet(Clone)"));
        Object.Instantiate(Obj("BouncyBullet"), new Vector3(0, 1, 5), Quaternion.identity);
        // A pellet pitched straight up should end higher than its start.
        GameObject up = Object.Instantiate(Obj("BouncyBullet"), new Vector3(0, 1, 5), Quaternion.Euler(-90, 0, 0));
        Assert.True(StepUntil(() => Count("Star(Clone)") == 1));
        Assert.True(Obj("Star(Clone)").transform.position.z > 9.2f && Barrel(1).nHealth < 15 && up.transform.position.y > 1);
        Assert.True(StepUntil(() => Count("StarBullet(Clone)") == 3));
        // The star is replaced by 3 star bullets and one explosion.
        Assert.Equal(new[] { 0, 1 }, new[] { Count("Star(Clone)"), Count("Explosion(Clone)") });
    }

    [Fact]
    public void ExplosionEffectGoesAfterItsTime()
    {
        Object.Instantiate(Obj("Explosion"));
        Engine.Step(50);
        // The effect still exists after 50 frames and is removed on the 51st.
        Assert.Equal(1, Count("Explosion(Clone)"));
        Engine.Step();
        Assert.Equal(0, Count("Explosion(Clone)"));
    }

    [Fact]
    public void C4SticksToTheGroundAndItsDetonationDamagesAndPushes()
    {
        C4 c4 = Get<C4>("C4");
        // The C4 turns kinematic once it has stuck.
        Assert.True(StepUntil(() => Get<Rigidbody>("C4").isKinematic));
        Assert.Equal("GroundMaterial", c4.hideOnStuck[0].material.name);
        Barrel(1).nHealth = Barrel(2).nHealth = 1000;
        c4.Detonate();
        Engine.Step();
        // From 1000 each barrel drops to 580, so the blast dealt 420 to each, and the C4 object
        // itself is removed.
        Assert.Equal(new[] { 580, 580, 0 }, new[] { Barrel(1).nHealth, Barrel(2).nHealth, Count("C4") });
        Assert.True(Velocity("Barrel1").magnitude > 0);
    }

    [Fact]
    public void BarrelExplodesOnceAtZeroHealthPushesItsNeighbourAndGoesAfterASecond()
    {
        ExplosiveBarrel barrel = Barrel(1);
        Barrel(2).nHealth = 1000;
        barrel.TakeDamage(5);
        // At 15 health there is no child yet. Reaching 0 adds one child, and the further damage
        // after that adds no second one.
        Assert.Equal(new[] { 15, 0 }, new[] { barrel.nHealth, barrel.transform.childCount });
        barrel.TakeDamage(15);
        barrel.RPC_TakeDamage(15);
        Assert.Equal(1, barrel.transform.childCount);
        // The neighbour takes between 25 and 74 damage from the blast.
        Assert.InRange(Barrel(2).nHealth, 926, 975);
        Assert.True(Velocity("Barrel2").z > 0 && Velocity("Barrel1").y > 0);
        // The barrel is still present 49 frames after exploding and is gone on the 50th.
        Engine.Step(49);
        Assert.True(Open("Barrel1"));
        Engine.Step();
        Assert.Equal(0, Count("Barrel1"));

        // 16 copies explode at the same spot, and their kicks must include some with positive x
        // and some with positive z.
        Vector3[] arrKicks = Enumerable.Range(0, 16).Select(i =>
        {
            GameObject copy = Object.Instantiate(Obj("Barrel2"), new Vector3(-30, 1, -50), Quaternion.identity);
            copy.GetComponent<ExplosiveBarrel>().TakeDamage(2000);
            return copy.GetComponent<Rigidbody>().velocity;
        }).ToArray();
        Assert.True(arrKicks.Any(v => v.x > 0) && arrKicks.Any(v => v.z > 0));
    }
}

/*
 * Starts the client the way a player would. The constructor resets BattleServer, sets the game
 * server's minimum and latest version to 0.0, starts in the lobby, clicks fight and waits for the
 * battle's first frame, so each BattleRenderTests test begins with its own role on the field.
 * Input reaches the battle as an SFSObject that BattleServer takes for the own player.
 * EffectPlayerTests instead builds a new scene with a body object and drives EffectPlayer, the
 * displays and Agent directly.
 */
using System.Linq;
using Assets.Plugins.MobaEditor.Scripts.Config;
using Assets.Target.App.Game.Systems.Battle;
using chameleon.sync.controllers.game.actors;
using chameleon.sync.controllers.game.actors.projectile;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Actions.InstantActions;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.Basic.BundleResource;
using SC.Basic.FixNum;
using SC.Network;
using SC.Sync.Data;
using Sfs2X.Entities.Data;
using Sfs2X.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The battle as the start command reaches it: lobby, fight, matched, then the battle's turns.
public class BattleRenderTests
{
    private readonly BattleControllerSystem mController;

    public BattleRenderTests()
    {
        // BattleServer.Instance is shared between tests, so it is reset before each lobby start.
        BattleServer.Reset();
        World.Server.MinVersion = World.Server.LatestVersion = new System.Version(0, 0);
        var main = World.StartInLobby();
        World.Click("gamelobbywindow", "layer_matchMap/btn_fight");
        mController = main.Systems.Acquire<BattleControllerSystem>();
        Assert.True(World.RunUntil(() => mController.Battle != null && mController.Battle.Frame > 0));
    }

    private RenderRole self
    {
        // Single() fails unless exactly one render role is shown, the player's own.
        get { return mController.RenderRoles.Single(); }
    }

    private void input(int buttons, int moveY = 0)
    {
        // The tests use buttons 8 | 1 with my 1000 to move along +z and fire, and 4 for the trick;
        // fx is always 1000.
        var data = new SFSObject();
        data.PutInt("buttons", buttons);
        data.PutInt("my", moveY);
        data.PutInt("fx", 1000);
        BattleServer.Instance.SetInput(BattleRoomAgent.singleton.MySelf, data);
    }

    private void hurtSelf(int damage)
    {
        var killer = new LogicRole { HeroName = "jack" };
        killer.Session = new PlayerSession(99, "Smith", 2, PlayerSession.Flag.None);
        // The death window shows this killer's session name. The role is made only to carry the
        // ability and is never added to the battle here.
        var hurt = new ApplyAbilityHurtAction(new AbilityInstance(new AbilityCfg("test"), killer, 1), Property.ModifiyOperation.ConstantSub, Fix.Ratio(damage, 1), Fix.Zero, Fix.Zero);
        hurt.Target.Unit = LogicRole.Self;
        LogicRole.Self.AbilitySystem.Actions.RunAction(hurt);
    }

    [Fact]
    public void TheMatchStartsTheBattleWithTheOwnRoleAtItsSpawnInItsColours()
    {
        Assert.NotNull(World.Window("joystick"));
        Assert.Null(World.Window("deathviewwindow"));
        // By the first battle frame, the client must already have sent c2c_BattleLoaded.
        Assert.Contains(BattleServer.Instance.Received, r => r.Item2 == "c2c_BattleLoaded");
        World.Frames(1);

        var logic = self.LogicBinding;
        Assert.Same(LogicRole.Self, logic);
        // Logic X and Y map to world x and z, with y at 0.
        Assert.Equal(new Vector3((float)logic.Position.X, 0f, (float)logic.Position.Y), self.Display.Root.transform.position);
        var colors = new Assets.Target.App.Game.Modules.PaintManagerModule().GetColorSchema(1);
        var material = self.Display.Renderers.First().materials[0];
        // Faction 1's colour schema puts its RedMask into the material's _Color_R.
        Assert.Equal(colors.RedMask, material.GetColor("_Color_R"));
        self.Display.AssignLayer("UI");
        Assert.Equal(LayerMask.NameToLayer("UI"), self.Display.LayerID);

        // Quitting and matching again must bind self to a new LogicRole rather than the old one.
        mController.QuitBattle(false);
        mController.Match();
        Assert.True(World.RunUntil(() => mController.Battle != null && mController.Battle.Frame > 0));
        Assert.NotSame(logic, self.LogicBinding);
    }

    [Fact]
    public void InputMovesTheRoleAndTheAttackShowsItsEffectSoundAnimAndProjectile()
    {
        var start = self.Display.Root.transform.position;
        // The role must move, face +z, play the Fire animation, show an active effect, play a clip
        // on body and fire a projectile.
        input(8 | 1, 1000);

        Assert.True(World.RunUntil(() => self.Projectiles.Any()));
        Assert.NotEqual(start, self.Display.Root.transform.position);
        Assert.Equal(new Vector3(0f, 0f, 1f), self.Display.Root.transform.forward);
        Assert.Equal(Assets.Target.App.Game.Battle.Configs.RoleAnimState.Fire, self.Display.AnimState);
        Assert.Contains(Agent.effects.transform.Cast<Transform>(), effect => effect.gameObject.activeSelf);
        var sound = self.Display.Root.transform.Find("body").gameObject.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        // AssetBundle.LoadAsset names an AudioClip after the asset asked for, so this checks which
        // clip the attack loaded.
        Assert.Equal("jack_attack", sound.clip.name);

        // With no buttons pressed, the projectiles run out, and no Projectile_ node may stay under
        // Agent.roles.
        input(0);
        Assert.True(World.RunUntil(() => !self.Projectiles.Any()));
        Assert.DoesNotContain(Agent.roles.transform.Cast<Transform>(), node => node.gameObject.name.StartsWith("Projectile_"));
    }

    [Fact]
    public void TheTrickShowsItsEffect()
    {
        LogicRole.Self.AbilitySystem.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(200, 1);
        input(4);

        Assert.True(World.RunUntil(() => Agent.effects.transform.Cast<Transform>().Count(e => e.gameObject.activeSelf) == 1));
    }

    [Fact]
    public void DeathShowsTheKillerAndTheCountdownWithTheJoysticksHidden()
    {
        // 100 damage takes all of the own role's health.
        hurtSelf(100);
        World.Frames(1);

        Assert.Equal("Killed by:Smith", World.TextOf("deathviewwindow", "Killer/Text"));
        Assert.Equal("5", World.TextOf("deathviewwindow", "RebornTimmer/Text"));
        Assert.Null(World.Window("joystick"));
        Assert.Equal(Assets.Target.App.Game.Battle.Configs.RoleAnimState.Death, self.Display.AnimState);

        // 6000 is passed as RunUntil's limit to outlast the five-count. The joystick window must
        // come back once the death window closes.
        Assert.True(World.RunUntil(() => World.Window("deathviewwindow") == null, 6000));
        Assert.NotNull(World.Window("joystick"));
    }

    [Fact]
    public void HurtShowsItsLevelInTheFactionColour()
    {
        var color = new Assets.Target.App.Game.Modules.PaintManagerModule().GetFactionColor(1);
        // Hurts add up: 2 shows level 1, 27 shows level 2 and 77 shows level 3, each time with
        // only that level's left image active, tinted in faction 1's colour at alpha 0.55.
        foreach (var step in new[] { new[] { 2, 1 }, new[] { 25, 2 }, new[] { 50, 3 } })
        {
            hurtSelf(step[0]);
            World.Frames(1);
            var window = World.Window("hurtstatewindow");
            Assert.True(window.transform.Find("Hurtstate_lv" + step[1] + "_left").gameObject.activeSelf);
            Assert.Equal(1, window.transform.Cast<Transform>().Count(n => n.gameObject.activeSelf && n.name.EndsWith("_left")));
            var shown = window.transform.Find("Hurtstate_lv" + step[1] + "_left").gameObject.GetComponent<Image>().color;
            Assert.Equal(new Color(color.r, color.g, color.b, 0.55f), shown);
        }
        // Restoring health to 100 must close the hurt window.
        LogicRole.Self.AbilitySystem.Properties[PropertyKey.Health].BaseValue = Fix.Ratio(100, 1);
        World.Frames(1);
        Assert.Null(World.Window("hurtstatewindow"));
    }
}

public class EffectPlayerTests
{
    private readonly EffectPlayer mPlayer = new EffectPlayer();
    private readonly GameObject mBody;

    public EffectPlayerTests()
    {
        // The body's name matches each config's BindTarget.
        World.NewScene();
        mBody = new GameObject("body");
        mPlayer.Init(mBody.transform, null);
    }

    private static EffectConfig config(string name, EffectPlayMode mode, EffectBindType bind = EffectBindType.Once, string bundle = "jack/prefab/jack_attack.assetbundle")
    {
        // Each effect lasts 1 s and sits 1 unit above its target.
        return new EffectConfig { Name = name, AssetBundleName = bundle, BindTarget = "body", Duration = 1f, PlayMode = mode, BindType = bind, PositionOffset = new Vector3(0f, 1f, 0f) };
    }

    private static Transform[] effects(bool active)
    {
        return Agent.effects.transform.Cast<Transform>().Where(e => e.gameObject.activeSelf == active).ToArray();
    }

    [Fact]
    public void ReplaceByNewNameStopsThePlayingOneAndCheckNameDoesNotPlayTwice()
    {
        // Playing a twice under ReplaceByNewName leaves one active effect with its particles node.
        // A zero-length tick then releases the replaced one, leaving a single child.
        mPlayer.Play(config("a", EffectPlayMode.ReplaceByNewName));
        mPlayer.Play(config("a", EffectPlayMode.ReplaceByNewName));
        Assert.NotNull(effects(true).Single().Find("particles"));
        mPlayer.OnTickRenderFrame(0f);
        Assert.Single(Agent.effects.transform.Cast<Transform>());

        // Under CheckNameBeforePlay the second b is not played, so a and b make two active
        // effects.
        mPlayer.Play(config("b", EffectPlayMode.CheckNameBeforePlay));
        mPlayer.Play(config("b", EffectPlayMode.CheckNameBeforePlay));
        Assert.Equal(2, effects(true).Length);
    }

    [Fact]
    public void AnEffectStopsAfterItsDurationAndIsReleased()
    {
        mPlayer.Play(config("a", EffectPlayMode.ReplaceByNewName));
        // 32 frames of 1/30 s are about 1.07 s, past the 1 s duration. The last zero tick releases
        // the effect, leaving no child.
        for (int i = 0; i < 32; i++)
        {
            World.Frames(1);
            mPlayer.OnTickRenderFrame(1f / 30f);
        }
        mPlayer.OnTickRenderFrame(0f);

        Assert.Empty(Agent.effects.transform.Cast<Transform>());
    }

    [Fact]
    public void OnceIsPlacedAtThePlayAndAlwaysFollowsTheBindTarget()
    {
        // Once takes the body's position plus the offset at play time, giving (1, 1, 0). Always
        // must follow the body to (3, 1, 0) within two ticks.
        mBody.transform.position = new Vector3(1f, 0f, 0f);
        mPlayer.Play(config("once", EffectPlayMode.ReplaceByNewName));
        Assert.Equal(new Vector3(1f, 1f, 0f), effects(true).Single().position);

        mPlayer.Play(config("always", EffectPlayMode.ReplaceByNewName, EffectBindType.Always));
        mBody.transform.position = new Vector3(3f, 0f, 0f);
        mPlayer.OnTickRenderFrame(1f / 30f);
        mPlayer.OnTickRenderFrame(1f / 30f);

        Assert.Contains(effects(true), e => e.position == new Vector3(3f, 1f, 0f));
    }

    [Fact]
    public void AMissingBundleFallsBackToTheCapsule()
    {
        // A bundle that can't be loaded gives a capsule with a Renderer, both for the inactive
        // effect and for the ProjectileDisplay that stays uninitialised.
        mPlayer.Play(config("gone", EffectPlayMode.ReplaceByNewName, bundle: "nothing/here.assetbundle"));
        var projectile = new ProjectileDisplay();
        projectile.Init(null, "nothing/here.assetbundle");

        Assert.False(projectile.IsInitialized);
        Assert.NotNull(projectile.Root.GetComponent<Renderer>());
        Assert.NotNull(effects(false).Single().gameObject.GetComponent<Renderer>());

        // A RoleDisplay for common must still tick, and on Death its single renderer must be
        // disabled.
        var role = new RoleDisplay();
        role.Init(null, "common");
        role.MoveActived = true;
        role.MoveForward = new Vector2(0f, 1f);
        role.TickRenderFrame(0f);
        role.AnimState = Assets.Target.App.Game.Battle.Configs.RoleAnimState.Death;
        Assert.False(role.Renderers.Single().enabled);

        // Two heroes are put straight into HeroConfigManager's private mConfigs: skinless names a
        // skin bundle that doesn't exist, and weaponless uses the jack skin. Both load the same
        // bone bundle, which AssetBundle.LoadFromFile gives again only after it has been unloaded.
        // Neither may leave an _asset_ node under Agent.roles.
        var configs = (System.Collections.Generic.Dictionary<string, HeroConfig>)typeof(HeroConfigManager).GetField("mConfigs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(HeroConfigManager.Instance);
        configs["skinless"] = new HeroConfig { ModelDict = { ["Default"] = new ModelConfig { BoneAssetBundleName = "jack/prefab/bone.assetbundle", SkinAssetBundleName = "nothing/here.assetbundle" } } };
        configs["weaponless"] = new HeroConfig { ModelDict = { ["Default"] = new ModelConfig { BoneAssetBundleName = "jack/prefab/bone.assetbundle", SkinAssetBundleName = "jack/prefab/skin.assetbundle" } } };
        new RoleDisplay().Init(null, "skinless");
        new RoleDisplay().Init(null, "weaponless");
        Assert.DoesNotContain(Agent.roles.transform.Cast<Transform>(), t => t.name.Contains("_asset_"));
    }

    [Fact]
    public void BlendTakesEveryChildOfTheSkin()
    {
        var bone = new GameObject("bone").AddComponent<Agent>();
        var skin = new GameObject("skin");
        new GameObject("mesh").transform.SetParent(skin.transform, false);
        new GameObject("hair").transform.SetParent(skin.transform, false);

        // Transform's enumerator walks children by index, so a loop that reparents while walking
        // the skin would take only the first child; the expected count of 2 catches that.
        bone.Blend(skin);

        Assert.Equal(2, bone.transform.childCount);
    }
}

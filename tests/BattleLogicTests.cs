/*
 * Runs two jack LogicRoles, blue with the Self flag and red, through one SyncLogicContext on the
 * default map. It checks firing, painting, the trick, kills, movement, operation counts, hero
 * values and state hashes. xUnit builds a new instance for each test, so the constructor reloads
 * Map.Instance and adds both roles afresh. Each call of turns applies one SyncTurnData per frame,
 * with blue's input under 1 and red's, when given, under 2. A frame is 1/15 s, so 15 turns make
 * one second.
 */
using System.Linq;
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.App.Game.Battle.Configs.Defines.Heros;
using Assets.Target.Common.Controllers;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Actions.InstantActions;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.AbilitySystem.Targets;
using SC.Basic.FixNum;
using SC.Sync.Controllers;
using SC.Sync.Data;
using SC.Sync.Plugins.Navmap;
using Xunit;

// Two jacks on the shipped map, blue (self) and red, driven by turns as the battle server sends them.
public class BattleLogicTests
{
    private static readonly Fix FRAME = Fix.Ratio(1, 15);
    private readonly SyncLogicContext mContext = new SyncLogicContext(FRAME);
    private readonly LogicRole mBlue;
    private readonly LogicRole mRed;

    public BattleLogicTests()
    {
        // Map.Instance is static, so it is reloaded for every test; the paint checks count cells
        // on it.
        Map.Instance = Map.Load(Map.DEFAULT_MAP);
        mBlue = role(1, PlayerSession.Flag.Self);
        mRed = role(2, PlayerSession.Flag.None);
    }

    private LogicRole role(byte faction, PlayerSession.Flag flags)
    {
        // The same byte goes in as the first and third argument, and it matches the number turns
        // sends inputs under: 1 for blue, 2 for red.
        var role = new LogicRole { HeroName = "jack" };
        role.Session = new PlayerSession(faction, "player" + faction, faction, flags);
        mContext.AddObject(role);
        return role;
    }

    private static GSGameInputPayload input(InputButton buttons, int moveX = 0, int moveY = 0)
    {
        // Move values are whole units per axis. The third vector is always (1, 0), the +x
        // direction on which placeRed puts red.
        return new GSGameInputPayload(buttons, new FixVec2(Fix.Ratio(moveX, 1), Fix.Ratio(moveY, 1)), new FixVec2(Fix.One, Fix.Zero));
    }

    private void turns(int count, GSGameInputPayload blue, GSGameInputPayload red = null)
    {
        for (int i = 0; i < count; i++)
        {
            var turn = new SyncTurnData();
            turn.Inputs.Add(new InputData(1, blue));
            // With no red input, red is left out of the turn altogether.
            if (red != null)
            {
                turn.Inputs.Add(new InputData(2, red));
            }
            mContext.ApplyTurn(turn);
        }
    }

    private static Fix value(LogicRole role, PropertyKey key)
    {
        return role.AbilitySystem.Properties[key].Value;
    }

    private void placeRed(int distance)
    {
        // Red goes distance units along +x from blue's current position: 4 is within the attack's
        // reach, and 12 is beyond it but within the trick attack's.
        mRed.Position = mBlue.Position + new FixVec2(Fix.Ratio(distance, 1), Fix.Zero);
    }

    [Fact]
    public void HeldFireShootsPaintsHitsAndSlowsUntilReleased()
    {
        placeRed(4);

        // The first Fire turn starts exactly one action, and MoveSpeed is expected at 2 while
        // firing; after release it is back to 5.
        turns(1, input(InputButton.Fire));
        Assert.Single(mBlue.AbilitySystem.Actions.Running);
        Assert.Equal(2f, (float)value(mBlue, PropertyKey.MoveSpeed), 3);
        // After four Fire turns in all, red at 4 units is down from 100 to 60 health with blue as
        // its last hitter, and no action is left running.
        turns(3, input(InputButton.Fire));

        Assert.Equal(Fix.Ratio(60, 1), value(mRed, PropertyKey.Health));
        Assert.Same(mBlue, mRed.AbilitySystem.LastHitterAbility.Caster);
        int painted = 0;
        for (int x = 0; x < Map.Instance.Width; x++)
        {
            for (int y = 0; y < Map.Instance.Height; y++)
            {
                painted += Map.Instance.GetPaint(x, y) == 1 ? 1 : 0;
            }
        }
        // Blue's Power is expected to be twice the number of cells holding 1, plus one: for
        // example, 10 such cells give 21. Cell (5, 3) must be among them.
        Assert.Equal(Fix.Ratio(painted * 2 + 1, 1), value(mBlue, PropertyKey.Power));
        Assert.Equal(1, Map.Instance.GetPaint(5, 3));
        Assert.Empty(mBlue.AbilitySystem.Actions.Running);

        turns(1, input(InputButton.None));
        // One turn without Fire ends the attack's channel.
        Assert.False(mBlue.AbilitySystem.IsChannelling(AbilitySystemComponent.AbilityTiggerType.Attack));
        Assert.Equal(Fix.Ratio(5, 1), value(mBlue, PropertyKey.MoveSpeed));
    }

    [Fact]
    public void AShotOutOfRangeHitsNothing()
    {
        placeRed(12);

        // Ten turns, more than the four that hit at 4 units, still leave red at full health.
        turns(10, input(InputButton.Fire));

        Assert.Equal(Fix.Ratio(100, 1), value(mRed, PropertyKey.Health));
    }

    [Fact]
    public void TrickSpendsThePowerAndMakesTheAttackTheTrickAttackForFiveSeconds()
    {
        // 200 is the Power the trick needs; 199 is refused in the next test.
        mBlue.AbilitySystem.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(200, 1);

        // Trick and Fire come in the same turn. The trick takes all 200 Power and swaps the Attack
        // ability for hero_jack_trick_attack without leaving an attack channel open.
        turns(1, input(InputButton.Trick | InputButton.Fire));

        Assert.Equal(Fix.Zero, value(mBlue, PropertyKey.Power));
        Assert.False(mBlue.AbilitySystem.IsChannelling(AbilitySystemComponent.AbilityTiggerType.Attack));
        Assert.Equal("hero_jack_trick_attack", mBlue.AbilitySystem.GetAbility(AbilitySystemComponent.AbilityTiggerType.Attack).Name);
        placeRed(12); // beyond the attack's range, within the trick attack's
        turns(4, input(InputButton.Fire));
        // Four turns of the trick attack take red from 100 to 0 health at 12 units.
        Assert.Equal(Fix.Zero, value(mRed, PropertyKey.Health));

        // 75 turns of 1/15 s make the five seconds after which the Attack ability is
        // hero_jack_attack again.
        turns(5 * 15, input(InputButton.None));
        Assert.Equal("hero_jack_attack", mBlue.AbilitySystem.GetAbility(AbilitySystemComponent.AbilityTiggerType.Attack).Name);
    }

    [Fact]
    public void TrickIsRefusedWithoutThePowerOrWhileCoolingDownOrDead()
    {
        var system = mBlue.AbilitySystem;
        system.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(199, 1);
        // The cast is made directly, outside any turn; at 199 Power the trick doesn't start.
        system.CastAbilityByTigger(AbilitySystemComponent.AbilityTiggerType.Trick, false);
        Assert.False(system.IsChannelling(AbilitySystemComponent.AbilityTiggerType.Trick));

        system.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(200, 1);
        system.CastAbilityByTigger(AbilitySystemComponent.AbilityTiggerType.Trick, false);
        // 40 turns are about 2.7 s. The second cast must leave the refilled 200 Power untouched,
        // which shows it was refused during the cooldown.
        turns(40, input(InputButton.None));
        system.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(200, 1);
        system.CastAbilityByTigger(AbilitySystemComponent.AbilityTiggerType.Trick, false);
        Assert.Equal(Fix.Ratio(200, 1), value(mBlue, PropertyKey.Power));

        // 100 damage takes all of blue's health; ten turns later, the trick is still refused even
        // though Power is at 200.
        hurt(mRed, mBlue, PropertyKey.Mana, 100);
        turns(10, input(InputButton.None));
        system.CastAbilityByTigger(AbilitySystemComponent.AbilityTiggerType.Trick, false);
        Assert.False(system.IsChannelling(AbilitySystemComponent.AbilityTiggerType.Trick));
    }

    private static void hurt(LogicRole caster, LogicRole target, PropertyKey costKey, int damage)
    {
        // A one-off ability config named test carries costKey as its CostTargetPropery. The built
        // action runs on the target's own action list.
        var config = new AbilityCfg("test") { CostTargetPropery = costKey };
        var hurt = new ApplyAbilityHurtAction(new AbilityInstance(config, caster, 1), Property.ModifiyOperation.ConstantSub, Fix.Ratio(damage, 1), Fix.Zero, Fix.Ratio(30, 1));
        hurt.Target.Type = RuntimeTargetType.Unit;
        hurt.Target.Unit = target;
        target.AbilitySystem.Actions.RunAction(hurt);
    }

    [Fact]
    public void AKillCountsForBothSidesOnceAndTheDeadDontMove()
    {
        int deaths = 0;
        mRed.AbilitySystem.Events.OnUnitDead += unit => deaths++;

        // Three hits of 60 add up to 180 against red's 100 health, yet the death event must fire
        // only once.
        hurt(mBlue, mRed, PropertyKey.Mana, 60);
        hurt(mBlue, mRed, PropertyKey.Mana, 60);
        hurt(mBlue, mRed, PropertyKey.Mana, 60);
        var position = mRed.Position;
        // Red sends Move in all three turns, but its position must stay where it died.
        turns(3, input(InputButton.None), input(InputButton.Move, -1, 0));

        Assert.Equal(1, deaths);
        // Blue's kill shows as 1.0.0 and red's death as 0.0.1. The kill also gives blue 30 Power,
        // the value of jack's hero_attack_power_regen_by_kill.
        Assert.Equal("1.0.0", mBlue.Statistician.KDShortDump());
        Assert.Equal("0.0.1", mRed.Statistician.KDShortDump());
        Assert.Equal(Fix.Ratio(30, 1), value(mBlue, PropertyKey.Power));
        Assert.Equal(position, mRed.Position);

        // A hit by red on blue, made with Power as the cost key, moves red's middle count rather
        // than its first.
        hurt(mRed, mBlue, PropertyKey.Power, 100);
        Assert.Equal("0.1.1", mRed.Statistician.KDShortDump());
    }

    [Fact]
    public void MoveStepGoesOnSlidesAlongWallsAndStopsInCorners()
    {
        var speed = Fix.Ratio(5, 1);
        FixVec2 end;

        // At 5 units/s for 1/15 s, one step is 1/3 unit. The test expects 1 for a free step, 2 for
        // a diagonal that slides with X held at 1.2, and 0 for a diagonal into a corner.
        Assert.Equal(1, LogicSimple2DMoverComponent.MoveStep(new FixVec2(Fix.Ratio(11, 2), Fix.Ratio(3, 2)), new FixVec2(Fix.One, Fix.Zero), FRAME, speed, Fix.One, out end));
        Assert.Equal(2, LogicSimple2DMoverComponent.MoveStep(new FixVec2(Fix.Ratio(6, 5), Fix.Ratio(5, 2)), new FixVec2(-Fix.One, Fix.One), FRAME, speed, Fix.One, out end));
        Assert.Equal(Fix.Ratio(6, 5), end.X);
        Assert.Equal(0, LogicSimple2DMoverComponent.MoveStep(new FixVec2(Fix.Ratio(6, 5), Fix.Ratio(6, 5)), new FixVec2(-Fix.One, -Fix.One), FRAME, speed, Fix.One, out end));
        // Each row is x*5, y*10, then the direction. The rows give (3, 1.2) heading -y and (18.8,
        // 1.5) heading +x, both straight into a wall, so the end must equal the start.
        foreach (var straight in new[] { new[] { 15, 12, 0, -1 }, new[] { 94, 15, 1, 0 } })
        {
            var at = new FixVec2(Fix.Ratio(straight[0], 5), Fix.Ratio(straight[1], 10));
            LogicSimple2DMoverComponent.MoveStep(at, new FixVec2(Fix.Ratio(straight[2], 1), Fix.Ratio(straight[3], 1)), FRAME, speed, Fix.One, out end);
            Assert.Equal(at, end);
        }

        var start = mBlue.Position;
        turns(1, input(InputButton.Move, 0, 1));
        // The same 1/3-unit step applies through a real turn: blue ends at start + (0, 1/3).
        Assert.Equal(start + new FixVec2(Fix.Zero, Fix.One) * (speed * Fix.One * FRAME), mBlue.Position);
    }

    [Fact]
    public void OperationsAreCountedAndOnlyTheFirstClickedButtonFromTrickDownCasts()
    {
        mBlue.AbilitySystem.Properties[PropertyKey.Power].BaseValue = Fix.Ratio(100, 1);

        // Fire and Sneak are clicked together, then a turn comes with no buttons. The operation
        // dump must read 2.2.0 with nothing running, though jack has no Sneak ability. Only one
        // server payload may carry both buttons as clicked.
        turns(1, input(InputButton.Fire | InputButton.Sneak));
        turns(1, input(InputButton.None));

        Assert.Equal("2.2.0", mBlue.Statistician.OperationShortDump());
        Assert.Empty(mBlue.AbilitySystem.Actions.Running);
        Assert.Single(mContext.InputQueue.ServerPayloads.Where(p => p.ClickedButtons == (InputButton.Fire | InputButton.Sneak)));
    }

    [Fact]
    public void JackValuesFollowTheOverridesAndTheGrowTable()
    {
        var jack = BattleHeroConfigDefault.GetConfig("jack");

        // The overrides hold single values, and each grow table has five entries starting at 0.
        Assert.Equal(new[] { 30f }, jack.GetNamedValues("hero_attack_power_regen_by_kill"));
        Assert.Equal(new[] { 0f }, jack.GetNamedValues("hero_power_regen_by_trick_hurt"));
        Assert.Equal(new[] { 0f, 20f, 45f, 75f, 110f }, jack.GetNamedValues("hero_hp_grow"));
        Assert.Equal(new[] { 0f, 4f, 9f, 15f, 22f }, jack.GetNamedValues("hero_attack_projectile_damage_grow"));
        Assert.Null(mBlue.AbilitySystem.GetAbility(AbilitySystemComponent.AbilityTiggerType.Sneak));
    }

    [Fact]
    public void HashCodesAreEqualForEqualStatesAndDifferAfterAChange()
    {
        // Two fresh jacks must match on property and battle-state hashes. Transform hashes are
        // compared only before and after the turn.
        Assert.Equal(mBlue.GetPropertyHashCode(), mRed.GetPropertyHashCode());
        Assert.Equal(mBlue.GetBattleStateHashCode(), mRed.GetBattleStateHashCode());
        int transform = mBlue.GetTransformHashCode();
        int battleState = mBlue.GetBattleStateHashCode();

        // Moving and firing must change blue's transform and battle-state hashes and break its
        // property-hash equality with red.
        turns(1, input(InputButton.Move | InputButton.Fire, 0, 1));

        Assert.NotEqual(transform, mBlue.GetTransformHashCode());
        Assert.NotEqual(battleState, mBlue.GetBattleStateHashCode());
        Assert.NotEqual(mBlue.GetPropertyHashCode(), mRed.GetPropertyHashCode());
    }
}

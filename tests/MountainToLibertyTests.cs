// Jobs 33-35: the stages Mountain, Train and Liberty, behind the full-version purchase (a save that holds it).
using System.Linq;
using UnityEngine;
using Xunit;

public class MountainToLibertyTests
{
    /// <summary>A save that holds the purchase, with that stage the furthest one unlocked.</summary>
    static (string, int)[] Paid(string stage)
    {
        // The save always carries unlockedStages, cliffUnlocked, tutorialDone and
        // fullVersionUnlocked set to 1, plus one flag built from the argument, so Paid("train")
        // adds ("trainUnlocked", 1). The next stage's flag is left unset, so the tests can check
        // that mastering this stage writes it.
        return new[] { ("unlockedStages", 1), ("cliffUnlocked", 1), ("tutorialDone", 1), ("fullVersionUnlocked", 1), (stage + "Unlocked", 1) };
    }

    /// <summary>A danger of that type within its kick reach of the monk, or about to be.</summary>
    static bool Near<T>(float ahead) where T : Component
    {
        // The offset x is the danger's world x minus the monk's private "monkPos" field. The
        // window is -0.5 < x < ahead. With ahead 1.2, a bird at monkPos+1.0 counts and one at
        // monkPos-0.6 does not. The result is true if any live T lies in the window, and false
        // when none exists.
        return GameRun.All<T>().Any(d =>
        {
            float x = d.transform.position.x - (float)GameRun.Field(d, "monkPos");
            return x < ahead && x > -0.5f;
        });
    }

    static ParticleSystem Particles(string path)
    {
        return GameRun.Object(path).GetComponent<ParticleSystem>();
    }

    static float Alpha(string path)
    {
        // Reads only the sprite's alpha, which the tests compare against exactly 0 or 1 to tell
        // hidden labels and overlays from fully shown ones.
        return GameRun.Object(path).GetComponent<SpriteRenderer>().color.a;
    }

    [Fact]
    public void MountainLostWithoutInputThenWonThroughWindStormsAndBirds()
    {
        GameRun.Fresh(() =>
        {
            // The first round gets no input for 7 seconds and must end in one loss. The bot then
            // balances for 36 seconds, with Near<Bird>(1.2f) as the danger it answers.
            GameRun run = new GameRun(Paid("mountain")).ToStage(6).Do("wait 7");
            Assert.Equal(1, run.Count("analytics event: Mountain:Lost"));
            run.Balance(36, () => Near<Bird>(1.2f));
            run.Do("wait 1");
            // Two "go" sounds mean two round starts: the lost round and the won one.
            Assert.Equal(2, run.Count("sound: go"));
            Assert.True(run.Count("sound: storm") > 1);
            Assert.Contains("achievement " + AchievementManager.BlindedByTheLight[0] + " +1", run.Output);
            Assert.True(run.Count("sound: bird") > 1);
            Assert.Contains("achievement " + AchievementManager.HawkEye[0] + " +1", run.Output);
            Assert.Contains("analytics event: Mountain:Mastered", run.Output);
            // The loss count is still 1, so the 36-second round never fell and the mastery comes
            // from it.
            Assert.Equal(1, run.Count("Mountain:Lost"));
            Assert.Equal(1, run.Saved("mountainMastered"));
            Assert.Equal(1, run.Saved("trainUnlocked"));
            // Mastering stage n sets the new-stage id to n+1: Mountain 6 gives 7, Train 7 gives 8
            // and Liberty 8 gives 9.
            Assert.Equal(7, Map.newStageUnlockedId);
            run.NoErrors();
        });
    }

    [Fact]
    public void TrainLostWithoutInputThenWonByJumpingTheSignals()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("train")).ToStage(7).Do("wait 7");
            Assert.Equal(1, run.Count("analytics event: Train:Lost"));
            // The reach here is 1.8 rather than the bird's 1.2, so the bot reacts to signals
            // earlier.
            run.Balance(36, () => Near<TrainSignal>(1.8f));
            run.Do("wait 1");
            Assert.Equal(2, run.Count("sound: go"));
            Assert.Contains("sound: trainHorn", run.Output);
            Assert.Contains("sound: trainBrakes", run.Output);
            Assert.True(run.Count("sound: trainBell") > 3);
            Assert.Contains("achievement " + AchievementManager.TrainSurfer[0] + " +1", run.Output);
            Assert.Contains("analytics event: Train:Mastered", run.Output);
            Assert.Equal(1, run.Count("Train:Lost"));
            Assert.Equal(1, run.Saved("trainMastered"));
            Assert.Equal(1, run.Saved("libertyUnlocked"));
            Assert.Equal(8, Map.newStageUnlockedId);
            run.NoErrors();
        });
    }

    [Fact]
    public void LibertyLostWithoutInputThenWonAsTheLastStage()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("liberty")).ToStage(8).Do("wait 7");
            Assert.Equal(1, run.Count("analytics event: Liberty:Lost"));
            run.Balance(36, () => Near<Food>(1.5f));
            run.Do("wait 1");
            Assert.Equal(2, run.Count("sound: go"));
            Assert.Contains("sound: helicopterLoop", run.Output);
            Assert.True(run.Count("sound: swoosh") > 1);
            Assert.Contains("sound: photoFlash", run.Output);
            // Unlike the other achievement checks, this one has no " +1" suffix; only the id must
            // appear.
            Assert.Contains("achievement " + AchievementManager.FoodFight[0], run.Output);
            Assert.Contains("analytics event: Liberty:Mastered", run.Output);
            Assert.Equal(1, run.Count("Liberty:Lost"));
            Assert.Equal(1, run.Saved("libertyMastered"));
            Assert.Equal(9, Map.newStageUnlockedId);
            // One more second lets the end screen settle. On this last stage label_CM is fully
            // shown and label_unlocked stays hidden.
            run.Do("wait 1");
            Assert.Equal(1f, Alpha("GameUI/label_CM"));
            Assert.Equal(0f, Alpha("GameUI/label_unlocked"));
            run.NoErrors();
        });
    }

    // The rules of these stages.

    [Fact]
    public void ADangerMetOnTheGroundKnocksTheMonkOff()
    {
        GameRun.Fresh(() =>
        {
            // Every rules test starts balancing after the same 2.8-second wait. Balance with no
            // danger test never answers a bird, so the first bird that reaches the monk knocks it
            // off: BirdSighting is granted and exactly one loss is counted.
            GameRun run = new GameRun(Paid("mountain")).ToStage(6).Do("wait 2.8");
            run.Balance(10);
            Assert.Contains("achievement " + AchievementManager.BirdSighting[0], run.Output);
            Assert.Equal(1, run.Count("Mountain:Lost"));
        });
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("train")).ToStage(7).Do("wait 2.8");
            // On the Train, 5.5 seconds without reacting is long enough for a signal to reach the
            // monk and cost the one loss.
            run.Balance(5.5f);
            Assert.Contains("achievement " + AchievementManager.ChooChoo[0], run.Output);
            Assert.Equal(1, run.Count("Train:Lost"));
        });
        GameRun.Fresh(() =>
        {
            // The food flies from the thrower along its path; only food that passed the monk counts for FoodFight.
            GameRun run = new GameRun(Paid("liberty")).ToStage(8).Do("wait 2.8");
            // At 3.1 seconds exactly one photographer shows its throw pose and not its idle pose.
            // That is the thrower whose food ends the round 1.2 seconds later.
            run.Balance(3.1f);
            Assert.Single(GameRun.All<Photographer>(), p => p.throwGO.activeSelf && !p.idleGO.activeSelf);
            run.Balance(1.2f);
            Assert.Equal(1, run.Count("Liberty:Lost"));
            // A single "land" sound goes with the single loss. FoodFight stays absent because the
            // food that hit never passed the monk, and every photographer returns to idle after
            // the fall.
            Assert.Equal(1, run.Count("sound: land"));
            Assert.DoesNotContain(AchievementManager.FoodFight[0], run.Output);
            Assert.True(GameRun.All<Photographer>().All(p => p.idleGO.activeSelf && !p.throwGO.activeSelf));
        });
    }

    [Fact]
    public void MountainWindTurnsTheSnowThenPushesAndStormsDarkenAndEndWithABird()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("mountain")).ToStage(6).Do("wait 2.8");
            StageMountain mountain = GameCore.instance.stage6;
            // At 0.3 seconds exactly one of the left and right snow emitters is on, the normal
            // snow is off and windForce is still 0. The snow turns before the wind pushes.
            run.Balance(0.3f);
            bool left = Particles("StageMountain/snowParticleSystemLeft").enableEmission;
            Assert.NotEqual(left, Particles("StageMountain/snowParticleSystemRight").enableEmission);
            Assert.False(Particles("StageMountain/snowParticleSystemNormal").enableEmission);
            Assert.Equal(0f, (float)GameRun.Field(mountain, "windForce"));
            run.Balance(0.3f);
            // After another 0.3 seconds the push starts: windForce is -7 when the left emitter was
            // on and +7 otherwise.
            Assert.Equal(left ? -7f : 7f, (float)GameRun.Field(mountain, "windForce"));
            run.Do("wait 0.3");
            // With no input for 0.3 seconds the monk leans past 3 in the wind's direction, which
            // shows the force acts on the tilt.
            Assert.True(left ? GameRun.Lean() < -3 : GameRun.Lean() > 3);

            // Storm phase: one storm sound and normal snow at 400 per second. Two seconds later
            // the overlay is fully opaque and no bird has come yet.
            run.Balance(3.3f);
            Assert.Equal(1, run.Count("sound: storm"));
            Assert.Equal(400f, Particles("StageMountain/snowParticleSystemNormal").emissionRate);
            run.Balance(2);
            Assert.Equal(1f, Alpha("StageMountain/mountain_storm_overlay"));
            Assert.Equal(0, run.Count("sound: bird"));
            run.Balance(1.5f);
            // After 1.5 more seconds the snow drops back to 120 and BlindedByTheLight is granted.
            // The storm closes with exactly one bird, which has one sound.
            Assert.Equal(120f, Particles("StageMountain/snowParticleSystemNormal").emissionRate);
            Assert.Contains(AchievementManager.BlindedByTheLight[0], run.Output);
            Assert.Equal(1, run.Count("sound: bird"));
            Assert.Single(GameRun.All<Bird>());
        });
    }

    [Fact]
    public void TrainSpeedChangeRetimesTheSignalsAndBrakingSparksUntilTheHorn()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("train")).ToStage(7).Do("wait 2.8");
            StageTrain train = GameCore.instance.stage7;
            run.Balance(1.2f);
            Assert.Contains("sound: trainHorn", run.Output);
            // After the opening horn the track scrolls at speed 25, read from the
            // ParallaxElement's private field.
            Assert.Equal(25f, (float)GameRun.Field(GameRun.Object("StageTrain/trainTrackHolder").GetComponent<ParallaxElement>(), "speed"));
            // Private counters are set so that the very next signals hit the speed change, instead
            // of waiting for it in normal play.
            GameRun.Field(train, "signalCounter", 1);
            GameRun.Field(train, "changeCounter", 2);
            run.Balance(1, () => Near<TrainSignal>(1.8f));
            TrainSignal signal = GameRun.All<TrainSignal>().Single();
            // The next signal moves at 12 and spawns right of the origin, so it comes toward the
            // monk from ahead.
            Assert.Equal(12f, (float)GameRun.Field(signal, "speed"));
            Assert.True(signal.transform.position.x > 0);
            run.Balance(1, () => Near<TrainSignal>(1.8f));
            Assert.Contains("sound: trainBrakes", run.Output);
            // A second later the brakes sound, and the signal and the track both slow to 8, so
            // signal timing follows the track speed.
            Assert.Equal(8f, (float)GameRun.Field(signal, "speed"));
            Assert.Equal(8f, (float)GameRun.Field(GameRun.Object("StageTrain/trainTrackHolder").GetComponent<ParallaxElement>(), "speed"));
            // Range(1, 12) looks up sparksParticleSystem1 through sparksParticleSystem12, and all
            // of them must be playing while the train brakes.
            ParticleSystem[] sparks = Enumerable.Range(1, 12).Select(i => Particles("StageTrain/sparksParticleSystem" + i)).ToArray();
            Assert.All(sparks, s => Assert.True(s.isPlaying));
            // With changeCounter at 1, the next signal ends the braking. A second horn sounds,
            // every spark system stops, and no loss happened during the sequence.
            GameRun.Field(train, "changeCounter", 1);
            run.Balance(1, () => Near<TrainSignal>(1.8f));
            Assert.Equal(2, run.Count("sound: trainHorn"));
            Assert.All(sparks, s => Assert.False(s.isPlaying));
            Assert.Equal(0, run.Count("Train:Lost"));
        });
    }

    [Fact]
    public void LibertyPhotographersFlashWithTheLensFlaresAndTheHelicopterBlowsFromItsSpot()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(Paid("liberty")).ToStage(8).Do("wait 2.8");
            StageLiberty liberty = GameCore.instance.stage8;
            System.Func<bool> food = () => Near<Food>(1.5f);
            GameObject helicopter = GameRun.Object("StageLiberty/helicopter");
            GameObject flare = GameRun.Object("lensflare3");
            Vector3 start = flare.transform.position;
            // The helicopter waits off screen at x -13 until its pass.
            Assert.Equal(-13f, helicopter.transform.position.x);
            // The food counters are set so that a photographer's turn comes right away; the food
            // predicate keeps the bot dodging throughout.
            GameRun.Field(liberty, "foodRowCounter", 4);
            GameRun.Field(liberty, "foodCounter", 1);
            run.Balance(1.1f, food);
            Assert.Single(GameRun.All<Photographer>(), p => p.shootGO.activeSelf && !p.idleGO.activeSelf);
            run.Balance(0.8f, food);
            Assert.Contains("sound: photoFlash", run.Output);
            // The flash moves lens flare 3 more than 2 units left of its start and makes it
            // visible.
            Assert.True(flare.transform.position.x < start.x - 2 && flare.GetComponent<SpriteRenderer>().color.a > 0);
            run.Balance(0.4f, food);
            // The helicopter reaches -3.5 to two decimal places, wind1 shows and heliForce is -9,
            // so the helicopter blows in the negative direction from that spot.
            Assert.Equal(-3.5f, helicopter.transform.position.x, 2);
            Assert.True(GameRun.Object("StageLiberty/wind1").activeSelf);
            Assert.Equal(-9f, (float)GameRun.Field(liberty, "heliForce"));
            run.Balance(1.3f, food);
            // After 1.3 seconds the flare is back at its exact start and invisible, and every
            // photographer is idle again.
            Assert.Equal(start, flare.transform.position);
            Assert.Equal(0f, flare.GetComponent<SpriteRenderer>().color.a);
            Assert.True(GameRun.All<Photographer>().All(p => p.idleGO.activeSelf && !p.shootGO.activeSelf));
            run.Balance(1.5f, food);
            Assert.False(GameRun.Object("StageLiberty/wind1").activeSelf);
            Assert.Equal(0f, (float)GameRun.Field(liberty, "heliForce"));
            run.Balance(1, food);
            // The helicopter returns to -13 and its loop bus is stopped. The whole pass ends with
            // no loss.
            Assert.Equal(-13f, helicopter.transform.position.x);
            Assert.Contains("sound: stop bus helicopterBus", run.Output);
            Assert.Equal(0, run.Count("Liberty:Lost"));
        });
    }
}

/*
 * Plays small maps built from gear JSON and checks what each gear does to balls, credits, sounds,
 * animator triggers, effects and vibrations. Play starts a game, loads and switches to the map,
 * and stores the game's end result and the score at arrival in the fields end and reached, which
 * the tests then read. Tests either aim and shoot through Pointer while advancing Host time, or
 * create balls with Ball and Stray and call a gear's trigger handler directly through Enter. Track
 * reads the preview indicator so the aimed path can be compared with what the ball then does.
 */
using System.Collections.Generic;
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Gears;
using Daldatix.PlayTheBall.Player;
using Example;
using MoreMountains.NiceVibrations;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GearTests
    {
        /// <summary>
        /// Scene of the current test, set by Play and used by every helper that reaches the game
        /// controller.
        /// </summary>
        GameScene s;
        /// <summary>
        /// Null until the game's end event fires; end.Value throws if the game never ended.
        /// </summary>
        GameResult? end;
        (uint stars, uint credits) reached;

        /// <summary>
        /// Builds one gear's JSON with y fixed at 0; for example G(3, 0, 2) gives
        /// {"id":3,"pos":{"x":0,"y":0,"z":2},"rot":0}.
        /// </summary>
        static string G(int id, int x, int z, int rot = 0) =>
            "{\"id\":" + id + ",\"pos\":{\"x\":" + x + ",\"y\":0,\"z\":" + z + "},\"rot\":" + rot + "}";

        // The level creator's way: a map laid out from gear ids, switched in and played.
        Map Play(params string[] gears)
        {
            s = Support.StartGame();
            var map = MapLoader.instance.Load("{\"cameraDis\":10,\"gears\":[" + string.Join(",", gears) + "]}");
            s.gameController.SmoothSwitchGame(map);
            // The listeners are added after the switch but before any time passes, so they catch
            // this map's end and arrival.
            s.gameController.onGameEnd.AddListener(r => end = r);
            // Crystals and credits are captured at the moment of arrival, before anything later in
            // the run can change them.
            s.gameController.onDestinationReached.AddListener(d => reached = (s.gameController.pickedCrystals, s.gameController.credits));
            // Two simulated seconds pass before the calling test aims or shoots.
            Host.RunSeconds(2);
            return map;
        }

        /// <summary>
        /// First component of type T anywhere under the map root; First throws if the map has none.
        /// </summary>
        T Gear<T>(Map map) where T : Component => map.root.GetComponentsInChildren<T>().First();
        /// <summary>
        /// Trigger names held by the gear's animator, which tests compare in order, such as
        /// Activate then Emit.
        /// </summary>
        static List<string> Triggers(Component gear) => gear.GetComponentInChildren<Animator>().triggers;
        Rigidbody Ball(float x, float z, Vector3 v)
        {
            // The ball is created through the game controller, unlike Stray, and is placed with
            // its centre at y 0.5.
            var b = s.gameController.CreateSphere().GetComponent<Rigidbody>();
            b.transform.position = new Vector3(x, 0.5f, z);
            b.velocity = v;
            return b;
        }

        static Rigidbody Stray(Vector3 v)
        {
            // A bare rigidbody with a sphere collider that the game controller did not create;
            // tests expect gears to leave it alone.
            var r = new GameObject("Stray", typeof(Rigidbody), typeof(SphereCollider)).GetComponent<Rigidbody>();
            r.velocity = v;
            return r;
        }

        /// <summary>
        /// Calls the gear's OnTriggerEnter directly with the other object's collider, so no physics
        /// contact or timing is involved.
        /// </summary>
        static void Enter(Component gear, Component other) => gear.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());

        /// <summary>
        /// Rounds each axis to one decimal so float noise does not break equality; (3.94, 0.5,
        /// -2.06) becomes (3.9, 0.5, -2.1).
        /// </summary>
        static Vector3 R(Vector3 p) => new Vector3(Mathf.Round(p.x * 10), Mathf.Round(p.y * 10), Mathf.Round(p.z * 10)) / 10;
        static IEnumerable<Vector3> Track() => Object.FindObjectOfType<TrackIndicator>().points.Select(R);
        /// <summary>
        /// Number of vibration requests held by the vibration manager.
        /// </summary>
        static int Vibrations => MMVibrationManager.requests.Count;

        [Fact]
        public void PadsAndObstaclesPayWithTheirFeedback()
        {
            var map = Play(G(0, 0, -9), G(21, 0, -4), G(10, 0, -2), G(3, 0, 0), G(4, 0, 2), G(18, 0, 4), G(5, 0, 6), G(1, 0, 8));
            var a = s.gameAudios;
            var views = new Component[] { Gear<AcceleratorView>(map), Gear<DirectionalAcceleratorView>(map), Gear<CrystalView>(map), Gear<RebounderView>(map) };
            var triggers = views.Select(Triggers).ToArray();
            var ball = s.gameController.birthPointSphere.GetComponent<Rigidbody>();
            var at = default((int, float));
            // Effect count and rounded z speed at arrival; the assertion below expects 4 effects
            // and a speed of 56.
            s.gameController.onDestinationReached.AddListener(d => at = (s.effectManager.effectCount, Mathf.Round(ball.velocity.z)));

            // The preview runs at the ball's centre across the accelerator and ends at the directional one.
            Pointer.Aim(Vector3.forward);
            Assert.Equal(new[] { new Vector3(0, 0.5f, -9), new Vector3(0, 0.5f, -5), new Vector3(0, 0.5f, -3) }, Track());
            Pointer.Release();
            Host.RunSeconds(1);

            Assert.True(end.Value.success);
            Assert.Equal((1u, 70u), reached);
            Assert.Equal((4, 56f), at);
            // Single also fails if any of the four animators received more than one trigger.
            Assert.Equal(new[] { "Accelerate", "Accelerate", "PickedUp", "Rebound" }, triggers.Select(t => t.Single()));
            // Unity's == treats a destroyed object as null, so this checks that the picked
            // crystal's view was destroyed.
            Assert.True(views[2] == null);
            Assert.Equal((2, 1, 1, 2), (a.accelerator_Accelerate.playCount, a.crystal_PickedUp.playCount, a.rebounder_Rebound.playCount, a.simpleObject_Collide.playCount));
            Assert.Equal(7, Vibrations);
        }

        [Fact]
        public void EmitterAndPortalCarryTheBallAlongThePreviewedTrack()
        {
            // The second gear is rotated 90 degrees, which bends the previewed path toward +x at z
            // -2.
            var map = Play(G(0, 0, -6), G(6, 0, -2, 90), G(15, 5, -2), G(15, -5, 4), G(1, -1, 4));
            var emitter = Gear<Emitter>(map);
            var portals = map.root.GetComponentsInChildren<Portal>();

            Pointer.Aim(Vector3.forward);
            // The path runs to z -2, turns to +x until x 4, then jumps to x -3.9 at z 4, next to
            // the second portal, and ends at x -2.
            Assert.Equal(new[] { new Vector3(0, 0.5f, -6), new Vector3(0, 0.5f, -3), new Vector3(0, 0.5f, -2), new Vector3(4, 0.5f, -2), new Vector3(-3.9f, 0.5f, 4), new Vector3(-2, 0.5f, 4) },
                Track());
            Pointer.Release();
            Host.RunSeconds(2);

            Assert.True(end.Value.success);
            Assert.Equal(10u, reached.credits);
            Assert.Equal(new[] { "Activate", "Emit" }, Triggers(emitter));
            Assert.Equal((1, 1), (s.gameAudios.portal_Enter.playCount, s.gameAudios.portal_Exit.playCount));
        }

        [Fact]
        public void ATapTurnsTheRedirectorAndItSendsTheBallThatWay()
        {
            var map = Play(G(0, 0, -6), G(7, 0, 0), G(1, 5, 0));
            var redirector = Gear<Redirector>(map);
            var turns = new List<Redirector.Direction>();
            redirector.onDirectionChanged.AddListener(turns.Add);

            // Five taps give Right, Back, Left, Front and then Right again, so the fifth tap
            // completes a cycle of four and advances one step more.
            for (int i = 0; i < 5; i++)
                Host.Click(redirector.gameObject);
            Assert.Equal(new[] { Redirector.Direction.Right, Redirector.Direction.Back, Redirector.Direction.Left, Redirector.Direction.Front, Redirector.Direction.Right }, turns);
            Assert.Equal(5, s.gameAudios.redirector_ChangeDirection.playCount);

            Pointer.Aim(Vector3.forward);
            // Facing Right, the preview ends at x 4, just before the gear at x 5.
            Assert.Equal(new Vector3(4, 0.5f, 0), Track().Last());
            Pointer.Release();
            Host.RunSeconds(1);
            Assert.True(end.Value.success);
            Assert.Equal(new[] { "Activate", "Emit" }, Triggers(redirector));
        }

        [Fact]
        public void DuplicatorAddsABallBeyondItAndDominosPayOnce()
        {
            var map = Play(G(0, 0, -8), G(8, 0, -2), G(13, 0, 2), G(1, 0, 7));
            var dup = Gear<Duplicator>(map);
            // Count before the shot; the copy must add exactly one important rigidbody.
            var important = s.gameController.importantRigidbodies.Count;
            var original = s.gameController.birthPointSphere;
            GameObject copy = null;
            dup.onDuplicate.AddListener((a, b) => copy = b);

            Pointer.Shoot(Vector3.forward);
            // Waits up to 60 frames for the copy; if none comes, copy stays null and the position
            // read below throws.
            for (int i = 0; i < 60 && copy == null; i++)
                Host.RunFrames(1);
            Assert.Equal(important + 1, s.gameController.importantRigidbodies.Count);
            var at = copy.transform.position;
            Assert.Equal((0f, 0.5f), (at.x, at.y));
            // The copy appears just past the duplicator at z -2, between z -1.1 and -0.8.
            Assert.InRange(at.z, -1.1f, -0.8f);
            Assert.Equal(original.GetComponent<Rigidbody>().velocity, copy.GetComponent<Rigidbody>().velocity);
            Assert.Equal(new[] { "Duplicate" }, Triggers(dup));
            Assert.Equal(1, s.gameAudios.duplicator_Emit.playCount);
            Assert.Equal(2, s.effectManager.effectCount);
            Host.RunSeconds(1);

            Assert.True(end.Value.success);
            Assert.Equal(15u, reached.credits);
            Assert.Equal(3, s.gameAudios.domino_Collide.playCount);
            Assert.Equal(6, Vibrations);
        }

        [Fact]
        public void StopperHoldsTheBallUntilLaunchedAgainAndTheGeneratorEmits()
        {
            var map = Play(G(0, 0, -6), G(9, 0, 0), G(2, 0, 4, 90), G(1, 5, 4));
            var stopper = Gear<Stopper>(map);
            var emits = Triggers(Gear<SphereGeneratorView>(map));
            var ball = s.gameController.birthPointSphere;

            Pointer.Aim(Vector3.forward);
            // The preview stops at z -1, short of the stopper at z 0.
            Assert.Equal(new Vector3(0, 0.5f, -1), Track().Last());
            Pointer.Release();
            Host.RunSeconds(2);
            Assert.True(s.gameController.playing);
            // After two seconds the game is still running, with the ball held kinematic at the
            // stopper's centre and selected for the next launch.
            Assert.Equal(new Vector3(0, 0.5f, 0), ball.transform.position);
            Assert.True(ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Same(ball, Launcher.selected.targetRigidbody.gameObject);
            Assert.Equal(1, s.gameAudios.stopper_Stop.playCount);

            Pointer.Shoot(Vector3.forward, 3.1f, 3.3f);
            Host.RunSeconds(2);
            Assert.True(end.Value.success);
            Assert.Equal(new[] { "Activate", "Deactivate" }, Triggers(stopper));
            Assert.Equal(5u, reached.credits);
            Assert.Equal(new[] { "Emit" }, emits);
            // No SphereGenerator component remains under the map root once it has emitted.
            Assert.Empty(map.root.GetComponentsInChildren<SphereGenerator>());
        }

        [Fact]
        public void EffectsComeFromPoolsUpToTheCapAndReturnInTime()
        {
            Play(G(0, 0, -6), G(18, 0, -2), G(5, 0, 1));
            var effects = s.effectManager;
            // The cap is lowered to two live effects before the shot.
            effects.maximumEffectCount = 2;
            System.Func<TimedEffectController[]> live = Object.FindObjectsOfType<TimedEffectController>;

            Pointer.Shoot(Vector3.forward);
            // Waits up to 60 frames until two collision sounds have played.
            for (int i = 0; i < 60 && s.gameAudios.simpleObject_Collide.playCount < 2; i++)
                Host.RunFrames(1);
            Assert.Equal(2, effects.effectCount);
            var used = live();
            Assert.Equal(new[] { "CollisionEffect(Clone)", "LongSpreadEffect(Clone)" }, used.Select(e => e.name).OrderBy(n => n));
            Host.RunSeconds(0.5f);
            // Half a second later only the spread effect is still live, and half a second after
            // that none is.
            Assert.Equal(1, effects.effectCount);
            Assert.Equal("LongSpreadEffect(Clone)", live().Single().name);
            Host.RunSeconds(0.5f);
            Assert.Equal(0, effects.effectCount);
            Assert.Empty(live());
            // Effects that are no longer live sit under an object named "Pool [" plus their prefab
            // name; for example, CollisionEffect(Clone) sits under one starting with "Pool
            // [CollisionEffect".
            Assert.All(used, e => Assert.StartsWith("Pool [" + e.name.Replace("(Clone)", ""), e.transform.parent.name));
        }

        [Fact]
        public void TriggerGearsActOnTheirOwnTermsAndPayOnce()
        {
            var map = Play(G(0, 0, -8), G(21, -6, 0), G(10, -3, 0, 90), G(3, 0, 0), G(2, 3, 0), G(6, 6, 0, 180));
            Component acc = Gear<Accelerator>(map), dir = Gear<DirectionalAccelerator>(map), gen = Gear<SphereGenerator>(map), emitter = Gear<Emitter>(map);
            var stray = Stray(Vector3.forward);
            // The generator's held ball sits 0.5 above the generator; Single fails unless exactly
            // one Sphere is at that exact position.
            var held = map.root.GetComponentInChildren<SphereGenerator>().transform.position + new Vector3(0, 0.5f, 0);
            var genBall = Object.FindObjectsOfType<Sphere>().Single(b => b.transform.position == held).GetComponent<Rigidbody>();

            // The stray passes through the accelerator, directional accelerator and emitter with
            // its velocity unchanged.
            foreach (var gear in new[] { acc, dir, emitter })
                Enter(gear, stray);
            Assert.Equal(Vector3.forward, stray.velocity);
            var a = Ball(0, 8, new Vector3(0, 0, 4));
            var still = Ball(2, 8, Vector3.zero);
            var d = Ball(4, 8, new Vector3(0, 0, 4));
            // Ball a enters the accelerator twice and still enters it once; d enters the
            // directional accelerator twice.
            foreach (var (gear, ball) in new[] { (acc, a), (acc, a), (acc, still), (dir, d), (dir, d) })
                Enter(gear, ball);
            // Ball a speeds up once, from 4 to 44 along its motion; the still ball gets nothing;
            // d, on the gear rotated 90 degrees, gains 40 along x and keeps its z speed of 4.
            Assert.Equal((new Vector3(0, 0, 44), Vector3.zero, new Vector3(40, 0, 4)), (R(a.velocity), still.velocity, R(d.velocity)));
            // The total expected after all the repeated entries on both pads.
            Assert.Equal(20u, s.gameController.credits);

            Enter(Gear<Crystal>(map), stray);
            Enter(Gear<Crystal>(map), a);
            // The stray is ignored; ball a picks up the crystal, and credits go from 20 to 60.
            Assert.Equal((1u, 60u), (s.gameController.pickedCrystals, s.gameController.credits));

            // The ground is offered first, then the held ball; only the held ball's state is
            // checked.
            Enter(gen, s.ground.transform);
            Enter(gen, genBall);
            Assert.True(genBall.isKinematic);
            Enter(gen, stray);
            Enter(gen, a);
            // Ball e1 enters the emitter first and is held kinematic; e2 enters while e1 is held
            // and keeps moving as before.
            var e1 = Ball(6, 8, new Vector3(0, 0, 6));
            var e2 = Ball(6, 8, new Vector3(0, 0, 6));
            Enter(emitter, e1);
            Enter(emitter, e2);
            Assert.True(e1.isKinematic);
            Assert.Equal((false, new Vector3(0, 0, 6)), (e2.isKinematic, e2.velocity));
            Host.RunSeconds(0.4f);
            // After 0.4 s the generator's ball moves at 5 along z, and e1 leaves the emitter,
            // which is rotated 180 degrees, at speed 6 toward -z.
            Assert.Equal((new Vector3(0, 0, 5), new Vector3(0, 0, -6)), (R(genBall.velocity), R(e1.velocity)));
            Assert.Equal(75u, s.gameController.credits);
        }

        [Fact]
        public void CollisionGearsTakeTheFirstPlayerBallOnly()
        {
            var map = Play(G(0, 0, -8), G(1, -6, 0), G(1, 6, 0), G(12, -3, 4), G(4, 3, 4), G(17, 0, 4));
            var rebounder = Gear<Rebounder>(map);
            // With a multiplier of 1.5, the launch speed 8 becomes the 12 asserted below for both
            // balls.
            rebounder.velocityMultiplier = 1.5f;
            var arrived = 0;
            s.gameController.onDestinationReached.AddListener(dd => arrived++);
            var v = new Vector3(0, 0, 8);

            // The balls first and second head for the destination at x -6; the stray heads for the
            // one at x 6.
            var first = Ball(-6, -3, v);
            var second = Ball(-6, -5, v);
            var stray = Stray(v);
            stray.transform.position = new Vector3(6, 0.5f, -3);
            var r1 = Ball(3, 1, v);
            var r2 = Ball(3, -1, v);
            var portalled = Ball(0, 1, v);
            var domino = Ball(-3, 1, v);
            Host.RunSeconds(0.5f);

            Assert.Equal(1, arrived);
            // Only the first ball counts: it is destroyed on arrival, second still exists, and
            // only one arrival is recorded.
            Assert.True(first == null && second != null);
            // The stray never counts, so the destination at x 6 is still waiting.
            Assert.Single(s.gameController.remainingDestinations);
            Assert.Equal((12f, 12f), (r1.velocity.z, r2.velocity.z));
            Assert.Equal(10u, s.gameController.credits);
            // Neither a portal entry nor a domino collision sounded for these balls.
            Assert.Equal(0, s.gameAudios.portal_Enter.playCount + s.gameAudios.domino_Collide.playCount);
            Assert.Equal(new Vector3(0, 0.5f, 5), R(portalled.transform.position));
        }

        [Fact]
        public void AReplayedMapNeedsEveryDestinationAgain()
        {
            Play(G(0, 0, -8), G(1, -6, 0), G(1, 6, 0));
            // Aborting and restarting the map must leave both destinations needed again.
            s.gameController.AbortGame();
            s.gameController.StartGame();
            Ball(-6, -3, new Vector3(0, 0, 8));
            Host.RunSeconds(0.5f);
            // One of the two destinations is reached, so the game keeps running.
            Assert.True(s.gameController.playing);
            Ball(6, -3, new Vector3(0, 0, 8));
            Host.RunSeconds(0.5f);
            Assert.True(end.Value.success);
        }
    }
}

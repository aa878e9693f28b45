/*
 * Puts the player into one special movement state at a time inside Level1 and checks how that
 * state takes control from PlayerDot and gives it back. StartLevel swaps the registered Level1
 * build for one that builds the level, finds the Player and then runs a callback. The callback
 * adds what the state needs: a boat with parts that can break off, a slide area, a block to grab,
 * a drop with a Fall switch, a ledge or two kites. Tests step the loop frame by frame, press keys
 * through Input.SetKey and assert positions, velocities, animator states and the static flags that
 * Dispose clears.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// Level1 from the start's scenes, with what a level's scene file adds for one state.
    public abstract class LevelStateTest : GameTest {
        /// <summary>
        /// Set inside the scene callback, so it stays null until StartLevel's scene has been built.
        /// </summary>
        protected GameObject player;

        protected void StartLevel(Action extra) {
            // The level is built first and the player found before extra runs, so extra can use
            // player and the level's objects.
            SceneManager.Register("Level1", 2, () => { Scenes.Level1(); player = GameObject.Find("Player"); extra(); });
            SceneManager.Start("Level1");
        }

        public override void Dispose() {
            // These statics outlive the scene, so a test that stops the camera or starts the
            // wobble would otherwise pass it on to the next test.
            CameraMovement.stop = false;
            Camera3D.wobble = false;
            base.Dispose();
        }

        /// <summary>
        /// Steps 1/60 s frames until done holds or the time runs out, then checks done once more:
        /// with seconds 0.1 that is about 6 frames. Callers must assert the result, because the
        /// loop alone never fails.
        /// </summary>
        protected static bool Until(Func<bool> done, float seconds) {
            for (float t = 0f; t < seconds && !done(); t += 1f / 60f) PlayerLoop.Frame();
            return done();
        }

        /// <summary>
        /// Tolerance is 0.01 units of distance, and both vectors go into the failure message.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual) {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
        }

        /// <summary>
        /// SetParent with false keeps the local values, so localPosition is relative to the parent
        /// and the child takes on its scale; the scaled ledge and kites rely on this for their line
        /// ends.
        /// </summary>
        protected static GameObject Child(string name, Transform parent, Vector3 localPosition) {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }
    }

    public class BoatStateTests : LevelStateTest {
        PlayerBoat boat;
        Detach[] parts;
        AudioSource source;
        Animator anim;
        /// <summary>
        /// Two distinct one-second mono clips, so the tests can tell which one BoatSound put on the
        /// source.
        /// </summary>
        AudioClip hitClip = AudioClip.Create("hit", 44100, 1, 44100, false), sinkClip = AudioClip.Create("sink", 44100, 1, 44100, false);

        /// Water on layer 14 that the screen centre's ray meets ahead of the boat, and the boat with two parts to lose.
        void Boat() {
            // The water is the only object on layer 14, which is the layer in boat.mask.
            Box("Water", new Vector3(0f, -0.5f, 10f), new Vector3(40f, 1f, 40f), layer: 14, trigger: true);
            var go = Box("Boat", new Vector3(0f, 0f, 3f), new Vector3(1f, 0.5f, 2f), trigger: true);
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<MeshRenderer>();
            source = go.AddComponent<AudioSource>();
            var sound = go.AddComponent<BoatSound>();
            sound.collisionSound = hitClip;
            sound.collisionDeathSound = sinkClip;
            go.AddComponent<BoatSpinning>();
            anim = go.AddComponent<Animator>();
            // Two parts 0.8 units either side of the boat, kinematic triggers with
            // RepositionOnDeath set to local; the first test expects both attached again after
            // respawn.
            parts = new Detach[2];
            for (int i = 0; i < 2; i++) {
                GameObject part = Child("Part " + i, go.transform, new Vector3(i == 0 ? -0.8f : 0.8f, 0f, 0f));
                part.AddComponent<Rigidbody>().isKinematic = true;
                var box = part.AddComponent<BoxCollider>();
                box.size = new Vector3(0.2f, 0.2f, 0.2f);
                box.isTrigger = true;
                part.AddComponent<RepositionOnDeath>().local = true;
                parts[i] = part.AddComponent<Detach>();
                parts[i].triggerByGround = false;
            }
            boat = go.AddComponent<PlayerBoat>();
            // Only layer 14 is in the mask, so only the water box can match it.
            boat.mask = 1 << 14;
            boat.speed = 2f;
            // Two lives match the two parts, and the 1 s immunity is the gap the first test waits
            // out before the second hit.
            boat.inmuneTime = 1f;
            boat.boatLife = 2;
            boat.boatModels = new Renderer[] { go.GetComponent<MeshRenderer>() };
            boat.boatParts = parts;
            boat.anim = anim;
            boat.delayStopSound = 3f;
        }

        /// <summary>
        /// Number of parts that have broken off: 0 at the start and after respawn, 2 once the boat
        /// sinks.
        /// </summary>
        int Detached() { return Array.FindAll(parts, p => p.detached).Length; }
        /// <summary>
        /// Short name hash of the base layer's current state, compared with boat.crash, sinkCrash,
        /// sinkTwist and idle.
        /// </summary>
        int State() { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash; }

        [Fact]
        public void EachHitCostsAPartAndAnotherStillTouchingAfterImmunitySinksTheBoatUntilRespawn() {
            StartLevel(() => {
                Boat();
                // The boat's front is at z 4 and the rock's near face at z 6, so at speed 2 along
                // z the first hit comes after about a second, within the 2 s wait.
                Box("Rock", new Vector3(0f, 0f, 9f), new Vector3(4f, 2f, 6f));
            });
            Assert.True(Until(() => Detached() > 0, 2f));
            Assert.Equal(1, Detached());
            // A part that breaks off is moved out from under the boat's transform.
            Assert.NotSame(boat.transform, Array.Find(parts, p => p.detached).transform.parent);
            Assert.Same(hitClip, source.clip);
            Assert.True(source.isPlaying);
            Assert.Equal(boat.crash, State());

            // Over the next 0.9 s, still inside the 1 s immunity, the model must be hidden in at
            // least one frame and no second part may break off.
            bool blinked = false;
            for (float t = 0f; t < 0.9f; t += 1f / 60f) {
                PlayerLoop.Frame();
                blinked |= !boat.boatModels[0].enabled;
            }
            Assert.True(blinked);
            Assert.Equal(1, Detached());

            // The boat still touches the rock, so the second hit follows about 0.1 s after
            // immunity ends, within the 0.3 s allowed.
            Assert.True(Until(() => Detached() == 2, 0.3f));
            Assert.Same(sinkClip, source.clip);
            Assert.Equal(boat.sinkCrash, State());
            Assert.True(CameraMovement.stop);
            Vector3 sunk = boat.transform.position;
            // The sunk boat stays in place and no death is counted for 4 s; the death arrives only
            // in the following 1.6 s.
            PlayerLoop.Run(4f);
            Assert.Equal(sunk, boat.transform.position);
            Assert.Equal(0, EndLevel.DeathCount);

            PlayerLoop.Run(1.6f);
            Assert.Equal(1, EndLevel.DeathCount);
            Assert.Equal(0, Detached());
            // After respawn the boat is back behind its starting z of 3, with both parts on, the
            // idle state and the camera moving again.
            Assert.True(boat.transform.position.z < 2f);
            Assert.Equal(boat.idle, State());
            Assert.False(CameraMovement.stop);
        }

        [Fact]
        public void BoatSwitchedOnByAnActivatorKeepsTakingHitsOnceEveryPartIsGone() {
            StartLevel(() => {
                Boat();
                // The boat begins disabled and only the player touching the activator above the
                // start switches it on.
                boat.enabled = false;
                Box("Rock", new Vector3(0f, 0f, 9f), new Vector3(4f, 2f, 6f));
                GameObject go = Box("Boat Activator", new Vector3(0f, 1f, 0f), Vector3.one, trigger: true);
                var activator = go.AddComponent<ObjectActivatorController>();
                activator.isPlayerActivable = true;
                activator.activableObjects = new[] { boat.gameObject };
            });
            // Ten lives and two parts: the third hit finds no part left to lose.
            var run = new System.Threading.Thread(() => PlayerLoop.Run(4f)) { IsBackground = true };
            run.Start();
            Assert.True(run.Join(TimeSpan.FromSeconds(60)));
            Assert.True(boat.enabled);
            // After 4 s both parts are gone, yet the boat is still on and the camera has not been
            // stopped.
            Assert.Equal(2, Detached());
            Assert.False(CameraMovement.stop);
        }

        [Fact]
        public void WhirlpoolSinksTheBoatSilentlyAndSpinsItRoundThePivotUntilRespawn() {
            Whirlpool whirlpool = null;
            StartLevel(() => {
                Boat();
                // Same footprint as the rock in the first test, but a trigger on layer 16.
                GameObject go = Box("Whirlpool", new Vector3(0f, 0f, 9f), new Vector3(4f, 2f, 6f), layer: 16, trigger: true);
                go.AddComponent<Animator>();
                whirlpool = go.AddComponent<Whirlpool>();
                whirlpool.pivot = Child("Pivot", go.transform, Vector3.zero).transform;
                whirlpool.boatParent = Child("Boat Parent", whirlpool.pivot, Vector3.zero).transform;
                // Lerp sits 2 units in front of the pivot along z; the boat later circles the
                // pivot at that 2-unit radius.
                whirlpool.lerpTransform = Child("Lerp", go.transform, new Vector3(0f, 0f, -2f)).transform;
            });
            Assert.True(Until(() => State() == boat.sinkTwist, 2f));
            Assert.Equal(Animator.StringToHash("Boat Position"), whirlpool.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            // No clip was set, so the whirlpool sinking makes no sound and no part breaks off.
            Assert.Null(source.clip);
            Assert.Equal(0, Detached());
            Assert.True(CameraMovement.stop);

            PlayerLoop.Run(1f);
            Assert.Same(whirlpool.boatParent, boat.transform.parent);
            // Two samples 0.25 s apart, both 2 units from the pivot; an angle of 40 to 50 degrees
            // between them is roughly 180 degrees of spin per second.
            Vector3 a = boat.transform.position - whirlpool.pivot.position;
            PlayerLoop.Run(0.25f);
            Vector3 b = boat.transform.position - whirlpool.pivot.position;
            Assert.Equal(2f, a.magnitude, 2);
            Assert.Equal(2f, b.magnitude, 2);
            Assert.InRange(Vector3.Angle(a, b), 40f, 50f);

            // After respawn the boat has no parent, spinning is off and the camera moves again.
            PlayerLoop.Run(5f);
            Assert.Equal(1, EndLevel.DeathCount);
            Assert.Null(boat.transform.parent);
            Assert.False(boat.GetComponent<BoatSpinning>().enabled);
            Assert.False(CameraMovement.stop);
        }
    }

    public class SlideStateTests : LevelStateTest {
        [Fact]
        public void SlideAreaCarriesThePlayerAgainstItsRightUntilAJumpLeavesItAndPlayerDotTakesOver() {
            StartLevel(() => {
                GameObject area = Box("Slide Area", new Vector3(0f, 0.5f, 0f), new Vector3(6f, 2f, 3f), trigger: true);
                area.tag = "Slide";
                // The area is turned 180 degrees on y, and the test expects the player to face -x
                // while it is carried toward +x.
                area.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                // The mask covers every layer except 9.
                player.AddComponent<Slide>().mask = ~(1 << 9);
                // Disabled so that the player entering the Slide-tagged area is what turns it on.
                player.GetComponent<Slide>().enabled = false;
            });
            Slide slide = player.GetComponent<Slide>();
            Animator anim = player.GetComponent<Animator>();
            Rigidbody rig = player.GetComponent<Rigidbody>();
            Assert.True(Until(() => slide.enabled, 0.1f));
            Assert.False(PlayerDot.instance.enabled);
            Assert.True(anim.GetBool(PlayerDot.HashPara.slide));
            Assert.Equal(-1f, player.transform.forward.x, 3);

            PlayerLoop.Run(0.2f);
            // The slide holds a speed of 9.81 along x: after 0.2 s that is about 1.96 units,
            // inside the 1.5 to 2 range, with the player kept at y 0.
            Assert.Equal(9.81f, rig.velocity.x, 2);
            Assert.InRange(player.transform.position.x, 1.5f, 2f);
            Assert.Equal(0f, player.transform.position.y, 2);

            // Space is held for one frame only; the jump gives 8 to 12 upward while the sideways
            // speed carries on and the slide flag clears.
            Input.SetKey(KeyCode.Space, true);
            PlayerLoop.Frame();
            Input.SetKey(KeyCode.Space, false);
            PlayerLoop.Run(0.05f);
            Assert.InRange(rig.velocity.y, 8f, 12f);
            Assert.Equal(9.81f, rig.velocity.x, 2);
            Assert.False(anim.GetBool(PlayerDot.HashPara.slide));

            // Once it is off the slide the state turns itself off and PlayerDot resumes, with the
            // player still above y 0.5.
            Assert.True(Until(() => !slide.enabled, 0.5f));
            Assert.True(PlayerDot.instance.enabled);
            Assert.False(anim.GetBool(PlayerDot.HashPara.customState));
            Assert.True(player.transform.position.y > 0.5f);
        }
    }

    public class FindStateTests : LevelStateTest {
        [Fact]
        public void FindClipEndingAfterTheStateLeftTheTreasureAreaKeepsTheFindAndThrowsNothing() {
            var exceptions = new System.Collections.Generic.List<string>();
            // Keeps only log entries of type Exception, so a throw in any component during the
            // test shows up in the final check.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;
            try {
                // At x 17.6 the test expects the player to be inside Level1's treasure area, so
                // the Find state starts within 0.2 s and ends within 0.2 s more.
                StartLevel(() => player.transform.position = new Vector3(17.6f, 0f, 0f));
                Find find = player.GetComponent<Find>();
                Assert.True(Until(() => find.enabled, 0.2f));
                Assert.True(Until(() => !find.enabled, 0.2f));
                Assert.Equal("1/1", EndLevel.instance.prizes.text);
                // The find clip's end event comes once the state has left the area.
                player.SendMessage("FindAnimationCompleted", 0);
                // The late event must neither change the prize count nor throw.
                Assert.Equal("1/1", EndLevel.instance.prizes.text);
                Assert.Empty(exceptions);
            } finally { Application.logMessageReceived -= log; }
        }
    }

    public class PushPullStateTests : LevelStateTest {
        [Fact]
        public void GrabbedBlockMovesWithThePlayerBothWaysStopsAtItsEndAndReturnsWhenLetGo() {
            Mechanism mechanism = null;
            StartLevel(() => {
                GameObject block = Box("Magdalena", new Vector3(1.5f, 0.55f, 0f), Vector3.one);
                block.AddComponent<Rigidbody>().isKinematic = true;
                mechanism = block.AddComponent<Mechanism>();
                // The end point is 2 units right of the block, so the block's limit is x 3.5.
                mechanism.endTransform = Child("EndPoint", block.transform, new Vector3(2f, 0f, 0f)).transform;
                mechanism.returnDelay = 0.5f;
                mechanism.returnSpeed = 2f;
                GameObject zone = Child("Grab Area", block.transform, Vector3.zero);
                zone.tag = "PushPull";
                var box = zone.AddComponent<BoxCollider>();
                // The grab zone is 3.5 wide around the block at x 1.5, covering x -0.25 to 3.25.
                box.size = new Vector3(3.5f, 2f, 3f);
                box.isTrigger = true;
                zone.AddComponent<PullPushArea>();
                player.AddComponent<PushPull>().enabled = false;
            });
            PushPull state = player.GetComponent<PushPull>();
            Transform block = mechanism.transform;
            float Gap() { return block.position.x - player.transform.position.x; }
            // Let the level settle for 0.2 s, then a single frame with E held must switch from
            // PlayerDot to PushPull.
            PlayerLoop.Run(0.2f);
            Input.SetKey(KeyCode.E, true);
            PlayerLoop.Frame();
            Assert.True(state.enabled);
            Assert.False(PlayerDot.instance.enabled);

            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(0.5f);
            // Half a second of right moves the block 0.8 to 1.1 units while the gap stays at
            // exactly 1.5, so player and block move as one.
            Assert.InRange(block.position.x, 2.3f, 2.6f);
            Assert.Equal(1.5f, Gap(), 3);
            Input.SetKey(KeyCode.RightArrow, false);
            Input.SetKey(KeyCode.LeftArrow, true);
            PlayerLoop.Run(0.25f);
            // Pulling left for 0.25 s brings the block back with the same 1.5 gap.
            Assert.InRange(block.position.x, 1.8f, 2.2f);
            Assert.Equal(1.5f, Gap(), 3);
            Input.SetKey(KeyCode.LeftArrow, false);

            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(1.5f);
            // Holding right stops the block at its end, x 3.5, with the player at about 2, still
            // 1.5 behind it.
            Assert.True(mechanism.isAtLimit);
            Assert.Equal(3.5f, block.position.x, 3);
            Assert.InRange(player.transform.position.x, 1.9f, 2.1f);
            Input.SetKey(KeyCode.RightArrow, false);

            // Letting go of E hands control back to PlayerDot in one frame and releases the block.
            Input.SetKey(KeyCode.E, false);
            PlayerLoop.Frame();
            Assert.False(state.enabled);
            Assert.True(PlayerDot.instance.enabled);
            Assert.False(mechanism.isGrabbed);
            // The 0.5 s return delay keeps the block at its end for the first 0.4 s; at return
            // speed 2 the 2 units back take about 1 s, finished within the next 1.2 s, after which
            // the mechanism is disabled.
            PlayerLoop.Run(0.4f);
            Assert.Equal(3.5f, block.position.x, 3);
            PlayerLoop.Run(1.2f);
            Assert.Equal(1.5f, block.position.x, 3);
            Assert.False(mechanism.enabled);
        }
    }

    public class DizzyStateTests : LevelStateTest {
        ParticleSystem wobble;

        /// <summary>
        /// Holds right and C together for the given time, then releases both.
        /// </summary>
        void Roll(float seconds) {
            Input.SetKey(KeyCode.RightArrow, true);
            Input.SetKey(KeyCode.C, true);
            PlayerLoop.Run(seconds);
            Input.SetKey(KeyCode.RightArrow, false);
            Input.SetKey(KeyCode.C, false);
        }

        [Fact]
        public void ThreeChainedRollsMakeThePlayerDizzyTwoDoNotEvenTwiceAndADizzyPlayerCannotRoll() {
            StartLevel(() => {
                player.transform.position = new Vector3(-2.5f, 0f, 0f);
                wobble = player.GetComponent<PlayerDot>().wobbleParticle;
            });
            Animator anim = player.GetComponent<Animator>();
            PlayerLoop.Run(0.2f);
            // Twice, about a second of rolling and a second of rest must leave the roll over with
            // no dizziness, so separate rolls do not add up.
            for (int i = 0; i < 2; i++) {
                Roll(1.05f);
                PlayerLoop.Run(1f);
                Assert.False(PlayerDot.instance.IsRolling);
                Assert.False(Camera3D.wobble);
                Assert.False(wobble.isPlaying);
            }

            // Rolling for 1.95 s keeps the player rolling with no wobble yet; within 0.8 s the
            // camera wobble, the particle and the wobble animator state begin.
            Roll(1.95f);
            Assert.True(PlayerDot.instance.IsRolling);
            Assert.False(Camera3D.wobble);
            PlayerLoop.Run(0.8f);
            Assert.True(Camera3D.wobble);
            Assert.True(wobble.isPlaying);
            Assert.Equal(PlayerDot.HashPara.wobble, anim.GetCurrentAnimatorStateInfo(0).shortNameHash);

            // While dizzy, holding the roll keys for 0.3 s does not start a roll.
            Input.SetKey(KeyCode.RightArrow, true);
            Input.SetKey(KeyCode.C, true);
            PlayerLoop.Run(0.3f);
            Assert.False(PlayerDot.instance.IsRolling);
        }
    }

    public class FallStateTests : LevelStateTest {
        Fall fall;
        ParticleSystem wobble;

        /// The player drops in from above the start; a switch at the top of the drop hands it to the Fall state.
        void Drop() {
            StartLevel(() => {
                player.transform.position = new Vector3(0f, 6f, 0f);
                wobble = player.GetComponent<PlayerDot>().wobbleParticle;
                // Fall begins disabled with dizziness after landing on; the switch box spans y 6
                // to 8, so the player starts inside it and the switch enables Fall.
                fall = player.AddComponent<Fall>();
                fall.enabled = false;
                fall.dizzyAfterFall = true;
                GameObject top = Box("Drop Top", new Vector3(0f, 7f, 0f), new Vector3(2f, 2f, 3f), trigger: true);
                top.AddComponent<Switch>();
                var on = top.AddComponent<ActivateObject>();
                on.activableObjects = new GameObject[0];
                on.activableComponents = new MonoBehaviour[] { fall };
            });
        }

        [Fact]
        public void FallStatePullsAtFourGravitiesTurnsToTheCameraAndSteersSidewaysInItsPlane() {
            Drop();
            Rigidbody rig = player.GetComponent<Rigidbody>();
            Assert.True(Until(() => fall.enabled && !PlayerDot.instance.enabled, 0.1f));
            Assert.True(player.GetComponent<Animator>().GetBool(PlayerDot.HashPara.fall));
            PlayerLoop.Run(0.1f);
            float v = rig.velocity.y;
            PlayerLoop.Run(0.2f);
            // Change in vertical speed over 0.2 s divided by 0.2 gives the acceleration, which
            // must round to -39, four times 9.81 (-39.24).
            Assert.Equal(-4f * 9.81f, (rig.velocity.y - v) / 0.2f, 0);

            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(0.2f);
            Input.SetKey(KeyCode.RightArrow, false);
            // Steering right for 0.2 s moves the player 1.6 to 2.2 along x while z stays 0; after
            // landing it faces -z at y 0.
            Assert.InRange(player.transform.position.x, 1.6f, 2.2f);
            Assert.Equal(0f, player.transform.position.z, 3);
            PlayerLoop.Run(0.3f);
            Assert.Equal(-1f, player.transform.forward.z, 2);
            Assert.Equal(0f, player.transform.position.y, 2);
        }

        [Fact]
        public void FallingPlayerSteeredLeftStopsAtAWall() {
            Drop();
            // The wall's right face is at x -1, so steering left leaves the player's centre 0.5 to
            // 0.7 units from it.
            Box("Wall", new Vector3(-1.5f, 3f, 0f), new Vector3(1f, 8f, 3f));
            Assert.True(Until(() => fall.enabled, 0.1f));
            Input.SetKey(KeyCode.LeftArrow, true);
            PlayerLoop.Run(0.3f);
            Input.SetKey(KeyCode.LeftArrow, false);
            Assert.InRange(player.transform.position.x, -0.5f, -0.3f);
        }

        [Fact]
        public void DizzinessDueAfterAFallIsCalledOffWhenThePlayerRespawnsFirst() {
            Drop();
            Assert.True(Until(() => fall.enabled && player.transform.position.y < 0.01f, 1.5f));
            // Disabling Fall after landing is what schedules StartWobble, since dizzyAfterFall is
            // on.
            fall.enabled = false;
            Assert.True(PlayerDot.instance.IsInvoking("StartWobble"));
            PlayerLoop.Run(1f);
            // Killed one second into the delay: after respawn StartWobble is no longer pending,
            // and 4 s later there is still no wobble.
            PlayerDot.instance.SendMessage("PlayerKilled");
            PlayerLoop.Run(1.5f);
            Assert.Equal(1, EndLevel.DeathCount);
            Assert.False(PlayerDot.instance.IsInvoking("StartWobble"));
            PlayerLoop.Run(4f);
            Assert.False(Camera3D.wobble);
            Assert.False(wobble.isPlaying);
        }
    }

    public class ClimbStateTests : LevelStateTest {
        [Fact]
        public void ClimbEnteredOnTheGroundLaunchesThePlayerUpToTheLedgeAboveItsHands() {
            Climb climb = null;
            Platform ledge = null;
            StartLevel(() => {
                GameObject go = Box("Ledge", new Vector3(0f, 2.5f, 0f), Vector3.one, trigger: true);
                go.transform.localScale = new Vector3(2f, 1f, 1f);
                // With the x scale of 2 the line ends sit at x -1 and 1, both at y 3.
                Child("LineOrigin", go.transform, new Vector3(-0.5f, 0.5f, 0f));
                Child("LineEnd", go.transform, new Vector3(0.5f, 0.5f, 0f));
                ledge = go.AddComponent<Platform>();
                ledge.graphics = new GameObject[0];
                ledge.nextPlatform = new Platform[0];
                climb = player.AddComponent<Climb>();
                climb.enabled = false;
                // The hands start 1.8 above the feet, below the line at y 3, so the climb has to
                // lift the player about 1.2 before it can grab.
                climb.lookTransform = new[] { Child("Hands", player.transform, new Vector3(0f, 1.8f, 0f)).transform };
                GameObject start = Box("Climb Start", new Vector3(0f, 1f, 0f), Vector3.one, trigger: true);
                start.AddComponent<Switch>();
                var on = start.AddComponent<ActivateObject>();
                on.activableObjects = new GameObject[0];
                on.activableComponents = new MonoBehaviour[] { climb };
            });
            Assert.True(Until(() => climb.enabled, 0.1f));
            // When Climb turns on the player is still on the ground at y 0.
            Assert.Equal(0f, player.transform.position.y, 2);
            Assert.True(Until(() => climb.grabbed, 1f));
            Assert.Same(ledge, PlayerDot.instance.platform);
            Assert.Equal(3f, climb.lookTransform[0].position.y, 1);
        }
    }

    public class KiteStateTests : LevelStateTest {
        KiteState kite;

        /// <summary>
        /// A thin trigger platform whose line runs across its full width, scaled by width, with a
        /// KiteController.
        /// </summary>
        static Platform Kite(string name, Vector3 position, float width) {
            GameObject go = Box(name, position, new Vector3(1f, 0.2f, 1f), trigger: true);
            go.transform.localScale = new Vector3(width, 1f, 1f);
            Child("LineOrigin", go.transform, new Vector3(-0.5f, 0f, 0f));
            Child("LineEnd", go.transform, new Vector3(0.5f, 0f, 0f));
            Platform p = go.AddComponent<Platform>();
            p.graphics = new GameObject[0];
            p.nextPlatform = new Platform[0];
            go.AddComponent<KiteController>();
            return p;
        }

        /// The character model the kite turns sideways comes from the model selector, as in every level.
        void Model() {
            GameObject prefab = new GameObject("Chack");
            prefab.transform.position = new Vector3(0f, -50f, 0f);
            Child("Body", prefab.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
            LookTransform look = prefab.AddComponent<LookTransform>();
            // Six slots, of which only the first is filled, with the Body child.
            look.transforms = new Transform[6];
            look.transforms[0] = prefab.transform.GetChild(0);
            var selector = Child("Model Selector", player.transform, Vector3.zero).AddComponent<ModelSelectorSystem>();
            selector.useModelSelectorSystem = true;
            selector.loadSelectedCharacter = false;
            selector.models = new[] { prefab };
            selector.avatars = new[] { new Avatar() };
            selector.controllers = new[] { player.GetComponent<Animator>().runtimeAnimatorController };
            selector.modelMaterial = new[] { new Material((Shader)null) };
        }

        [Fact]
        public void RiderSteersItsKiteJumpsOffAndLandsOnTheKiteBelowOnScreen() {
            Platform a = null, b = null;
            StartLevel(() => {
                Model();
                a = Kite("Kite A", new Vector3(0f, 3f, 0f), 1f);
                // Kite B spans x 2 to 5; the rider is expected 0.5 above each kite's centre, at
                // (0, 3.5) on A and (3.5, 2) on B.
                b = Kite("Kite B", new Vector3(3.5f, 1.5f, 0f), 3f);
                kite = player.AddComponent<KiteState>();
                kite.enabled = false;
                kite.firstKite = a;
                kite.lookTransform = player.transform;
                GameObject start = Box("Kite Start", new Vector3(0f, 1f, 0f), Vector3.one, trigger: true);
                start.AddComponent<Switch>();
                var on = start.AddComponent<ActivateObject>();
                on.activableObjects = new GameObject[0];
                on.activableComponents = new MonoBehaviour[] { kite };
            });
            Animator anim = player.GetComponent<Animator>();
            Assert.True(Until(() => kite.enabled && !PlayerDot.instance.enabled, 0.1f));
            Near(new Vector3(0f, 3.5f, 0f), player.transform.position);
            Assert.Same(a, PlayerDot.instance.platform);
            Assert.True(anim.GetBool(PlayerDot.HashPara.kite));

            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(0.5f);
            Input.SetKey(KeyCode.RightArrow, false);
            PlayerLoop.Run(0.05f);
            // Half a second of right yaws kite A by 18 to 21 degrees while the rider stays in
            // place, and the yaw holds once the key is let go.
            Assert.InRange(a.transform.eulerAngles.y, 18f, 21f);
            Near(new Vector3(0f, 3.5f, 0f), player.transform.position);
            float yaw = a.transform.eulerAngles.y;
            PlayerLoop.Run(0.2f);
            Assert.Equal(yaw, a.transform.eulerAngles.y);

            Input.SetKey(KeyCode.Space, true);
            PlayerLoop.Frame();
            Input.SetKey(KeyCode.Space, false);
            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(0.1f);
            // One frame of Space launches the rider upward faster than 5, and right is held on
            // through the flight.
            Assert.True(player.GetComponent<Rigidbody>().velocity.y > 5f);
            Assert.False(anim.GetBool(PlayerDot.HashPara.onGround));
            Assert.True(Until(() => PlayerDot.instance.platform == b, 1.5f));
            // Landing on B leaves A's yaw unchanged and sets the ground flag again.
            Assert.Equal(yaw, a.transform.eulerAngles.y);
            Assert.True(anim.GetBool(PlayerDot.HashPara.onGround));
            PlayerLoop.Run(0.3f);
            // Right is still held, so B now yaws as A did while the rider rests on it.
            Assert.True(b.transform.eulerAngles.y > 5f);
            Near(new Vector3(3.5f, 2f, 0f), player.transform.position);
        }
    }
}

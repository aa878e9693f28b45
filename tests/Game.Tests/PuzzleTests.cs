/*
 * Builds small puzzle scenes in code and steps the game loop to check how pads, movers, levers,
 * collapsing tiles, fountains, connectors, wind and breakable walls behave over time and after a
 * respawn. Each test assembles its objects inside PlayerLoop.Deferred. The objects are used right
 * after that call returns, so the block has run by then. The test then advances simulated time
 * with PlayerLoop.Run and asserts on positions, flags and animation indices at chosen moments. A
 * respawn happens exactly where a test sends RespawnList to an object carrying a disabled Respawn.
 * The shared builders fill the class fields that the tests later read.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class PuzzleTests : GameTest {
        /// <summary>
        /// Filled by BuildActivatorScene and read by the two activator tests once the deferred
        /// block has run.
        /// </summary>
        GameObject player, crate, bridge;
        ObjectActivatorController activator;
        /// <summary>
        /// Filled by BuildConnectionScene; turned is the snap point rotated a quarter turn about y.
        /// </summary>
        Connector connector;
        Connection turned;

        /// The player's object carries Respawn; its update is off (it needs PlayerDot), its list is the game's.
        internal static GameObject RespawnHolder() {
            var holder = new GameObject("Player");
            holder.AddComponent<Respawn>().enabled = false;
            return holder;
        }
        /// <summary>
        /// SendMessage calls a method named RespawnList on the holder's components by name, which
        /// is how the tests fire one respawn at a chosen point between Run calls.
        /// </summary>
        internal static void RunRespawnList(GameObject holder) { holder.SendMessage("RespawnList"); }

        /// <summary>
        /// The tests read currentAnimation as an index into states, so index 0 is the first name
        /// given; the step-list test checks that index 0 plays the state named first.
        /// </summary>
        static AnimableObject Animable(string name, params string[] states) {
            var go = new GameObject(name);
            go.AddComponent<Animator>();
            var a = go.AddComponent<AnimableObject>();
            a.animationsNameOrder = states;
            return a;
        }

        /// The main camera at z -10 looking along z, and the start's player standing on a floor out of the way.
        static void CameraAndPlayer() {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            cam.AddComponent<Camera>();
            // The floor is centred at y -0.5 with a height of 1, so its top is at y 0. The player
            // stands on it 30 units to the left, clear of the objects the tests place near the
            // origin.
            Box("Player Floor", new Vector3(-30f, -0.5f, 0f), new Vector3(4f, 1f, 4f));
            Scenes.Player(new Vector3(-30f, 0f, 0f));
        }

        /// <summary>
        /// The pad is a trigger at the origin and the crate starts 3 units above it, so gravity
        /// brings the crate into the trigger. The bridge 10 units to the right is kinematic until
        /// FallingPlatform drops it once fallStartDelay has passed after activation. isRespawnable
        /// lets RespawnList reset the pad.
        /// </summary>
        void BuildActivatorScene() {
            PlayerLoop.Deferred(() => {
                player = RespawnHolder();
                Box("Floor", new Vector3(0f, -1f, 0f), new Vector3(8f, 1f, 4f));
                bridge = Box("Bridge", new Vector3(10f, 0f, 0f), new Vector3(4f, 0.5f, 2f));
                bridge.AddComponent<Rigidbody>().isKinematic = true;
                bridge.AddComponent<FallingPlatform>().fallStartDelay = 0.5f;
                GameObject pad = Box("Pad", Vector3.zero, new Vector3(2f, 1f, 2f), trigger: true);
                activator = pad.AddComponent<ObjectActivatorController>();
                activator.isRespawnable = true;
                activator.activableObjects = new[] { bridge };
                // The crate is on layer 13; the second test expects a body on layer 9 not to set
                // off the pad.
                crate = Box("Crate", new Vector3(0f, 3f, 0f), Vector3.one, layer: 13);
                crate.AddComponent<Rigidbody>();
            });
        }

        /// <summary>
        /// Clearing the velocity keeps a body that was falling from carrying that speed into its
        /// new spot, so each drop starts from rest.
        /// </summary>
        void Drop(GameObject body, Vector3 at) {
            body.transform.position = at;
            body.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        [Fact]
        public void CrateOnTheActivatorDropsTheBridgeAfterItsDelayAndRespawnStandsItBack() {
            BuildActivatorScene();
            // After 1 s the crate has landed in the trigger and activated the pad, but the 0.5 s
            // fall delay has not yet run out, so the bridge still hangs kinematic at y 0.
            PlayerLoop.Run(1f);
            Assert.True(activator.activated);
            Assert.True(bridge.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0f, bridge.transform.position.y);

            // At 1.6 s in total the delay is over and the bridge is falling; the fallen bridge is
            // expected on layer 14 with its Platform off.
            PlayerLoop.Run(0.6f);
            Assert.True(bridge.transform.position.y < -0.1f);
            Assert.Equal(14, bridge.layer);
            Assert.False(bridge.GetComponent<Platform>().activated);

            // One respawn resets both sides: the pad is unset, and the bridge is back at its
            // start, kinematic, on layer 0 with Platform on.
            RunRespawnList(player);
            Assert.False(activator.activated);
            Assert.Equal(new Vector3(10f, 0f, 0f), bridge.transform.position);
            Assert.True(bridge.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0, bridge.layer);
            Assert.True(bridge.GetComponent<Platform>().activated);
        }

        [Fact]
        public void PlayerLayerIsIgnoredAndARespawnInsideTheDelayCancelsTheFallAndRearmsThePad() {
            BuildActivatorScene();
            // The walker is added in a second deferred block, after the activator scene's own
            // block.
            GameObject walker = null;
            PlayerLoop.Deferred(() => {
                walker = Box("Walker", new Vector3(-3f, 3f, 0f), Vector3.one, layer: 9);
                walker.AddComponent<Rigidbody>();
            });
            // Raising the crate to y 30 keeps it away from the pad during the first second, so
            // only the walker can reach the trigger.
            crate.transform.position = new Vector3(0f, 30f, 0f);
            PlayerLoop.Run(0.5f);
            // The walker is placed on the pad at 0.5 s; its layer 9 is expected not to count, so
            // the pad stays unset.
            walker.transform.position = new Vector3(0f, 1f, 0f);
            PlayerLoop.Run(0.5f);
            Assert.False(activator.activated);

            // With the walker moved aside and the crate placed right inside the trigger, 0.2 s is
            // enough to activate the pad.
            Drop(walker, new Vector3(-3f, 1f, 0f));
            Drop(crate, new Vector3(0f, 1f, 0f));
            PlayerLoop.Run(0.2f);
            Assert.True(activator.activated);
            // The respawn comes inside the 0.5 s fall delay. A full second later the bridge still
            // stands, so the pending fall was cancelled, not just put off.
            RunRespawnList(player);
            PlayerLoop.Run(1f);
            Assert.True(bridge.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0f, bridge.transform.position.y);

            // Taking the crate out of the trigger and dropping it back in shows that the pad was
            // rearmed by the respawn: it activates again, and this time the bridge falls.
            Drop(crate, new Vector3(0f, 3f, 0f));
            PlayerLoop.Run(0.5f);
            Drop(crate, new Vector3(0f, 1f, 0f));
            PlayerLoop.Run(1f);
            Assert.True(activator.activated);
            Assert.True(bridge.transform.position.y < -0.1f);
        }

        [Fact]
        public void MoverSlidesItsObjectWhileHeldReturnsWhenLeftResumesFromThereAndChainsAtTheEnd() {
            ObjectMover mover = null, next = null;
            Transform door = null;
            GameObject walker = null;
            // The door moves from y 0 towards its single target, DoorOpen, at y 4. The pad is a
            // 2-unit trigger cube at the origin. The walker floats 10 units up with gravity off,
            // so it moves only when the test places it.
            PlayerLoop.Deferred(() => {
                door = new GameObject("Door").transform;
                door.position = new Vector3(10f, 0f, 0f);
                var open = new GameObject("DoorOpen").transform;
                open.position = new Vector3(10f, 4f, 0f);
                var movable = door.gameObject.AddComponent<MovableObjects>();
                movable.positions = new[] { open };
                next = new GameObject("NextMover").AddComponent<ObjectMover>();
                next.gameObject.SetActive(false);
                GameObject pad = Box("Pad", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
                mover = pad.AddComponent<ObjectMover>();
                mover.objects = new[] { movable };
                mover.moveTime = 2f;
                mover.canReturn = true;
                mover.returnSpeed = 2f;
                mover.chainableMovers = new[] { next };
                mover.deactivateTime = 0.5f;
                walker = Box("Walker", new Vector3(0f, 10f, 0f), Vector3.one, layer: 9);
                walker.AddComponent<Rigidbody>().useGravity = false;
            });
            // At moveTime 2 over 4 units the door rises about 2 units per second, so 1 s on the
            // pad brings it near y 2.
            PlayerLoop.Run(0.1f);
            walker.transform.position = Vector3.zero;
            PlayerLoop.Run(1f);
            Assert.InRange(door.position.y, 1.8f, 2.2f);

            // Off the pad the door goes back. Losing about 1 unit in 0.25 s means it returns at
            // about twice its forward rate, in line with returnSpeed 2.
            walker.transform.position = new Vector3(0f, 10f, 0f);
            PlayerLoop.Run(0.25f);
            Assert.InRange(door.position.y, 0.8f, 1.2f);

            // Back on the pad, it climbs again from about y 1 rather than from 0. At 2 per second,
            // 1.3 s gives about y 3.6, still short of the end, so the chained mover stays
            // inactive.
            walker.transform.position = Vector3.zero;
            PlayerLoop.Run(1.3f);
            Assert.InRange(door.position.y, 3.3f, 3.9f);
            Assert.False(next.gameObject.activeSelf);
            // Another 0.3 s would carry it past 4, so it stops exactly on the target and activates
            // the chained mover. The pad itself stays active for deactivateTime, 0.5 s, before it
            // is switched off.
            PlayerLoop.Run(0.3f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.position);
            Assert.True(next.gameObject.activeSelf);
            Assert.True(mover.gameObject.activeSelf);
            PlayerLoop.Run(0.5f);
            Assert.False(mover.gameObject.activeSelf);
        }

        [Fact]
        public void MayanLeversTurnTheRingsAndOpenEachDoorOnlyWhileItsCombinationStands() {
            MayanCalendarController calendar = null;
            MayanLever[] levers = null;
            AnimableObject door = null, secretDoor = null;
            AudioSource source = null;
            AudioClip opened = AudioClip.Create("open", 44100, 1, 44100, false);
            AudioClip closed = AudioClip.Create("close", 44100, 1, 44100, false);
            // Lever 0 turns ring 0 by +1, and lever 1 turns rings 1 and 2 by -1. Each ring has
            // four states, so turning down from 0 wraps to 3. The open combination is 1,3,3 and
            // the secret one is 2,3,3.
            PlayerLoop.Deferred(() => {
                var root = new GameObject("Calendar");
                calendar = root.AddComponent<MayanCalendarController>();
                calendar.openConmbination = new[] { 1, 3, 3 };
                calendar.secretCombination = new[] { 2, 3, 3 };
                calendar.delayBetweenActivations = 1f;
                calendar.calendar = new AnimableObject[3];
                for (int i = 0; i < 3; i++) calendar.calendar[i] = Animable("Ring" + i, "R0", "R1", "R2", "R3");
                calendar.levers = new[] { Animable("Lever0", "Up", "Down"), Animable("Lever1", "Up", "Down") };
                calendar.leverPositions = new[] {
                    new MayanCalendarController.LeverPosition { state = new[] { 0 }, dir = new[] { 1 } },
                    new MayanCalendarController.LeverPosition { state = new[] { 1, 2 }, dir = new[] { -1, -1 } },
                };
                levers = new MayanLever[2];
                for (int i = 0; i < 2; i++) {
                    levers[i] = calendar.levers[i].gameObject.AddComponent<MayanLever>();
                    levers[i].controller = calendar;
                    levers[i].indexIdentifier = i;
                }
                calendar.door = door = Animable("Door", "Closed", "Open");
                calendar.secretDoor = secretDoor = Animable("SecretDoor", "Closed", "Open");
                calendar.secretPlatform = new GameObject("SecretPlatform").AddComponent<Platform>();
                calendar.discs = new DiscColor[5];
                for (int i = 0; i < 5; i++) {
                    var disc = new GameObject("Disc" + i);
                    disc.AddComponent<MeshRenderer>().materials = new[] { new Material((Shader)null), new Material((Shader)null) };
                    calendar.discs[i] = disc.AddComponent<DiscColor>();
                    calendar.discs[i].right = Color.green;
                    calendar.discs[i].wrong = Color.red;
                }
                calendar.soundController = root.AddComponent<MayanCalendarSound>();
                source = root.AddComponent<AudioSource>();
                calendar.soundController.openDoor = opened;
                calendar.soundController.closeDoor = closed;
            });
            // Checks that the controller's combination and the animation index each ring shows
            // agree.
            void Rings(int a, int b, int c) {
                Assert.Equal(new[] { a, b, c }, calendar.currentConmbination);
                for (int i = 0; i < 3; i++) Assert.Equal(calendar.currentConmbination[i], calendar.calendar[i].currentAnimation);
            }

            // A pull at 0.5 s changes nothing, since the 1 s delayBetweenActivations has not
            // passed. At 1.1 s lever 0 turns ring 0 to 1. Lever 1, pulled straight after, is
            // refused even though it had not been used, so the delay is shared by all levers and
            // its animation stays at 0.
            PlayerLoop.Run(0.5f);
            levers[0].OnActivatorEnter();
            Rings(0, 0, 0);
            PlayerLoop.Run(0.6f);
            levers[0].OnActivatorEnter();
            levers[1].OnActivatorEnter();
            Rings(1, 0, 0);
            Assert.Equal(1, calendar.levers[0].currentAnimation);
            Assert.Equal(0, calendar.levers[1].currentAnimation);

            // Lever 1 takes rings 1 and 2 from 0 down to 3, making 1,3,3. The main door opens with
            // the open sound, disc 3 turns green, and the secret platform stays off.
            PlayerLoop.Run(1.1f);
            levers[1].OnActivatorEnter();
            Rings(1, 3, 3);
            Assert.Equal(1, door.currentAnimation);
            Assert.Same(opened, source.clip);
            Assert.Equal(Color.green, calendar.discs[3].targetColor);
            Assert.False(calendar.secretPlatform.activated);

            // Ring 0 moving to 2 makes 2,3,3. The main door closes and disc 3 goes red, while the
            // secret door opens and its platform turns on.
            PlayerLoop.Run(1.1f);
            levers[0].OnActivatorEnter();
            Rings(2, 3, 3);
            Assert.Equal(0, door.currentAnimation);
            Assert.Equal(Color.red, calendar.discs[3].targetColor);
            Assert.Equal(1, secretDoor.currentAnimation);
            Assert.True(calendar.secretPlatform.activated);

            // Ring 0 moving to 3 matches neither combination, so the secret door closes with the
            // close sound and both doors end closed.
            PlayerLoop.Run(1.1f);
            levers[0].OnActivatorEnter();
            Rings(3, 3, 3);
            Assert.Equal(0, secretDoor.currentAnimation);
            Assert.Same(closed, source.clip);
            Assert.False(calendar.secretPlatform.activated);
            Assert.Equal(0, door.currentAnimation);
        }

        [Fact]
        public void CollapsingTileHoldsStillUnderThePlayerWhileItTipsButDropsAtOnceUnderACrate() {
            GameObject holder = null;
            CollapsingPlatformController underPlayer = null, underCrate = null;
            // Two identical tiles stand 5 units apart. The layer-9 walker starts just above the
            // first tile and a plain box just above the second, and both fall onto their tile.
            PlayerLoop.Deferred(() => {
                CollapsingPlatformController Tile(string name, float x) {
                    GameObject go = Box(name, new Vector3(x, 0f, 0f), new Vector3(2f, 0.5f, 2f));
                    go.AddComponent<Rigidbody>().isKinematic = true;
                    var c = go.AddComponent<CollapsingPlatformController>();
                    c.fallDirection = new Vector3(0f, 0f, 20f);
                    c.fallAngle = 10f;
                    return c;
                }
                holder = RespawnHolder();
                underPlayer = Tile("TileA", 0f);
                underCrate = Tile("TileB", 5f);
                Box("Walker", new Vector3(0f, 1f, 0f), new Vector3(0.5f, 1f, 0.5f), layer: 9).AddComponent<Rigidbody>();
                Box("Crate", new Vector3(5f, 1f, 0f), new Vector3(0.5f, 1f, 0.5f)).AddComponent<Rigidbody>();
            });
            // At 0.45 s the walker's tile has tipped partway towards fallAngle 10 about z but kept
            // y 0, while the crate's tile has already dropped.
            PlayerLoop.Run(0.45f);
            Assert.Equal(0f, underPlayer.transform.position.y);
            Assert.InRange(underPlayer.transform.eulerAngles.z, 1f, 9.9f);
            Assert.True(underCrate.transform.position.y < -0.05f);

            // By about 1 s in total the walker's tile falls too, its rigidbody freed of every
            // constraint.
            PlayerLoop.Run(0.6f);
            Assert.True(underPlayer.transform.position.y < -0.05f);
            Assert.Equal(RigidbodyConstraints.None, underPlayer.GetComponent<Rigidbody>().constraints);

            // Well after the fall both tiles are switched off. The respawn turns them back on at
            // their start, unrotated and kinematic.
            PlayerLoop.Run(5f);
            Assert.False(underPlayer.gameObject.activeSelf);
            Assert.False(underCrate.gameObject.activeSelf);

            RunRespawnList(holder);
            foreach (var tile in new[] { underPlayer, underCrate }) {
                Assert.True(tile.gameObject.activeSelf);
                Assert.Equal(0f, tile.transform.position.y);
                Assert.Equal(Quaternion.identity, tile.transform.rotation);
                Assert.True(tile.GetComponent<Rigidbody>().isKinematic);
            }
        }

        [Fact]
        public void AMoverReenteredBeforeItsDeactivationDoesNotFinishAgainAndARespawnThenKeepsItShown() {
            ObjectMover mover = null, next = null;
            GameObject walker = null, holder = null;
            PlayerLoop.Deferred(() => {
                holder = RespawnHolder();
                var door = new GameObject("Door").transform;
                var open = new GameObject("DoorOpen").transform;
                open.position = new Vector3(0f, 4f, 0f);
                var movable = door.gameObject.AddComponent<MovableObjects>();
                movable.positions = new[] { open };
                // With activationCount 2 on the chained mover, the test expects it to stay hidden
                // as long as the pad's mover finishes only once.
                next = new GameObject("NextMover").AddComponent<ObjectMover>();
                next.activationCount = 2;
                next.gameObject.SetActive(false);
                mover = Box("Pad", new Vector3(10f, 0f, 0f), new Vector3(2f, 2f, 2f), trigger: true).AddComponent<ObjectMover>();
                mover.objects = new[] { movable };
                mover.moveTime = 0.5f;
                mover.chainableMovers = new[] { next };
                mover.deactivateTime = 1f;
                mover.respawnable = true;
                walker = Box("Walker", new Vector3(10f, 10f, 0f), Vector3.one, layer: 9);
                walker.AddComponent<Rigidbody>().useGravity = false;
            });
            // The walker enters at 0.1 s, and by 0.8 s the 0.5 s move is done. It leaves, comes
            // back 0.1 s later and stays 0.3 s, all within the 1 s deactivateTime. So the mover is
            // still shown and the chained mover still hidden.
            PlayerLoop.Run(0.1f);
            walker.transform.position = new Vector3(10f, 0f, 0f);
            PlayerLoop.Run(0.7f);
            walker.transform.position = new Vector3(10f, 10f, 0f);
            PlayerLoop.Run(0.1f);
            walker.transform.position = new Vector3(10f, 0f, 0f);
            PlayerLoop.Run(0.3f);
            Assert.True(mover.gameObject.activeSelf);
            Assert.False(next.gameObject.activeSelf);

            // After a respawn the respawnable mover is expected to stay shown, even once its
            // deactivateTime has passed.
            RunRespawnList(holder);
            PlayerLoop.Run(1f);
            Assert.True(mover.gameObject.activeSelf);
        }

        [Fact]
        public void ARespawnableStepListWithoutPlayOnAwakeStartsOverAtItsFirstStepAfterRespawn() {
            GameObject holder = null;
            AnimableObject gate = null;
            PlayerLoop.Deferred(() => {
                holder = RespawnHolder();
                gate = Animable("Gate", "Open", "Half", "Closed");
                gate.playOnAwake = false;
                gate.respawnable = true;
            });
            // With playOnAwake off nothing plays at load. The first enter plays step 0 and the
            // second plays step 1.
            PlayerLoop.Run(0.1f);
            gate.OnActivatorEnter();
            gate.OnActivatorEnter();
            Assert.Equal(1, gate.currentAnimation);

            // The respawn starts the list over, so the next enter plays step 0 again and leaves
            // the animator in the Open state.
            RunRespawnList(holder);
            gate.OnActivatorEnter();
            Assert.Equal(0, gate.currentAnimation);
            Assert.Equal(Animator.StringToHash("Open"), gate.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        }

        [Fact]
        public void StairsWithASingleConfigurationApplyItWhenTheLevelLoads() {
            AnimableObject[] stairs = null;
            // The single mode's status false, true is applied within the first 0.1 s with no
            // activation. It gives stair 0 animation 1 (Off) and stair 1 animation 0 (On).
            PlayerLoop.Deferred(() => {
                stairs = new[] { Animable("Stair0", "On", "Off"), Animable("Stair1", "On", "Off") };
                var sounds = new RandomSoundTimer[2];
                for (int i = 0; i < 2; i++) {
                    sounds[i] = stairs[i].gameObject.AddComponent<RandomSoundTimer>();
                    sounds[i].source = stairs[i].gameObject.AddComponent<AudioSource>();
                }
                var controller = new GameObject("Stairs").AddComponent<StairsController>();
                controller.stairs = stairs;
                controller.soundPlayers = sounds;
                controller.stairsModes = new[] { new StairsController.Mode {
                    stairsConfig = new[] { new StairsController.Stairs { status = new[] { false, true } } } } };
            });
            PlayerLoop.Run(0.1f);
            Assert.Equal(1, stairs[0].currentAnimation);
            Assert.Equal(0, stairs[1].currentAnimation);
        }

        [Fact]
        public void TetrisPartTravelsToItsSlotAndGoesInWithoutASoundController() {
            TetrisConnector tetris = null;
            Transform part = null;
            // No soundController is assigned, and activateOnAwake starts the part by itself.
            // Within 3 s it is expected to be done, resting at (5,0,10) against a slot at
            // (0,0,10).
            PlayerLoop.Deferred(() => {
                CameraAndPlayer();
                part = Box("Part", Vector3.zero, Vector3.one).transform;
                part.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                tetris = new GameObject("Tetris").AddComponent<TetrisConnector>();
                tetris.tetrisParts = new[] { part };
                tetris.tetrisPartsHighlight = new[] { new GameObject("Highlight").transform };
                tetris.tetrisPartsHighlightColored = new[] { new GameObject("Highlight Colored").transform };
                tetris.startPosition = new GameObject("Drop").transform;
                tetris.defaultTarget = new GameObject("Slot").transform;
                tetris.defaultTarget.position = new Vector3(0f, 0f, 10f);
                tetris.activateOnAwake = true;
            });
            PlayerLoop.Run(3f);
            Assert.True(tetris.done);
            Assert.Equal(new Vector3(5f, 0f, 10f), part.position);
        }

        [Fact]
        public void FountainLiftsItsPlatformAndWhenStoppedThePlatformSinksBackToItsStart() {
            FountainConnector fountain = null;
            FountainReciever lift = null;
            // The jet's end sits 10 units above the fountain. The lift starts at y 2, with left
            // and right points 1 unit to each side that keep their world places when parented.
            PlayerLoop.Deferred(() => {
                CameraAndPlayer();
                fountain = new GameObject("Fountain").AddComponent<FountainConnector>();
                fountain.isActivable = true;
                fountain.start = fountain.transform;
                fountain.end = new GameObject("Jet End").transform;
                fountain.end.SetParent(fountain.transform, false);
                fountain.end.localPosition = new Vector3(0f, 10f, 0f);
                fountain.fountain = new GameObject("Jet").AddComponent<LerpToSize>();
                fountain.sourceStart = fountain.gameObject.AddComponent<RandomSoundTimer>();
                fountain.sourceStart.source = fountain.gameObject.AddComponent<AudioSource>();
                var go = new GameObject("Lift");
                go.transform.position = new Vector3(0f, 2f, 0f);
                lift = go.AddComponent<FountainReciever>();
                lift.left = new GameObject("Left").transform;
                lift.left.position = new Vector3(-1f, 2f, 0f);
                lift.left.SetParent(go.transform, true);
                lift.right = new GameObject("Right").transform;
                lift.right.position = new Vector3(1f, 2f, 0f);
                lift.right.SetParent(go.transform, true);
                lift.area = new GameObject("Lift Area").AddComponent<IdentifyTrigger>();
                fountain.recievers = new[] { lift };
            });
            // OnActivatorEnter is called before any frame runs, straight after the deferred block,
            // and 0.3 s later the lift has risen above y 2.5.
            fountain.OnActivatorEnter();
            PlayerLoop.Run(0.3f);
            Assert.True(lift.transform.position.y > 2.5f);

            // After OnActivatorRestart the lift sinks back within 6 s to exactly its start, and
            // its component is disabled.
            fountain.OnActivatorRestart();
            PlayerLoop.Run(6f);
            Assert.Equal(new Vector3(0f, 2f, 0f), lift.transform.position);
            Assert.False(lift.enabled);
        }

        /// A platform with two snap points, the second turned a quarter about y, and a connector above it.
        void BuildConnectionScene() {
            PlayerLoop.Deferred(() => {
                CameraAndPlayer();
                GameObject Mesh(string name, Transform parent, Vector3 localPosition) {
                    var go = new GameObject(name);
                    go.transform.SetParent(parent, false);
                    go.transform.localPosition = localPosition;
                    go.AddComponent<MeshFilter>();
                    go.AddComponent<MeshRenderer>();
                    return go;
                }
                // Straight sits at x -1 unrotated, and Turned sits at x 1 turned 90° about y, both
                // under Platform. The connector stands at (3,2,0) and lists both as its
                // connections.
                Transform platform = Mesh("Platform", null, Vector3.zero).transform;
                Mesh("Straight", platform, new Vector3(-1f, 0f, 0f)).AddComponent<Connection>();
                GameObject second = Mesh("Turned", platform, new Vector3(1f, 0f, 0f));
                second.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
                turned = second.AddComponent<Connection>();
                connector = Mesh("Connector", null, new Vector3(3f, 2f, 0f)).AddComponent<Connector>();
                connector.activatorTransform = new GameObject("Activator").transform;
                connector.activatorTransform.gameObject.AddComponent<Activator2>();
                connector.connections = platform.GetComponentsInChildren<Connection>();
            });
        }

        [Fact]
        public void ATurnedConnectionIsBroughtOntoTheConnectorAndThePlayerGetsItsInputBack() {
            BuildConnectionScene();
            PlayerLoop.Run(0.1f);
            // Connecting the turned snap point must carry it onto the connector within 3 s and
            // undo its quarter turn. This leaves the state Connected and PlayerDot active again.
            connector.Connect(turned);
            PlayerLoop.Run(3f);
            Assert.Equal(Connector.ConnectionState.Connected, connector.state);
            Assert.True(PlayerDot.instance.activate);
            Assert.True(Vector3.Distance(new Vector3(3f, 2f, 0f), turned.position) < 0.01f);
            Assert.True(Quaternion.Angle(Quaternion.identity, turned.rotation) < 0.1f);
        }
    }

    public class WindAndWallTests : GameTest {
        /// <summary>
        /// Every force gets the same rate of 10, and its name carries its speed.
        /// </summary>
        static Wind.WindForce Force(float speed, float duration) {
            return new Wind.WindForce { name = "Force " + speed, speed = speed, rate = 10f, forceDuration = duration };
        }
        /// <summary>
        /// The particle system's constant start speed is where the tests see which force is
        /// applied.
        /// </summary>
        static float Speed(Wind wind) { return wind.GetComponent<ParticleSystem>().main.startSpeed.constant; }

        [Fact]
        public void WindControllerMovesTheWindOnToEachForceAfterItsTime() {
            Wind wind = null;
            PlayerLoop.Deferred(() => {
                wind = new GameObject("Wind").AddComponent<Wind>();
                wind.forces = new[] { Force(1f, 0f), Force(2f, 0f) };
                // forcesTime gives force 0 one second and force 1 two seconds, then wraps. The
                // switches come at 1 s and 3 s, so speed reads 1 at 0.9 s, 2 at 1.1 s and 2.9 s,
                // and 1 again at 3.1 s.
                wind.gameObject.AddComponent<WindController>().forcesTime = new[] { 1f, 2f };
            });
            PlayerLoop.Run(0.9f);
            Assert.Equal(1f, Speed(wind));
            PlayerLoop.Run(0.2f);
            Assert.Equal(2f, Speed(wind));
            PlayerLoop.Run(1.8f);
            Assert.Equal(2f, Speed(wind));
            PlayerLoop.Run(0.2f);
            Assert.Equal(1f, Speed(wind));
        }

        [Fact]
        public void EnteringAnAreaSwitchesTheForceAndRestartsItsTimer() {
            Wind wind = null;
            GameObject walker = null;
            PlayerLoop.Deferred(() => {
                wind = new GameObject("Wind").AddComponent<Wind>();
                wind.forces = new[] { Force(1f, 1f), Force(2f, 1f), Force(3f, 1f) };
                // Only upArea is set. The walker is kinematic, so it moves only when placed.
                wind.upArea = Box("Up Area", new Vector3(5f, 0f, 0f), Vector3.one, trigger: true).AddComponent<IdentifyTrigger>();
                walker = Box("Walker", new Vector3(-5f, 0f, 0f), Vector3.one, layer: 9);
                walker.AddComponent<Rigidbody>().isKinematic = true;
            });
            // Entering at 0.5 s switches from force 0 to force 1 at once. If the timer ran from
            // the start, force 1 would end at 1 s; instead it still holds at 1.4 s, 0.9 s after
            // entry. At 1.7 s, 1.2 s after entry, its 1 s duration is over and force 2 applies.
            PlayerLoop.Run(0.5f);
            walker.transform.position = new Vector3(5f, 0f, 0f);
            PlayerLoop.Run(0.1f);
            Assert.Equal(2f, Speed(wind));
            PlayerLoop.Run(0.8f);
            Assert.Equal(2f, Speed(wind));
            PlayerLoop.Run(0.3f);
            Assert.Equal(3f, Speed(wind));
        }

        [Fact]
        public void ABoulderBreaksAWallThatLostARockAndRespawnStandsTheRestBack() {
            GameObject holder = null, wall = null;
            var rocks = new Rigidbody[3];
            PlayerLoop.Deferred(() => {
                holder = PuzzleTests.RespawnHolder();
                // Three kinematic rocks sit at local y -1, 0 and 1 inside a 3-unit-high wall, and
                // a layer-13 boulder falls onto it from y 5.
                wall = Box("Wall", new Vector3(0f, 1.5f, 0f), new Vector3(1f, 3f, 1f));
                for (int i = 0; i < rocks.Length; i++) {
                    var rock = new GameObject("Rock" + i);
                    rock.transform.SetParent(wall.transform, false);
                    rock.transform.localPosition = new Vector3(0f, i - 1f, 0f);
                    rocks[i] = rock.AddComponent<Rigidbody>();
                    rocks[i].isKinematic = true;
                }
                wall.AddComponent<WallFractured>().isRespawnable = true;
                Box("Boulder", new Vector3(0f, 5f, 0f), Vector3.one, layer: 13).AddComponent<Rigidbody>();
            });
            // Rock 0 is destroyed before any frame runs, so the wall has already lost a rock when
            // the boulder lands.
            Object.Destroy(rocks[0].gameObject);
            // Within 1.5 s the wall is broken: its collider is off and rock 2 has dropped below
            // its start.
            PlayerLoop.Run(1.5f);
            Assert.False(wall.GetComponent<Collider>().enabled);
            Assert.True(rocks[2].transform.localPosition.y < 0f);

            // The respawn puts the remaining rocks back at their local places and makes them
            // kinematic again; the destroyed rock stays gone.
            PuzzleTests.RunRespawnList(holder);
            Assert.False(wall.GetComponent<WallFractured>().activated);
            Assert.True(wall.GetComponent<Collider>().enabled);
            Assert.Equal(new Vector3(0f, 0f, 0f), rocks[1].transform.localPosition);
            Assert.Equal(new Vector3(0f, 1f, 0f), rocks[2].transform.localPosition);
            Assert.True(rocks[2].isKinematic);
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The host's part: the scenes the code loads, built in code with the objects, names and
    /// inspector values that the scene files would hold. Blank meshes and materials stand for art.
    /// </summary>
    public static class Scenes
    {
        public const float SegmentWidth = 6;
        public const float SegmentLength = 30;
        /// <summary>
        /// Lane centres across the track, indexed by lane 0 to 2. Lane 0 is x -1 and lane 2 is x
        /// +1, which the obstacle layout below relies on.
        /// </summary>
        static readonly float[] LaneX = { -1, 0, 1 };

        /// <summary>Project settings and the scenes, then the engine loads scene 0.</summary>
        public static void Register()
        {
            // At this size, a swipe in Commands is 640 / 3, about 213 pixels.
            Screen.SetResolution(960, 640, true);
            Host.SetLayerName(PickupLayer, "Pickups");
            Host.SetLayerName(PlayerLayer, "Player");
            Host.SetLayerName(PartLayer, "PlayerParts");
            Host.SetLayerName(MagnetLayer, "Magnet");
            Host.SetLayerName(TrackLayer, "Track");
            Host.SetLayerName(24, "Character");
            Host.SetLayerName(25, "Swiatlo");
            // Ground rays find the track, not pickups or triggers; the player's parts feel
            // obstacles only (the surface part the tops of obstacles, not the floor); the magnet
            // feels pickups only; nothing in the world touches the UI.
            Physics.queriesHitTriggers = false;
            Physics.IgnoreLayerCollision(PartLayer, TrackLayer);
            Physics.IgnoreLayerCollision(PartLayer, PickupLayer);
            Physics.IgnoreLayerCollision(PartLayer, PlayerLayer);
            Physics.IgnoreLayerCollision(MagnetLayer, 0);
            Physics.IgnoreLayerCollision(MagnetLayer, PlayerLayer);
            Physics.IgnoreLayerCollision(MagnetLayer, PartLayer);
            foreach (int layer in new[] { 0, TrackLayer, PickupLayer, PlayerLayer, PartLayer, MagnetLayer })
                Physics.IgnoreLayerCollision(UiLayer, layer);

            // Index 0 is the scene the engine loads first. Both game scene names are built by the
            // same method.
            Host.RegisterScene(0, "LoadingScene", LoadingScene);
            Host.RegisterScene(1, "GameScene", GameScene);
            Host.RegisterScene(2, "GameSceneNight", GameScene);
        }

        static Camera MainCamera(Vector3 position, Quaternion rotation)
        {
            GameObject go = Obj("Main Camera", null, position);
            // Camera.main finds the camera by this tag, and Commands.OnScreen and ScreenPointOf go
            // through Camera.main.
            go.tag = "MainCamera";
            go.transform.rotation = rotation;
            Camera camera = go.AddComponent<Camera>();
            camera.fieldOfView = 60;
            camera.farClipPlane = 200;
            return camera;
        }

        static void LoadingScene()
        {
            NewScene();
            MainCamera(Vector3.zero, Quaternion.identity);
            GameObject loading = Obj("Loading", null);
            LoadingGame game = loading.AddComponent<LoadingGame>();
            GameObject percentage = Obj("percentage", loading.transform, new Vector3(0.5f, 0.5f, 0));
            // A GUIText places itself in viewport fractions, so (0.5, 0.5) is the middle of the
            // screen.
            game.percentage = percentage.AddComponent<GUIText>();
            game.levelRoot = Obj("Level Root", loading.transform);
            game.menuRoot = Obj("Loading Menu Root", loading.transform);
        }

        // ------------------------------------------------------------------ game scene

        static void GameScene()
        {
            NewScene();
            Camera camera = MainCamera(new Vector3(0, 2.5f, -14), Quaternion.Euler(10, 0, 0));
            camera.gameObject.AddComponent<ManualSkyboxClear>();
            camera.gameObject.AddComponent<AudioListener>();

            BuildAudio();
            Obj("TimeController", null).AddComponent<TimeController>();
            CurvatureManager curvature = Obj("CurvatureManager", null).AddComponent<CurvatureManager>();
            curvature.Parameters = new CurvatureManager.CurveParameters();
            Obj("InputManager", null).AddComponent<TalvemexInputManager>();
            Obj("PurchasesManager", null).AddComponent<PurchasesManager>();
            Obj("GameCenter", null).AddComponent<GameCenter>();
            Obj("ChartboostMgr", null).AddComponent<ChartboostMgr>();
            Obj("ScoreScript", null).AddComponent<ScoreScript>();
            GameObject queue = Obj("RenderQueue", null);
            Render(queue, Curved);
            // Queue 2001 draws the curved material just after the default opaque geometry at 2000.
            queue.AddComponent<MaterialQueueController>().queue = new[] { new MaterialQueue { material = Curved, Queue = 2001 } };
            GameManager manager = Obj("GameManager", null).AddComponent<GameManager>();
            manager.PlayerSpeedUp = new SpeedUp();

            // The player is built before the camera follow, whose target is the player's
            // transform.
            GameObject player = Player();
            World();
            SmoothFollow follow = camera.gameObject.AddComponent<SmoothFollow>();
            follow.type = SmoothFollow.ECameraType.MenuCamera;
            follow.OffsetRotation = new Vector3(10, 0, 0);
            follow.SpeedEffect = Particles("SpeedEffect", camera.transform);
            Set(follow, "target", player.transform);
            Set(follow, "distance", 3.0f);
            Set(follow, "height", 2.0f);

            BuildHud();
            Menu();
        }

        static void BuildAudio()
        {
            GameObject go = Obj("Audio", null);
            Audio audio = go.AddComponent<Audio>();
            audio.UfoLandingSound = Sound("UfoLandingSound", go.transform);
            audio.CoinSound = Sound("CoinSound", go.transform);
            audio.PowerUpSound = Sound("PowerUpSound", go.transform);
            audio.AHitSound = Sound("AHitSound", go.transform);
            audio.BHitSound = Sound("BHitSound", go.transform);
            audio.DoubleTap = Sound("DoubleTap", go.transform);
            audio.ExplosionSound = Sound("ExplosionSound", go.transform);
            audio.JumpSound = Sound("JumpSound", go.transform);
            audio.YaySound = Sound("YaySound", go.transform);
            audio.GirlSound = Sound("GirlSound", go.transform);
            audio.AudienceSound = Sound("AudienceSound", go.transform);
        }

        // ------------------------------------------------------------------ player

        static GameObject Player()
        {
            GameObject player = Obj("Player", null, new Vector3(0, 0, -10));
            player.layer = PlayerLayer;
            player.tag = "Player";
            // Kinematic, so code moves the body rather than physics. Unity sends trigger messages
            // only when one side of the pair has a rigidbody.
            Rigidbody body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
            // Centre 0.85 and height 1.7 span y 0 to 1.7, putting the capsule's bottom on the
            // floor's top at y 0.
            capsule.center = new Vector3(0, 0.85f, 0);
            capsule.height = 1.7f;
            capsule.radius = 0.3f;

            GameObject position = Obj("CharacterPosition", player.transform);
            // The rays start half a unit up. The front and back ones also sit 0.3 ahead and
            // behind.
            Obj("SurfaceRay", position.transform, new Vector3(0, 0.5f, 0));
            Obj("FrontSurfaceRay", position.transform, new Vector3(0, 0.5f, 0.3f));
            Obj("BackRay", position.transform, new Vector3(0, 0.5f, -0.3f));

            GameObject model = Obj("Model", player.transform);
            GameObject ufo = Obj("Ufo", player.transform, new Vector3(0, 3, 0));
            GameObject triggers = Obj("Triggers", player.transform);
            triggers.layer = PartLayer;
            // The side boxes span x 0.3 to 0.5 on each side, just outside the capsule's 0.3
            // radius, and y 0.3 to 1.5.
            Part("LeftCollider", triggers, new Vector3(-0.4f, 0.9f, 0), new Vector3(0.2f, 1.2f, 0.4f));
            Part("RightCollider", triggers, new Vector3(0.4f, 0.9f, 0), new Vector3(0.2f, 1.2f, 0.4f));
            Part("FrontLeftCollider", triggers, new Vector3(-0.2f, 0.9f, 0.45f), new Vector3(0.2f, 1.2f, 0.2f));
            Part("FrontRightCollider", triggers, new Vector3(0.2f, 0.9f, 0.45f), new Vector3(0.2f, 1.2f, 0.2f));
            // FrontCollider covers y 0.5 to 1.5 ahead of the body. BufforCollider below it covers
            // 0.1 to 0.5.
            Part("FrontCollider", triggers, new Vector3(0, 1.0f, 0.45f), new Vector3(0.3f, 1.0f, 0.2f));
            Part("BufforCollider", triggers, new Vector3(0, 0.3f, 0.45f), new Vector3(0.3f, 0.4f, 0.2f));
            // Spans y -0.09 to -0.01, just under the feet. Since this layer ignores the track, it
            // meets only the tops of obstacles.
            Part("SurfaceCollider", triggers, new Vector3(0, -0.05f, 0), new Vector3(0.3f, 0.08f, 0.3f));

            PlayerMove move = player.AddComponent<PlayerMove>();
            player.AddComponent<CharacterCollision>();
            player.AddComponent<MecanimController>();
            player.AddComponent<SplinePositioning>().position = 5;
            move.CharacterPosition = position.transform;
            move.currentSpline = 1;
            move.gravityDamping = -125;
            move.CameraLookAtSpline = 1;
            move.ImmportalParticles = Particles("ImmortalParticles", player.transform);
            // Same z as the player and 0.01 above the floor's top at y 0, so it lies over the
            // floor instead of in its plane.
            GameObject shadow = Obj("PlaneShadow", null, new Vector3(0, 0.01f, -10));
            shadow.layer = PlayerLayer;
            Render(shadow, Plain);
            shadow.AddComponent<Rigidbody>().isKinematic = true;
            move.PlaneShadow = shadow.transform;

            CharacterManager characters = player.AddComponent<CharacterManager>();
            characters.Model = model;
            characters.Ufo = ufo;
            characters.SpaceUfo = Obj("SpaceUfo", player.transform);
            characters.UfoTrail = Obj("UfoTrail", ufo.transform).transform;
            characters.SpaceUfoTrail = Obj("SpaceUfoTrail", player.transform).transform;
            characters.JetPackParent = Obj("JetPackParent", player.transform).transform;
            characters.JetPackTool = Obj("JetPack", player.transform).transform;
            characters.MotorTool = Obj("Motor", player.transform).transform;
            // Empty arrays rather than null: a foreach over them does nothing, where one over null
            // would throw.
            characters.jetPackParticle = new ParticleSystem[0];
            characters.characters = new GameObject[0];
            characters.TrailLeft = Obj("TrailLeft", player.transform);
            characters.TrailRigt = Obj("TrailRight", player.transform);
            characters.FireLeft = Particles("FireLeft", player.transform);
            characters.FireRight = Particles("FireRight", player.transform);
            characters.Dust = Particles("Dust", player.transform);
            characters.Energy = Particles("Energy", player.transform);
            characters.LifeUp = Particles("LifeUp", player.transform);
            characters.DieEffect = Particles("DieEffect", player.transform);
            characters.ImmortalityNumber = 0;

            // A root object of its own, not a child of the player. As a trigger sphere it is
            // skipped by raycasts, since queries ignore triggers here, and it starts inactive.
            GameObject magnet = Obj("Magnet", null);
            magnet.layer = MagnetLayer;
            magnet.AddComponent<Rigidbody>().isKinematic = true;
            magnet.AddComponent<SphereCollider>().isTrigger = true;
            magnet.AddComponent<Magnet>();
            magnet.SetActive(false);
            characters.Magnet = magnet;
            return player;
        }

        static void Part(string name, GameObject triggers, Vector3 center, Vector3 size)
        {
            GameObject part = Obj(name, triggers.transform);
            BoxCollider box = part.AddComponent<BoxCollider>();
            // Triggers overlap without blocking the player's movement.
            box.isTrigger = true;
            box.center = center;
            box.size = size;
            part.AddComponent<PartCollider>();
        }

        /// <summary>A robot: its skinned body, ankle bones for the trails and its animator states.</summary>
        static GameObject Robot(string name, Color color)
        {
            GameObject robot = Obj(name, null);
            Animator animator = robot.AddComponent<Animator>();
            animator.AddState("Run", "Run", 0, null);
            animator.AddState("Jump", "Jump", 0.6f, "Jump");
            animator.AddState("Left", "Side", 0.3f, "Left");
            animator.AddState("Right", "Side", 0.3f, "Right");
            animator.AddState("Hit", "Hit", 0.4f, "Hit");
            animator.AddState("Roll", "Roll", 0.7f, "Roll");
            animator.AddState("Fly", "Fly", 0, "Fly", "Run");
            animator.AddState("Death", "Death", 0, "Death", "Run");
            GameObject body = Obj("Body", robot.transform, new Vector3(0, 0.85f, 0));
            body.AddComponent<MeshFilter>().sharedMesh = Cube();
            body.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Mat("Diffuse", color);
            Obj("LLegAnkle", robot.transform, new Vector3(-0.15f, 0.1f, 0));
            Obj("RLegAnkle", robot.transform, new Vector3(0.15f, 0.1f, 0));
            GameObject spine = Obj("Spine2", robot.transform, new Vector3(0, 1.1f, 0));
            Render(spine, Plain);
            Host.MakePrefab(robot);
            return robot;
        }

        // ------------------------------------------------------------------ world

        static PrefabPrototype Prototype(string name, PrefabPrototype.ESegmentType type, float width, int entranceField, WorldDirection exit, GameObject prefab)
        {
            PrefabPrototype p = new PrefabPrototype();
            p.name = name;
            p.Type = type;
            p.Width = width;
            p.Height = 1;
            // Every segment is entered from the south on spline connection 1 and has exactly one
            // exit.
            p.Entrance = new ConnectionPoint { Direction = WorldDirection.South, Vertical = VerticalDirection.forward, Field = entranceField, splineConnection = 1 };
            p.Exits = new[] { new ConnectionPoint { Direction = exit, Vertical = VerticalDirection.forward, Field = 0, splineConnection = 1 } };
            p.Prefab = prefab;
            return p;
        }

        static Mesh StraightLanes()
        {
            // Five points per lane from z -15 to +15. For example, t 0.25 gives z -7.5.
            return Lanes(5, (lane, t) => new Vector3(LaneX[lane], 0, Mathf.Lerp(-SegmentLength / 2, SegmentLength / 2, t)));
        }

        /// <summary>
        /// A quarter turn from the entrance (0,0,-15) to the exit (±15,0,0), the lanes on circles
        /// round the corner of the square segment.
        /// </summary>
        static Mesh TurnLanes(bool right)
        {
            float half = SegmentLength / 2;
            float side = right ? 1 : -1;
            return Lanes(11, (lane, t) =>
            {
                // For a right turn, lane 0 (x -1) gets radius 16 and lane 2 gets radius 14, so the
                // left lane takes the outer circle. At t 0, lane 0 is at (-1, 0, -15). At t 1 it
                // reaches (15, 0, 1), on the left of the eastward exit. The circles centre on the
                // corner (side * 15, 0, -15).
                float radius = half - side * LaneX[lane];
                float angle = t * Mathf.PI / 2;
                return new Vector3(side * (half - radius * Mathf.Cos(angle)), 0, -half + radius * Mathf.Sin(angle));
            });
        }

        /// <summary>The parts every segment has: its spline, its floor and its collectables.</summary>
        static GameObject Segment(string name, Mesh lanes, Vector3 floorSize, GameObject coin, GameObject heart, bool bonus)
        {
            GameObject segment = Obj(name, null);
            GameObject spline = Obj("SplineMesh", segment.transform);
            spline.tag = "SplineMesh";
            spline.AddComponent<MeshFilter>().sharedMesh = lanes;
            spline.AddComponent<ImportSpline>();
            GameObject floor = Obj("Ground", segment.transform);
            floor.layer = TrackLayer;
            BoxCollider box = floor.AddComponent<BoxCollider>();
            // A centre of -0.5 with height 1 puts the floor's top at y 0, where the player's
            // capsule rests.
            box.center = new Vector3(0, -0.5f, 0);
            box.size = floorSize;
            floor.AddComponent<MeshFilter>().sharedMesh = Cube();
            floor.AddComponent<MeshRenderer>().sharedMaterial = Curved;

            GameObject collectable = Obj("Collectable", segment.transform);
            collectable.layer = PickupLayer;
            CollectableManager manager = collectable.AddComponent<CollectableManager>();
            manager.coinPrefab = coin;
            // All four pickups share this spot, and Pickup leaves each one inactive.
            Vector3 pickup = new Vector3(0, 0.8f, 10);
            manager.Life = Pickup("Life", collectable.transform, pickup, heart);
            manager.BonusLevel = Pickup("BonusLevel", collectable.transform, pickup, null);
            manager.DoublePoints = Pickup("DoublePointsPowerUp", collectable.transform, pickup, null);
            manager.CollectAll = Pickup("CollectAllPowerUp", collectable.transform, pickup, null);
            // A bonus segment gets only the bonus boxes, and the others get the two normal sets.
            // Unused sets are empty arrays, never null.
            if (bonus)
            {
                manager.coinBoxes = new GeneratorBox[0];
                manager.secondSetBoxes = new GeneratorBox[0];
                // Three boxes climb across the lanes: x -1, 0 and 1 at heights 0.6, 1.6 and 2.6
                // and z -5, 0 and 5, each 10 long with 6 coins.
                manager.bonusLevelBoxes = new[]
                {
                    Coins("BonusCoins0", collectable.transform, new Vector3(-1, 0.6f, -5), 10, 6),
                    Coins("BonusCoins1", collectable.transform, new Vector3(0, 1.6f, 0), 10, 6),
                    Coins("BonusCoins2", collectable.transform, new Vector3(1, 2.6f, 5), 10, 6)
                };
            }
            else
            {
                manager.coinBoxes = new[] { Coins("Coins", collectable.transform, new Vector3(0, 0.8f, -3), 6, 16) };
                manager.secondSetBoxes = new[] { Coins("SecondCoins", collectable.transform, new Vector3(-1, 0.8f, 5), 4, 3) };
                manager.bonusLevelBoxes = new GeneratorBox[0];
            }
            return segment;
        }

        static GeneratorBox Coins(string name, Transform parent, Vector3 local, float length, int count)
        {
            GameObject go = Obj(name, parent, local);
            // The z scale stretches the box along the track by the given length.
            go.transform.localScale = new Vector3(1, 1, length);
            go.AddComponent<MeshFilter>().sharedMesh = Cube();
            GeneratorBox box = go.AddComponent<GeneratorBox>();
            box.type = ECoinPresetType.STRAIGHT;
            box.coinsNumber = count;
            return box;
        }

        static Collectable Pickup(string name, Transform parent, Vector3 local, GameObject effect)
        {
            GameObject go = Box(name, parent, local, new Vector3(0.6f, 1, 0.6f), true);
            Collectable c = go.AddComponent<Collectable>();
            c.prefab = effect;
            go.SetActive(false);
            return c;
        }

        /// <summary>
        /// The obstacles of the hard straight, the middle lane left free: on lane 2 a low block, then
        /// a manhole; on lane 0 a tower's bullet, a moving obstacle, then a full block.
        /// </summary>
        static void Obstacles(GameObject segment)
        {
            Transform t = segment.transform;
            // Heights run up from the floor: Block spans y 0 to 2, LowBlock 0 to 0.4 and ManHole 0
            // to 1.2.
            Box("Block", t, new Vector3(-1, 1, 10), new Vector3(0.8f, 2, 0.8f), false).tag = "obstacle";
            Box("LowBlock", t, new Vector3(1, 0.2f, -8), new Vector3(0.8f, 0.4f, 0.8f), false).tag = "obstacle";
            Box("ManHole", t, new Vector3(1, 0.6f, 4), new Vector3(0.8f, 1.2f, 0.6f), false).tag = "obstacle";

            // The tower stands off the track at x -2.5. Its bullet starts on lane 0 at the same z
            // of -12.
            GameObject tower = Box("Tower", t, new Vector3(-2.5f, 1.5f, -12), new Vector3(0.8f, 3, 0.8f), false);
            Animation shots = tower.AddComponent<Animation>();
            AnimationClip clip = new AnimationClip();
            clip.name = "Take 001";
            clip.length = 1.5f;
            shots.AddClip(clip, "Take 001");
            shots.clip = clip;
            TowerController controller = tower.AddComponent<TowerController>();
            GameObject bullet = Box("bullets", t, new Vector3(-1, 1, -12), new Vector3(0.4f, 0.4f, 0.4f), true);
            // On the pickup layer, so the part triggers ignore the bullet while the player's
            // capsule still meets it.
            bullet.layer = PickupLayer;
            BulletController shot = bullet.AddComponent<BulletController>();
            shot.parent = controller;
            shot.explosion = Particles("Explosion", t);
            controller.bullet = bullet;

            GameObject moving = Obj("MovingObstacle", t);
            MovingObstacle obstacle = moving.AddComponent<MovingObstacle>();
            // The car starts on lane 0 at z -4, and its EndPoint lies on the same lane at z 2.
            GameObject car = Box("Car", moving.transform, new Vector3(-1, 0.5f, -4), new Vector3(0.8f, 1, 1.6f), false);
            car.tag = "obstacle";
            Set(obstacle, "_object", car.transform);
            Set(obstacle, "EndPoint", Obj("EndPoint", moving.transform, new Vector3(-1, 0.5f, 2)).transform);
            obstacle.speed = 2;
            obstacle.spawnProbability = 1;
        }

        static void World()
        {
            GameObject coin = Box("Item", null, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f), true, Mat("Diffuse", Color.yellow));
            coin.layer = PickupLayer;
            coin.AddComponent<Collectable>();
            // The managers' coinPrefab and the Life pickup's effect refer to these two prefabs.
            Host.MakePrefab(coin);
            GameObject heart = Box("Heart", null, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true, Mat("Diffuse", Color.red));
            heart.layer = PickupLayer;
            Host.MakePrefab(heart);

            Vector3 straightFloor = new Vector3(SegmentWidth, 1, SegmentLength);
            Vector3 squareFloor = new Vector3(SegmentLength, 1, SegmentLength);
            GameObject straight = Segment("Straight", StraightLanes(), straightFloor, coin, heart, false);
            GameObject left = Segment("TurnLeft", TurnLanes(false), squareFloor, coin, heart, false);
            GameObject right = Segment("TurnRight", TurnLanes(true), squareFloor, coin, heart, false);
            GameObject hard = Segment("Obstacles", StraightLanes(), straightFloor, coin, heart, false);
            Obstacles(hard);
            GameObject bonus = Segment("BonusSegment", StraightLanes(), straightFloor, coin, heart, true);
            foreach (GameObject prefab in new[] { straight, left, right, hard, bonus })
                Host.MakePrefab(prefab);

            // Not made a prefab: the menu segment stays in the scene, and WorldManager gets it
            // both as MenuSegment and as MenuNode's prefab.
            GameObject menuSegment = Segment("MenuSegment", StraightLanes(), straightFloor, coin, heart, false);

            WorldManager world = Obj("WorldManager", null).AddComponent<WorldManager>();
            world.SegmentWidth = SegmentWidth;
            world.SegmentHeight = SegmentLength;
            world.BonusSegmentHeight = SegmentLength;
            Set(world, "_bonusLevelAnimationTime", 1.5f);
            // Index 0 of Segments is the plain straight.
            world.StartSegmentIndex = 0;
            world.MenuSegment = menuSegment;
            world.MenuNode = Prototype("Menu", PrefabPrototype.ESegmentType.Forward, 1, 0, WorldDirection.North, menuSegment);
            // The turns are 30 / 6 = 5 straight widths wide, and entrance field 2 is the middle of
            // five. Straights have width 1 and field 0.
            world.Segments = new[]
            {
                Prototype("Straight", PrefabPrototype.ESegmentType.Forward, 1, 0, WorldDirection.North, straight),
                Prototype("TurnLeft", PrefabPrototype.ESegmentType.TurnLeft, SegmentLength / SegmentWidth, 2, WorldDirection.West, left),
                Prototype("TurnRight", PrefabPrototype.ESegmentType.TurnRight, SegmentLength / SegmentWidth, 2, WorldDirection.East, right),
                Prototype("Obstacles", PrefabPrototype.ESegmentType.Forward, 1, 0, WorldDirection.North, hard)
            };
            world.BonusSegment = Prototype("Bonus", PrefabPrototype.ESegmentType.Bonus, 1, 0, WorldDirection.North, bonus);
            world.WorldsList = new SegmentWorld[0];
            world.PowerUpManager = new PowerUps();
            world.PowerUpManager.IsTowerSpawn = true;
        }

        // ------------------------------------------------------------------ HUD

        static void BuildHud()
        {
            GameObject root = Obj("Hud", null);
            root.layer = UiLayer;
            root.AddComponent<CameraAligmentController>().Offset = new Vector3(0, 0, 5);
            Hud hud = root.AddComponent<Hud>();
            GameObject panel = Obj("HudPanel", root.transform);
            hud.HudRoot = panel;
            hud.CoinsText = Text("HudCoins", panel.transform, new Vector3(-3, 2.5f, 0), "");
            hud.ScoreText = Text("HudScore", panel.transform, new Vector3(3, 2.5f, 0), "");
            hud.LivesText = Text("HudLives", panel.transform, new Vector3(0, 2.5f, 0), "");
            hud.PowerUpsText = Text("HudPowerUps", panel.transform, new Vector3(-3, 2, 0), "");
            // The in-game panel starts hidden.
            panel.SetActive(false);

            GameObject counter = Obj("DeathCounter", root.transform);
            BoxCollider tapArea = counter.AddComponent<BoxCollider>();
            // This collider is the tap area for the ReviveButton on the same object.
            tapArea.size = new Vector3(4, 2, 0.1f);
            DeathCounter death = counter.AddComponent<DeathCounter>();
            death.counterMesh = Text("ReviveCounter", counter.transform, new Vector3(0, 0.5f, 0), "");
            death.immortalCounter = Text("ReviveDiamonds", counter.transform, new Vector3(1, 0.5f, 0), "");
            death.InfoText1 = Text("ReviveInfo1", counter.transform, new Vector3(0, 0, 0), "");
            death.InfoText2 = Text("ReviveInfo2", counter.transform, new Vector3(0, -0.5f, 0), "");
            counter.AddComponent<ReviveButton>().counter = death;
            hud.deathCounter = death;

            TextMesh countDown = Text("CountDown", root.transform, new Vector3(0, 1, 0), "");
            countDown.gameObject.AddComponent<CountDown>();
        }

        // ------------------------------------------------------------------ menu

        static MenuElement Element(string name, Transform root)
        {
            return Obj(name, root).AddComponent<MenuElement>();
        }

        static Vector3 Row(int column, int row)
        {
            // Columns step 1.45 from x -2, and rows step 0.5 down from y 1.6. For example, Row(1,
            // 2) is (-0.55, 0.6, 0) and Row(3, 0) is (2.35, 1.6, 0).
            return new Vector3(-2 + column * 1.45f, 1.6f - row * 0.5f, 0);
        }

        static void Menu()
        {
            GameObject root = Obj("Menu Root", null);
            root.layer = UiLayer;
            root.AddComponent<CameraAligmentController>().Offset = new Vector3(0, 0, 5);
            Transform r = root.transform;
            TextMesh message = Text("message", r, new Vector3(0, -2.3f, 0), "");

            MenuElement main = Element("main", r);
            MenuElement robots = Element("robots", r);
            MenuElement shop = Element("shop", r);
            MenuElement achievements = Element("achievements", r);
            MenuElement settings = Element("settings", r);
            MenuElement summary = Element("summary_screen", r);

            // main, with its side bar that a right swipe opens and a left swipe closes
            Transform m = main.transform;
            Button<PlayButton>("play", m, Row(1, 0));
            Button<MenuNextElement>("robots_button", m, Row(0, 1)).nextElement = robots;
            Button<MenuNextElement>("shop_button", m, Row(1, 1)).nextElement = shop;
            Button<MenuNextElement>("achievements_button", m, Row(2, 1)).nextElement = achievements;
            Button<MenuNextElement>("settings_button", m, Row(0, 2)).nextElement = settings;
            Button<LeaderGC>("leaderboard", m, Row(1, 2));
            Button<AchivmentsGC>("gc_achievements", m, Row(2, 2));
            Button<ChartButton>("more_apps", m, Row(0, 3));
            GameObject bar = Obj("side_bar", m, new Vector3(-2.8f, -0.5f, 0));
            MenuShowHide barShowHide = bar.AddComponent<MenuShowHide>();
            // Closed at start. MenuSwipeBar and hide_bar both act on this one MenuShowHide.
            barShowHide.Shown = false;
            Text("bar_coins", bar.transform, Vector3.zero, "side bar");
            Button<MenuButtonHideBar>("hide_bar", m, Row(1, 3)).bar = barShowHide;
            MenuSwipeBar swipeBar = main.gameObject.AddComponent<MenuSwipeBar>();
            swipeBar.bar = barShowHide;
            swipeBar.parentElement = main;

            Robots(robots, main);
            Shop(shop);
            Achievements(achievements);

            Transform s = settings.transform;
            Button<MenuButtonSwitch>("sound_switch", s, Row(0, 0)).remainMarked = true;
            Button<MenuButtonSwitch>("music_switch", s, Row(1, 0)).remainMarked = true;
            Button<reset>("reset", s, Row(2, 0)).returnElement = main;
            Button<MenuPrevElement>("settings_back", s, Row(0, 3)).Ad = true;

            Transform sum = summary.transform;
            TextMesh raceCoins = Text("race_coins", sum, Row(0, 0), "");
            TextMesh racePoints = Text("race_points", sum, Row(2, 0), "");
            Button<MenuNextElement>("continue", sum, Row(1, 2)).nextElement = main;

            // Added last, so every element has started before the first one is opened.
            MenuManager menu = root.AddComponent<MenuManager>();
            menu.nextSound = Sound("NextSound", r);
            menu.backSound = Sound("BackSound", r);
            menu.blockSound = Sound("BlockSound", r);
            menu.messageText = message;
            menu.raceCoinsText = raceCoins;
            menu.racePointsText = racePoints;
        }

        static void Robots(MenuElement robots, MenuElement main)
        {
            Transform t = robots.transform;
            // Six colours give six robots and six dots, and CharactersPrice below also has one
            // entry per colour.
            Color[] colors = { Color.white, Color.magenta, Color.yellow, Color.green, Color.black, Color.blue };
            List<GameObject> prefabs = new List<GameObject>();
            foreach (Color c in colors)
                prefabs.Add(Robot("Robo" + prefabs.Count, c));
            TextMesh name = Text("robot_name", t, Row(1, 0), "");
            MeshRenderer[] dots = new MeshRenderer[colors.Length];
            for (int i = 0; i < dots.Length; i++)
                dots[i] = Render(Obj("dot" + i, t, new Vector3(-1.25f + i * 0.5f, 1.1f, 0)), Plain);
            GameObject board = Obj("info_board", t, Row(1, 2));
            InfoBoard info = board.AddComponent<InfoBoard>();
            info.InfoText = Text("info_text", board.transform, Vector3.zero, "");

            MenuCharacters characters = robots.gameObject.AddComponent<MenuCharacters>();
            characters.Characters = prefabs.ToArray();
            characters.RoboNameText = name;
            characters.Dots = dots;
            characters.PuffEffect = Particles("puff", t);
            characters.CharactersPrice = new[] { 0, 1000, 2500, 5000, -1, 8000 };

            CharacterChangeButton next = Button<CharacterChangeButton>("arrow_next", t, Row(2, 1));
            next.type = ChangeDirection.EAT_FORWARD;
            next.Glow = Obj("glow", next.transform);
            CharacterChangeButton previous = Button<CharacterChangeButton>("arrow_prev", t, Row(0, 1));
            previous.type = ChangeDirection.EAT_BACKWARD;
            previous.Glow = Obj("glow", previous.transform);
            Button<BuyRoboButton>("buy_robot", t, Row(1, 1));
            Button<MenuPrevElement>("robots_back", t, Row(0, 3));
        }

        static ItemController Item(string name, Transform parent, Vector3 local, EItemType type, int maxLevel, int cost)
        {
            ItemController item = Button<ItemController>(name, parent, local);
            item.itemType = type;
            item.ItemMaxLevel = maxLevel;
            item.Cost = cost;
            // One marker per level, so items with maxLevel 0 get none. Five markers run from x
            // -0.5 to 0.3.
            item.Markers = new Renderer[maxLevel];
            for (int i = 0; i < maxLevel; i++)
                item.Markers[i] = Render(Obj("marker" + i, item.transform, new Vector3(-0.5f + i * 0.2f, -0.25f, 0)), Plain);
            item.PriceText = Text("InfoPrice", item.transform, new Vector3(0, -0.4f, 0), "");
            item.CounterText = Text("InfoLevel", item.transform, new Vector3(0.6f, 0, 0), "");
            return item;
        }

        static void Shop(MenuElement shop)
        {
            Transform t = shop.transform;
            ShopManager manager = shop.gameObject.AddComponent<ShopManager>();
            ScrollAnimTarget pages = shop.gameObject.AddComponent<ScrollAnimTarget>();
            // Names the first of the three clips added below.
            pages.currentAnimationName = "page1";
            Animation pageAnimation = shop.gameObject.AddComponent<Animation>();
            string[] names = { "page1", "page2", "page3" };
            foreach (string n in names)
            {
                AnimationClip clip = new AnimationClip();
                clip.name = n;
                clip.length = 0.5f;
                pageAnimation.AddClip(clip, n);
            }
            foreach (EAnimsType direction in new[] { EAnimsType.EAT_FORWARD, EAnimsType.EAT_BACKWARD })
            {
                bool forward = direction == EAnimsType.EAT_FORWARD;
                ItemShopScrollButton scroll = Button<ItemShopScrollButton>(forward ? "page_next" : "page_prev", t, Row(forward ? 2 : 0, 3));
                scroll.type = direction;
                scroll.animDataHolder = pages;
                scroll.target = pageAnimation;
                // Both scroll buttons share the page names and the one Animation.
                scroll.animNames = names;
            }

            GameObject items = Obj("items", t);
            manager.Energy = Item("energy", items.transform, Row(0, 0), EItemType.EIT_ENERGY, 5, 100);
            manager.Multiplier = Item("multiplier", items.transform, Row(1, 0), EItemType.EIT_MULTIPLIER, 5, 100);
            manager.BonusLevel = Item("bonus_level", items.transform, Row(2, 0), EItemType.EIT_BONUSLEVEL, 5, 150);
            manager.Immortal = Item("immortal", items.transform, Row(3, 0), EItemType.EIT_IMMORTAL, 0, 300);
            manager.Coinpack1 = Item("coin_pack1", items.transform, Row(0, 2), EItemType.EIT_COINPACK_1, 0, 0);
            manager.CoinPack2 = Item("coin_pack2", items.transform, Row(1, 2), EItemType.EIT_COINPACK_2, 0, 0);
            Item("diamonds", items.transform, Row(2, 2), EItemType.EIT_DIAMONDS, 0, 0);

            // the gear tiers: a buy button per tier that gives way to its use button once owned
            GameObject gear = Obj("gear", t);
            foreach (EItemType type in new[] { EItemType.EIT_AQUAGEAR, EItemType.EIT_JETPACK })
            {
                int column = type == EItemType.EIT_AQUAGEAR ? -1 : 1;
                string prefix = type == EItemType.EIT_AQUAGEAR ? "aquagear" : "jetpack";
                List<UpgradeUse> uses = new List<UpgradeUse>();
                foreach (EItemUpgrade tier in new[] { EItemUpgrade.EIU_TIER1, EItemUpgrade.EIU_TIER2 })
                {
                    // A tier's use and buy buttons share one spot. The use button starts inactive
                    // and is set as the buy button's useButton.
                    Vector3 place = Row((int)tier + column, 1);
                    UpgradeUse use = Button<UpgradeUse>(prefix + "_use" + (int)tier, gear.transform, place);
                    use.itemType = type;
                    use.itemLevel = tier;
                    use.UnactiveMaterial = Plain;
                    use.model = Obj("model", use.transform);
                    use.gameObject.SetActive(false);
                    uses.Add(use);
                    UpgradeBuy buy = Button<UpgradeBuy>(prefix + "_buy" + (int)tier, gear.transform, place);
                    buy.itemType = type;
                    buy.itemLevel = tier;
                    buy.cost = 400 * (int)tier;
                    buy.useButton = use.gameObject;
                }
                // Each tier's use button points to the other tier's, for both item types.
                uses[0].otherTierButton = new[] { uses[1] };
                uses[1].otherTierButton = new[] { uses[0] };
            }
            Button<MenuPrevElement>("shop_back", t, Row(1, 3)).Ad2 = true;
        }

        /// <summary>
        /// The achievements screen is also the scrolling list of expandable rows: the rows lie along
        /// the list's z axis, which is turned to point up the screen.
        /// </summary>
        static void Achievements(MenuElement element)
        {
            Transform t = element.transform;
            MenuAchivments screen = element.gameObject.AddComponent<MenuAchivments>();
            screen.MissionsEnabled = true;
            screen.MissionSetInfo = Text("mission_info", t, Row(0, 0), "");
            screen.MultiplierInfo = Text("multiplier_info", t, Row(2, 0), "");
            screen.Localmaterial = Mat("Diffuse", Color.blue);
            screen.GlobalMaterial = Mat("Diffuse", Color.cyan);
            screen.DoneMaterial = Mat("Diffuse", Color.green);

            GameObject scroll = Obj("scroll", t, new Vector3(0, -0.3f, 0.2f));
            // Turned -90 about x, so the list's z axis points up the screen and its y axis becomes
            // depth. That is why the collider is thin in y, at 0.05.
            scroll.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            BoxCollider area = scroll.AddComponent<BoxCollider>();
            area.center = new Vector3(0, -0.1f, 0);
            area.size = new Vector3(3.4f, 0.05f, 3.2f);
            MenuSwipeContent content = scroll.AddComponent<MenuSwipeContent>();
            scroll.AddComponent<Clipper>().ClipTexture = new Texture2D(4, 4);
            GameObject rows = Obj("rows", scroll.transform);
            content.SwipeTransform = rows.transform;
            content.BarTransform = Box("bar", scroll.transform, new Vector3(1.9f, 0, 0), new Vector3(0.1f, 0.05f, 0.4f), true).transform;
            // The bar slides from -1.2 to 1.2 along the list's z, the same 1.2 as the panel's
            // start position.
            content.barMinOffset = -1.2f;
            content.barMaxOffset = 1.2f;
            screen.AchivmentsContent = rows.transform;
            for (int i = 0; i < 4; i++)
                AchievementRow("achievement_" + i, rows.transform);
            MenuPanelManager panel = rows.AddComponent<MenuPanelManager>();
            panel.ElementStartPosition = 1.2f;
            panel.ElementSize = 0.15f;
            Button<MenuPrevElement>("achievements_back", t, Row(0, 4));
        }

        static void AchievementRow(string name, Transform rows)
        {
            GameObject row = Obj(name, rows);
            BoxCollider box = row.AddComponent<BoxCollider>();
            box.size = new Vector3(3, 0.05f, 0.5f);
            GameObject morph = Obj("morph", row.transform);
            morph.AddComponent<MeshRenderer>().sharedMaterial = Plain;
            morph.AddComponent<MeshFilter>();
            MorphTargets targets = morph.AddComponent<MorphTargets>();
            targets.attributes = new[] { "open" };
            targets.sourceMesh = Quad(3, 0.5f);
            targets.attributeMeshes = new[] { Quad(3, 1.2f) };
            // Progress 0 shows the closed 0.5 high quad rather than the 1.2 high one.
            targets.attributeProgress = new[] { 0f };
            Transform t = row.transform;
            Text("InfoText", t, new Vector3(-0.5f, 0.05f, 0), "");
            Text("CountText", t, new Vector3(1.2f, 0.05f, 0), "");
            Render(Obj("AchivmentMark", t, new Vector3(1.4f, 0.05f, 0)), Plain);
            Render(Obj("AchivButtonBackground", t, new Vector3(0, -0.02f, 0)), Plain);
            GameObject extendable = Obj("Extendable", t, new Vector3(0, 0.05f, -0.3f));
            Text("AchivDescriptionText", extendable.transform, Vector3.zero, "");
            // A zero z scale collapses the description, matching the closed row.
            extendable.transform.localScale = new Vector3(1, 1, 0);
        }
    }
}

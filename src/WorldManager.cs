/*
 * Builds and streams a track of pooled segment prefabs as a tree of MapNodes kept a set number of
 * layers ahead of the node the player is on. Start and ResetMap create a root node, then
 * GenerateMap grows the frontier held in EndSegments one layer at a time, with GetPrefab choosing
 * each segment from weighted worlds and CreateNode placing it so its entrance meets the parent's
 * exit. When moveToNextNode advances, branches not taken are queued in ToDelete and go back to
 * their pools on the following move, and OnNodeChange adds one more layer. Bonus mode swaps in one
 * bonus prefab with its own pool and segment height.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = System.Random;

[ExecuteInEditMode]
public class WorldManager : SingletonBehaviour<WorldManager>
{
    /// <summary>
    /// Read by start-node creation, prefab choice, connection heights, reset depth and collectable
    /// setup; OnBonusLevel and OnNormalLevel set it before rebuilding.
    /// </summary>
    public Boolean BonusLevelEnabled = false;

    public PowerUps PowerUpManager;
    public Boolean forceTowerSpawn = false;
    public Boolean DisableAnimations = false;
    public Boolean IsJetpackEnabled = false;
    /// <summary>
    /// CreatedDepth counts layers built below the root and GenerationDepth is the target; each move
    /// raises both by one, so with the default 3 the map stays three layers ahead of currentNode.
    /// </summary>
    private int CreatedDepth;
    public GameObject MenuSegment;
    public PrefabPrototype MenuNode;

    public float SegmentWidth = 5;
    public float SegmentHeight = 5;
    public float BonusSegmentHeight = 9.8f;
    public int BonusGenerationDepth = 5;
    public int GenerationDepth = 3;
    private MapNode StartSegment = null;
    public PrefabPrototype[] Segments;
    public PrefabPrototype BonusSegment;
    public SegmentWorld[] WorldsList;
    private PoolingSystem<GameObject>[] SegmentsPool;
    private PoolingSystem<GameObject> BonusLevelPool;

    /// <summary>
    /// One shared generator feeds segment picks, world rolls and collectable rolls, so the order of
    /// these draws decides what a given state produces.
    /// </summary>
    public static System.Random Random = new System.Random();
    public MapNode currentNode { get; protected set; }
    /// <summary>
    /// The deepest generated layer, the only nodes GenerateMap extends; discarded branches are
    /// removed so they grow no further.
    /// </summary>
    private LinkedList<MapNode> EndSegments = new LinkedList<MapNode>();
    /// <summary>
    /// Nodes left behind by the last move; they stay active until the next move releases them.
    /// </summary>
    private List<MapNode> ToDelete = new List<MapNode>();
    public delegate void WorldEventHandler();
    public event WorldEventHandler OnNodeEnd;
    public int PoolSize = 2;
    public int StartSegmentIndex = 6;
    /// <summary>
    /// Segments index last chosen by GetPrefab, set to StartSegmentIndex in Start; GetPrefab
    /// compares against it to avoid repeats and GenerateMap copies it into OrderNumber.
    /// </summary>
    private int lastSegment = -1;
    public bool Debug_ResetMap = false;
    public bool Debug_IsDefaultPrefabEnabled = false;
    public int[] Debug_DefaultPrefabNum;
    public bool IsInit = false;
    [SerializeField]
    private float _bonusLevelAnimationTime;
    /// <summary>
    /// True while the non-pooled MenuSegment is part of the map, so it is hidden rather than
    /// released to a pool.
    /// </summary>
    bool isMenuSegment = false;

    public bool Debug_IsDefaultWorldEnabled = false;
    public int Debug_WorldNum = 0;
    /// <summary>
    /// Picks still owed to curentWorld; at zero GetPrefab rolls a new world.
    /// </summary>
    public int SegmentsInWorldLeft = 0;
    private SegmentWorld curentWorld;

    void Awake()
    {
        // ExecuteInEditMode makes Unity call this in the editor too; the guard keeps pools and
        // world lists from being built or rewritten outside play mode.
        if (Application.isPlaying)
        {
            SingletonBehaviour<PlayerMove>.Instance.isJetPack = this.IsJetpackEnabled;
            SegmentsPool = new PoolingSystem<GameObject>[Segments.Length];
            for (var i = 0; i < Segments.Length; i++)
            {
                // Index is how a node finds its pool again on release and creation, so it must
                // equal the pool's slot in SegmentsPool.
                Segments[i].Index = i;
                Segments[i].DontRepeat = true;
                SegmentsPool[i] = new PoolingSystem<GameObject>(Segments[i].Prefab, PoolSize);
            }
            BonusLevelPool = new PoolingSystem<GameObject>(BonusSegment.Prefab, 8);
            float sum = 0f;
            foreach (var world in WorldsList)
            {
                sum += world.WorldProbability;
                // An Exclude world lists segments to leave out; its list is replaced by the
                // complement, which GetPrefab then draws from.
                if (world.Exclude)
                {
                    bool isExcluded = false;
                    // Sized for exclusion lists of distinct in-range indices: 10 segments
                    // excluding {2, 5} give the 8 indices 0, 1, 3, 4, 6, 7, 8, 9.
                    int[] includedSegments = new int[Segments.Length - world.SegmentList.Length];
                    int counter = 0;
                    for (int i = 0; i < Segments.Length; i++)
                    {

                        isExcluded = false;
                        foreach (var exclude in world.SegmentList)
                        {
                            if (i == exclude)
                            {
                                isExcluded = true;
                                break;
                            }
                        }
                        if (isExcluded)
                            continue;
                        else
                        {
                            includedSegments[counter] = i;
                            counter++;
                        }

                    }
                    world.SegmentList = includedSegments;  
                }
            }
            // Scales weights to total 1 for GetPrefab's cumulative roll: weights 2, 1 and 1 become
            // 0.5, 0.25 and 0.25.
            foreach (var world in WorldsList)
            {
                world.WorldProbability = world.WorldProbability / sum;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start follows every Awake, so the pools exist here; currentNode is set before
        // GenerateMap because GetPrefab reads its prefab.
        if (Application.isPlaying)
        {
            StartSegment = GetStartNode();
            EndSegments.AddFirst(StartSegment);
            currentNode = StartSegment;
            lastSegment = StartSegmentIndex;
            GenerateMap();
        }
    }

    void Update()
    {
        // Inspector switch: one ResetMap, then cleared.
        if (Debug_ResetMap)
        {
            ResetMap();
            Debug_ResetMap = false;
        }
        if (BonusLevelEnabled)
        {
            // The time wraps by one period and keeps the overshoot: with a 2-second period, 1.95
            // plus a 0.1-second frame becomes 0.05.
            BonusLevelController.animationTime += Time.deltaTime;
            if (BonusLevelController.animationTime > _bonusLevelAnimationTime)
            {
                BonusLevelController.animationTime -= _bonusLevelAnimationTime;
            }
        }
    }

    /// <summary>
    /// Returns the first of the collect-all, double-points and life prefabs not active in the
    /// hierarchy, detached and with its Collectable reset; null when all three are active.
    /// </summary>
    public GameObject GetPowerUp()
    {
        GameObject powerUp = null;
        if (!PowerUpManager.PrefabCollectAll.activeInHierarchy)
        {
            powerUp = PowerUpManager.PrefabCollectAll;
        }
        else if (!PowerUpManager.PrefabDoublePoints.activeInHierarchy)
        {
            powerUp = PowerUpManager.PrefabDoublePoints;
        }
        else if (!PowerUpManager.PrefabPowerUpLife.activeInHierarchy)
        {
            powerUp = PowerUpManager.PrefabPowerUpLife;
        }

        if (powerUp != null)
        {
            powerUp.transform.parent = null;
            powerUp.GetComponent<Collectable>().Reset();
        }
        return powerUp;
    }

    public void moveToNextNode(int navMeshNum = 0)
    {
        // With several exits, the exit whose spline the player is on overrides navMeshNum; its
        // position in the prefab's Exits matches its position in NodeExits because GenerateMap
        // adds children in Exits order.
        if (currentNode.NodeExits.Count > 1)
        {
            int exitIndex = 0;
            foreach (var conn in currentNode.NodePrefab.Exits)
            {
                if(conn.splineConnection == SingletonBehaviour<PlayerMove>.Instance.GetCurrentSpline())
                {
                    navMeshNum = exitIndex;
                }
                exitIndex++;
            }
        }

        // Nodes queued on the previous move are released only now, so the segment just left stays
        // in place one more step.
        foreach (var i in ToDelete)
        {
            if (BonusLevelEnabled)
            {
                BonusLevelPool.ReleaseElement(i.RelatedNode);
            }
            else
            {
                // While isMenuSegment is set, the first queued node hides MenuSegment and clears
                // the flag instead of being released, since MenuSegment came from no pool.
                if (!isMenuSegment)
                {
                    SegmentsPool[i.NodePrefab.Index].ReleaseElement(i.RelatedNode);
                }
                else
                {
                    MenuSegment.SetActive(false);
                    isMenuSegment = false;
                }
            }
        }
        ToDelete.Clear();
        MapNode nextNode = currentNode.NodeExits[navMeshNum];
        // The event is raised without a null check, so a handler must be subscribed before the
        // first move; handlers run while currentNode is still the node being left.
        OnNodeEnd();
        // Every branch not taken, with all its descendants, is queued for release and dropped from
        // the frontier.
        foreach (var i in currentNode.NodeExits)
        {
            if (nextNode != i)
                DestroyRecursivly(i);
        }
        ToDelete.Add(currentNode);
        currentNode = nextNode;
        OnNodeChange(currentNode);
    }

    /// <summary>
    /// Post-order: children are queued before their parent.
    /// </summary>
    void DestroyRecursivly(MapNode n)
    {
        foreach (var i in n.NodeExits)
        {
            DestroyRecursivly(i);
        }
        EndSegments.Remove(n);
        ToDelete.Add(n);
    }

    public void OnNodeChange(MapNode CurrentNode)
    {
        // CreatedDepth already equals the old depth here, so raising GenerationDepth by one makes
        // GenerateMap build exactly one more layer.
        GenerationDepth++;
        GenerateMap();
    }

    void GenerateMap()
    {
        // Each pass replaces the frontier with its children, one per exit of every frontier node:
        // two nodes with two exits each become four.
        while (CreatedDepth < GenerationDepth)
        {
            var tempList = new LinkedList<MapNode>();
            MapNode tempMapNode = null;
            foreach (var i in EndSegments)
            {
                // OrderNumber of the new node is read back from the lastSegment field, which
                // GetPrefab sets.
                int parentSegment = i.OrderNumber;
                foreach (var exit in i.NodePrefab.Exits)
                {
                    tempMapNode = CreateNode(GetPrefab(parentSegment), i, exit);
                    tempMapNode.OrderNumber = this.lastSegment;
                    if (BonusLevelEnabled)
                    {
                        tempMapNode.RelatedNode.transform.FindChild("Collectable")
                            .GetComponent<CollectableManager>()
                            .SetCollectable(enableBonusLevelCollectable: true);
                    }
                    else
                    {
                        // Drawn before the tower rolls; decides below whether a power-up spawns at
                        // all.
                        double rnd = Random.NextDouble();
                        Boolean spawnTwoCollectables = false;
                        // Two coin sets come only with tower spawning on; forceTowerSpawn fixes
                        // the chance at one half, otherwise it is TowerSpawnProbability for
                        // UserData.difficultyLevel.
                        if (PowerUpManager.IsTowerSpawn) 
                        {
                            if (forceTowerSpawn)
                            {
                                if(Random.NextDouble() < 0.5)
                                    spawnTwoCollectables = true;
                            }
                            else if (Random.NextDouble() < PowerUpManager.TowerSpawnProbability[UserData.difficultyLevel])
                            {
                                spawnTwoCollectables = true;
                            }
                        }
                        if (rnd < PowerUpManager.Probability)
                        {
                            // The thresholds act as cumulative cutoffs checked in order: with Life
                            // 0.1, BonusLevel 0.3, DoublePoints 0.6 and CollectAll 0.9, a roll of
                            // 0.25 gives BonusLevel and 0.95 gives None.
                            rnd = Random.NextDouble();

                            CollectableManager.PowerUpType selectedPowerUp = CollectableManager.PowerUpType.None;
                            if (rnd < PowerUpManager.LifeSpawnProbability)
                            {
                                selectedPowerUp = CollectableManager.PowerUpType.Life;
                            }
                            else if (rnd < PowerUpManager.BonusLevelSpawnProbability)
                            {
                                selectedPowerUp = CollectableManager.PowerUpType.BonusLevel;
                            }
                            else if (rnd < PowerUpManager.DoublePointsSpawnProbability)
                            {
                                selectedPowerUp = CollectableManager.PowerUpType.DoublePoints;
                            }
                            else if (rnd < PowerUpManager.CollectAllSpawnProbability)
                            {
                                selectedPowerUp = CollectableManager.PowerUpType.CollectAll;
                            }

                            tempMapNode.RelatedNode.transform.FindChild("Collectable")
                                .GetComponent<CollectableManager>()
                                .SetCollectable(powerUp: selectedPowerUp, twoSetOfCoins:spawnTwoCollectables);
                        }
                        else
                        {
                            tempMapNode.RelatedNode.transform.FindChild("Collectable")
                                .GetComponent<CollectableManager>()
                                .SetCollectable(twoSetOfCoins: spawnTwoCollectables);
                        }
                    }
                    tempList.AddLast(tempMapNode);
                    i.NodeExits.Add(tempMapNode);
                }
            }
            CreatedDepth++;
            // Only the last node made in this layer has its moving obstacles switched off, and
            // only when another layer follows.
            if (CreatedDepth < GenerationDepth)
            {
                MovingObstacle[] obs = tempMapNode.RelatedNode.GetComponentsInChildren<MovingObstacle>();
                foreach (var ob in obs)
                {
                    ob.gameObject.SetActive(false);
                }
            }
            // The new layer becomes the frontier for the next pass or the next move.
            EndSegments = tempList;
        }
    }

    /// <summary>
    /// Builds the root at the origin: the first call in play uses MenuSegment with the MenuNode
    /// prototype, later calls take StartSegmentIndex from its pool, and bonus mode takes a bonus
    /// segment.
    /// </summary>
    MapNode GetStartNode()
    {
        MapNode startNode = new MapNode
        {
            Position = new Vector3(0, 0, 0),
            NodePrefab = BonusLevelEnabled ? BonusSegment : Segments[StartSegmentIndex]
        };
        if (BonusLevelEnabled)
        {
            startNode.RelatedNode = BonusLevelPool.GetElement();
        }
        else
        {
            if (!IsInit)
            {
                startNode.RelatedNode = MenuSegment;
                startNode.NodePrefab = MenuNode;
                IsInit = true;
                isMenuSegment = true;
            }
            else
            {
                startNode.RelatedNode = SegmentsPool[StartSegmentIndex].GetElement();
            }
        }
        startNode.RelatedNode.transform.rotation = Quaternion.identity;
        // The identity base that CreateNode multiplies every later turn onto.
        startNode.TotalRotation = Quaternion.identity;
        startNode.RelatedNode.transform.position = new Vector3(0, 0, 0);
        startNode.RelatedNode.name = startNode.RelatedNode.name + "_" + startNode.nodeIdentifier;
        startNode.RelatedNode.SetActive(true);
        // The start segment gets no moving obstacles and default collectable settings.
        MovingObstacle[] obs = startNode.RelatedNode.GetComponentsInChildren<MovingObstacle>();
        foreach (var ob in obs)
        {
            ob.gameObject.SetActive(false);
        }
        CollectableManager collectable = startNode.RelatedNode.GetComponentInChildren<CollectableManager>();
        collectable.SetCollectable();
        return startNode;
    }

    /// <summary>
    /// Takes a pooled object for Prototype and places it past Previous's Exit: the exit's turn and
    /// slope are added to the parent's, and its position makes its entrance meet that exit.
    /// </summary>
    MapNode CreateNode(PrefabPrototype Prototype, MapNode Previous, ConnectionPoint Exit)
    {
        MapNode toReturn = new MapNode { NodePrefab = Prototype };
        toReturn.Rotation = Previous.Rotation;
        int verticalRotation = 0;
        int horizontalRotation = 0;
        // Quarter turns about up: North 0, East 1, South 2, West 3; Rotation sums them along the
        // path, so East then South gives 3.
        switch (Exit.Direction)
        {
            case WorldDirection.North:
                horizontalRotation = 0;
                break;
            case WorldDirection.East:
                toReturn.Rotation += 1;
                horizontalRotation = 1;
                break;
            case WorldDirection.South:
                toReturn.Rotation += 2;
                horizontalRotation = 2;
                break;
            case WorldDirection.West:
                toReturn.Rotation += 3;
                horizontalRotation = 3;
                break;
        }
        toReturn.VerticalRotation = Previous.VerticalRotation;

        // Down adds one quarter turn about the right axis; up adds three, the same as one turn the
        // other way.
        switch (Exit.Vertical)
        {
            case VerticalDirection.forward:
                verticalRotation = 0;
                break;
            case VerticalDirection.down:
                toReturn.VerticalRotation += 1;
                verticalRotation = 1;
                break;
            case VerticalDirection.up:
                toReturn.VerticalRotation += 3;
                verticalRotation = 3;
                break;
            default:
                break;
        }
 
        if (BonusLevelEnabled)
        {
            toReturn.RelatedNode = BonusLevelPool.GetElement();
        }
        else
        {
            toReturn.RelatedNode = SegmentsPool[toReturn.NodePrefab.Index].GetElement();
        }
        toReturn.RelatedNode.transform.position = Vector3.zero;
        toReturn.RelatedNode.transform.rotation = Quaternion.identity;
        toReturn.RelatedNode.transform.rotation = Quaternion.AngleAxis(90 * toReturn.Rotation, Vector3.up);
        toReturn.RelatedNode.transform.rotation *= Quaternion.AngleAxis(90 * toReturn.VerticalRotation, toReturn.RelatedNode.transform.right);
        // The manager's own transform takes the same quarter turns and ends at the new node's
        // position, so it tracks the newest node.
        transform.position = Vector3.zero;
        transform.localRotation *= Quaternion.AngleAxis(90 * horizontalRotation, Vector3.up);
        transform.localRotation *= Quaternion.AngleAxis(90 * verticalRotation, Vector3.right);
        // TotalRotation gathers every turn from the start node onward and is the rotation finally
        // applied at the end of this method.
        toReturn.TotalRotation = (Previous.TotalRotation * Quaternion.AngleAxis(90 * horizontalRotation, Vector3.up) * Quaternion.AngleAxis(90 * verticalRotation, Vector3.right));
        // Each Euler angle is cast to int before integer division by 90: a TotalRotation of yaw
        // 270 gives ID (0, 3, 0).
        toReturn.ID[0] = (int)toReturn.TotalRotation.eulerAngles.x / 90;
        toReturn.ID[1] = (int)toReturn.TotalRotation.eulerAngles.y / 90;
        toReturn.ID[2] = (int)toReturn.TotalRotation.eulerAngles.z / 90;
        // If the parent's exit lies 10 units ahead of its centre and the child's entrance 10 units
        // behind its own, the child centre lands 20 units further on.
        toReturn.Position = RelativePosition(Previous, toReturn, Exit) + Previous.Position;
        toReturn.RelatedNode.transform.position = toReturn.Position;
        transform.position = toReturn.Position;
        toReturn.RelatedNode.transform.localRotation = toReturn.TotalRotation;
        toReturn.RelatedNode.SetActive(true);
        return toReturn;
    }

    /// <summary>
    /// Exit offset minus entrance offset, both rotated, so Second's entrance meets First's exit;
    /// Second's TotalRotation must already be set, as CreateNode does first.
    /// </summary>
    Vector3 RelativePosition(MapNode First, MapNode Second, ConnectionPoint Exit)
    {
        return ConnectionPosition(First, Exit) - ConnectionPosition(Second, Second.NodePrefab.Entrance);
    }

    /// <summary>
    /// Offset of a connection from its node's centre, rotated into world axes by TotalRotation.
    /// With SegmentWidth 5, height 5, a prefab 3 wide and 2 high, and a forward North exit at Field
    /// 2: x = 2.5·5 − 7.5 = 5, z = −1·2.5·2 = −5, giving offset (−5, 0, 5) before rotation.
    /// </summary>
    public Vector3 ConnectionPosition(MapNode Segment, ConnectionPoint ex)
    {
        float x, y, z;
        float height = 0;
        if (BonusLevelEnabled)
        {
            height = BonusSegmentHeight;
        }
        else
        {
            height = SegmentHeight;
        }
        // North and South (±1) give 0 under integer division by 2, so Field runs across the width;
        // East and West (±2) give ±1 and put the point on a side edge.
        if (((int)ex.Direction) / 2 == 0)
        {
            x = (ex.Field + 0.5f) * SegmentWidth - Segment.NodePrefab.Width * SegmentWidth * 0.5f;
            z = (int)ex.Direction * (height / 2) * Segment.NodePrefab.Height;
        }
        else
        {
            x = ((int)ex.Direction) / 2 * SegmentWidth / 2 * Segment.NodePrefab.Width;
            z = (ex.Field + 0.5f) * height - Segment.NodePrefab.Height * height * 0.5f;
        }
        // Vertical −1, 0 or 1 gives a height of −20, 0 or 20.
        y = (int)ex.Vertical * 20;
        Vector3 offset = new Vector3(-x, y, -z);
        return Segment.TotalRotation * offset;
    }

    /// <summary>
    /// Uses the first mode that applies: bonus, debug prefab list, debug world, weighted worlds, or
    /// uniform over all segments; only the last three record their pick in lastSegment.
    /// </summary>
    PrefabPrototype GetPrefab(int lastPrefab = -1)
    {
        int rnd = 0;
        if (BonusLevelEnabled)
        {
            return BonusSegment;
        }
        if (Debug_IsDefaultPrefabEnabled)
        {
            rnd = Random.Next() % Debug_DefaultPrefabNum.Length;
            // The debug pick is clamped into Segments' range and returns before lastSegment is
            // updated.
            return Segments[Mathf.Clamp(Debug_DefaultPrefabNum[rnd], 0, Segments.Length - 1)];
        }
        else if (Debug_IsDefaultWorldEnabled)
        {
            curentWorld = WorldsList[Debug_WorldNum];
            rnd = curentWorld.SegmentList[Random.Next() % curentWorld.SegmentList.Length];
        }
        else if (WorldsList.Length > 0)
        {
            // Rolls a world by cumulative weight: with weights 0.5, 0.3 and 0.2, a roll of 0.65
            // passes 0.5 and stops at 0.8, choosing world 1.
            if (SegmentsInWorldLeft == 0)
            {
                float p = (float)Random.NextDouble();
                int selectedWorldId = 0;
                float sum = 0;
                for(int i = 0; i < WorldsList.Length; i++)
                {
                    sum += WorldsList[i].WorldProbability;
                    if (p < sum)
                    {
                        selectedWorldId = i;
                        break;
                    }
                }
                curentWorld = WorldsList[selectedWorldId];
                SegmentsInWorldLeft = curentWorld.MinimumSegmentsInRow;
            }

            int selectedSegmentId = Random.Next() % curentWorld.SegmentList.Length;
            rnd = curentWorld.SegmentList[selectedSegmentId];
            // Applies only when the current node's prefab has DontRepeat and the world has more
            // than one segment: a repeat of lastSegment is redrawn once, then stepped forward
            // through the list until it differs, with an error logged after 11 steps.
            if (currentNode.NodePrefab.DontRepeat && curentWorld.SegmentList.Length > 1)
            {
                int counter = 0;
                if (rnd == lastSegment)
                {
                    selectedSegmentId = Random.Next() % curentWorld.SegmentList.Length;
                    rnd = curentWorld.SegmentList[selectedSegmentId];
                    while (lastSegment == rnd)
                    {
                        selectedSegmentId = (selectedSegmentId + 1) % curentWorld.SegmentList.Length;
                        rnd = curentWorld.SegmentList[selectedSegmentId];
                        counter++;
                        if (counter > 10)
                        {
                            Debug.LogError("Infinity Loop");
                            break;
                        }
                    }
                }
            }
            // Each pick from a world uses up one of its run.
            SegmentsInWorldLeft--;
        }
        else
        {
            // Without worlds, draws again until the pick differs from the parent's index; a
            // lastPrefab of −1 accepts the first draw.
            rnd = Random.Next() % Segments.Length;
            while (rnd == lastPrefab)
            {
                rnd = Random.Next() % Segments.Length;
            }
        }
        lastSegment = rnd;
        return Segments[rnd];
    }

    /// <summary>
    /// Rebuilds the map from a fresh root: every pooled segment is released, depths restart
    /// (BonusGenerationDepth in bonus mode, 2 otherwise), and the player is put back.
    /// </summary>
    private void ResetMap()
    {
        BonusLevelPool.ReleaseAll();
        foreach (var i in SegmentsPool)
        {
            i.ReleaseAll();
        }
        // The menu segment is never a start node again, so one still waiting to be hidden goes now.
        if (isMenuSegment)
        {
            MenuSegment.SetActive(false);
            isMenuSegment = false;
        }
        ToDelete.Clear();
        CreatedDepth = 0;
        if (BonusLevelEnabled)
        {
            GenerationDepth = BonusGenerationDepth;
        }
        else
        {
            GenerationDepth = 2;
        }
        StartSegment = GetStartNode();
        EndSegments.Clear();
        EndSegments.AddFirst(StartSegment);
        GenerateMap();
        // Set only after GenerateMap, so GetPrefab's DontRepeat check during this generation still
        // reads the node current before the reset.
        currentNode = StartSegment;
        if (BonusLevelEnabled)
        {
            SingletonBehaviour<CurvatureManager>.Instance.Restart();
        }
        SingletonBehaviour<PlayerMove>.Instance.ResetPosition();
    }

    public void OnBonusLevel()
    {
        // Set before ResetMap because the root, prefab choice, heights and depth all read it.
        BonusLevelEnabled = true;
        SingletonBehaviour<PlayerMove>.Instance.StartFly();
        ResetMap();
    }

    public void OnNormalLevel(bool wasBonusLevel)
    {
        BonusLevelEnabled = false;
        // StartRun gets true only when the level being left was not a bonus level.
        SingletonBehaviour<PlayerMove>.Instance.StartRun(!wasBonusLevel);
        ResetMap();
    }

    public void CloseBonusLevel()
    {
        SingletonBehaviour<GameManager>.Instance.OnBonusLevelExit();
    }
}

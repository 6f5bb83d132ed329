/*
 * Spawns elephants in three lanes ahead of the player while the main path's newest block is a
 * GRASS_FIELD_ELEPHANT block. StartSpawn takes a spawn point from the main road spline and points
 * elephants against the road tangent. Update is called every frame: it glides the spawn centre
 * when the path gains a block, waits until the player is at least a gap distance from that centre,
 * then after a delay picks a lane. The lane choice is weighted against lanes used often and never
 * repeats the previous one. StartSpawn lowers Time.fixedDeltaTime and StopSpawn restores it, so
 * the two calls must pair.
 */
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Level;
using Fenrivel.Online;
using PathologicalGames;
using System;
using UnityEngine;

namespace Fenrivel
{
    public class ElephentSpawner
    {
        private LevelConstructor _levelConstructor;
        private Transform _playerTransform;
        private Player _player;
        private ElephentBehaviour _elephentPrefab;
        private float _spawnWidth;

        private bool _isSpawning;
        private SpawnPool _spawnPool;
        private Vector3 _spawnCenter;
        private Vector3 _spawnRight;
        private Vector3 _spawnDirection;
        private float _spawnerMoveBackSpeed;
        private float _width;
        private float _elephentSpeed;
        private float _spawnDelay;
        private int _lastSpawnIndex;
        private InstanceBlockInfo _lastInstanceBlock;

        private float _playerResponseTime;

        private float[] _slotCount;

        private float _cachFixedDeltaTime;

        public bool m_isSpawning
        {
            get { return _isSpawning; }
        }

        private float _scaleDelay;
        private float _waitTime;

        public ElephentSpawner(LevelConstructor levelConstructor, Player player, ElephentBehaviour elephentPrefab)
        {
            _levelConstructor = levelConstructor;
            _player = player;
            _playerTransform = player.transform;
            _elephentPrefab = elephentPrefab;

            _isSpawning = false;
            _spawnerMoveBackSpeed = 0;

            // Per-lane spawn counts, used by RandomPickSlotIndex as inverse weights. Starting at 1
            // gives the three lanes equal chances and keeps the divisions defined.
            _slotCount = new float[] { 1.0f, 1.0f, 1.0f };

            _spawnPool = PoolManager.Pools.Create("ElephantPool");
            Transform elephantTransform = _elephentPrefab.transform;
            PrefabPool elephantPool = new PrefabPool(elephantTransform);
            elephantPool.preloadAmount = 1;
            _spawnPool.CreatePrefabPool(elephantPool);
        }

        public void SetSpawnInfo(float elephantSpeed, float playerResponseTime)
        {
            _playerResponseTime = playerResponseTime;
            _elephentSpeed = elephantSpeed;
        }

        public void StartSpawn()
        {
            BlockPath curBlockPath = _levelConstructor.GetMainBlockPath();
            RoadSpline curRoadSpline = curBlockPath.m_roadSpline;

            Vector3 currentDirection = curRoadSpline.GetTangent(_levelConstructor.m_currentPointIndex);
            currentDirection.y = 0;
            currentDirection = currentDirection.normalized;
            Int32 pointIndex = 0;
            // The loop never breaks, so pointIndex ends as the last index that passes the test.
            for (int ii = _levelConstructor.m_currentPointIndex; ii < curRoadSpline.m_nodeCount; ++ii)
            {
                if ((ii == curRoadSpline.m_nodeCount - 1 || (Vector3.Dot(curRoadSpline.GetTangent(ii), currentDirection) >= 0.8f && ii > 0)))
                {
                    pointIndex = ii;
                }
            }

            Vector3 direction;
            Vector3 right;
            Vector3 center;

            if (pointIndex == curRoadSpline.m_nodeCount - 1)
            {
                //no tangent exists on the center spline, so use the position of the last point instead
                center = curRoadSpline.GetPoint(pointIndex);
            }
            else
            {
            center = curRoadSpline.GetPoint(pointIndex - 1);
            }


            direction = curRoadSpline.GetTangent(pointIndex);
            direction.y = 0;
            direction = direction.normalized;

            right = Vector3.Cross(Vector3.up, direction);

            _isSpawning = true;
            _spawnCenter = center;
            _spawnRight = right;
            _spawnDirection = -direction;
            _width = curBlockPath.GetSplinePoint(pointIndex).m_width;
            _spawnerMoveBackSpeed = 0;
            _lastSpawnIndex = -1;
            _spawnDelay = 0;
            _lastInstanceBlock = curBlockPath.m_lastInstanceBlock;

            _cachFixedDeltaTime = Time.fixedDeltaTime;
            // The previous step is saved for StopSpawn to restore; 0.04 means 25 physics steps per
            // second while spawning.
            Time.fixedDeltaTime = (0.04f);
        }

        public void StopSpawn()
        {
            Debug.Log("Stop Spawn");
            _isSpawning = false;
            _lastInstanceBlock = null;
            _spawnerMoveBackSpeed = 0;
            _spawnDelay = 0;
            for (int ii = 0; ii < _slotCount.Length; ++ii)
            {
                _slotCount[ii] = 1.0f;
            }

            Time.fixedDeltaTime = _cachFixedDeltaTime;
        }

        private float GetElephentSize()
        {
            return 1;
        }

        private float GetDistanceBetweenElephent(float elephentSize)
        {
            // Closing speed times the time for the player to cover half an elephant plus the
            // reaction time. Elephant speed 5, player speed 10, size 1 and response 0.5 give 15 *
            // (0.05 + 0.5) = 8.25.
            return (_elephentSpeed + _player.m_Speed) * (0.5f * elephentSize / _player.m_Speed + _playerResponseTime);
        }

        private bool CanSpawnElephant()
        {
            BlockPath curBlockPath = _levelConstructor.GetMainBlockPath();
            // Spawning pauses, without stopping, whenever the newest block is of another category.
            return BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT == curBlockPath.m_lastInstanceBlock.m_blockCategory;
        }

        private void UpdateSpawnCenterAndDirection()
        {
            BlockPath curBlockPath = _levelConstructor.GetMainBlockPath();

            // Runs only after the main path gains a new block. _lastInstanceBlock is updated only
            // once the centre has settled, so the glide spans several frames.
            if (_lastInstanceBlock != curBlockPath.m_lastInstanceBlock)
            {
                RoadSpline curRoadSpline = curBlockPath.m_roadSpline;

                if (Vector3.Dot(curRoadSpline.GetTangent(curRoadSpline.m_nodeCount - 1), _spawnDirection) < 0.8f)
                {
                    Vector3 center = curRoadSpline.GetPoint(curRoadSpline.m_nodeCount - 1);
                    Vector3 prevCenter = _spawnCenter;
                    float dt = 4 * Time.deltaTime;
                    // Each frame covers 4 * deltaTime of the remaining gap. At deltaTime 0.02 and
                    // a gap of 10 the step is 0.8; the centre snaps once a step falls under 0.1,
                    // that is, once the gap is under 1.25.
                    _spawnCenter = Vector3.Lerp(_spawnCenter, center, dt);
                    float distanceSquare = (_spawnCenter - prevCenter).sqrMagnitude;
                    if (distanceSquare < 0.01f)//if close enough, reset to the end of the spline
                    {
                        //update the current blockpath
                        _lastInstanceBlock = curBlockPath.m_lastInstanceBlock;

                        _spawnCenter = center;
                        Vector3 direction = curRoadSpline.GetTangent(curRoadSpline.m_nodeCount - 1);
                        direction.y = 0;
                        direction = direction.normalized;
                        Vector3 right = Vector3.Cross(Vector3.up, direction);
                        _spawnRight = right;
                        _spawnDirection = -direction;
                    }

                    if (dt != 0)
                    {
                        // Squared step over dt, added to elephant speed in the spawn delay; the
                        // 0.8 step above gives 0.64 / 0.08 = 8.
                        _spawnerMoveBackSpeed = distanceSquare / dt;
                    }
                }
                else
                {
                    _spawnerMoveBackSpeed = 0;
                }
            }
        }

        private int RandomPickSlotIndex()
        {
            float totalRate = 0;
            float randomRate = 0;
            float pickSlot = UnityEngine.Random.value;

            for (int ii = (_slotCount.Length - 1); ii >= 0; --ii)
            {
                // A lane's chance is (1 / count) / total. Counts [1, 2, 1] give 1, 0.5 and 1 over
                // a total of 2.5, so 0.4, 0.2 and 0.4. The second loop walks lanes from the last
                // down, and the first running sum that reaches the random value wins.
                totalRate += 1.0f / (_slotCount[ii]);
            }
            for (int ii = (_slotCount.Length - 1); ii >= 0; --ii)
            {
                randomRate += 1.0f / (_slotCount[ii] * totalRate);
                if (pickSlot <= randomRate)
                {
                    return ii;
                }
            }

            return 0;
        }

        public void Update()
        {
            if (_isSpawning && CanSpawnElephant())
            {

                if (_player.m_isDead)
                {
                    // Death stops spawning only while the current block allows elephants, since
                    // this branch also requires CanSpawnElephant.
                    StopSpawn();
                }
                else
                {
                    UpdateSpawnCenterAndDirection();

                    float elephentSize = GetElephentSize();
                    float distance = GetDistanceBetweenElephent(elephentSize);
                    // No spawn while the player is closer than the gap distance, and the wait time
                    // does not advance then either.
                    if ((_playerTransform.position - _spawnCenter).sqrMagnitude < distance * distance)
                    {
                        return;
                    }
                    _waitTime += Time.deltaTime;
                    // _scaleDelay starts at 0, so the first elephant spawns at once. After that it
                    // is 0.65 or 1, making the delay that fraction of the time needed to cover the
                    // gap at elephant speed plus move-back speed.
                    _spawnDelay = _scaleDelay * distance / (_elephentSpeed + _spawnerMoveBackSpeed);
                    if (_spawnDelay <= _waitTime)
                    {
                        _waitTime = 0;
						int slotIndex = RandomPickSlotIndex();

						if(slotIndex == _lastSpawnIndex)
						{
							// A repeat of the previous lane moves to the next one, wrapping from 2
							// to 0.
							slotIndex = (slotIndex+1)%_slotCount.Length;
						}
						_slotCount[slotIndex]++;
						_lastSpawnIndex = slotIndex;
						if (UnityEngine.Random.value > 0.5f)
						{
							_scaleDelay = 0.65f;
						}
						else
						{
							_scaleDelay = 1f;
						}
						
                        // slotIndex - 1 maps lanes 0, 1 and 2 to -1, 0 and +1 thirds of the road
                        // width along _spawnRight. Width 9 puts them 3 units left, at centre and 3
                        // units right, one unit above the spawn centre.
                        Vector3 elephantCenter = _spawnCenter + (slotIndex - 1) * _width / 3 * _spawnRight + Vector3.up;
                        ElephentBehaviour elephant = UnityEngine.Object.Instantiate(_elephentPrefab, elephantCenter, Quaternion.LookRotation(_spawnDirection)) as ElephentBehaviour;
                        // Awake has already run inside Instantiate, so the m_size setter can read
                        // collider bounds; Start, which uses speed and direction, runs later.
                        elephant.m_size = elephentSize;
                        elephant.m_speed = _elephentSpeed;
                        elephant.m_moveDirection = _spawnDirection;

                        float attackRange = 1.5f * (distance + _width);
                        elephant.m_obstacleInfo.m_sqrPlayAttackPosRange = attackRange * attackRange;
                    }
                }
            }
        }
    }
}

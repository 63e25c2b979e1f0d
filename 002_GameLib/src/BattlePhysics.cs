/*
 * Moves a Unity object each frame under gravity with a horizontal drift, keeping it above a ground
 * height. UpdatePosition casts a ray straight down from height 100 at the object's x and z and
 * stores the hit height, or 0 on a miss. Update reads that stored height to clamp, bounce or stop
 * the object.
 */
using System;

namespace GameLib {

    public class BattlePhysics {
        private readonly UnityEngine.GameObject _role;
        /// <summary>
        /// Gravity comes to -29.4 units per second squared.
        /// </summary>
        const double _gravity = -9.8f * 3;
        protected double verticalSpeed;
        public bool VerticalSpeed => verticalSpeed != 0;
        bool _forceLanding = false;
        protected double horizontalSpeed = 10;//攻击模型水平移动速度
        protected UnityEngine.Vector2 horizontalDir = new UnityEngine.Vector2(0, -1);//攻击模型水平移动方向，攻击默认前移
        float _terrainHight;
        public float TerrainHight => _terrainHight;
        public BattlePhysics(UnityEngine.GameObject role) {
            _role = role;
        }
        public void Update() {
            var y = _role.transform.position.y;
            // Once the object rests at ground level, it is snapped there and gets no horizontal
            // movement.
            if (y <= _terrainHight && verticalSpeed == 0) {
                _role.transform.position = new UnityEngine.Vector3(_role.transform.position.x, _terrainHight, _role.transform.position.z);
                return;
            }
            // Displacement is v·dt + g·dt²/2, which uses the uncapped frame time.
            var t = verticalSpeed * UnityEngine.Time.deltaTime + (_gravity / 2) * UnityEngine.Time.deltaTime * UnityEngine.Time.deltaTime;
            verticalSpeed += _gravity * Math.Min(UnityEngine.Time.deltaTime, 0.045f);//防止卡顿现象
            y += (float)t;
            if (y < _terrainHight) {
                // A hit at -6 bounces back at +2 and halves horizontal speed; slower hits stop all
                // motion.
                if (verticalSpeed < -1 && !_forceLanding) {//反弹
                    verticalSpeed = -verticalSpeed / 3;//速度变小
                    horizontalSpeed /= 2;//衰减
                    y = _terrainHight;
                } else {
                    verticalSpeed = 0;
                    horizontalSpeed = 0;
                    y = _terrainHight;
                    _forceLanding = false;
                }
            }
            var verticalMove = new UnityEngine.Vector3(horizontalDir.x, 0, horizontalDir.y) * (float)horizontalSpeed * UnityEngine.Time.deltaTime;
            _role.transform.position = new UnityEngine.Vector3(_role.transform.position.x, y, _role.transform.position.z) + verticalMove;
        }

        public void UpdatePosition() {
            var x = _role.transform.position.x;
            var z = _role.transform.position.z;
            UnityEngine.RaycastHit hit;
            if (UnityEngine.Physics.Raycast(new UnityEngine.Vector3(x, 100, z), new UnityEngine.Vector3(0, -1, 0), out hit)) {
                _terrainHight = hit.point.y;
            } else
                _terrainHight = 0;
        }
    }
}

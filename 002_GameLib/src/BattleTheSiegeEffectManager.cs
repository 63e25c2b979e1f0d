/*
 * Plays a siege barrage whose timing follows the enemy side's combined health. Each frame Update
 * sums HP and MaxHP over the enemy roles. Between the trigger and stop percentages it keeps a
 * coroutine running that launches batches of random parabolic dummy bullets from a band left of
 * the screen toward wall points or live GoalArrow roles. Trigger points, sorted by falling
 * threshold, shorten the spawn interval as health drops. While running, the manager also fires
 * single shots at positions sent through a global event and reports when each one ends. Init must
 * run before the first Update after InitData, because Update reads m_Config once isCheck is set.
 */
using System;
using BattleSystem;
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameLib{
	
	/// <summary>
	/// Lives on its own GameObject made by CreateBattleManager; every spawned bullet is parented
	/// under the Effect child so Clear and OnDestroy can destroy them together.
	/// </summary>
	class BattleTheSiegeEffectManager : MonoBehaviour
	{
		/// <summary>
		/// 弹道是否能创建爆炸伤害
		/// </summary>
		public bool playBoom = true;
		private Camera m_Camera;
		private BattleTheSiegeEffectConfig m_Config;
		public int minCreateCount;
		public int maxCreateCount;
		public float minCreateTime;
		public float maxCreateTime;

		//弹道生成点
		private float m_createYOffset;
		/// <summary>
		/// Both ends of the spawn range share this x, so shots always start 100 pixels left of the
		/// screen edge.
		/// </summary>
		private readonly float m_createXPos = -100;

		private Transform m_EffectTran;

		/// <summary>
		/// Holds the caller's list itself, not a copy, so health changes made elsewhere show up in
		/// Update.
		/// </summary>
		private System.Collections.Generic.List<BattleRole> m_EnemyRoleData;
		/// <summary>
		/// Holds only GoalArrow roles; each batch drops the dead ones first.
		/// </summary>
		private System.Collections.Generic.List<BattleRole> m_JuMaData;
		private bool isCheck;
		
		
		/// <summary>
		/// Built from one percentageSpeedUp pair: the health percentage at which it applies and the
		/// fraction by which spawning speeds up.
		/// </summary>
		public struct TriggerPoint
		{    
			//触发百分比
			public float percentage;
		    //加速百分比
			public float speedUpPercentage;

		}

		private float m_Distance;
		private bool isStart;
		private bool isEnd;
		/// <summary>
		/// Stores an index into triggerPointList, not a percentage; -1 means no speed-up has been
		/// applied yet.
		/// </summary>
		private int lastTriggerParcentage = -1;
		System.Collections.Generic.List<TriggerPoint> triggerPointList;
		private System.Collections.Generic.List<BattleTheSiegePointConfig> wallList;

		private void Awake()
		{
			// With a 1000-pixel-high screen, spawn y falls between 400 and 600, the middle fifth.
			m_createYOffset = Screen.height * 0.4f;
		}

		public static BattleTheSiegeEffectManager CreateBattleManager()
		{
			// The Effect child sits at the manager's origin and is the parent for every bullet.
			BattleTheSiegeEffectManager manager = new GameObject("BattleTheSiegeEffectManager").AddComponent<BattleTheSiegeEffectManager>();
			var effect = new GameObject("Effect");
			manager.m_EffectTran = effect.transform;
			manager.m_EffectTran.SetParent(manager.transform);
			manager.m_EffectTran.localPosition = Vector3.zero;
			return manager;
		}

		/// <summary>
		/// 开始
		/// </summary>
		public void Play()
		{
			// Update calls Play every frame while in range, so this guard keeps the coroutine and
			// the event handler from being started twice.
			if (!isStart)
			{
				GameAudioManager.Inst.PlayAudioByID(100009,true);
				StartCoroutine("PlayEffect");
				isStart = true;
				InitEvent();
			}
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop()
		{
			// Update calls this every frame outside the trigger range, not only once on leaving
			// it.
			GameAudioManager.Inst.StopAudioByID(100009,true);
			StopCoroutine("PlayEffect");
			isStart = false;
			RemoveEvent();
		}

		/// <summary>
		/// 重启
		/// </summary>
		private void Restart()
		{
			Stop();
			Play();
		}
		
		/// <summary>
		/// 初始化数据
		/// </summary>
		/// <param name="_roleData"></param>
		public void InitData(System.Collections.Generic.List<BattleRole> _roleData)
		{
			m_EnemyRoleData = _roleData;
			if (m_JuMaData == null)
			{
				m_JuMaData = new System.Collections.Generic.List<BattleRole>();
			}
			m_JuMaData.Clear();
			for (int i = 0; i < m_EnemyRoleData.Count; i++)
			{
				BattleRole role = m_EnemyRoleData[i];
				if (role.Data.battleRoleType == EBattleRoleType.GoalArrow)
				{
					m_JuMaData.Add(role);
				}
			}

			// Turns on the health check in Update.
			isCheck = true;
		}
		
		private void Update()
		{
			if (isCheck && m_EnemyRoleData != null)
			{
				//计算隔离区血量当前百分比
				float curValue = 0;
				float maxValue = 0;
				for (int i = 0; i < m_EnemyRoleData.Count; i++)
				{
					var value = m_EnemyRoleData[i];
					curValue += (int) value.Data[ERoleProperty.Hp];
					maxValue += (int) value.Data[ERoleProperty.MaxHp];
				}
				// For example, roles at 300/1000 and 200/1000 give 25. HP is cut to an int before
				// summing. An empty list gives 0/0, NaN, so every comparison below fails and the
				// effect stays stopped.
				var curPercentage = curValue/maxValue*100f;
				//是否开始进入触发区间
				if(m_Config.triggerPercentage >= curPercentage && !isEnd)
				{
					Play();
				}
				else
				{
					Stop();
				}
				//是否到达停止区间
				if (curPercentage <= m_Config.stopTriggerPercentage)
				{
					// This is set after Play or Stop has already run, so hitting the stop
					// percentage takes effect from the next frame.
					isEnd = true;
				}
				else
				{
					isEnd = false;
				}

				//加速
				if (isStart && triggerPointList != null && !isEnd)
				{
					bool haveTrigger = false;
					int curTriggerPointIndex = 0;
					// The list is sorted by falling threshold, so speed-up only starts once health
					// reaches the first entry. The list is only created when it gets an entry, so
					// index 0 exists.
					var firstTriggerPoint = triggerPointList[0];
					if (curPercentage <= firstTriggerPoint.percentage)
					{
						haveTrigger = true;
						curTriggerPointIndex = 0;
					}

					if (haveTrigger)
					{
						// Keeps the last, lowest threshold that health has reached. With points
						// 80/0.5 and 50/1.0, 45% selects index 1.
						for (int i = 1; i < triggerPointList.Count; i++)
						{
							var value = triggerPointList[i];
							if (curPercentage <= value.percentage)
							{
								curTriggerPointIndex = i;
							}
						}
						
						//当前加速
						if (lastTriggerParcentage != curTriggerPointIndex)
						{
							lastTriggerParcentage = curTriggerPointIndex;
							minCreateTime = m_Config.minCreateTime/(1 + triggerPointList[curTriggerPointIndex].speedUpPercentage);
							maxCreateTime = m_Config.maxCreateTime/(1 + triggerPointList[curTriggerPointIndex].speedUpPercentage);
							// Restarting applies the new interval at once instead of after the
							// current wait. With a config of 2–4 s and a speed-up of 1.0, the
							// interval becomes 1–2 s.
							Restart();
						}
					}

				}
			}
		}
		
		/// <summary>
		/// 移除血量小于0的目标
		/// </summary>
		public void UpdateJuMaData()
		{
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			for (int i = m_JuMaData.Count - 1; i >= 0; i--)
			{
				if (m_JuMaData[i].Data[ERoleProperty.Hp] <= 0)
				{
					m_JuMaData.RemoveAt(i);
				}
			}
		}

		private void InitEvent()
		{
			Main.Inst.GlobalEvent.AddEvent(eName.TheSiegeEffectPlayPos,AddEffectToPos);
		}

		private void RemoveEvent()
		{
			Main.Inst.GlobalEvent.RemoveEvent(eName.TheSiegeEffectPlayPos,AddEffectToPos);
		}

		private void AddEffectToPos(params object[] args)
		{
			// Argument order: target position, speed, angle, start prefab path, end effect path,
			// and an index that is sent back in TheSiegeEffectPlayEnd.
			Vector3 pos = (Vector3)args[0];
			float speed = (float)args[1];
			float angle = (float)args[2];
			string startPath = (string) args[3];
			string endPath = (string) args[4];
			int index = (int) args[5];
			Vector2 screenPos = RandomVec(new Vector2(m_createXPos, m_createYOffset),
				new Vector2(m_createXPos, Screen.height - m_createYOffset));
			Ray ray = m_Camera.ScreenPointToRay(screenPos);
			RaycastHit hit = new RaycastHit();
			// If the ray misses, the request is dropped and no end event is sent.
			if(!Physics.Raycast(ray,out hit,1000f)){
				return;
			}
			
			Vector3 startPos = hit.point;
			DummyBulletData data = new DummyBulletData();
			//1.是否是抛物线
			data.ParabolicEnable = true;
			data.startPos = startPos;
			data.endPos = pos;
			data.Distance = Vector3.Distance(data.endPos,data.startPos);
			data.Speed = speed;
			data.Direction = Vector3.Normalize(data.endPos - data.startPos);
			//2.创建的表现
			data.objectPath = startPath;
			//3.结束的特效
			data.endEffectPath = endPath;
			//3.角度
			data.Angle = angle;
			
			var bullet = DummyBulletView.Create(data,
				() =>
				{
					Main.Inst.GlobalEvent.DispatchEvent(eName.TheSiegeEffectPlayEnd, index);
				});
			bullet.transform.SetParent(m_EffectTran, false);
		}

		/// <summary>
		/// 初始化数据
		/// </summary>
		public void Init(Camera _camera,BattleTheSiegeEffectConfig _config)
		{
			m_Camera = _camera;
			m_Config = _config;
			minCreateCount = m_Config.minCreateCount;
			maxCreateCount = m_Config.maxCreateCount;
			minCreateTime = m_Config.minCreateTime;
			maxCreateTime = m_Config.maxCreateTime;
			// Each entry must be a percentage and a speed-up pair; other entries are logged and
			// skipped. If none are valid, triggerPointList stays null and Update never speeds up.
			for (int i = 0; i < m_Config.percentageSpeedUp.Length; i++)
			{
				float[] value = m_Config.percentageSpeedUp[i];
				if (value.Length != 2)
				{
					Log.Warning("BattleTheSiegeEffectConfig配置id:" + m_Config.id+ "加速百分比配置错误");
					continue;
				}
				if (triggerPointList == null)
				{
					triggerPointList = new System.Collections.Generic.List<TriggerPoint>();
				}

				var tp = new TriggerPoint();
				tp.percentage = value[0];
				tp.speedUpPercentage = value[1];
				triggerPointList.Add(tp);
			}

			if (triggerPointList != null)
			{
				// Sorts from the highest percentage down, which the index search in Update relies
				// on.
				triggerPointList.Sort((a, b) =>
				{
					return b.percentage.CompareTo(a.percentage);
				});
			}

		}

		void OnDestroy()
		{
			Stop();
			isCheck = false;
			//清除FxEffect
			foreach (Transform tf in m_EffectTran)
			{
				if (tf.gameObject != null)
				{
					Object.Destroy(tf.gameObject);
				}
			}
		}

		/// <summary>
		/// Resets the flags so the same manager can be fed new data and run again.
		/// </summary>
		public void Clear()
		{
			Stop();
			isCheck = false;
			isStart = false;
			isEnd = false;
			//清除FxEffect
			foreach (Transform tf in m_EffectTran)
			{
				if (tf.gameObject != null)
				{
					Object.Destroy(tf.gameObject);
				}
			}
		}
		
		System.Collections.IEnumerator PlayEffect()
		{
			while (true)
			{
				if (m_Camera == null)
				{
					break;
				}

				UpdateJuMaData();
				// When no GoalArrow targets remain and the config says its effect type is always
				// GoalArrow, the coroutine stops itself here.
				if (m_JuMaData.Count == 0 && m_Config.GetEffectTypeAlwayIsJuma())
				{
					StopCoroutine("PlayEffect");
					yield return 0;
				}
				//1，随机数生成个数
				int length = UnityEngine.Random.Range(minCreateCount, maxCreateCount);
				//2，随机生成起始点
				for (int i = 0; i < length; i++)
				{
					// The int form of Random.Range above leaves out maxCreateCount, so a 2 to 5
					// range gives 2–4 shots per batch.
					Vector2 screenPos = RandomVec(new Vector2(m_createXPos, m_createYOffset),
						new Vector2(m_createXPos, Screen.height - m_createYOffset));
					Ray ray = m_Camera.ScreenPointToRay(screenPos);
					RaycastHit hit = new RaycastHit();
					if (Physics.Raycast(ray, out hit, 1000f))
					{
						//3创建对应结束点的炸弹
						Vector3 startPos = hit.point;
						//随机产生一个PointType
						BattleTheSiegePointConfig data;
						// With no GoalArrow targets alive, only SceneObject points are used. They
						// are fetched once and cached, and an empty set ends this batch early.
						if (m_JuMaData.Count == 0)
						{
							if (wallList == null)
							{
								wallList = m_Config.GetPointByEBattleRoleType(EBattleRoleType.SceneObject);
							}

							if (wallList.Count == 0)
							{
								break;
							}
							data = wallList[ UnityEngine.Random.Range(0 , wallList.Count)];
						}
						else
						{
							// Otherwise any configured point can be picked, whether a wall point
							// or a target point.
							data = m_Config.pointArray[UnityEngine.Random.Range(0, m_Config.pointArray.Length)];
						}
						
						//速度随机
						float speed = UnityEngine.Random.Range(data.minSpeed, data.maxSpeed);
						// Keeps the hit's x and z but replaces its height with a random value from
						// the point's range.
						startPos = new Vector3(startPos.x, UnityEngine.Random.Range(data.minHeight, data.maxHeight),
							startPos.z);
						DummyBulletData bulletData = new DummyBulletData();
						//1.是否是抛物线
						bulletData.ParabolicEnable = true;
						bulletData.startPos = startPos;
						EBattleRoleType type = data.pointType;
						switch (type)
						{
							case EBattleRoleType.SceneObject:
								bulletData.endPos = new Vector3(data.point[0], data.point[1], data.point[2]);
								break;
							case EBattleRoleType.GoalArrow:
								//目标
								BattleRole role = m_JuMaData[UnityEngine.Random.Range(0, m_JuMaData.Count)];
								// For target points, the configured point is an offset added to
								// the position of a random live GoalArrow role.
								bulletData.endPos = new Vector3(data.point[0], data.point[1], data.point[2]) + role.position.ToVector3U();
								break;
						}
						
						
						
						bulletData.Distance = Vector3.Distance(bulletData.endPos, bulletData.startPos);
						bulletData.Speed = speed;
						bulletData.Direction = Vector3.Normalize(bulletData.endPos - bulletData.startPos);
						//2.创建的表现
						bulletData.objectPath = data.objectPath;
						//3.结束的特效
						bulletData.endEffectPath = data.effectEndPosPath;
						//3.角度
						bulletData.Angle = UnityEngine.Random.Range(data.minAngle, data.maxAngle);
						
						var bullet = DummyBulletView.Create(bulletData
							, () =>
						{
							//播放弹道创建爆炸效果
							if (playBoom)
							{
								// Runs when DummyBulletView calls back; playBoom only decides
								// whether the sound plays.
								GameAudioManager.Inst.PlayAudioByID(100040L, false);
							}
						});
						bullet.transform.SetParent(m_EffectTran, false);
					}
				}
				//等待
				m_CreateTime = UnityEngine.Random.Range(minCreateTime, maxCreateTime);
				// The float form of Random.Range includes both ends, unlike the count above.
				yield return new WaitForSeconds(m_CreateTime);
			}
		}

		private float m_CreateTime = 0;
		/// <summary>
		/// 获取范围内的随机点
		/// </summary>
		/// <param name="vec1"></param>
		/// <param name="vec2"></param>
		/// <returns></returns>
		private Vector2 RandomVec(Vector2 vec1, Vector2 vec2)
		{
			// Takes the min and max on each axis, so the order of the two corners does not matter.
			return new Vector2(UnityEngine.Random.Range(Mathf.Min(vec1.x,vec2.x),Math.Max(vec1.x,vec2.x)), UnityEngine.Random.Range(Mathf.Min(vec1.y,vec2.y), Math.Max(vec1.y,vec2.y)));
		}
	}
}

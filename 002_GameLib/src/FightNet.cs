/*
 * Builds Erlang key-value requests for battle-related server routes and sends each one through the
 * inherited Access call. Replies either reach caller callbacks as the "msg" field, or are stored
 * in SGGame before the battle page opens behind a loading screen. PveFight and SociatyFight store
 * the level type from config before sending. TestVerifyFight chains several requests: fetch a
 * battle, replay it locally, fetch the server's result, compare units and report pass or fail. A
 * reported pass starts the next round. GetEnemyFormationInfo keeps its callback in a field that a
 * named handler reads, so a second call made before the reply replaces the first callback.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.IO;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using System.Collections.Generic;
using BattleSystem;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class FightNet : GameNetBase
    {
        /// <summary>
        /// Upper bound on automated TestVerifyFight rounds; at int.MaxValue the loop keeps going until a
        /// check fails or a request fails.
        /// </summary>
        private int maxCount = int.MaxValue;
        /// <summary>
        /// Counts TestVerifyFight replies, including failed ones, and is never reset, so repeated starts
        /// continue the numbering.
        /// </summary>
        private int testCount;
        /// <summary>
        /// Set by GetEnemyFormationInfo and read by GetEnemyFormationHandle. It holds only the
        /// latest caller's callback and is not cleared after use.
        /// </summary>
        private CallBack<ErlList> getEnemyFormationCallBack;

        //发送pve营战消息
        public void PveFight(int formationSid, int seceneSid, CallBack<ErlArray> callback)
        {
            // Looks up the config by scene sid and stores the level type on LevelModel before the
            // request is sent, so the type is set by the time the reply is handled.
            LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(seceneSid);
            LevelModel.Instance.CurrentLevelType = config.type;

            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/fight");
            msg.AddValue ("sid", new ErlInt (seceneSid));
            msg.AddValue ("gid", new ErlInt (formationSid));

            Access (msg, (c, obj, state) => {
                ErlKVMessage m = obj as ErlKVMessage;
                // On a failed receive, a "garray_error" value makes FormationManager refresh the
                // formation data for formationSid. The callback is not invoked for any failure.
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType type = m.GetValue("msg");
                    if (type.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(formationSid);
                    }
                }
                else
                {
                    // On success the callback gets msg cast to ErlArray, which is null if the
                    // server sent another type.
                    if (callback != null) 
                    {
                        callback.Invoke(m.GetValue("msg") as ErlArray);
                    }
                }
            });
        }

        /// <summary>
        /// Asks the server for a test fight between the attacking and defending sids and plays the
        /// returned battle on success. Failed receives do nothing.
        /// </summary>
        public void TestFight(int asid, int dsid)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/match_port/test_fight");
            msg.AddValue("attack", new ErlInt(asid));
            msg.AddValue("defend", new ErlInt(dsid));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage m = obj as ErlKVMessage;

                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray battleData = m.GetValue("msg") as ErlArray;
                    // The battle data is assigned inside the loading callback, so
                    // SGGame.battleDataErlArray is set just before the battle page opens rather
                    // than when the reply arrives.
                    HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage
                            .ShowLoading(() =>
                            {
                                SGGame.battleDataErlArray = battleData;   
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Default);
                            }, ELoadType.Default, 0, eSceneType.PVE);
                }
            });
        }

		/// <summary>
		/// Same flow as TestFight, but on the error_fight route and with no parameters.
		/// </summary>
		public void TestErrorFight()
		{
			ErlKVMessage msg = new ErlKVMessage("/game/match_port/error_fight");

			Access(msg, (c, obj, state) =>
			{
				ErlKVMessage m = obj as ErlKVMessage;
				
				if (state == NetDef.ReceiveFunState.Succeed)
				{
					ErlArray battleData = m.GetValue("msg") as ErlArray;
					HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage
						.ShowLoading(() =>
					             {
						SGGame.battleDataErlArray = battleData;   
						ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Default);
					}, ELoadType.Default, 0, eSceneType.PVE);
				}
			});
		}

		
		/// <summary>
		/// Each round asks for a test fight with 8 for both role_card and enemy_card and replays it
		/// locally with GenerateBattleRecordWithOrders. It then requests the server's test_result
		/// and compares each enemy unit's hp and revive count with the local record.
		/// </summary>
		public void TestVerifyFight()
		{
			ErlKVMessage msg = new ErlKVMessage("/game/match_port/fighter_test");
			msg.AddValue("role_card", new ErlInt(8));
			msg.AddValue("enemy_card", new ErlInt(8));
			
			Access(msg, (c, obj, state) =>
			{
				testCount++;
				ErlKVMessage m = obj as ErlKVMessage;
				if (state == NetDef.ReceiveFunState.Succeed)
				{
					ErlArray battleData = m.GetValue("msg") as ErlArray;

					// Builds BattleData from the raw reply and replays it on the client, which
					// produces per-role records keyed by BattleRole.
					BattleData data = new BattleData();
					data.Init(battleData);
					Dictionary<BattleRole, BattleSystem.SLGBattle.RoleBattleRecord> _recordDic = null;
					List<string> orders;
					try {
						_recordDic = GameUtils.GenerateBattleRecordWithOrders(data, out orders);
					} catch (System.Exception) {
						ErlKVMessage errorReport = new ErlKVMessage("/game/match_port/fight_error");
						errorReport.AddValue("fight_result", new ErlInt(0));
						Access(errorReport, (errorConnect, errorObj, errorState) =>
						{
							ErlKVMessage errorMsg = errorObj as ErlKVMessage;
							if (errorState == NetDef.ReceiveFunState.Succeed)
							{
								Log.Error("发送错误消息成功,测试停止！ 0000000000000000");
							}
						});
					}
                    BattleSystem.SLGBattle battle = null;
                    // The result request carries no values. Element 1 of its msg array is a list
                    // of enemy entries. Each entry is an array whose element 1 is a list holding
                    // uid, total hp and revive count, in that order.
                    ErlKVMessage testResultMsg = new ErlKVMessage("/game/match_port/test_result");
					Access(testResultMsg, (resultConnect, resultObj, resultState) =>
					{
						ErlKVMessage resultMsg = resultObj as ErlKVMessage;
						if (resultState == NetDef.ReceiveFunState.Succeed)
						{
							ErlArray reply = resultMsg.GetValue("msg") as ErlArray;

							ErlList enemy = reply.Value[1] as ErlList;

							// Counts the enemy entries whose uid matches a local record with equal
							// troopLifeCount and Hp. Example: with 3 enemies where one has hp 500
							// locally but 480 from the server, the count is 2, which is not 3, so
							// a fail is reported.
							int equalCount = 0;

							for (int i = 0; i < enemy.Value.Length; i++)
							{
								ErlArray unitEntry = enemy.Value[i] as ErlArray;
								ErlList unitInfo = unitEntry.Value[1] as ErlList;
								long uid = HonorCore.Net.Erl.ErlExtension.GetLong(unitInfo.Value, 0);
								long total_hp = long.Parse(unitInfo.Value[1].GetValueString());
								int reviveTime = int.Parse(unitInfo.Value[2].GetValueString());
								//实际数据
								foreach (var item in _recordDic)
								{
									BattleRole role = item.Key;
                                    if (battle == null) {
                                        battle = role.battle;
                                    }
									// Only the first role with a matching uid is checked, since
									// both the match and the mismatch path break out of the
									// search. A uid with no local role adds nothing.
									if (role.Data.uid == uid)
									{
										if (role.troopLifeCount != reviveTime || role.Data[ERoleProperty.Hp] != total_hp)
										{
											break;
										}
										else
										{
											equalCount++;
										}
										break;
									}
								}
							}

							// A pass needs every enemy entry to have matched. An empty enemy list
							// gives 0 == 0 and counts as a pass.
							if (equalCount == enemy.Value.Length)
							{
								
								ErlKVMessage passReport = new ErlKVMessage("/game/match_port/fight_error");
								passReport.AddValue("fight_result", new ErlInt(1));
								Access(passReport, (passConnect, passObj, passState) =>
								{
									ErlKVMessage passMsg = passObj as ErlKVMessage;
									if (passState == NetDef.ReceiveFunState.Succeed)
									{
										Log.Error("第 " + testCount + " 次验证成功！!");
										// The next round starts only after the pass report
										// succeeds, so rounds run one at a time until testCount
										// reaches maxCount.
										if (testCount < maxCount)
										{
											TestVerifyFight();
										}
									}
								});
							}
							else
							{
								// A fail report ends the chain because nothing on this path calls
								// TestVerifyFight again.
								ErlKVMessage failReport = new ErlKVMessage("/game/match_port/fight_error");
								failReport.AddValue("fight_result", new ErlInt(0));
								Access(failReport, (failConnect, failObj, failState) =>
								{
									ErlKVMessage failMsg = failObj as ErlKVMessage;
									if (failState == NetDef.ReceiveFunState.Succeed)
									{
										Log.Error("发送错误消息成功,测试停止!");
									}
								});
							}
						}
						else
						{
							UnityEngine.Debug.LogError("获取测试战斗数据验证信息报错 ====================  22222");
						}
					});
				}
				else
				{
					UnityEngine.Debug.LogError("获取测试战斗数据报错 ====================  1111");
				}
			});
		}

		/// <summary>
		/// Unlike PveFight, the callback runs whenever msg is an ErlArray, with no check of the
		/// receive state. A failure triggers no formation refresh.
		/// </summary>
		public void SociatyFight(int formationSid, int seceneSid, CallBack<ErlArray> callback)
		{
			LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(seceneSid);
			LevelModel.Instance.CurrentLevelType = config.type;

			ErlKVMessage msg = new ErlKVMessage ("/game/corps/dupicate_fight");
			msg.AddValue ("sid", new ErlInt (seceneSid));
			msg.AddValue ("gid", new ErlInt (formationSid));
			
			Access (msg, (c, obj, state) => {
				ErlKVMessage m = obj as ErlKVMessage;
				ErlArray payload = m.GetValue("msg") as ErlArray;
				if (payload != null) {
					if (callback != null) 
					{
						callback.Invoke(m.GetValue("msg") as ErlArray);
					}
				}
			});
		}

        /// <summary>
        /// Sends the local winner, the order stream as a byte array and a version string. The
        /// callback runs whatever the receive state, with msg cast to ErlArray, or null for other
        /// types.
        /// </summary>
        public void FightResult(int LocalWinner, ByteBuffer orders, string version, CallBack<object> callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/match_port/result");

            msg.AddValue("orders", new ErlByteArray(orders));
            msg.AddValue("win", new ErlInt(LocalWinner));
            msg.AddValue("version", new ErlString(version));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage erlInfo = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(erlInfo.GetValue("msg") as ErlArray);
                }
            });
        }

        /// <summary>
        /// Registers a handler for server-pushed auto_fight messages. Each message's battle array
        /// and decoded order strings are stored on SGGame before the battle page opens.
        /// </summary>
        public void AddDebugFightListen()
        {
            GlobalNet.addEvent("auto_fight", msg =>
            {
                ErlArray battleData = msg.GetValue("msg") as ErlArray;
                ByteBuffer orders = ((ErlByteArray)msg.GetValue("orders")).Value;
                HonorFore.App.AppMain.Instance.GetManager<StageManager>().currentStage
                        .ShowLoading(() =>
                                     {
                    SGGame.battleDataErlArray = battleData;

                    // The order buffer is read as a short count followed by that many strings.
                    // Example: count 2 followed by "a" and "b" sets battleDebugCmd to ["a", "b"].
                    int count = orders.readShort();
                    List<string> buff = new List<string>();
                    for (int i = 0; i < count; i++) { buff.Add(orders.readString()); }
                    SGGame.battleDebugCmd = buff;
                    
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Default);
                }, ELoadType.Default, 0, eSceneType.PVE);
            }, false);
        }

        /// <summary>
        /// 获得关卡 表侧敌人阵法的阵型信息
        /// </summary>
        /// <param name="seceneSid">关卡sid</param>
        public void GetEnemyFormationInfo(int seceneSid, CallBack<ErlList> callback)
        {
            LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(seceneSid);

            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_duplicate_queue");
            getEnemyFormationCallBack = callback;
            msg.AddValue("sid", new ErlInt(seceneSid));

            Access(msg, GetEnemyFormationHandle);
        }

        /// <summary>
        /// Passes msg as ErlList to the stored callback only on success. On failure nothing is
        /// called.
        /// </summary>
        private void GetEnemyFormationHandle(Connect _connect, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage m = obj as ErlKVMessage;
            if (state == NetDef.ReceiveFunState.Succeed && getEnemyFormationCallBack != null)
            {
                getEnemyFormationCallBack(m.GetValue("msg") as ErlList);
            }
        }
    }
}

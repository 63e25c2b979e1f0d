/*
 * Starts and runs the game's application root. Init installs localization and right-to-left text
 * hooks and adapts the screen, then two chained coroutines, each waiting one end of frame, queue
 * the battle and game config imports and set up audio, graphics quality, lights, networking and
 * fonts. Once both fonts are settled, _InitFinishCallBack loads StageConfig, registers the
 * StageManager and starts Game. RefreshConfig raises isReplaceConfig, which makes battle configs
 * skip and game configs replace existing data. The class also reconnects after resume, tears state
 * down on logout through ReleaseData and runs the exit confirmation flow.
 */
using BattleSystem;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Set;
using HonorCore.Time;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Audio;
using HonorFore.Game;
using HonorFore.Graphics;
using HonorFore.GUI;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	/// <summary>
	/// Extends AppMain, whose GetManager, GetConfigPath, UsedAssetBundle, GlobalEvent and
	/// ReleaseGame are reached through base or AppMain.Instance.
	/// </summary>
	public class Main : AppMain
	{
		/// <summary>
		/// Set in InitResRoot. Update, ReleaseData and the exit flow reach GlobalEvent through it,
		/// so it must be set before any of them run.
		/// </summary>
		public static Main Inst;

		/// <summary>
		/// These flags are written only through the Set... methods below. Within this class only
		/// IsSDK is read, in Init and in the exit confirmation.
		/// </summary>
		public bool IsShowTeach;

		public bool IsTuoGuan;

		public bool IsSDK;

		/// <summary>
		/// Prevents a second exit dialog from stacking on the first. It is set when the confirm
		/// view opens and cleared by either button, or by ShowQuitApplication when no PopWindow is
		/// open.
		/// </summary>
		private bool isShowExitAlert;

		public bool IsCloseAR;

		public bool IsShowTecentCoin;

		/// <summary>
		/// Created in _InitFinishCallBack after StageConfig is imported. It stays null until then,
		/// which OnResetRoot and Update both check.
		/// </summary>
		private StageManager stageMgr;

		/// <summary>
		/// True only during RefreshConfig. It makes _ImportConfig return without loading, and makes
		/// _ImportGameConfig call the Replace methods. The latter reads it when the load callback
		/// runs, not when the load is requested.
		/// </summary>
		private bool isReplaceConfig;

		/// <summary>
		/// Font prefab objects kept from InitLanguageFont. SwitchLanguageFont reads their AorFont
		/// components, so it needs these already loaded.
		/// </summary>
		private GameObject commonFontObj;

		private GameObject commonTitleFontObj;

		/// <summary>
		/// Both lights are built once by InitLight through CreatLight and changed afterwards only
		/// by SetLight.
		/// </summary>
		private Light m_UpperLeftLight;

		private Light m_LowerRightLight;

		/// <summary>
		/// Filled in Update from GetManager&lt;StageManager&gt;() once stageMgr has been created.
		/// </summary>
		private StageManager m_StageManager;

		private Component m_Component;

		/// <summary>
		/// Created in Init, started by InitFinishFire, ticked in FixedUpdate, and disposed in
		/// ReleaseData.
		/// </summary>
		public SGGame Game
		{
			get;
			private set;
		}

		/// <summary>
		/// Vector2.zero means no notch was reported. AdapteFullScreen, called from Init, applies
		/// this on mobile only when it is non-zero, so it must be set before Init runs.
		/// </summary>
		private Vector2 m_NotchSize = Vector2.zero;

		public void SetNotchSize(Vector2 notchSize)
		{
			this.m_NotchSize = notchSize;
		}

		public Vector2 GetSetNotchSize()
		{
			return this.m_NotchSize;
		}

		/// <summary>
		/// Sets the GraphicsManager stopRender flag, which StartRender clears again.
		/// </summary>
		public void StopRender()
		{
			base.GetManager<GraphicsManager>().stopRender = true;
		}

		public void StartRender()
		{
			base.GetManager<GraphicsManager>().stopRender = false;
		}

		/// <summary>
		/// Publishes this instance as Main.Inst, which the rest of this class depends on.
		/// </summary>
		protected override void InitResRoot()
		{
			Main.Inst = this;
		}

		/// <summary>
		/// Re-runs both setup passes in replace mode: every battle config is skipped, and game
		/// configs are sent to Replace instead of Import. The callback runs before the flag is
		/// cleared. A load callback that fires after this method returns sees the flag as false and
		/// imports instead of replacing.
		/// </summary>
		public void RefreshConfig(CallBack call)
		{
			this.isReplaceConfig = true;
			this.SetupBattleSystem();
			this.SetupGameConfigs();
			call();
			this.isReplaceConfig = false;
		}

		public override void Init()
		{
			// The base setup must come first, because the managers fetched below are obtained from
			// it.
			base.Init();
			// The Windows editor runs at 60 fps with the FPS display. Every other platform runs at
			// 30 fps and shows the FPS display only when not in SDK mode, so IsSDK has to be set
			// before Init.
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				Application.targetFrameRate = 60;
				base.GetManager<GraphicsManager>().gameObject.AddComponent<FPS>();
			}
			else
			{
				Application.targetFrameRate = 30;
				if (!this.IsSDK)
				{
					base.GetManager<GraphicsManager>().gameObject.AddComponent<FPS>();
				}
			}
			// The listener added to OnFloatUIInit has an empty body.
			AorUIManager manager = base.GetManager<AorUIManager>();
			manager.OnFloatUIInit.AddListener(delegate(FloatingItemHandler flo)
			{
			});
			manager.UICamera.orthographic = false;
			// Localizes a text component when it wakes. A language-package key wins over a plain
			// language key, and if neither table has the key the authored text stays. A key
			// present in both tables takes the package value.
			AorText.OnAwake = delegate(string key, AorText aorText)
			{
				if (Lang.IsExistLanguagePackageKey(key))
				{
					((Text)aorText).text = Lang.get(key, new object[0]);
				}
				else if (Lang.IsExistLanguageKey(key))
				{
					((Text)aorText).text = Lang.getLang(key, new object[0]);
				}
			};
			// Lets ConfigManager translate string fields in place through the ref parameter.
			ConfigManager.GetLang = delegate(ref string data)
			{
				data = Lang.getLangValue(data);
			};
			// Both text component types share AorTextMeshRtl, which returns at once unless
			// Lang.isRTL is set.
			AorText.OnPopulateMeshAction = new Action<VertexHelper, GameObject>(this.AorTextMeshRtl);
			AorTextIncSprites.OnPopulateMeshAction = new Action<VertexHelper, GameObject>(this.AorTextMeshRtl);
			// Uses the same lookup order as AorText.OnAwake, but assigns to the component's text
			// directly without a cast to Text.
			AorTextIncSprites.OnAwake = delegate(string key, AorTextIncSprites aorText)
			{
				if (Lang.IsExistLanguagePackageKey(key))
				{
					aorText.text = Lang.get(key, new object[0]);
				}
				else if (Lang.IsExistLanguageKey(key))
				{
					aorText.text = Lang.getLang(key, new object[0]);
				}
			};
			// Format keys resolve through the combined lookup over the language and
			// language-package tables.
			AorFormat.keyFormatCall = ((string key) => Lang.GetLangAndLangPackage(key, new object[0]));
			// The value -1 is Unity's SleepTimeout.NeverSleep, so the screen never dims while the
			// game runs.
			Screen.sleepTimeout = -1;
			// Reads m_NotchSize and the AorUIManager stage settings, so the notch must be set and
			// the UI manager ready before this call.
			this.AdapteFullScreen();
			// Game exists from here on, but it is only started in InitFinishFire, after fonts and
			// StageConfig are in. Launcher progress moves through 60, 75, 90 and 100 along this
			// chain.
			this.Game = new SGGame();
			Reflection2.SetLauncherProgress(60f);
			base.StartCoroutine(this.DoSetupConfig());
		}

		/// <summary>
		/// Waits for the end of the current frame before queuing all config imports, then chains
		/// DoInit, which waits one more frame.
		/// </summary>
		private IEnumerator DoSetupConfig()
		{
			yield return new WaitForEndOfFrame();
			Reflection2.SetLauncherProgress(75f);
			this.SetupBattleSystem();
			this.SetupGameConfigs();
			base.StartCoroutine(this.DoInit());
			yield break;
		}

		/// <summary>
		/// The second startup stage. Audio, quality, lights and networking are set synchronously,
		/// and only the font step completes asynchronously.
		/// </summary>
		private IEnumerator DoInit()
		{
			yield return new WaitForEndOfFrame();
			Reflection2.SetLauncherProgress(90f);
			this.InitAudio();
			this.InitGraphicsQuality();
			// Copies the language direction into both the UI manager and the key formatter, so
			// that layout and formatted strings agree.
			base.GetManager<AorUIManager>().isRTL = Lang.isRTL;
			Lang.keyFormat.isRTL = Lang.isRTL;
			this.InitLight();
			this.InitNet();
			// InitNet runs just before this, so network events are hooked before the audio manager
			// starts.
			GameAudioManager.Inst.Init();
			// _InitFinishCallBack is attached to the combiner before InitLanguageFont creates its
			// two handles. That method finishes each handle once its font is settled.
			AsyncCombiner asyncCombiner = new AsyncCombiner();
			asyncCombiner.AddCompletionCall(new CallBack(this._InitFinishCallBack));
			this.InitLanguageFont(asyncCombiner);
			yield break;
		}

		private void _InitFinishCallBack()
		{
			// Loads StageConfig asynchronously. It is read as binary when UsedAssetBundle is set
			// and as text otherwise; unlike _ImportConfig there is no allowBinary switch.
			ResourceTool.LoadObj(base.GetConfigPath("Game/StageConfig"), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				if (base.UsedAssetBundle)
				{
					byte[] bytes = textAsset.bytes;
					ConfigManager.Instance.ImportBinaryInfo<StageConfig>(bytes);
				}
				else
				{
					ConfigManager.Instance.ImportStrInfo<StageConfig>(textAsset.text);
				}
				// The StageManager is created and registered only after its config is imported,
				// and its events are hooked right after.
				this.stageMgr = StageManager.CreateInstance();
				this.AddManager(this.stageMgr);
				// Forwards OpenStageWindwos to the StageManager. args[0] is cast with as, so any
				// other type reaches OpenStage as null.
				this.Game.GuiStackManager.AddEvent(GameEvent.OpenStageWindwos, delegate(object[] args)
				{
					DictionaryExpand<GUIStackComponent, bool> expand = args[0] as DictionaryExpand<GUIStackComponent, bool>;
					AppMain.Instance.GetManager<StageManager>().OpenStage(expand, ELoadType.Async);
				});
				this.Game.GuiStackManager.AddEvent(GameEvent.OnResetRoot, new EventCallBack(this.OnResetRoot));
				// Force-releases the game and battle config resources once StageConfig, the last
				// config read in the startup chain, has been imported. It then reports 100% and
				// starts the game.
				ResourceTool.ForceReleaseObj("configbyte/game", null);
				ResourceTool.ForceReleaseObj("configbyte/battlesystem", null);
				Reflection2.SetLauncherProgress(100f);
				this.InitFinishFire();
			}, ELoadType.Async);
		}

		/// <summary>
		/// Virtual so that a subclass can change the final startup step. Here it only starts Game.
		/// </summary>
		protected virtual void InitFinishFire()
		{
			this.Game.Start();
		}

		/// <summary>
		/// Returns true when the player's GM setting for Recharge is open. Otherwise it returns
		/// false, and also shows a floating tip unless isNotice is false.
		/// </summary>
		public bool IsOpenRecharge(bool isNotice = true)
		{
			if (PlayerModel.Inst.IsOpenGM(Def.GMType.Recharge))
			{
				return true;
			}
			if (isNotice)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Tips_GotoRechargeWindow", new object[0]), 0.5f, 0f, false);
			}
			return false;
		}

		/// <summary>
		/// Does nothing until stageMgr exists. args[0] is cast with as, so a value of another type
		/// passes null to ResetSceneList.
		/// </summary>
		private void OnResetRoot(params object[] args)
		{
			if (this.stageMgr != null)
			{
				this.stageMgr.ResetSceneList(args[0] as GUIStackComponent);
			}
		}

		/// <summary>
		/// Looks up the LangConfig record by the integer value of the saved system language, and
		/// falls back to record 1 when there is no match. The chosen record decides the body and
		/// title fonts for both prefabs.
		/// </summary>
		public void InitLanguageFont(AsyncCombiner asyncCombiner)
		{
			ISOLanguage playerPrefSystemLang = PlayerPrefsManager.Instance.GetPlayerPrefSystemLang();
			LangConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<LangConfig>((long)((int)playerPrefSystemLang), null);
			if (configFromDic == null)
			{
				configFromDic = ConfigManager.Instance.GetConfigFromDic<LangConfig>(1L, null);
			}
			// Each prefab gets its own combiner handle. The handle finishes at once if the prefab
			// already uses the wanted font, or after the replacement font loads.
			AsyncCombiner.AsyncHandle commonFontHandle = asyncCombiner.CreateAsyncHandle();
			ResourceTool.LoadObj("Fonts/CommonFont", delegate(UnityEngine.Object obj)
			{
				this.commonFontObj = (obj as GameObject);
				AorFont aorFont = this.commonFontObj.GetComponent<AorFont>();
				string fontPath = aorFont.fontPath.ToLower();
				// When the prefab's own font matches neither of the language's fonts, that font
				// resource is released before being swapped out.
				if (this.CheckUseFont(fontPath, configFromDic))
				{
					ResourceTool.ReleaseObj(fontPath, null);
				}
				// Both paths are compared in lower case, so a difference in case alone never
				// triggers a reload. The return after starting the load keeps the handle from
				// being finished twice.
				if (fontPath != configFromDic.FontPath.ToLower())
				{
					ResourceTool.LoadObj(configFromDic.FontPath, delegate(UnityEngine.Object font)
					{
						aorFont.useFont = (Font)font;
						commonFontHandle.Finish();
					}, ELoadType.Async);
					return;
				}
				commonFontHandle.Finish();
			}, ELoadType.Async);
			AsyncCombiner.AsyncHandle commonTitleFontHandle = asyncCombiner.CreateAsyncHandle();
			// Follows the same sequence as the body font but targets TitleFontPath. The release
			// check still tests both paths, so a title prefab whose font equals the body font is
			// kept.
			ResourceTool.LoadObj("Fonts/CommonTitleFont", delegate(UnityEngine.Object obj)
			{
				this.commonTitleFontObj = (obj as GameObject);
				AorFont aorFont = this.commonTitleFontObj.GetComponent<AorFont>();
				string fontPath = aorFont.fontPath.ToLower();
				if (this.CheckUseFont(fontPath, configFromDic))
				{
					ResourceTool.ReleaseObj(fontPath, null);
				}
				if (fontPath != configFromDic.TitleFontPath.ToLower())
				{
					ResourceTool.LoadObj(configFromDic.TitleFontPath, delegate(UnityEngine.Object font)
					{
						aorFont.useFont = (Font)font;
						commonTitleFontHandle.Finish();
					}, ELoadType.Async);
					return;
				}
				commonTitleFontHandle.Finish();
			}, ELoadType.Async);
		}

		/// <summary>
		/// Expects aorFontPath already in lower case; the config paths are lowered here. For prefab
		/// path "fonts/a" with config paths "Fonts/B" and "Fonts/C" it returns true; with "Fonts/A"
		/// as either path it returns false.
		/// </summary>
		private bool CheckUseFont(string aorFontPath, LangConfig config)
		{
			return aorFontPath != config.FontPath.ToLower() && aorFontPath != config.TitleFontPath.ToLower();
		}

		/// <summary>
		/// Returns for null. Otherwise it releases the fonts of the language currently saved in
		/// prefs, then loads the new language's fonts into both prefab components asynchronously.
		/// If the new language uses a path the old one also used, that path is released and then
		/// loaded again. It needs InitLanguageFont to have filled both font objects.
		/// </summary>
		public void SwitchLanguageFont(LangConfig switchLang)
		{
			if (switchLang == null)
			{
				return;
			}
			ISOLanguage playerPrefSystemLang = PlayerPrefsManager.Instance.GetPlayerPrefSystemLang();
			LangConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<LangConfig>((long)((int)playerPrefSystemLang), null);
			// When no record matches the saved language, nothing is released, and the new fonts
			// are still loaded.
			if (configFromDic != null)
			{
				ResourceTool.ReleaseObj(configFromDic.FontPath, null);
				ResourceTool.ReleaseObj(configFromDic.TitleFontPath, null);
			}
			AorFont commonFont = this.commonFontObj.GetComponent<AorFont>();
			ResourceTool.LoadObj(switchLang.FontPath, delegate(UnityEngine.Object font)
			{
				commonFont.useFont = (Font)font;
			}, ELoadType.Async);
			AorFont commonTitleFont = this.commonTitleFontObj.GetComponent<AorFont>();
			ResourceTool.LoadObj(switchLang.TitleFontPath, delegate(UnityEngine.Object font)
			{
				commonTitleFont.useFont = (Font)font;
			}, ELoadType.Async);
		}

		/// <summary>
		/// Runs only for right-to-left languages. It treats each character as one quad of four
		/// vertices starting at index i*4, mirrors every non-symbol glyph within its own width, and
		/// reflects each run of digits about its centre so numbers keep their left-to-right order.
		/// Only AorText supplies characters; for a component without one the array is empty and
		/// nothing is moved.
		/// </summary>
		public void AorTextMeshRtl(VertexHelper toFill, GameObject go)
		{
			if (!Lang.isRTL)
			{
				return;
			}
			// Moves all four vertices of glyph p by dis along x and sets their z to 0.
			CallBack<int, float> SwapCall = delegate(int p, float dis)
			{
				for (int j = 0; j < 4; j++)
				{
					UIVertex uIVertex = default(UIVertex);
					toFill.PopulateUIVertex(ref uIVertex, p * 4 + j);
					uIVertex.position = new Vector3(uIVertex.position.x + dis, uIVertex.position.y, 0f);
					toFill.SetUIVertex(uIVertex, p * 4 + j);
				}
			};
			// Mirrors glyph p horizontally in place. With v0.x=10 and v1.x=18 the width is 8, so
			// v0 moves to 18 and v1 to 10, and v3 and v2 follow the same way. A glyph whose last
			// vertex index lies past the vertex count is left alone.
			CallBack<int> AdjustColonCall = delegate(int p)
			{
				if (p * 4 + 3 > 0 + toFill.currentVertCount)
				{
					return;
				}
				UIVertex vertex0 = default(UIVertex);
				UIVertex vertex1 = default(UIVertex);
				UIVertex vertex2 = default(UIVertex);
				UIVertex vertex3 = default(UIVertex);
				toFill.PopulateUIVertex(ref vertex0, p * 4);
				toFill.PopulateUIVertex(ref vertex1, p * 4 + 1);
				toFill.PopulateUIVertex(ref vertex2, p * 4 + 2);
				toFill.PopulateUIVertex(ref vertex3, p * 4 + 3);
				float width = vertex1.position.x - vertex0.position.x;
				vertex0.position = new Vector3(vertex0.position.x + width, vertex0.position.y, vertex0.position.z);
				vertex1.position = new Vector3(vertex1.position.x - width, vertex1.position.y, vertex1.position.z);
				vertex3.position = new Vector3(vertex3.position.x + width, vertex3.position.y, vertex3.position.z);
				vertex2.position = new Vector3(vertex2.position.x - width, vertex2.position.y, vertex2.position.z);
				toFill.SetUIVertex(vertex0, p * 4);
				toFill.SetUIVertex(vertex1, p * 4 + 1);
				toFill.SetUIVertex(vertex2, p * 4 + 2);
				toFill.SetUIVertex(vertex3, p * 4 + 3);
			};
			// Reflects every glyph in indices about the midpoint of the run's first and last glyph
			// centres, then empties the list. If the start centre is 100 and the end centre is 40,
			// midX is 70: the glyph at 100 shifts by 2*(70-100) = -60 to 40, and the one at 40
			// shifts by +60 to 100.
			CallBack<UIVertex, UIVertex, UIVertex, UIVertex, List<int>> ResetArrayCall = delegate(UIVertex uv1, UIVertex uv2, UIVertex uv3, UIVertex uv4, List<int> indices)
			{
				float shift = 0f;
				// Takes the average of the two glyph centres. It is computed before the loop,
				// because uv3 and uv4 are overwritten per glyph inside it.
				float midX = (uv3.position.x + uv4.position.x) / 2f + (uv1.position.x + uv2.position.x) / 2f;
				midX *= 0.5f;
				for (int j = 0; j < indices.Count; j++)
				{
					toFill.PopulateUIVertex(ref uv3, indices[j] * 4);
					toFill.PopulateUIVertex(ref uv4, indices[j] * 4 + 1);
					shift = midX - (uv3.position.x + uv4.position.x) / 2f;
					shift *= 2f;
					SwapCall(indices[j], shift);
				}
				indices.Clear();
			};
			ContentSizeFitter sizeFitter = go.GetComponent<ContentSizeFitter>();
			RectTransform rectTransform = go.GetComponent<RectTransform>();
			AorText aorText = go.GetComponent<AorText>();
			AorTextIncSprites incSpritesText = go.GetComponent<AorTextIncSprites>();
			// An empty mesh has nothing to reorder.
			if (toFill.currentVertCount == 0)
			{
				return;
			}
			UIVertex runStart0 = default(UIVertex);
			UIVertex runStart1 = default(UIVertex);
			UIVertex runEnd0 = default(UIVertex);
			UIVertex runEnd1 = default(UIVertex);
			UIVertex lastGlyph = default(UIVertex);
			UIVertex glyph = default(UIVertex);
			List<int> runIndices = new List<int>();
			// Indices into this character array are assumed to match the mesh's quad order.
			char[] chars = (aorText != null) ? aorText.text.ToCharArray() : new char[0];
			// inRun is true while a digit run is open. nextIsDigit records whether the next character is
			// a digit.
			bool inRun = false;
			// nextIsDigit is recomputed for every processed character and is false for the last
			// one.
			bool nextIsDigit = false;
			for (int i = 0; i < chars.Length; i++)
			{
				// Characters whose quad would start at or past the vertex count are skipped.
				if (i * 4 < 0 + toFill.currentVertCount)
				{
					toFill.PopulateUIVertex(ref glyph, i * 4);
					// A glyph whose first vertex sits exactly where the last processed one did is
					// skipped. The first character is always processed.
					if (i == 0 || !(lastGlyph.position == glyph.position))
					{
						toFill.PopulateUIVertex(ref lastGlyph, i * 4);
						bool isDigit = char.IsNumber(chars[i]);
						// Characters in Lang.symbolIntArray are neither mirrored nor counted as
						// part of a run.
						bool isSymbol = Lang.symbolIntArray.Contains(chars[i]);
						if (i != chars.Length - 1)
						{
							nextIsDigit = char.IsNumber(chars[i + 1]);
						}
						else
						{
							nextIsDigit = false;
						}
						if (!isSymbol)
						{
							// Every processed non-symbol glyph is mirrored, digits included,
							// before run handling.
							AdjustColonCall(i);
							if (isDigit)
							{
								// A new run records its first glyph's top vertices as the start
								// reference.
								if (!inRun)
								{
									inRun = true;
									toFill.PopulateUIVertex(ref runStart0, i * 4);
									toFill.PopulateUIVertex(ref runStart1, i * 4 + 1);
								}
								toFill.PopulateUIVertex(ref runEnd0, i * 4);
								toFill.PopulateUIVertex(ref runEnd1, i * 4 + 1);
								// A digit whose centre lies left of the run start closes the run
								// at the previous character. That digit is neither added nor used
								// to open a new run.
								if ((runEnd0.position.x + runEnd1.position.x) / 2f < (runStart0.position.x + runStart1.position.x) / 2f)
								{
									toFill.PopulateUIVertex(ref runEnd0, (i - 1) * 4);
									toFill.PopulateUIVertex(ref runEnd1, (i - 1) * 4 + 1);
									ResetArrayCall(runStart0, runStart1, runEnd0, runEnd1, runIndices);
									inRun = false;
								}
								else
								{
									// Digits that continue the run are collected for the
									// reflection.
									runIndices.Add(i);
								}
							}
							else if (inRun && nextIsDigit)
							{
								// A non-digit inside a run is kept in it when a digit follows, so
								// it moves together with the digits around it.
								runIndices.Add(i);
							}
							else if (inRun)
							{
								// Any other non-digit ends the run and reflects the digits
								// collected so far.
								ResetArrayCall(runStart0, runStart1, runEnd0, runEnd1, runIndices);
								inRun = false;
							}
						}
					}
				}
			}
			// A run still open at the end of the text is reflected here.
			if (inRun)
			{
				ResetArrayCall(runStart0, runStart1, runEnd0, runEnd1, runIndices);
				inRun = false;
			}
		}

		/// <summary>
		/// Derives effect scaling from the screen aspect and the stage size. With a 1280x720 stage
		/// on a 2.0 aspect screen, EffectScale = 2*720/1280 = 1.125 and EffectOffset = (1 -
		/// 1280/1440)*0.5 ≈ 0.056.
		/// </summary>
		private void AdapteFullScreen()
		{
			AorUIManager manager = base.GetManager<AorUIManager>();
			float aspect = (float)Screen.width / (float)Screen.height;
			CommonModel.Inst.EffectScale = aspect * manager.StageSize.y / manager.StageSize.x;
			CommonModel.Inst.EffectOffset = (1f - manager.StageSize.x / (manager.StageSize.y * aspect)) * 0.5f;
			// Only screens at least 1.8 times as wide as they are high switch to height matching.
			// An 18:9 screen (2.0) qualifies, and 16:9 (about 1.78) does not.
			if (aspect >= 1.8f)
			{
				manager.ScaleMode = ScaleModeType.HeightMatch;
				CommonModel.Inst.IsNeedAdapter = true;
				// The canvas is found by the child name "AorUICanvas#". BgWidth is its pixel width
				// divided by the stage's x scale, which gives the width in stage units.
				Canvas canvas = manager.transform.Find("AorUICanvas#").GetComponent<Canvas>();
				Rect pixelRect = canvas.pixelRect;
				CommonModel.Inst.BgWidth = pixelRect.width / manager.Stage.localScale.x;
				// On iOS and Android a notch is applied only if SetNotchSize gave a non-zero size.
				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					if (this.m_NotchSize != Vector2.zero)
					{
						manager.IsNotchScreen = true;
						manager.NotchSize = this.m_NotchSize;
					}
				}
				// Editor only, above a 2.1 aspect: simulates a notch of (0, 68) and adds two
				// full-canvas background images. Each extends 3.31% of the canvas pixel width past
				// every edge, about 81 px on a 2436 px canvas. They ignore raycasts; the right one
				// is mirrored by an x scale of -1 and starts inactive.
				if (aspect > 2.1f && Application.isEditor)
				{
					manager.IsNotchScreen = true;
					manager.NotchSize = new Vector2(0f, 68f);
					float overhang = 0.0331f * pixelRect.width;
					GameObject leftBg = new GameObject("LeftIpheneBG");
					RectTransform leftRect = leftBg.AddComponent<RectTransform>();
					leftRect.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
					Vector2 vector = new Vector2(0f, 0.5f);
					leftRect.anchorMin = new Vector2(0f, 0f);
					leftRect.anchorMax = new Vector2(1f, 1f);
					leftRect.pivot = new Vector2(0.5f, 0.5f);
					leftRect.SetParent(canvas.transform, false);
					leftRect.offsetMin = new Vector2(-overhang, -overhang);
					leftRect.offsetMax = new Vector2(overhang, overhang);
					AorRawImage leftImage = leftBg.AddComponent<AorRawImage>();
					leftImage.LoadImage("TextureTest/iphonexBG", null);
					GameObject rightBg = new GameObject("RightIpheneBG");
					RectTransform rightRect = rightBg.AddComponent<RectTransform>();
					rightBg.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
					rightRect.anchorMin = new Vector2(0f, 0f);
					rightRect.anchorMax = new Vector2(1f, 1f);
					rightRect.pivot = new Vector2(0.5f, 0.5f);
					rightRect.SetParent(canvas.transform, false);
					rightRect.offsetMin = new Vector2(-overhang, -overhang);
					rightRect.offsetMax = new Vector2(overhang, overhang);
					rightRect.localScale = new Vector3(-1f, 1f, 1f);
					AorRawImage rightImage = rightBg.AddComponent<AorRawImage>();
					rightImage.LoadImage("TextureTest/iphonexBG", null);
					rightBg.SetActive(false);
				}
				// Applies the scale mode and notch changes. Screens below 1.8 never reach this
				// call.
				manager.UpdateStageSize();
			}
		}

		private void PrintSystemInfo()
		{
		}

		/// <summary>
		/// Installs PostDrawCard as the GraphicsManager's drawCard.
		/// </summary>
		protected override void SetupDrawCard()
		{
			PostDrawCard postDrawCard = new PostDrawCard();
			base.GetManager<GraphicsManager>().drawCard = postDrawCard;
		}

		public void SetIsTuoGuan(bool isTuoGuan)
		{
			this.IsTuoGuan = isTuoGuan;
		}

		/// <summary>
		/// Writes a static flag on BattleData rather than a field of this class.
		/// </summary>
		public void SetTestBattle(bool isbattleTest)
		{
			BattleData.battleTest = isbattleTest;
		}

		public void SetIsCloseAR(bool isCloseAR)
		{
			this.IsCloseAR = isCloseAR;
		}

		public void SetIsShowTecentCoin(bool isShowTecentCoin)
		{
			this.IsShowTecentCoin = isShowTecentCoin;
		}

		public void SetIsSDK(bool isSDK)
		{
			this.IsSDK = isSDK;
		}

		public void SetIsShowTeach(bool isShowTeach)
		{
			this.IsShowTeach = isShowTeach;
		}

		/// <summary>
		/// Queues the battle view, skill, effect, bullet and battle rule configs, all through
		/// _ImportConfig, so none of them reload during RefreshConfig. Only the two view configs at
		/// the top allow binary; the BattleSystem files are always parsed as text. The two-type
		/// form requires the concrete type T2 to derive from the base type T1.
		/// </summary>
		public void SetupBattleSystem()
		{
			this._ImportConfig<BattleViewConfig>("Game/BattleViewConfig", true, null);
			this._ImportConfig<RoleViewConfig>("Game/RoleViewConfig", true, null);
			this._ImportConfig<BattleSkillConfig, CircleSkillConfig>("BattleSystem/Skills/CircleSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, QuadSkillConfig>("BattleSystem/Skills/QuadSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, ConditionFilterSkillConfig>("BattleSystem/Skills/ConditionFilterSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, AggroSkillConfig>("BattleSystem/Skills/AggroSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, PosTypeSkillConfig>("BattleSystem/Skills/PosTypeSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, BombSkillConfig>("BattleSystem/Skills/BombSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, BulletSkillConfig>("BattleSystem/Skills/BulletSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, RaySkillConfig>("BattleSystem/Skills/RaySkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, SectorSkillConfig>("BattleSystem/Skills/SectorSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, TargetLockSkillConfig>("BattleSystem/Skills/TargetLockSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, RectangleSkillConfig>("BattleSystem/Skills/RectangleSkillConfig", false, null);
			this._ImportConfig<BattleSkillConfig, CommonAttackSkillConfig>("BattleSystem/Skills/CommonAttackSkillConfig", false, null);
			this._ImportConfig<BattleEffectConfig, DamageEffectConfig>("BattleSystem/Effects/DamageEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, PhysicsEffectConfig>("BattleSystem/Effects/PhysicsEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, RageEffectConfig>("BattleSystem/Effects/RageEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, BuffEffectConfig>("BattleSystem/Effects/BuffEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, DelayEffectConfig>("BattleSystem/Effects/DelayEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CameraShakeEffectConfig>("BattleSystem/Effects/CameraShakeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, PencentDamageEffectConfig>("BattleSystem/Effects/PencentDamageEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CheckProbabilityEffectConfig>("BattleSystem/Effects/CheckProbabilityEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, InmunityEffectConfig>("BattleSystem/Effects/InmunityEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, DispelEffectConfig>("BattleSystem/Effects/DispelEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CheckStatusEffectConfig>("BattleSystem/Effects/CheckStatusEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, HealEffectConfig>("BattleSystem/Effects/HealEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SkillCastEffectConfig>("BattleSystem/Effects/SkillCastEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SwitchSkillEffectConfig>("BattleSystem/Effects/SwitchSkillEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ExtandEffectConfig>("BattleSystem/Effects/ExtandEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ShieldEffectConfig>("BattleSystem/Effects/ShieldEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, TauntEffectConfig>("BattleSystem/Effects/TauntEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SceneEventEffectConfig>("BattleSystem/Effects/SceneEventEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, RoleEventEffectConfig>("BattleSystem/Effects/RoleEventEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ConditionActiveEffectConfig>("BattleSystem/Effects/ConditionActiveEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ConditionSwitchEffectConfig>("BattleSystem/Effects/ConditionSwitchEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, EffectPropertyChangeEffectConfig>("BattleSystem/Effects/EffectPropertyChangeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SkillPropertyChangeEffectConfig>("BattleSystem/Effects/SkillPropertyChangeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CheckStatusDamageEffectConfig>("BattleSystem/Effects/CheckStatusDamageEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ExtandTypeEffectConfig>("BattleSystem/Effects/ExtandTypeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CheckTypeEffectConfig>("BattleSystem/Effects/CheckTypeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ThornsEffectConfig>("BattleSystem/Effects/ThornsEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ConditionDamageEffectConfig>("BattleSystem/Effects/ConditionDamageEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SignEffectConfig>("BattleSystem/Effects/SignEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, HaloEffectConfig>("BattleSystem/Effects/HaloEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ChargeEffectConfig>("BattleSystem/Effects/ChargeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, AttackInmunityEffectConfig>("BattleSystem/Effects/AttackInmunityEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, NoDeathEffectConfig>("BattleSystem/Effects/NoDeathEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, CopyBehaviorEffectConfig>("BattleSystem/Effects/CopyBehaviorEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, AttackSpeedEffectConfig>("BattleSystem/Effects/AttackSpeedEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, FixedTimeSkillEffectConfig>("BattleSystem/Effects/FixedTimeSkillEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, MoveTimeEffectConfig>("BattleSystem/Effects/MoveTimeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, TriggerTimeEffectConfig>("BattleSystem/Effects/TriggerTimeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, SceneTypeEffectConfig>("BattleSystem/Effects/SceneTypeEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, TroopCountTrriggerEffectConfig>("BattleSystem/Effects/TroopCountTrriggerEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, ChangeTargetEffectConfig>("BattleSystem/Effects/ChangeTargetEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, GradualChangePropEffectConfig>("BattleSystem/Effects/GradualChangePropEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, HpPerTriggerEffectConfig>("BattleSystem/Effects/HpPerTriggerEffectConfig", false, null);
			this._ImportConfig<BattleEffectConfig, RepelEffectConfig>("BattleSystem/Effects/RepelEffectConfig", false, null);
			this._ImportConfig<BulletConfig, TrackBulletConfig>("BattleSystem/Bullets/TrackBulletConfig", false, null);
			this._ImportConfig<BulletConfig, ChainBulletConfig>("BattleSystem/Bullets/ChainBulletConfig", false, null);
			this._ImportConfig<BulletConfig, FrozenOrbBulletConfig>("BattleSystem/Bullets/FrozenOrbBulletConfig", false, null);
			this._ImportConfig<BulletConfig, PunctureBulletConfig>("BattleSystem/Bullets/PunctureBulletConfig", false, null);
			this._ImportConfig<BattleBehaviorConfig>("BattleSystem/BattleBehaviorConfig", false, null);
			this._ImportConfig<ConfigLevelVar>("BattleSystem/ConfigLevelVar", false, null);
			this._ImportConfig<LoongSkillConfig>("BattleSystem/LoongSkillConfig", false, null);
			this._ImportConfig<BattlePointsConfig>("BattleSystem/BattlePointsConfig", false, null);
			this._ImportConfig<TroopCountConfig>("BattleSystem/TroopCountConfig", false, null);
			this._ImportConfig<BattleConstConfig>("BattleSystem/BattleConstConfig", false, null);
			this._ImportConfig<TroopAwakeConfig>("BattleSystem/TroopAwakeConfig", false, null);
			this._ImportConfig<BattleConfig>("BattleSystem/BattleConfig", false, null);
			this._ImportConfig<BattleRoleConfig>("BattleSystem/BattleRoleConfig", false, null);
			this._ImportConfig<ArmyRestrainConfig>("BattleSystem/ArmyRestrainConfig", false, null);
			this._ImportConfig<BattleComparerConfig>("BattleSystem/BattleComparerConfig", false, null);
		}

		/// <summary>
		/// Returns at once in replace mode. Otherwise it loads with ELoadType.Default and imports
		/// binary only when UsedAssetBundle and allowBinary are both true, else text. The optional
		/// call runs inside the load callback, after the import.
		/// </summary>
		private void _ImportConfig<T>(string path, bool allowBinary = true, CallBack call = null) where T : Config
		{
			if (this.isReplaceConfig)
			{
				return;
			}
			ResourceTool.LoadObj(base.GetConfigPath(path), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				if (base.UsedAssetBundle & allowBinary)
				{
					byte[] bytes = textAsset.bytes;
					ConfigManager.Instance.ImportBinaryInfo<T>(bytes);
				}
				else
				{
					ConfigManager.Instance.ImportStrInfo<T>(textAsset.text);
				}
				if (call != null)
				{
					call();
				}
			}, ELoadType.Default);
		}

		/// <summary>
		/// Same flow as the single-type version, but passes the base type T1 and the concrete type
		/// T2 to ConfigManager.
		/// </summary>
		private void _ImportConfig<T1, T2>(string path, bool allowBinary = true, CallBack call = null) where T1 : Config where T2 : T1
		{
			if (this.isReplaceConfig)
			{
				return;
			}
			ResourceTool.LoadObj(base.GetConfigPath(path), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				if (base.UsedAssetBundle && allowBinary)
				{
					byte[] bytes = textAsset.bytes;
					ConfigManager.Instance.ImportBinaryInfo<T1, T2>(bytes);
				}
				else
				{
					ConfigManager.Instance.ImportStrInfo<T1, T2>(textAsset.text);
				}
				if (call != null)
				{
					call();
				}
			}, ELoadType.Default);
		}

		/// <summary>
		/// Unlike _ImportConfig, it never skips. In replace mode it calls ReplaceBinaryInfo or
		/// ReplaceStrInfo, so RefreshConfig can update tables that already exist. The flag is
		/// checked inside the load callback.
		/// </summary>
		private void _ImportGameConfig<T>(string path, bool allowBinary = true, CallBack call = null) where T : Config
		{
			ResourceTool.LoadObj(base.GetConfigPath(path), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				if (base.UsedAssetBundle && allowBinary)
				{
					byte[] bytes = textAsset.bytes;
					if (this.isReplaceConfig)
					{
						ConfigManager.Instance.ReplaceBinaryInfo<T>(bytes);
					}
					else
					{
						ConfigManager.Instance.ImportBinaryInfo<T>(bytes);
					}
				}
				else if (this.isReplaceConfig)
				{
					ConfigManager.Instance.ReplaceStrInfo<T>(textAsset.text);
				}
				else
				{
					ConfigManager.Instance.ImportStrInfo<T>(textAsset.text);
				}
				if (call != null)
				{
					call();
				}
			}, ELoadType.Default);
		}

		/// <summary>
		/// Most entries use _ImportGameConfig and are replaced on refresh. BattleTheSiegePoint,
		/// BattleTheSiegeEffect, LangSymbol, HeroSkillFight, FirstWeekActivity and
		/// RewardTroopsActivity use _ImportConfig, so they keep their first-loaded data. The
		/// language text, language package and deny-word list are read as raw text and passed to
		/// their initializers on every call.
		/// </summary>
		public void SetupGameConfigs()
		{
			this._ImportGameConfig<LangConfig>("Game/LangConfig", true, null);
			// The paths come from Lang, so they follow whatever language Lang currently holds.
			ResourceTool.LoadObj(base.GetConfigPath(Lang.GetLanguagePath()), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				Lang.InitLanguage(textAsset.text);
			}, ELoadType.Default);
			ResourceTool.LoadObj(base.GetConfigPath(Lang.GetLanguagePackagePath()), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				Lang.InitLanguagePackage(textAsset.text);
			}, ELoadType.Default);
			ResourceTool.LoadObj(base.GetConfigPath("Game/DenyWordConfig"), delegate(UnityEngine.Object obj)
			{
				TextAsset textAsset = (TextAsset)obj;
				DenyWordModel.Instance.Init(textAsset.text);
			}, ELoadType.Default);
			this._ImportGameConfig<AnimationClipConfig>("Game/AnimationClipConfig", true, null);
			this._ImportConfig<BattleTheSiegePointConfig>("Game/BattleView/BattleTheSiegePointConfig", true, null);
			this._ImportConfig<BattleTheSiegeEffectConfig>("Game/BattleView/BattleTheSiegeEffectConfig", true, null);
			this._ImportConfig<LangSymbolConfig>("Game/LangSymbolConfig", true, null);
			this._ImportGameConfig<AudioConfig>("Game/AudioConfig", true, null);
			this._ImportGameConfig<EffectOffsetConfig>("Game/EffectOffsetConfig", true, null);
			// The model initializers attached here and below run inside the load callback, after
			// their table has been imported.
			this._ImportGameConfig<ResourceCost>("Game/ResourceCost", true, delegate
			{
				ResourceCostModel.Instance.Init();
			});
			this._ImportGameConfig<HornConfig>("Game/HornConfig", true, delegate
			{
				HornModel.Instance.Init();
			});
			this._ImportGameConfig<GlobalConfig>("Game/GlobalConfig", true, null);
			this._ImportGameConfig<FuncOpenConfig>("Game/FuncOpenConfig", true, null);
			this._ImportGameConfig<LotteryConfig>("Game/LotteryConfig", true, null);
			this._ImportGameConfig<UserConfig>("Game/UserConfig", true, null);
			this._ImportGameConfig<CountryConfig>("Game/CountryConfig", true, null);
			this._ImportGameConfig<UserIconConfig>("Game/UserIconConfig", true, null);
			this._ImportGameConfig<UserVipConfig>("Game/UserVipConfig", true, null);
			this._ImportGameConfig<ItemConfig>("Game/ItemConfig", true, null);
			this._ImportGameConfig<BuildingConfig>("Game/BuildingConfig", true, null);
			this._ImportGameConfig<BuildingAreaConfig>("Game/BuildingAreaConfig", true, null);
			this._ImportGameConfig<EquipConfig>("Game/Equipment/EquipConfig", true, null);
			this._ImportGameConfig<EquipStrengthConfig>("Game/Equipment/EquipStrengthConfig", true, null);
			this._ImportGameConfig<RoleConfig>("Game/Role/RoleConfig", true, null);
			this._ImportGameConfig<RoleAttributeConfig>("Game/Role/RoleAttributeConfig", true, null);
			this._ImportGameConfig<RoleStageConfig>("Game/Role/RoleStageConfig", true, null);
			this._ImportGameConfig<SoldierConfig>("Game/Role/SoldierConfig", true, null);
			this._ImportGameConfig<RoleExpConfig>("Game/Role/RoleExpConfig", true, null);
			this._ImportGameConfig<LevelConfig>("Game/Level/LevelConfig", true, null);
			this._ImportGameConfig<ChapterConfig>("Game/Level/ChapterConfig", true, null);
			this._ImportGameConfig<ChapterStarAwardsConfig>("Game/Level/ChapterStarAwardsConfig", true, null);
			this._ImportGameConfig<AwardConfig>("Game/AwardConfig", true, null);
			this._ImportGameConfig<RandomNameConfig>("Game/RandomNameConfig", true, null);
			this._ImportGameConfig<DropSourceBannerConfig>("Game/DropSourceBannerConfig", true, null);
			this._ImportGameConfig<RandomSociatyNameConfig>("Game/RandomSociatyNameConfig", true, null);
			this._ImportGameConfig<MapTagIconConfig>("Game/Map/MapTagIconConfig", true, null);
			this._ImportGameConfig<MapAreaTownConfig>("Game/Map/MapAreaTownConfig", true, null);
			this._ImportGameConfig<DummyMapFightConfig>("Game/Map/DummyMapFightConfig", true, null);
			this._ImportGameConfig<MapAreaConfig>("Game/Map/MapAreaConfig", true, null);
			this._ImportGameConfig<MiniMapDetailConfig>("Game/Map/MiniMapDetailConfig", true, null);
			this._ImportGameConfig<MapAreaResConfig>("Game/Map/MapAreaResConfig", true, null);
			this._ImportGameConfig<WarehouseConfig>("Game/WarehouseConfig", true, null);
			this._ImportGameConfig<WorshipConfig>("Game/WorshipConfig", true, null);
			this._ImportGameConfig<TechnologyConfig>("Game/TechnologyConfig", true, null);
			this._ImportGameConfig<CityDefenceConfig>("Game/CityDefenceConfig", true, null);
			this._ImportGameConfig<SkillConfig>("Game/Skill/SkillConfig", true, null);
			this._ImportGameConfig<HelpConfig>("Game/HelpConfig", true, null);
			this._ImportGameConfig<HelpItemConfig>("Game/HelpItemConfig", true, null);
			this._ImportGameConfig<TaskSystemConfig>("Game/TaskSystemConfig", true, null);
			this._ImportGameConfig<TaskAwardBoxConfig>("Game/TaskAwardBoxConfig", true, null);
			this._ImportGameConfig<BarracksConfig>("Game/BarracksConfig", true, null);
			this._ImportGameConfig<DrillGroundConfig>("Game/DrillGroundConfig", true, null);
			this._ImportGameConfig<WarHallConfig>("Game/WarHallConfig", true, null);
			this._ImportGameConfig<InvalidesConfig>("Game/InvalidesConfig", true, null);
			this._ImportGameConfig<TimeResChangeConfig>("Game/TimeResChangeConfig", true, null);
			this._ImportGameConfig<ShopGoodsConfig>("Game/ShopGoodsConfig", true, null);
			this._ImportGameConfig<ShopConfig>("Game/ShopConfig", true, null);
			this._ImportGameConfig<VipConfig>("Game/VipConfig", true, null);
			this._ImportGameConfig<RiseStageConfig>("Game/Role/RiseStageConfig", true, null);
			this._ImportGameConfig<RiseStarConfig>("Game/Role/RiseStarConfig", true, null);
			this._ImportGameConfig<CompoundConfig>("Game/CompoundConfig", true, null);
			this._ImportGameConfig<RiseStageCellConfig>("Game/Role/RiseStageCellConfig", true, null);
			this._ImportGameConfig<RiseStarCellConfig>("Game/Role/RiseStarCellConfig", true, null);
			this._ImportGameConfig<FormationConfig>("Game/FormationConfig", true, null);
			this._ImportGameConfig<FormationTipConfig>("Game/FormationTipConfig", true, null);
			this._ImportGameConfig<FormationBattleTipConfig>("Game/FormationBattleTipConfig", true, null);
			this._ImportGameConfig<ArmPropertyConfig>("Game/ArmPropertyConfig", true, null);
			this._ImportGameConfig<MailSourceConfig>("Game/MailSourceConfig", true, null);
			this._ImportGameConfig<OfficialConfig>("Game/OfficialConfig", true, null);
			this._ImportGameConfig<AddAttrConfig>("Game/AddAttrConfig", true, null);
			this._ImportGameConfig<LoadingTipConfig>("Game/LoadingTipConfig", true, null);
			this._ImportGameConfig<MapInfoSearchConfig>("Game/Map/MapInfoSearchConfig", true, null);
			this._ImportGameConfig<MapMonsterConfig>("Game/Map/MapMonsterConfig", true, null);
			this._ImportGameConfig<MapResourseConfig>("Game/Map/MapResourseConfig", true, null);
			this._ImportGameConfig<SociatySystemConfig>("Game/SociatySystem/SociatySystemConfig", true, null);
			this._ImportGameConfig<SociatySystemTecConfig>("Game/SociatySystem/SociatySystemTecConfig", true, null);
			this._ImportGameConfig<SociatySystemIconConfig>("Game/SociatySystem/SociatySystemIconConfig", true, null);
			this._ImportGameConfig<SociatySystemIconButtomConfig>("Game/SociatySystem/SociatySystemIconButtomConfig", true, null);
			this._ImportGameConfig<SociatySystemIconFigureConfig>("Game/SociatySystem/SociatySystemIconFigureConfig", true, null);
			this._ImportGameConfig<SociatyChapterConfig>("Game/SociatySystem/SociatyChapterConfig", true, null);
			this._ImportGameConfig<SociatyLevelProgressConfig>("Game/SociatySystem/SociatyLevelProgressConfig", true, null);
			this._ImportGameConfig<SociatyLevelDescConfig>("Game/SociatySystem/SociatyLevelDescConfig", true, null);
			this._ImportGameConfig<SociatySystemInfoHelpConfig>("Game/SociatySystem/SociatySystemInfoHelpConfig", true, null);
			this._ImportGameConfig<SociatySystemMemberHelpConfig>("Game/SociatySystem/SociatySystemMemberHelpConfig", true, null);
			this._ImportGameConfig<SociatySystemContributeConfig>("Game/SociatySystem/SociatySystemContributeConfig", true, null);
			this._ImportGameConfig<SociatySystemStageConfig>("Game/SociatySystem/SociatySystemStageConfig", true, null);
			this._ImportGameConfig<SociatySystemContributionLvConfig>("Game/SociatySystem/SociatySystemContributionLvConfig", true, null);
			this._ImportGameConfig<SociatySystemFlagColorCofig>("Game/SociatySystem/SociatySystemFlagColorCofig", true, null);
			this._ImportGameConfig<NpcConfig>("Game/NpcConfig", true, null);
			this._ImportGameConfig<HeroSkillSorceConfig>("Game/HeroSkillSorceConfig", true, null);
			this._ImportConfig<HeroSkillFightConfig>("Game/HeroSkillFightConfig", true, null);
			this._ImportGameConfig<SignInConfig>("Game/SignInConfig", true, null);
			this._ImportGameConfig<GrowUpFundsConfig>("Game/GrowUpFundsConfig", true, null);
			this._ImportGameConfig<GrowUpFundsPurchaseConfig>("Game/GrowUpFundsPurchaseConfig", true, null);
			this._ImportGameConfig<LvRewardConfig>("Game/LvRewardConfig", true, null);
			this._ImportGameConfig<MajorTimeConfig>("Game/MajorTimeConfig", true, null);
			this._ImportGameConfig<ActivityConfig>("Game/Activity/ActivityConfig", true, null);
			this._ImportConfig<FirstWeekActivityConfig>("Game/Activity/FirstWeekActivityConfig", true, null);
			this._ImportConfig<RewardTroopsActivityConfig>("Game/Activity/RewardTroopsActivityConfig", true, null);
			this._ImportGameConfig<DarkSoulMonsterConfig>("Game/Activity/DarkSoulMonsterConfig", true, null);
			this._ImportGameConfig<AutoAddExpConfig>("Game/AutoAddExpConfig", true, null);
			this._ImportGameConfig<FlyShipPosConfig>("Game/FlyShipPosConfig", true, null);
			this._ImportGameConfig<NpcPatrolConfig>("Game/NpcPatrolConfig", true, null);
			this._ImportGameConfig<NpcGuardConfig>("Game/NpcGuardConfig", true, null);
			this._ImportGameConfig<FlourishConfig>("Game/FlourishConfig", true, null);
			this._ImportGameConfig<BuffConfig>("Game/BuffConfig", true, null);
			this._ImportGameConfig<SeasonConfig>("Game/SeasonConfig", true, null);
			this._ImportGameConfig<TerrainConfig>("Game/TerrainConfig", true, null);
			this._ImportGameConfig<AttrTranslateConfig>("Game/AttrTranslateConfig", true, null);
			this._ImportGameConfig<ChatConfig>("Game/ChatConfig", true, null);
			this._ImportGameConfig<RechargeConfig>("Game/Recharge/RechargeConfig", true, null);
			this._ImportGameConfig<MonthCardConfig>("Game/Recharge/MonthCardConfig", true, null);
			this._ImportGameConfig<RechargeAwardConfig>("Game/Recharge/RechargeAwardConfig", true, null);
			this._ImportGameConfig<EagleTowerConfig>("Game/EagleTowerConfig", true, null);
			this._ImportGameConfig<MapTownLvConfig>("Game/Map/MapTownLvConfig", true, null);
			this._ImportGameConfig<BuildingsInfoForLvConfig>("Game/BuildingsInfoForLvConfig", true, null);
			this._ImportGameConfig<RebirthConfig>("Game/RebirthConfig", true, null);
			this._ImportGameConfig<ShareAwardConfig>("Game/Share/ShareAwardConfig", true, null);
			this._ImportGameConfig<ShareUrlConfig>("Game/Share/ShareUrlConfig", true, null);
			this._ImportGameConfig<ResSkinConfig>("Game/ResSkinConfig", true, null);
			this._ImportGameConfig<MapFloatingUIConfig>("Game/Map/MapFloatingUIConfig", true, null);
			this._ImportGameConfig<MapFuncUIConfig>("Game/Map/MapFuncUIConfig", true, null);
			this._ImportGameConfig<MapMiniSelectResouceConfig>("Game/Map/MapMiniSelectResouceConfig", true, null);
			this._ImportGameConfig<SociatyBuildingUnlockConfig>("Game/Map/SociatyBuildingUnlockConfig", true, null);
			this._ImportGameConfig<ArHeroConfig>("Game/ArHeroConfig", true, null);
			this._ImportGameConfig<MapTownCycleConfig>("Game/Map/MapTownCycleConfig", true, null);
			this._ImportGameConfig<MapArmyConfig>("Game/Map/MapArmyConfig", true, null);
			this._ImportGameConfig<MapSpawnPointConfig>("Game/Map/MapSpawnPointConfig", true, null);
			this._ImportGameConfig<ExploreEventConfig>("Game/Map/ExploreEventConfig", true, null);
			this._ImportGameConfig<ExploreTypeConfig>("Game/Map/ExploreTypeConfig", true, null);
			this._ImportGameConfig<MagicDragonConfig>("Game/MagicDragonConfig/MagicDragonConfig", true, null);
			this._ImportGameConfig<MagicDragonFightConfig>("Game/MagicDragonConfig/MagicDragonFightConfig", true, null);
			this._ImportGameConfig<MagicDragonTalentBaseConfig>("Game/MagicDragonConfig/MagicDragonTalentBaseConfig", true, null);
			this._ImportGameConfig<MagicDragonTalentEffectConfig>("Game/MagicDragonConfig/MagicDragonTalentEffectConfig", true, null);
			this._ImportGameConfig<MagicDragonAllAttributeConfig>("Game/MagicDragonConfig/MagicDragonAllAttributeConfig", true, null);
			this._ImportGameConfig<MagicDragonStarConfig>("Game/MagicDragonConfig/MagicDragonStarConfig", true, null);
			this._ImportGameConfig<MagicDragonCrestConfig>("Game/MagicDragonConfig/MagicDragonCrestConfig", true, null);
			this._ImportGameConfig<ExperienceConfig>("Game/ExperienceConfig", true, null);
			this._ImportGameConfig<MagicDragonSkillConfig>("Game/MagicDragonConfig/MagicDragonSkillConfig", true, null);
			this._ImportGameConfig<SelectLangConfig>("Game/SelectLangConfig", true, null);
			this._ImportGameConfig<MapDragonHoleConfig>("Game/Map/MapDragonHoleConfig", true, null);
			this._ImportGameConfig<MagicDragonHoleConfig>("Game/Map/MagicDragonHoleConfig", true, null);
			this._ImportGameConfig<HeroPalaceConfig>("Game/HeroPalaceConfig/HeroPalaceConfig", true, null);
			this._ImportGameConfig<HeroPalaceGroupConfig>("Game/HeroPalaceConfig/HeroPalaceGroupConfig", true, null);
			this._ImportGameConfig<HeroPalaceUpLevelCostConfig>("Game/HeroPalaceConfig/HeroPalaceUpLevelCostConfig", true, null);
			this._ImportGameConfig<HeroPalaceAttributeConfig>("Game/HeroPalaceConfig/HeroPalaceAttributeConfig", true, null);
			this._ImportGameConfig<SuperEffectsConfig>("Game/SuperEffectsConfig", true, null);
			this._ImportGameConfig<MapBuildingConfig>("Game/Map/MapBuildingConfig", true, null);
			this._ImportGameConfig<TownStorageGoodsConfig>("Game/Map/TownStorageGoodsConfig", true, null);
			this._ImportGameConfig<TradeDockConfig>("Game/TradeDockConfig", true, null);
			this._ImportGameConfig<TempServerConfig>("Game/TempServerConfig", true, null);
			this._ImportGameConfig<StoryDataConfig>("Game/Story/StoryDataConfig", true, null);
			this._ImportGameConfig<StoryStepConfig>("Game/Story/StoryStepConfig", true, null);
			this._ImportGameConfig<StoryNodeConfig>("Game/Story/StoryNodeConfig", true, null);
			this._ImportGameConfig<TeamSampleConfig>("Game/Team/TeamSampleConfig", true, null);
			this._ImportGameConfig<SociatyInfluenceColorConfig>("Game/SociatySystem/SociatyInfluenceColorConfig", true, null);
			this._ImportGameConfig<CrystalConfig>("Game/Crystal/CrystalConfig", true, null);
			this._ImportGameConfig<PlatfromInfoConfig>("Game/platfrom/PlatfromInfoConfig", true, null);
			this._ImportGameConfig<TileMapDataConfig>("Game/Map/TileMapDataConfig", true, null);
			this._ImportGameConfig<MagicDragonAttributeConfig>("Game/MagicDragonConfig/MagicDragonAttributeConfig", true, null);
			this._ImportGameConfig<GuideStepsConfig>("Game/Guide/GuideStepsConfig", true, null);
			this._ImportGameConfig<MapFightEffectConfig>("Game/Map/MapFightEffectConfig", true, null);
			// TriggerGuideModel is initialized only after GuideActionConfig has been imported.
			this._ImportGameConfig<GuideActionConfig>("Game/Guide/GuideActionConfig", true, delegate
			{
				TriggerGuideModel.Instance.Init();
			});
		}

		/// <summary>
		/// Clears three of the static hooks installed in Init.
		/// </summary>
		public void OnDestroy()
		{
			AorText.OnAwake = null;
			AorText.OnPopulateMeshAction = null;
			AorTextIncSprites.OnPopulateMeshAction = null;
		}

		private void InitNet()
		{
			ConnectManager.Instance().Init();
			GlobalNet.init();
			// A disconnect sets isConnectedDisable, which ReConnectFocus checks after resume.
			ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.OnDisconnected, new EventCallBack(this.OnConnectedDis));
		}

		private void InitAudio()
		{
			AudioManager manager = AppMain.Instance.GetManager<AudioManager>();
			// The stored settings act as switches: any non-zero value gives full volume 1, and
			// zero gives 0.
			manager.SetMusicVolume((float)((PlayerPrefsManager.Instance.GetMusic() != 0) ? 1 : 0));
			manager.SetSoundVolume((float)((PlayerPrefsManager.Instance.GetSound() != 0) ? 1 : 0));
		}

		private void InitGraphicsQuality()
		{
			EGraphicsQuality picQuality = PlayerPrefsManager.Instance.GetPicQuality();
			// A stored quality at or below EGraphicsQuality.Davice is replaced by Better, both in
			// prefs and on the player model. Higher values are applied unchanged.
			if (picQuality <= EGraphicsQuality.Davice)
			{
				PlayerPrefsManager.Instance.SetPicQuality(EGraphicsQuality.Better);
				PlayerModel.Inst.SetGraphicsQuality(EGraphicsQuality.Better);
			}
			else
			{
				PlayerModel.Inst.SetGraphicsQuality(picQuality);
			}
		}

		private void InitLight()
		{
			AorUIManager manager = base.GetManager<AorUIManager>();
			// Each light is created only once, so repeated calls reuse the existing lights.
			if (this.m_UpperLeftLight == null)
			{
				this.m_UpperLeftLight = this.CreatLight("UpperLeftLight", manager.transform);
			}
			if (this.m_LowerRightLight == null)
			{
				this.m_LowerRightLight = this.CreatLight("LowerRightLight", manager.transform);
			}
			Canvas canvas = manager.transform.Find("AorUICanvas#").GetComponent<Canvas>();
			// Turns on the normal and tangent channels on the UI canvas, which is found by the
			// same child name AdapteFullScreen uses.
			canvas.additionalShaderChannels = (AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent);
		}

		private Light CreatLight(string name, Transform root)
		{
			// The name picks the preset. "UpperLeftLight" gets a white point light with range 1000
			// and intensity 1.25; any other name gets a bluish light with range 50 and intensity
			// 1. Both are limited to the UI layer by the culling mask.
			bool isUpperLeft = name == "UpperLeftLight";
			GameObject lightObj = new GameObject();
			lightObj.name = name;
			lightObj.transform.SetParent(root, false);
			lightObj.transform.localPosition = ((!isUpperLeft) ? new Vector3(19.65f, -7.8f, -7f) : new Vector3(-26.1f, 20.25f, -15f));
			Light light = lightObj.AddComponent<Light>();
			light.type = LightType.Point;
			light.range = (float)((!isUpperLeft) ? 50 : 1000);
			light.color = ((!isUpperLeft) ? new Color(0.388f, 0.505f, 0.941f) : Color.white);
			light.intensity = ((!isUpperLeft) ? 1f : 1.25f);
			light.cullingMask = 1 << LayerMask.NameToLayer("UI");
			return light;
		}

		public void SetLight(Vector3 leftPos, Vector3 rightLight, Color leftColor, Color rightColor, float leftLightIntensity, float rightLightIntensity)
		{
			// A light that has not been created yet is skipped. Range and culling mask keep the
			// values CreatLight gave them.
			if (this.m_UpperLeftLight != null)
			{
				this.m_UpperLeftLight.transform.localPosition = leftPos;
				this.m_UpperLeftLight.color = leftColor;
				this.m_UpperLeftLight.intensity = leftLightIntensity;
			}
			if (this.m_LowerRightLight != null)
			{
				this.m_LowerRightLight.transform.localPosition = rightLight;
				this.m_LowerRightLight.color = rightColor;
				this.m_LowerRightLight.intensity = rightLightIntensity;
			}
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			// Game logic advances on the fixed step rather than once per frame. Game is null only
			// before Init creates it.
			if (this.Game != null)
			{
				this.Game.Update();
			}
		}

		protected override void Update()
		{
			base.Update();
			// Caches the registered StageManager once, after _InitFinishCallBack has created it.
			if (this.stageMgr != null && this.m_StageManager == null)
			{
				this.m_StageManager = base.GetManager<StageManager>();
			}
			// The network debug keys work only in the Windows and macOS editors.
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				if (Input.GetKeyDown(KeyCode.F5))
				{
					// F5 turns both directions on or off together. If either drop flag is set,
					// both are cleared; if neither is set, both are set. The log line then reports
					// the receive flag's new state.
					if (GameNetBase.isDropRecv || GameNetBase.isDropSend)
					{
						GameNetBase.isDropRecv = false;
						GameNetBase.isDropSend = false;
					}
					else
					{
						GameNetBase.isDropRecv = true;
						GameNetBase.isDropSend = true;
					}
					Debug.LogError("发送接收连接:" + ((!GameNetBase.isDropRecv) ? "open" : "close"));
				}
				else if (Input.GetKeyDown(KeyCode.F6))
				{
					// F6 toggles only the receive drop flag, and F7 only the send drop flag.
					GameNetBase.isDropRecv = !GameNetBase.isDropRecv;
					Debug.LogError("接收连接:" + ((!GameNetBase.isDropRecv) ? "open" : "close"));
				}
				else if (Input.GetKeyDown(KeyCode.F7))
				{
					GameNetBase.isDropSend = !GameNetBase.isDropSend;
					Debug.LogError("发送连接:" + ((!GameNetBase.isDropSend) ? "open" : "close"));
				}
				else if (Input.GetKeyUp(KeyCode.F1))
				{
					// Releasing the F1 key runs the full logout path.
					this.ReleaseGame();
				}
			}
			// Escape is handled on every platform and goes out as a global event rather than being
			// acted on here.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				Main.Inst.GlobalEvent.DispatchEvent(eName.OnEscClicked, new object[0]);
			}
		}

		public override void ReleaseGame()
		{
			base.ReleaseGame();
			// Errors from ReleaseData or from creating the login view are shown in a popup and
			// logged with their stack trace instead of propagating. The login page is created as
			// the root view only if it is not already open.
			try
			{
				this.ReleaseData();
				if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage))
				{
					this.Game.CreateRootView(Def.eWindowType.TS_LoginPage.ToString(), true);
				}
			}
			catch (Exception ex)
			{
				object[] param = new object[]
				{
					ex.StackTrace
				};
				PopViewManager.Instance.ShowPopView("Logout Error, \n " + ex.Message, "", "", "", 0L, new object[0]);
				HonorCore.Log.Error(param);
			}
		}

		/// <summary>
		/// Tears down per-account state after a logout. The logout event goes out first, then the
		/// network is disposed and its flags reset, then models and managers are disposed and
		/// Game.OnDispose runs. After that the battle view is cleared and reactivated, and finally
		/// window, story, guide and queue managers are disposed.
		/// </summary>
		public void ReleaseData()
		{
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnUserLoginOut, new object[0]);
			MagicDragonHoleModel.Inst.Dispose();
			TeamMangement.Instance.Dispose();
			GameNetBase.Dispose();
			// The connection and login flags are reset right after the network is disposed.
			GameNetBase.isCounectEd = false;
			GameNetBase.isLogin = false;
			GlobalNet.clear();
			// Brings any slowed or paused time scale back to normal speed.
			Time.timeScale = 1f;
			TimerManager.Dispose();
			MSGQuequeManager.Inst.Dispose();
			EffectPositionModel.Inst.Dispose();
			SpecialWindowModel.Inst.Dispose();
			CityDefenceModel.Instance.Dispose();
			LevelModel.Instance.Dispose();
			OfficialModel.Instance.Dispose();
			TechnologyModel.Instance.Dispose();
			BagManager.Inst.Dispose();
			TaskSystemModel.Inst.Dispose();
			BuildingManager.Inst.Dispose();
			RankModel.Inst.Dispose();
			BuffModel.Instance.Dispose();
			ChatModel.Instance.Dispose();
			FormationManager.Instance.Dispose();
			MailModel.Instance.Dispose();
			SociatyLevelModel.Instance.Dispose();
			SociatySystemModel.Inst.Dispose();
			BarracksModel.Inst.Dispose();
			FlourishModel.Instance.Dispose();
			HeroEquipModel.Inst.Dispose();
			InvalidesModel.Inst.Dispose();
			MapModel.Instance.Dispose();
			SystemInfoModel.Instance.Dispose();
			UserIconModel.Inst.Dispose();
			WarehouseModel.Inst.Dispose();
			ShopModel.Instance.Dispose();
			SeasonModel.Instance.Dispose();
			CityEarlyWarningModel.Inst.Dispose();
			LoginModel.Inst.Dispose();
			VIPModel.Inst.Dispose();
			RedPointModel.Instance.Dispose();
			AddAttrModel.Instance.Dispose();
			MarqueeModel.Instance.Dispose();
			MainGameController.HasShowBeginAnimation = false;
			MainSceneAniModel.Inst.Dispose();
			SociatySupportModel.Inst.Dispose();
			GameAudioManager.Inst.Dispose();
			PlayerModel.Inst.Dispose();
			SignInModel.Instance.Dispose();
			RechargeModel.Instance.Dispose();
			FirstWeekActivityModel.Inst.Dispose();
			ActivityModel.Inst.Dispose();
			LotteryModel.Instance.Dispose();
			MapTownTaskModel.Inst.Dispose();
			NearMapInfoModel.Inst.Dispose();
			MapEffectManage.Inst.Dispose();
			EquipmentModel.Instance.Dispose();
			ResSkinModel.Inst.Dispose();
			LimitTimeGiftModel.Instance.Dispose();
			FavoriteWindowModel.Inst.Dispose();
			PopViewManager.Instance.Dispose();
			MapTownModel.Instance.Dispose();
			MapBuildingModel.Instance.Dispose();
			CommonModel.Inst.OnDispose();
			SociatyAllyModel.Instance.Dispose();
			WarHallModel.Inst.Dispose();
			GameUtils.ClearEffect();
			MagicDragonModel.Instance.Dispose();
			MagicDragonLevelModel.Instance.Dispose();
			MagicDragonStarModel.Instance.Dispose();
			MagicDragonSkillModel.Instance.Dispose();
			HeroPalaceModel.Instance.Dispose();
			TradeDockModel.Inst.Dispose();
			LvRewardModel.Inst.Dispose();
			MainSceneAniModel.Inst.Dispose();
			BuildingDispatchModel.Instance.Dispose();
			AccountBindingManagement.Instance.Dispose();
			MagicDragonModel.Instance.Dispose();
			this.Game.OnDispose();
			TeamMangement.Instance.Dispose();
			BattleManager manager = AppMain.Instance.GetManager<BattleManager>();
			// null != manager uses Unity's overloaded comparison, so a destroyed manager counts as
			// null. The battle objects are left active for the next session.
			if (null != manager)
			{
				manager.Clear();
				manager.gameObject.SetActive(true);
				if (SpriteRendererEx.Instance.gameObject != null)
				{
					SpriteRendererEx.Instance.enabled = true;
					SpriteRendererEx.Instance.gameObject.SetActive(true);
				}
			}
			// The global event bus is disposed only when the login page is not open. The UI
			// manager then adds its HDR change handler again.
			if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage))
			{
				AppMain.Instance.GlobalEvent.Dispose();
				AorUIManager uiManager = AppMain.Instance.GetManager<AorUIManager>();
				if (uiManager != null)
				{
					uiManager.AddEnableHDRChangeEvent();
				}
			}
			// The audio manager is initialized again right after it was disposed above.
			GameAudioManager.Inst.Init();
			ShowWindowManager.Instance.Dispose();
			StoryPlayManager.Instance.Dispose();
			DialogueManager.Instance.Dispose();
			StoryNodeManager.Instance.Dispose();
			TriggerGuideModel.Instance.Dispose();
			TempQueueManagement.Instance.Dispose();
		}

		/// <summary>
		/// Marks the client as reconnecting, drops every connection and opens a new one to the
		/// stored ip and port. Exactly one live connection is required: with more, all are disposed
		/// and false is reported; with none, false is reported. In both failure cases
		/// isReCounecting stays true.
		/// </summary>
		public void ReConnectAndAccess(CallBack<bool> callBack = null)
		{
			GameNetBase.isReCounecting = true;
			GameNetBase.isCounectEd = false;
			ConnectManager.Instance().factory.DisposeAllConnects();
			string ip = PlayerModel.Ip;
			int port = PlayerModel.Port;
			ConnectManager.Instance().factory.NewConnect(ip, port, delegate
			{
				Connect[] cons = ConnectManager.Instance().factory.connectArray.ToArray();
				if (cons.Length > 1)
				{
					object[] param = new object[]
					{
						"Too many connects." + cons.Length
					};
					HonorCore.Log.Error(param);
					ConnectManager.Instance().factory.DisposeAllConnects();
					if (callBack != null)
					{
						callBack(false);
					}
					return;
				}
				if (cons.Length == 0)
				{
					if (callBack != null)
					{
						callBack(false);
					}
					return;
				}
				// On a successful login the connected flags and server name are restored and
				// callBack(true) runs, and only after that is data access resumed on the single
				// connection.
				GameNetBase.getNet<LoginNet>().DoLogin(true, delegate(bool isNewPlayer, string ver, string newServerName)
				{
					GameNetBase.isCounectEd = true;
					GameNetBase.isReCounecting = false;
					CommonModel.Inst.CurServerName = newServerName;
					if (callBack != null)
					{
						callBack(true);
					}
					DataAccess.getInstance().OnReAccess(cons[0] as ErlConnect);
				});
			});
		}

		/// <summary>
		/// Set by the disconnect event and cleared at the start of each ReConnectFocus.
		/// </summary>
		private bool isConnectedDisable;

		private void OnConnectedDis(params object[] args)
		{
			this.isConnectedDisable = true;
		}

		/// <summary>
		/// Does nothing when no ip is stored. A new connection is opened if there is none for the
		/// ip and port, if a disconnect fired after the flag was cleared (for example during Ping),
		/// or if the connection is inactive. It is also opened if the connection's ActiveTime is
		/// more than 30000 ms old, so one last active 40 s ago is replaced.
		/// </summary>
		private void ReConnectFocus()
		{
			string ip = PlayerModel.Ip;
			int port = PlayerModel.Port;
			if (string.IsNullOrEmpty(ip))
			{
				return;
			}
			this.isConnectedDisable = false;
			ConnectManager.Instance().factory.Ping();
			long now = TimeKit.CurrentTimeMillis();
			Connect connect = ConnectManager.Instance().factory.GetConnect(ip, port);
			if (connect == null || this.isConnectedDisable || (connect != null && (!connect.Active || now - connect.ActiveTime > 30000L)))
			{
				GameNetBase.isReCounecting = true;
				GameNetBase.isCounectEd = false;
				ConnectManager.Instance().factory.DisposeAllConnects();
				ConnectManager.Instance().factory.NewConnect(ip, port, delegate
				{
					Connect[] cons = ConnectManager.Instance().factory.connectArray.ToArray();
					// In this path failures are only logged and no caller is notified. The login
					// callback restores the connected state and the server name.
					if (cons.Length > 1)
					{
						object[] param = new object[]
						{
							"ReConnect Too many connects." + cons.Length
						};
						HonorCore.Log.Error(param);
						ConnectManager.Instance().factory.DisposeAllConnects();
					}
					else
					{
						if (cons.Length == 0)
						{
							return;
						}
						GameNetBase.getNet<LoginNet>().DoLogin(true, delegate(bool isNewPlayer, string ver, string newServerName)
						{
							GameNetBase.isCounectEd = true;
							GameNetBase.isReCounecting = false;
							CommonModel.Inst.CurServerName = newServerName;
						});
					}
				});
			}
		}

		private void OnApplicationPause(bool isPause)
		{
			// Going to the background resets local push; coming back runs ReConnectFocus.
			if (isPause)
			{
				LocalPushModel.Inst.ResetLocalPush();
			}
			else
			{
				this.ReConnectFocus();
			}
		}

		public void QuitApplication()
		{
			// Quitting is blocked while a guide is running. On Android the SDK is asked to show
			// its exit UI, and its reply comes back through show_exit_success.
			if (TriggerGuideModel.Instance.IsInGuide)
			{
				return;
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				Main.Inst.GlobalEvent.AddEvent(eSDKEvent.show_exit_success, new EventCallBack(this.OnShowExit));
				SDKHandler.inst.SendSDKMsg("showExit", new object[0]);
			}
			else
			{
				this.ShowQuitApplication();
			}
		}

		private void OnShowExit(params object[] args)
		{
			// Unsubscribes first, so each request handles a single reply. Only the string "0"
			// opens the in-game confirm dialog; a non-string argument becomes null and nothing
			// happens.
			Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.show_exit_success);
			string reply = args[0] as string;
			if (reply == "0")
			{
				this.ShowQuitApplication();
			}
		}

		public void ShowQuitApplication()
		{
			// A set flag with no PopWindow open is treated as stale and cleared, so the dialog can
			// open again. While a dialog is showing, a second request returns here.
			if (this.isShowExitAlert && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.PopWindow))
			{
				this.isShowExitAlert = false;
			}
			if (this.isShowExitAlert)
			{
				return;
			}
			this.isShowExitAlert = true;
			PopViewManager.Instance.ShowConfirmView(Lang.get("Common_exitGame", new object[0]), "", "", delegate(object[] obj)
			{
				this.isShowExitAlert = false;
				// Confirming quits directly in the Windows editor and on iOS. Elsewhere it sends
				// "exit" to the SDK in SDK mode, or quits otherwise; cancelling only clears the
				// flag.
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Application.Quit();
				}
				else if (this.IsSDK)
				{
					SDKHandler.inst.SendSDKMsg("exit", new object[0]);
				}
				else
				{
					Application.Quit();
				}
			}, null, delegate(object[] obj)
			{
				this.isShowExitAlert = false;
			}, null, 0L, new object[0]);
		}
	}
}

/*
 * Keeps local notification entries by unique id, together with a 32-bit mask of push switches. It
 * schedules or clears each entry through SDKHandler, depending on whether its type is enabled and
 * whether its time falls in the quiet-hour window. Bits 20–30 (0x7FF00000) are remote switches,
 * exchanged with the server as an 11-bit value. Initialization loads the mask and quiet-hour
 * settings from PlayerPrefsManager, and the setters save their changes back. Entries whose time is
 * at or before now are removed when they are next touched.
 */
using System;
using HonorCore.Time;
using HonorCore.Net.Erl;
using HonorCore.Net;
using System.Collections.Generic;

namespace GameLib
{
	public class LocalPushEntry
	{
		public PushType type;
		public string tips;
		/// <summary>
		/// Absolute time in seconds, compared against TimeKit.GetSecondTime.
		/// </summary>
		public int time;
		public bool isEnable;

		public LocalPushEntry (PushType type, string tips, int time, bool isEnable)
		{
			this.type = type;
			this.tips = tips;
			this.time = time;
			this.isEnable = isEnable;
		}
	}
	
	public class LocalPushModel
	{
		private static LocalPushModel _Inst = null;

		/// <summary>
		/// Only bit 31 is set until Initialization or InitRemotePushSetting replaces the mask.
		/// </summary>
		private int bitMask = unchecked((int)0x80000000);
		
		/// <summary>
		/// Quiet-hour bounds are hours of the day, inclusive at both ends. They apply only while
		/// IsOpenShiled is true.
		/// </summary>
		public int shiledStartTime = 0;
		public int shiledEndTime = 8;
		public bool IsOpenShiled { get; set; }
		//本地推送条目
		private Dictionary<int, LocalPushEntry> entryDic = new Dictionary<int, LocalPushEntry>();
		
		public static LocalPushModel Inst
		{
			get {
				if (_Inst == null)
					_Inst = new LocalPushModel();
				return _Inst;
			}
		}


		/// <summary>
		/// 初始化远程推送配置
		/// </summary>
		/// <param name="_SettingArray">_Setting array.</param>
		public void InitRemotePushSetting(ErlArray _SettingArray)
		{
			for(int i =0;i<_SettingArray.Value.Length;i++)
			{//目前只改变全局设置开关,升级为bit设置
				ErlArray _array = _SettingArray.Value[i] as ErlArray;
				int _type = StringUtils.Str2Int(_array.Value[0].GetValueString());
				// Only setting type 1, the remote switch word, is applied; other types are
				// skipped.
				if(_type==1)
				{
					// Bits 20–31 are cleared and then the remote value is shifted in. For example,
					// remote 0x5 becomes 0x00500000, which sets bits 20 and 22 and leaves bit 31
					// off.
					bitMask = bitMask & 0x000FFFFF;
					bitMask = bitMask | (RemoteConvertToLocalPushIntValue(StringUtils.Str2Int(_array.Value[1].GetValueString()) & 0X7FF));
				}
			}
		}

		//初始化
		public void Initialization()
		{
			bitMask = PlayerPrefsManager.Instance.GetSDKPushState();
			// The stored string has the form start+end+open, such as 22+6+1. Fewer than three
			// parts throws.
			string[] _shileds = PlayerPrefsManager.Instance.GetSDKShieldState().Split('+');
			shiledStartTime = StringUtils.ToInt(_shileds[0]);
			shiledEndTime = StringUtils.ToInt(_shileds[1]);
			IsOpenShiled = StringUtils.ToInt(_shileds[2]).Equals(1);

			// Drops all entries without sending any SDK clear.
			entryDic = new Dictionary<int, LocalPushEntry>();
		}

		public bool IsPushEnabled(PushType type)
		{
			// PushType values act as bit flags; a type counts as enabled if any of its bits is
			// set.
			return (bitMask & (int)type) != 0;
		}
		
		public void SetPushEnabled(PushType type, bool isEnable)
		{
			if(isEnable)
			{
				bitMask |= (int)type;
			}
			else
			{
				bitMask &= ~((int)type);
			}
			PlayerPrefsManager.Instance.SetSDKPushState(bitMask);	//Save in for nex time
			
			// For remote switches, the 11-bit remote value is sent to the server. Local entries
			// are left alone, except for troop-comeback pushes.
			if((type.GetHashCode() & 0x7FF00000) > 0)
			{//远程推送开关上传服务器
				GameNetBase.getNet<UserInfoNet> ().SendRemotePushSetting (LocalConvertToRemotePushIntValue (bitMask));
				if(type!=PushType.PUSH_REMOTE_TROOPS_COMEBACK)//除部队返回外不改变本地推送
				{
					return;
				}
			}
			
			int _nowTime = TimeKit.GetSecondTime();
			//Check old entries
			int[] _entries = new int[entryDic.Count];
			entryDic.Keys.CopyTo(_entries, 0);
			for(int i = 0; i < _entries.Length; ++i)
			{
				LocalPushEntry _entry = entryDic[_entries[i]];
				// Only entries of this type whose flag differs are touched. Expired ones are
				// removed. Disabling sends a clear. Enabling reschedules the entry for its
				// remaining seconds, or clears it if the time is in quiet hours.
				if(_entry.type == type && _entry.isEnable != isEnable)
				{//符合要修改的分类
					if(_entry.time <= _nowTime)
					{
						entryDic.Remove(_entries[i]);
					}
					else
					{
						if(_entry.isEnable)
						{
							SDKHandler.inst.SendClearNotif(_entries[i]);
						}
						else
						{
							if(IsEnableByTime(_entry.time))
							{
								SDKHandler.inst.SendPushNotif(_entry.tips, _entry.time - _nowTime, _entries[i]);
							}
							else
							{
								SDKHandler.inst.SendClearNotif(_entries[i]);
							}
						}
						
						_entry.isEnable = isEnable;
					}
				}
			}
		}
		public void SetShiledState(int start, int end, bool isOpen)
		{
			// Acts only on an actual change. It saves the new settings and then reschedules every
			// entry against the new window.
			if(start != shiledStartTime || end != shiledEndTime || isOpen != IsOpenShiled)
			{
				shiledStartTime = start;
				shiledEndTime = end;
				IsOpenShiled = isOpen;
				int _IsOpenInt = IsOpenShiled ? 1 : 0;
				PlayerPrefsManager.Instance.SetSDKShieldState(shiledStartTime,shiledEndTime,_IsOpenInt);
				ResetLocalPush ();
			}
		}
		
		public void ResetLocalPush()
		{
			// Does nothing unless this is an SDK build with the SDK logged in. Otherwise it clears
			// everything and resends each live, enabled entry that is outside quiet hours.
			if(Main.Inst.IsSDK && SDKHandler.inst.isSDKLogindin)
			{
				//Clear, set
				SDKHandler.inst.SendClearAllNotif();
				int _nowTime = TimeKit.GetSecondTime();
				int[] _entries = new int[entryDic.Count];
				entryDic.Keys.CopyTo(_entries, 0);
				for(int i = 0; i < _entries.Length; ++i)
				{
					LocalPushEntry _entry = entryDic[_entries[i]];
					if(_entry.time <= _nowTime)
					{
						entryDic.Remove(_entries[i]);
					}
					else if(_entry.isEnable && IsEnableByTime(_entry.time))
					{
						SDKHandler.inst.SendPushNotif(_entry.tips, _entry.time - _nowTime, _entries[i]);
					}else{
						SDKHandler.inst.SendClearNotif(_entries[i]);
					}
				}
			}
		}

		/// <summary>
		/// 检查通知时间是否可以发送通知
		/// </summary>
		/// <returns>Whether a notification may be sent at the given time.</returns>
		/// <param name="entryTime">Notification time in seconds.</param>
		private bool IsEnableByTime(int entryTime)
		{
			if(!IsOpenShiled)
			{
				return true;
			}
			// The hour is taken from seconds since the 1970 epoch, with no local offset added.
			DateTime _date = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(entryTime);
			// Returns false inside the start..end hours inclusive; when start > end the window
			// wraps midnight, e.g. 22..6 blocks hours 22-23 and 0-6.
			if(shiledStartTime<=shiledEndTime)
			{
				if(_date.Hour >= shiledStartTime && _date.Hour <= shiledEndTime)
				{//小时在开始和结束之间
					return false;
				}
				return true;
			}
			else
			{
				if(_date.Hour < shiledStartTime && _date.Hour > shiledEndTime)
				{//开始时间大于结束时间
					return true;
				}
				return false;
			}
			
		}
		
		/// <summary>
		/// 转换至服务器
		/// </summary>
		/// <returns>The remote push value.</returns>
		/// <param name="_Source">_ source.</param>
		private int LocalConvertToRemotePushIntValue(int _Source)
		{
			// For example, mask 0x00500000 gives remote value 0x5.
			return (_Source & 0X7FF00000)>>20 ;
		}
		
		/// <summary>
		/// 转换至本地
		/// </summary>
		/// <returns>The local push value.</returns>
		/// <param name="_Source">_ source.</param>
		private int RemoteConvertToLocalPushIntValue(int _Source)
		{//尽量不要使用long 64位和32位混合计算性能低
			return (_Source << 20) & 0X7FF00000;
		}

		/// <summary>
		/// A time already past schedules nothing. It removes an existing entry with that id only if
		/// that entry is enabled.
		/// </summary>
		public void SendLocalPush(PushType type, string tips, int time, int uniqueId)
		{
			int _nowTime = TimeKit.GetSecondTime();
			if(time <= _nowTime)
			{
				if(entryDic.ContainsKey(uniqueId) && entryDic[uniqueId].isEnable)
				{
					entryDic.Remove(uniqueId);
				}
				return;
			}
			//Add/Modify if time not passed
			if(entryDic.ContainsKey(uniqueId))
			{
				LocalPushEntry _entry = entryDic[uniqueId];
				_entry.type = type;
				_entry.tips = tips;
				_entry.time = time;
				// Reusing an id replaces the entry and its SDK schedule; a disabled type, or a time
				// in the quiet hours, clears it.
				_entry.isEnable = IsPushEnabled(type);
				// For example, an entry for 23:00 with a 22..6 window gets a clear instead of a
				// schedule.
				if(_entry.isEnable && IsEnableByTime(time))
				{
					SDKHandler.inst.SendPushNotif(tips, time - _nowTime, uniqueId);
				}
				else
				{
					SDKHandler.inst.SendClearNotif(uniqueId);
				}
			}
			else
			{
				entryDic.Add(uniqueId, new LocalPushEntry(type, tips, time, IsPushEnabled(type)));
				// A new entry that is disabled or falls in quiet hours is stored but not sent, so
				// a later enable or reset can schedule it.
				if(entryDic[uniqueId].isEnable && IsEnableByTime(time))
				{
					SDKHandler.inst.SendPushNotif(tips, time - _nowTime, uniqueId);
				}
			}
		}
		
		/// <summary>
		/// 清除推送
		/// </summary>
		/// <param name="uniqueid">Uniqueid.</param>
		public void CleanLocalPush(int uniqueid)
		{
			int _nowTime = TimeKit.GetSecondTime();
			if(!entryDic.ContainsKey(uniqueid))
				return;
			
			LocalPushEntry _entry = entryDic[uniqueid];
			// Expired or disabled entries are removed without an SDK clear call; a live enabled
			// entry also gets a clear.
			if(_entry.time <= _nowTime || !_entry.isEnable)
			{
				entryDic.Remove(uniqueid);
				return;
			}
			
			entryDic.Remove(uniqueid);
			SDKHandler.inst.SendClearNotif(uniqueid);
		}
	}
}

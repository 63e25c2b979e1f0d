/*
 * Holds one limited-time gift activity: its good, rewards, buy limit, purchase count, time window,
 * value and image name. The model fills it through the Init methods.
 */
using System.Collections.Generic;
namespace GameLib
{
    public class LimitTimeGiftDataBase
	{
		private Json_Goods m_nGood;
		private string m_nGoodId;

		private int m_nActivityId;


		private List<AwardData> m_nAwards = new List<AwardData>();
		private int m_nMaxTime;
		private int m_nCurTime;
		private long m_nStarTime;
		private long m_nEndTime;
		private int m_nValue;
		private string m_strImgPath;
		public Json_Goods Good 
		{
			get {return m_nGood;}
		}
		public string GoodId //商品ID
		{
			get { return m_nGoodId; }
		}
		public int ActivityId  //活动ID
		{
			get { return m_nActivityId; }
		}
		public List<AwardData> AwardList 
		{
			get {return m_nAwards;}
		}
		public int MaxTime 
		{
			get {return m_nMaxTime;}
		}
		public int CurTime
		{
			get {return m_nCurTime;}
		}
		public long StartTime
		{
			get {return m_nStarTime;}
		}
		public long EndTime
		{
			get {return m_nEndTime;}
		}
		public int Value
		{
			get {return m_nValue;}
		}
		public string ImgPath
		{
			// Prefixes the stored name with the gift texture folder, so "a" becomes
			// "TextureTest/LimitTimeGift/a".
			get {return string.Format("TextureTest/LimitTimeGift/{0}",m_strImgPath);}
		}
		public bool IsShowSociatyGift()
		{
			// Amount is parsed as a float: "199.99" gives true and "99.99" gives false. With no
			// good set, the result is false.
			if(m_nGood!=null && StringUtils.Str2Float(m_nGood.Amount)>=198f)
				return true;
			
			return false;
		}
		public void InitActivityData(string goodId
			,int activityId
            , List<AwardData> awards
            , int maxTime
            , long startTime
            , long endTime
            , int value
            , string path)
		{
			m_nGoodId = goodId;
			m_nActivityId = activityId;
			// The old list is cleared, then replaced by the caller's list, which is kept by
			// reference. With null awards the list ends up empty.
			m_nAwards.Clear();
            if (awards != null)
            {
                m_nAwards = awards;
            }
			m_nMaxTime = maxTime;
			m_nStarTime = startTime;
			m_nEndTime = endTime;
            m_nValue = value;
            m_strImgPath = path;
		}
        public void InitBuyTime(int curTime)
        {
            m_nCurTime = curTime;
        }
		public void InitGood(Json_Goods goods)
		{
			m_nGood =goods;
			// Also overwrites GoodId with the good's own ID.
			m_nGoodId = goods.ID;
		}
	}
}

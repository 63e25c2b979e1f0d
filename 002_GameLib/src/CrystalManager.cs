using System.Collections.Generic;
using HonorCore.Enent;

namespace GameLib
{
    /// <summary>
    /// The player's dragon crystals. The server sends each as [sid, start time]: a start time of
    /// 0 is a crystal waiting in a slot, any other time is the crystal being hatched since then.
    /// </summary>
    public class CrystalManager
    {
        private static CrystalManager _instance;
        public static CrystalManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CrystalManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Slots for waiting crystals.
        /// </summary>
        public const int MaxCrystalCount = 6;

        private List<CrystalInfo> m_Crystals = new List<CrystalInfo>();

        /// <summary>
        /// CyrstalEnum.AllCrystal_Add when a crystal is won, AllCrystal_Change when the server
        /// sends the list.
        /// </summary>
        public EventListeners CrystalEvent = new EventListeners();

        /// <summary>
        /// The waiting crystals.
        /// </summary>
        public List<CrystalInfo> AllCrystal
        {
            get { return m_Crystals.FindAll(c => c.Countdown == 0); }
        }

        /// <summary>
        /// The crystal being hatched, or null.
        /// </summary>
        public CrystalInfo GetCurrentCrystal
        {
            get { return m_Crystals.Find(c => c.Countdown != 0); }
        }

        public bool IsOpen
        {
            get { return BuildingManager.Inst.GetBuildingLv(BuildingSID.MagicDragonNest) > 0; }
        }

        public bool IsMax
        {
            get { return AllCrystal.Count >= MaxCrystalCount; }
        }

        /// <summary>
        /// True when the crystal guide applies: crystals wait and none is being hatched.
        /// </summary>
        public bool IsGuide
        {
            get { return IsOpen && AllCrystal.Count > 0 && GetCurrentCrystal == null; }
        }

        public void SetCrystalInfo(List<CrystalInfo> list)
        {
            m_Crystals = list;
            CrystalEvent.DispatchEvent(CyrstalEnum.AllCrystal_Change);
        }

        public void AddCrystalInfo(long sid)
        {
            m_Crystals.Add(new CrystalInfo(sid, 0));
            CrystalEvent.DispatchEvent(CyrstalEnum.AllCrystal_Add, sid);
        }
    }
}

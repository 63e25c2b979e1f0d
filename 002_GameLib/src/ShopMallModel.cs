/*
 * Lazily created singleton that remembers the current shop type. OpenPanel records the type, maps
 * it to a window and opens that window through ShowWindowManager. ItemPrefPath reads the recorded
 * type.
 */
using DicStr2Int = System.Collections.Generic.Dictionary<string, int>;
using HonorFore.Asset;
namespace GameLib
{
    public class ShopMallModel
    {
        private static ShopMallModel instance ;
        #region shopMallData
        /// <summary>
        /// Written by OpenPanel and read by ItemPrefPath.
        /// </summary>
        public Def.ShopType currShopType;


        public static ShopMallModel Inst
        {
            get
            {
                if (instance == null) instance = new ShopMallModel();
                return instance;
            }
        }

        /// <summary>
        /// Both branches return the same prefab path, so every shop type uses one goods item.
        /// </summary>
        public string ItemPrefPath
        {
            get
            {
                string path = "";
                switch (currShopType)
                {
                    case Def.ShopType.Mall:                        
                        path = "TSUprefabs/ShopMallView/ShopGoodsItem";
                        break;

                    default:
                        path = "TSUprefabs/ShopMallView/ShopGoodsItem";
                        break;
                }

                return path;
            }
        }
        #endregion

        #region private

        /// <summary>
        /// ArmyGroup and TownSpecialty share SociatyShopWindow, and MagicDragonHole maps to its own
        /// view. Any other type falls back to ShopMallWindow.
        /// </summary>
        public Def.eWindowType GetOpenPanelName(Def.ShopType shopType)
        {
            switch (shopType)
            {
                case Def.ShopType.ArmyGroup:
                case Def.ShopType.TownSpecialty:
                    return Def.eWindowType.SociatyShopWindow;
                case Def.ShopType.MagicDragonHole:
                    return Def.eWindowType.ChallengeMagicDragonHoleView;
                default:
                    return Def.eWindowType.ShopMallWindow;
            }
        }

        public void OpenPanel(Def.ShopType shopType,int index = 0)
        {
            currShopType = shopType;
            Def.eWindowType windownType = GetOpenPanelName(shopType);
            
            // index is passed on as the window's open argument and defaults to 0.
            ShowWindowManager.Instance.OpenUI(windownType, ELoadType.Default,index);
        }
        #endregion
    }
}

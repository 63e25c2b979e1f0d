/*
 * Holds the list of country configs, orders it so the player's own country comes first, and
 * changes the player's country over the network. The static SelectIndex points into
 * listCountryConfig, so it must refer to the list in its current order. SendChangeCountry reads
 * it, and on server success updates PlayerModel and raises OnCountryUpdate.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using System.Linq;
using GameLib;
using HonorFore.App;
public class CountryData
{

}
public class CountryModel : ModelBase
{
    static CountryModel _instance;
    public static CountryModel Inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CountryModel();
            }
            return _instance;
        }
    }

    public List<CountryConfig> listCountryConfig = new List<CountryConfig>();

    public CountryModel()
    {
        ConfigManager.Instance.GetConfigDic(listCountryConfig);
    }
    /// <summary>
    /// 将已选择我的国家 放到数组第一个 
    /// </summary>
    public void ItemSort()
    {
        // OrderByDescending on a bool puts true first, so the player's current country leads and
        // the rest follow by ascending sort. Example: with the player in country 3, ids 1 (sort
        // 2), 3 (sort 5) and 2 (sort 1) become 3, 2, 1.
        listCountryConfig = listCountryConfig.OrderByDescending(v => PlayerModel.Inst.Country == (int)v.id).ThenBy(v => v.sort).ToList();
    }

    public CountryConfig GetCountryByID(int id)
    {
        return ConfigManager.Instance.GetConfigFromDic<CountryConfig>(id);
    }

    static int selectIndex = 0;
    public static int SelectIndex
    {
        get
        {
            return selectIndex;
        }

        set
        {
            selectIndex = value;
        }
    }

    /// <summary>
    /// 改变国籍
    /// </summary>
    public void SendChangeCountry(CallBack back = null)
    {
        long id = listCountryConfig[SelectIndex].id;

        // Choosing the current country skips the request and runs the callback at once.
        if (id == PlayerModel.Inst.Country)
        {
            if (back != null)
            {
                back();
            }
            return;
        }
        // PlayerModel changes only in the success callback; listeners then get OnCountryUpdate,
        // and the caller's callback runs last.
        GameNetBase.getNet<UserInfoNet>().SendUpdateUserCountry(id, () =>
        {
            PlayerModel.Inst.Country = (int)id;
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnCountryUpdate);
            if (back != null)
            {
                back();
            }
        });
    }

    /// <summary>
    /// 加载国家
    /// </summary>
    /// <param name="countryID"></param>
    public void LoadCountry(AorImage image, int countryID)
    {
        CountryConfig config = GetCountryByID(countryID);
        image.LoadImage("Atlas/Country/RGB/CountryAtlas_RGB", config.path);
    }
}

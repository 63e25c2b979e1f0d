/*
 * Public SDK result events, numbered by position from 0 through show_exit_success at 21, several
 * as success and failure pairs.
 */
namespace GameLib
{

    public enum eSDKEvent
    {
        GetServerListSuccess,
        GetServerListFailed,
        LoginUserSuccess,
        LoginServerSuccess,
        LoginServerFailed,
        DynamicUpdateSuccess,
        DynamicUpdateFailed,
        GetGoodListSuccess,
        GetLimitTimeGoodsSuccess,
        GetLimitTimeHelpGoodsSuccess,
        GetTencentQSuccess,
        BuyTencentQSuccess,
        GetMaintainNoticeSuccess,
        GetBatteryPower,
        GetMemory,
        ShareSuccess,
        ShareFail,
        /// <summary>
        /// pay_failed comes before pay_success, so failure is 17 and success is 18, the reverse of
        /// the earlier pairs.
        /// </summary>
        pay_failed,
        pay_success,
        Translate_success,
        Translate_failed,
        show_exit_success,
    }
}

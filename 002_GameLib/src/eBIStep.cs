/*
 * Step codes are all negative, each derived by subtracting an offset from Guide_Id_base = -3000.
 * For example, SDKLoginServerSuccess is -3000 - 26 = -3026. Offsets 0 to 51 cover SDK and login
 * steps, and offsets 200 to 800 cover loading and role-creation steps. In C# a member may
 * reference Guide_Id_base before its declaration, so the position of that line does not change any
 * value.
 */
namespace GameLib
{
	public enum eBIStep
	{
		/// <summary>
		/// SDKLoginUserEx equals Guide_Id_base, so two names share -3000, and ToString or
		/// Enum.GetName on -3000 may return either one.
		/// </summary>
		SDKLoginUserEx = Guide_Id_base,
		SDKLoginUserExFailed = Guide_Id_base - 1,
		SDKLoginUserExCancel = Guide_Id_base - 2,
		SDKLoginUserExSuccess = Guide_Id_base - 3,
		SDKGetServerListInfo = Guide_Id_base - 10,
		SDKServerListFailed = Guide_Id_base - 11,
		SDKServerListSuccess = Guide_Id_base - 12,
		SDKGetAppInfo = Guide_Id_base - 13,
		SDKGetAppInfoSuccess = Guide_Id_base - 14,
		NoServerDataAlert = Guide_Id_base - 20,
		MaintenanceServer = Guide_Id_base - 21,
		ServerConnectFail = Guide_Id_base - 22,
		SDKLoginServer = Guide_Id_base - 23,
		SDKLoginServerFailed = Guide_Id_base - 24,
		SDKLoginServerException = Guide_Id_base - 25,
		SDKLoginServerSuccess = Guide_Id_base - 26,
		LoginGameServerConnect = Guide_Id_base - 40,
		LoginGameServer = Guide_Id_base - 41,
		LoginGameServerFailed = Guide_Id_base - 42,
		LoginServerVersionFailed = Guide_Id_base - 43,
		LoginGameServerSuccess = Guide_Id_base - 44,
		SDKGetGoodList = Guide_Id_base - 50,
		SDKGetGoodListSucceed = Guide_Id_base - 51,
		/// <summary>
		/// This is the base every other member offsets from; changing it shifts all the codes
		/// together.
		/// </summary>
		Guide_Id_base = -3000,
		/// <summary>
		/// The gaps between offsets 51, 200, 300, 500 and 700 leave room that no member uses.
		/// </summary>
		LoadingToMapViewSuccess = Guide_Id_base - 200,
		MapViewInitSuccess = Guide_Id_base - 300,
		EnterCreateRoleUI = Guide_Id_base - 500,
		EnterCreateRoleSelectRole = Guide_Id_base - 501,
		EnterCreateRoleOnSure = Guide_Id_base - 502,
		EnterCreateRoleOnSure_sendCreate = Guide_Id_base - 503,
		EnterCreateRoleOnSure_sendCreateFailed = Guide_Id_base - 504,
		EnterCreateRoleOnSure_sendCreateSuccess = Guide_Id_base - 505,
		EnterContryChooseSelectFailed = Guide_Id_base - 506,
		EnterContryChooseSelectSuccess = Guide_Id_base - 507,
		LoadingToMainView = Guide_Id_base - 700,
		LoadingToMainViewSuccess = Guide_Id_base - 800,
	}
}

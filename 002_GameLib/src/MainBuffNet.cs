/*
 * Uses one buff item by sid through PropUseManager with a quantity of 1, and runs the caller's
 * callback from inside the callback given to UseProp.
 */
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore;

namespace GameLib
{
    public class MainBuffNet : GameNetBase
    {
        CallBack m_callBack1;

        //使用buff物品
        public void SendUseBuff(long sid,CallBack back)
        {
            PropUseManager.Inst.UseProp(sid,1,()=>
            {
                if (back != null)
                    back();
            });
        }
    }
}
